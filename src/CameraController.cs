/*
 * Places the camera each frame as an offset from the ball, blending between rest, chase, reverse
 * and drop presets from the ball's z speed and airborne state. A nearby CameraSpline can also pull
 * the offset onto a spline point by calling RegisterNearbySpline. That call must come before this
 * Update in the same frame, or the camera eases away instead. In edit mode it instead snaps to the
 * selected mode's preset, so each preset can be previewed.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CameraController : MonoBehaviour 
{
    public float lerpAmount = 0.2f;
    public float threshold1 = 1.5f;
    public float threshold2 = 3;
    /// <summary>
    /// Play mode picks the mode from z speed; edit mode reads it to choose which preset to preview.
    /// </summary>
    public enum Mode {Chase , Rest , Reverse, Drop}
    public Mode currentMode = Mode.Rest;

    public Vector3 restPosition;
    public Vector3 chasePosition;
    public Vector3 reversePosition;
    public Vector3 dropPosition;

    public Vector3 restTarget;
    public Vector3 chaseTarget;
    public Vector3 reverseTarget;
    public Vector3 dropTarget;

    Vector3 posCurrent;
    Vector3 targetPosCurrent;

    GameObject ball;
    float toSplineTransitionSpeedMultiplier = 0.5f;
    Rigidbody rb;
    public AnimationCurve transition;
    public Vector3 desiredPosition;
    public Vector3 desiredTarget;

    /// <summary>
    /// These hold the last RegisterNearbySpline call, and toSplineThisFrame is cleared once Update
    /// uses it.
    /// </summary>
    float toSplineGutter;
    float toSplineParameter;
    float toSplineTransition;
    bool toSplineThisFrame;
    Vector3 nearestSplinePoint;

    float downLookCollisionRayLength = 6.0f; //how far ahead we should check for a floor
    float lookDown=0.0f;
    float lookDownSmooth;
    Control control;

	void Start () 
    {
        targetPosCurrent = restTarget;

        // Needs a child named Ball on the parent; Rigidbody and Control are read from it later.
        ball = transform.parent.FindChild("Ball").gameObject;
        toSplineTransition = 0;

        toSplineThisFrame = false;

        //camera starts at rest precisely
        posCurrent = restPosition;
        this.transform.localPosition = restPosition;
        targetPosCurrent = restTarget;

        if (ball != null)
        {
            rb = ball.GetComponent<Rigidbody>();
            control = ball.GetComponent<Control>();
            transform.LookAt(ball.transform.position + restTarget);
        }
	}

    void Update()
    {
        float spline = 0;
        if (toSplineThisFrame)
        {
            float localTransition = 1;
            // Fades the pull in and out at the spline ends: with gutter 0.2, parameter 0.1 gives
            // 0.5, parameter 0.95 gives 0.25, and any parameter from 0.2 to 0.8 gives 1.
            if(toSplineParameter<toSplineGutter)
            {
                localTransition = toSplineParameter/toSplineGutter;
            }
            if(toSplineParameter>1-toSplineGutter)
            {
                localTransition = (1-toSplineParameter)/toSplineGutter;
            }
            toSplineTransition = localTransition;
            spline = toSplineTransition;
            toSplineThisFrame=false;
        }
        else
        {
            // With no spline this frame, the weight falls at 0.5 per second, so a full pull fades
            // over two seconds, shaped by the transition curve.
            toSplineTransition -= Time.deltaTime * toSplineTransitionSpeedMultiplier;
            toSplineTransition = Mathf.Clamp01(toSplineTransition);
            spline = transition.Evaluate(toSplineTransition);
        }

        //keep the camera in the correct position while editing
        if(Application.isEditor && !Application.isPlaying)
        {
            switch(currentMode)
            {
                case Mode.Chase:
                default:
                    this.transform.localPosition = chasePosition;
                    transform.LookAt(ball.transform.position + chaseTarget);
                    break;
                case Mode.Rest:
                    this.transform.localPosition = restPosition;
                    transform.LookAt(ball.transform.position + restTarget);
                    break;
                case Mode.Drop:
                    this.transform.localPosition = dropPosition;
                    transform.LookAt(ball.transform.position + dropTarget);
                    break;
                case Mode.Reverse:
                    this.transform.localPosition = reversePosition;
                    transform.LookAt(ball.transform.position + reverseTarget);
                    break;
            }
        }

        if(Application.isPlaying && ball!=null)
        {
            float zspeed = 0;
            if (rb != null)
                zspeed = rb.velocity.z;

            // Forward z speed above threshold2 means Chase, backward speed past it means Reverse,
            // and anything between means Rest.
            if (zspeed > threshold2)
                currentMode = Mode.Chase;
            else if (zspeed < -threshold2)
                currentMode = Mode.Reverse;
            else
                currentMode = Mode.Rest;


            //this if else chain means the player must move fast to get such an angle
            //also good so that the player can explore their environment
            if(control.isOnFloor == false)
            {
                // When falling, a ray of up to six units is cast along the velocity, ignoring the
                // Ball layer. If it hits, ground is near and lookDown shrinks at one per second;
                // if not, it grows. Rising grows it at 1.5 per second.
                if(rb.velocity.y<0)
                {
                    //try raycasting a bit further than the usual player collider
                    int mask = ~(1 << LayerMask.NameToLayer("Ball"));
                    RaycastHit hit;

                    Vector3 dir = rb.velocity.normalized;

                    if(Physics.Raycast(new Ray(rb.transform.position , dir) , out hit , downLookCollisionRayLength , mask))
                    {
                        lookDown -= Time.deltaTime * 1.0f;
                    }
                    else
                    {
                        lookDown += Time.deltaTime * 1.0f;
                    }
                }
                else
                {
                    lookDown += Time.deltaTime * 1.5f;  
                }
            }
            else
            {
                lookDown -= Time.deltaTime;

                // The ball is on the floor in this branch, so lookDown ends at zero.
                if(control.isOnFloor)
                {
                    lookDown = 0;
                }
            }

            lookDown = Mathf.Clamp01(lookDown);
            // Each frame moves a fraction lerpAmount of the remaining gap, so 0.2 closes 20
            // percent per frame and depends on frame rate.
            lookDownSmooth += ((lookDown) - lookDownSmooth) * lerpAmount;

            if (zspeed > 0)
            {
                // Speed between the thresholds maps to a 0 to 1 blend: with thresholds 1.5 and 3,
                // a z speed of 2.25 gives 0.5 before the curve.
                float spd = Mathf.Clamp01((zspeed - threshold1) / (threshold2-threshold1));
                spd = transition.Evaluate(spd);
                Vector3 posGoTo = Vector3.Lerp(restPosition, chasePosition, spd); 

                //spline adjustment. idea; better cam movement curves
                //make the spline desire precedence
                posGoTo = posGoTo + (nearestSplinePoint - (ball.transform.position + posGoTo)) * spline;

                posCurrent = Vector3.Lerp(posCurrent, posGoTo, lerpAmount);


                Vector3 targGoTo = Vector3.Lerp(restTarget, chaseTarget, spd);
                targetPosCurrent = Vector3.Lerp(targetPosCurrent, targGoTo, lerpAmount);
            }
            else
            {
                float amt = Mathf.Clamp01((-zspeed - threshold1) / (threshold2 - threshold1));
                amt = transition.Evaluate(amt);
                Vector3 posGoTo = Vector3.Lerp(restPosition, reversePosition, amt);

                 //spline adjustment. idea; better cam movement curves
                //make the spline desire precedence
                posGoTo = posGoTo + (nearestSplinePoint - (ball.transform.position + posGoTo)) * spline;

                posCurrent = Vector3.Lerp(posCurrent, posGoTo, lerpAmount);

                Vector3 targGoTo = Vector3.Lerp(restTarget, reverseTarget, amt);
                targetPosCurrent = Vector3.Lerp(targetPosCurrent, targGoTo, lerpAmount);

            }

            //lookdown
            Vector3 posInterpDown = Vector3.Lerp(posCurrent,  dropPosition ,lookDownSmooth);
            Vector3 targetInterpdown = Vector3.Lerp(targetPosCurrent , dropTarget, lookDownSmooth);

            desiredPosition = ball.transform.position + posInterpDown;
            desiredTarget = ball.transform.position + targetInterpdown;

            transform.position = desiredPosition;
            transform.LookAt(desiredTarget);
        }
    }

    //call this from spline with a function
    public void RegisterNearbySpline(Vector3 nearestPoint , float parameter, float gutter )
    {
        toSplineThisFrame = true;
        nearestSplinePoint = nearestPoint;
        toSplineGutter = gutter;
        toSplineParameter = parameter;
    }

    void OnDrawGizmos()
    {
    }
}
