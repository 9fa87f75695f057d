using UnityEngine;

public class DisableForRelease : MonoBehaviour {

	// Use this for initialization
	void Start() {
		// Non-development builds deactivate this object at start.
		if (!Debug.isDebugBuild) {
			gameObject.SetActive(false);
		}
	}

	// Update is called once per frame
	void Update() {

	}
}
