/*
 * Each frame, sets this object's AudioSource volume from a curve of the z gap between a reference
 * point and this object, using the ball or, if there is no ball, the main camera.
 */
using UnityEngine;

public class BeQuietIfBehindCamera : MonoBehaviour 
{
    public bool usePlayerNotCamera = true;

    public AnimationCurve volumeRolloffByDistance;
    GameObject ball;

    // Use this for initialization
	void Start () {
        ball = GameObject.Find("Ball");
	}
	
	// Update is called once per frame
	void Update () 
    {
        float d;

        if (!usePlayerNotCamera || ball == null)
        {
            d = Camera.main.transform.position.z - transform.position.z;
        }
        else
        {
            d = ball.transform.position.z - transform.position.z;
        }

        // A reference that is already past this object gives a negative gap; it is clamped to
        // zero, so the volume is the curve's value at zero.
        if (d < 0)
            d = 0;

        if (GetComponent<AudioSource>() != null)
        {
            GetComponent<AudioSource>().volume = volumeRolloffByDistance.Evaluate(Mathf.Abs(d));
        }
	}
}
