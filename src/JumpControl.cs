/*
 * Turns a mouse or first-touch swipe into a jump force on the Rigidbody. Update runs a two-phase
 * state machine: a press while onFloor records the start point, and the release computes impulses
 * from the swipe measured as a fraction of screen height. onFloor is set only by a collision with
 * the Platform layer, so each press needs a landing first.
 */
using UnityEngine;

public class JumpControl : MonoBehaviour {

	private enum Phase {
		WaitForFirstInput,
		WaitForInputRelease,
	}

	private enum InputMethod {
		Mouse,
		Touch,
	}

	public float minSwipeLength = 0.1f;
	public float maxSwipeLength = 0.4f;
	public float minForwardImpulse = 10f;
	public float maxForwardImpulse = 50f;
	public float minJumpImpulse = 50f;
	public float maxJumpImpulse = 250f;
	public float maxXImpulse = 80f;

	private InputMethod inputMethod;
	private Phase phase;
	private Vector3 startPos;
	/// <summary>
	/// Cleared when a press begins, even if the swipe later applies no force, so a too-short swipe
	/// still needs another landing.
	/// </summary>
	private bool onFloor;

	private void Start () {
		phase = Phase.WaitForFirstInput;
	}
	
	private void Update () {
		switch( phase ) {
		case Phase.WaitForFirstInput:
			if( onFloor ) {
				if( Input.touchSupported && Input.touchCount > 0 ) {
					Touch t = Input.GetTouch(0);
					if( t.phase == TouchPhase.Began ) {
						inputMethod = InputMethod.Touch;
						onFloor = false;
						startPos = t.position;
						phase = Phase.WaitForInputRelease;
						Debug.Log( "Began a touch jump" );
					}
				} else if( Input.GetMouseButtonDown(0) ) {
					onFloor = false;
					startPos = Input.mousePosition;
					phase = Phase.WaitForInputRelease;
					inputMethod = InputMethod.Mouse;
					Debug.Log( "Began a mouse jump" );
				}
			}
			break;
		case Phase.WaitForInputRelease:
			bool release = false;
			Vector3 endPos = Vector3.zero;
			switch( inputMethod ) {
			case InputMethod.Mouse:
				if( Input.GetMouseButtonUp(0) ) {
					release = true;
					endPos = Input.mousePosition;
				}
				break;
			case InputMethod.Touch:
				if( Input.touchCount > 0 ) {
					Touch t = Input.GetTouch(0);
					if( t.phase == TouchPhase.Ended ) {
						release = true;
						endPos = t.position;
					}
				}
				break;
			}

			if( release ) {
				Vector3 dir = endPos - startPos;
				// Screen y grows upward, so the flip makes a downward drag positive: pulling down
				// launches the ball.
				dir.y *= -1;
				float upDelta = dir.y / Screen.height;
				float xDelta = dir.x / Screen.height;
				if( upDelta > minSwipeLength ) {
					if( dir.y > 0 ) {
						// Example with Screen.height 1000 and a 250-pixel downward drag: upDelta
						// 0.25, fraction (0.25-0.1)/0.3 = 0.5, forward 10+0.5*40 = 30, up
						// 50+0.5*200 = 150.
						float forwardImpulse = minForwardImpulse + Mathf.Clamp01( (upDelta - minSwipeLength) / (maxSwipeLength - minSwipeLength) ) * (maxForwardImpulse - minForwardImpulse);
						float upImpulse = minJumpImpulse + Mathf.Clamp01( (upDelta - minSwipeLength) / (maxSwipeLength - minSwipeLength) ) * (maxJumpImpulse - minJumpImpulse);
						// Not clamped; a 150-pixel rightward drag gives 0.15/0.3*80 = 40, applied
						// along the camera's left.
						float xImpulse = xDelta / (maxSwipeLength - minSwipeLength) * maxXImpulse;
						GetComponent<Rigidbody>().AddForce( Camera.main.transform.forward * forwardImpulse + Vector3.up * upImpulse + (-Camera.main.transform.right) * xImpulse );
					}
				}
				phase = Phase.WaitForFirstInput;
			}
			break;
		}
	}

	public void OnCollisionEnter( Collision collision ) {
		if( collision.gameObject.layer == LayerMask.NameToLayer("Platform") ) {
			if (!onFloor) {
				onFloor = true;
				Debug.Log( "Hit floor" );
			}
		}
	}
}
