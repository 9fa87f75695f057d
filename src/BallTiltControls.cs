using UnityEngine;

public class BallTiltControls : MonoBehaviour {

    public float xMultiplier;
    public float yMultiplier;
    public float zMultiplier;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	}

    /// <summary>
    /// The scaled values are local and not applied to anything, so this has no effect.
    /// </summary>
    void FixedUpdate() //physics shit is done in fixedupdate
    {
        float x, y, z;

        x = Input.acceleration.x;
        y = Input.acceleration.y;
        z = Input.acceleration.z;

        // Each multiplier scales one axis of the device acceleration.
        x *= xMultiplier;
        y *= yMultiplier;
        z *= zMultiplier;
    }
}
