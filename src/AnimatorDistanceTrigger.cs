using UnityEngine;

public class AnimatorDistanceTrigger : MonoBehaviour 
{
    Animator target; //the object that will animate when appropriate
    public float distance;
    GameObject ball;

	// Use this for initialization
	void Start () {

        // Stays null if no object is named exactly "Ball", which disables the trigger.
        ball = GameObject.Find("Ball");//PlayMaker uses ball name :(
        target = this.GetComponent<Animator>();
        // Disabled at start so the animation waits until the ball comes within range.
        if(target != null)
            target.enabled = false;
	}
	


	// Update is called once per frame
	void Update () 
    {
        if (ball != null && target != null)
        {
            float dif = (ball.transform.position - this.transform.position).magnitude;

            if (dif < distance)
            {
                // One-way: once enabled it is never turned off again, even if the ball leaves.
                if (!target.enabled)
                    target.enabled = true;
            }
        }
	}

    void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(this.transform.position, distance);
    }
}
