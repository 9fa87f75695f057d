using UnityEngine;

public class AnimatorSeparatedDistanceTrigger : MonoBehaviour 
{
    public GameObject targetObject;
    Animator target; //the object that will animate when appropriate
    public float distance;
    GameObject ball;

	// Use this for initialization
	void Start () {

        // The distance is measured from this object, while the animator may sit on targetObject.
        ball = GameObject.Find("Ball");//PlayMaker uses ball name :(
        //the Animator could either be on the same or another object.

        target = targetObject.GetComponent<Animator>();
        // Animator stays off until the ball comes near; without one on targetObject nothing ever
        // animates.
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
                // Never switched back off, so the animation runs once the ball has come close.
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
