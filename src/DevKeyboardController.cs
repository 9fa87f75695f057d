using UnityEngine;

public class DevKeyboardController : MonoBehaviour {

	public float force;

	private Rigidbody rb;

	// Use this for initialization
	void Start() {
		rb = GetComponent<Rigidbody>();

		// this is useful for testing UI stuff while playing to exit PlayMaker parts (so you don't die endlessly)
		if (Application.isEditor) {
			// "Ball" must exist in the scene or this throws. Only FSMs named "Ball_Motion" are
			// disabled.
			PlayMakerFSM[] fsms = GameObject.Find("Ball").GetComponents<PlayMakerFSM>();
			for (int i = 0; i < fsms.Length; i++) {
				if (fsms[i].FsmName == "Ball_Motion") {
					fsms[i].enabled = false;
				}
			}
		}
	}

	// Update is called once per frame
	void Update() {
		// Forces are added in Update with Acceleration mode, so their strength depends on frame
		// rate.
		if (Application.isEditor && rb != null && Camera.main != null) {
			Vector3 look = Camera.main.transform.forward;
			look.y = 0;
			look.Normalize();
			Vector3 right = Camera.main.transform.right;
			right.y = 0;
			right.Normalize();
			if (Input.GetKey(KeyCode.UpArrow)) {
				rb.AddForce(look * force, ForceMode.Acceleration);
			}
			if (Input.GetKey(KeyCode.DownArrow)) {
				rb.AddForce(look * -force, ForceMode.Acceleration);
			}
			if (Input.GetKey(KeyCode.RightArrow)) {
				rb.AddForce(right * force, ForceMode.Acceleration);
			}
			if (Input.GetKey(KeyCode.LeftArrow)) {
				rb.AddForce(right * -force, ForceMode.Acceleration);
			}
		}
	}
}
