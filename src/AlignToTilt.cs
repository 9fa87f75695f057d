using UnityEngine;

public class AlignToTilt : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

        // Pointing up against the measured acceleration tilts the level with the device.
        transform.up=(-Input.acceleration);
		
	}
}
