using UnityEngine;

public class LivesDisplay : MonoBehaviour {

	public GameObject[] lifeIcons;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		for( int i = 0; i < lifeIcons.Length; i++ ) {
			// Icon i shows while i is below the life count, so 2 lives light icons 0 and 1.
			lifeIcons[i].SetActive( i < GameFlow.instance.lives );
		}
	}
}
