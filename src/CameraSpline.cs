/*
 * Each frame, finds the point on this object's spline nearest the camera's desired position and,
 * within magnetThreshold, hands it to the CameraController to pull the camera there; gizmos mark
 * where the pull finishes fading in and starts fading out.
 */
using UnityEngine;

public class CameraSpline : MonoBehaviour {
    Spline spline;
    public bool matchCameraX;
    CameraController cc;

    Vector3 nearest = Vector3.zero;
    public float magnetThreshold = 3;

    public float entryExitGutter = 0.2f;

	void Start () 
    {
        spline = GetComponent<Spline>();
        cc = Camera.main.gameObject.GetComponent<CameraController>();
	}
	
	void Update () 
    {
        if(cc!=null)
        {
            // The parameter, not only the point, is passed on so the controller can fade near the
            // ends.
            float spline = this.spline.GetClosestPointParam(cc.desiredPosition , 5 , 0 , 1 , 0.01f);
            nearest = this.spline.GetPositionOnSpline(spline);

            if((cc.desiredPosition-nearest).magnitude < magnetThreshold)
            {
                if(matchCameraX)
                {
                    // Keeps the camera's own x, so the spline steers only height and depth.
                    nearest.x = cc.desiredPosition.x;
                }
                cc.RegisterNearbySpline(nearest , spline , entryExitGutter);
                
            }
        }
	}

    public void OnDrawGizmos()
    {
        if(spline!=null)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawSphere(spline.GetPositionOnSpline(entryExitGutter) , 0.1f);
            Gizmos.DrawSphere(spline.GetPositionOnSpline(1-entryExitGutter) , 0.1f);

        }
    }
}
