/*
 * Moves the object down to the height of a child named "jaw target" under its parent, then back up
 * to its start, whenever the "Ball" object comes within distance. Update only starts the cycle
 * through CloseJaw, which plays the clip once; FixedUpdate drives the motion through Rigidbody
 * velocity and clamps the height between the two points while idle.
 */
using UnityEngine;

public class JawClose : MonoBehaviour {

	private GameObject player;
	public float distance = 10f;
	public float speed = 0.35f;
	public AudioClip onCloseStart;

	public bool started;
	/// <summary>
	/// True during the downward leg; FixedUpdate clears it once the object is within 0.1 units of
	/// target.y.
	/// </summary>
	private bool up;
	private Vector3 target;
	private Vector3 origin;

	public void CloseJaw() {
		if (!started) {
			started = true;
			up = true;
			if(onCloseStart != null) {
				GetComponent<AudioSource>().PlayOneShot(onCloseStart);
			}
		}
	}

	public void OnOpen() {
	}

	// Use this for initialization
	void Start () {
		started = false;
		target = transform.parent.FindChild ("jaw target").position;
		origin = transform.position;
		player = GameObject.Find ("Ball");

	}
	
	// Update is called once per frame
	void Update () {

		// Started turns false when the object is back at origin, so a player still in range
		// restarts the cycle at once.
		if ((player.transform.position - transform.position).magnitude < distance && !started) {
			CloseJaw();
		}
		
	}

	void FixedUpdate () {

		if (started) {
			if(up) {
					GetComponent<Rigidbody>().velocity = Vector3.down*speed;
					if((transform.position - target).y < 0.1f) {

						up = false;
					OnOpen ();
					}
			} else {
					GetComponent<Rigidbody>().velocity = Vector3.up*speed;
					if((origin - transform.position).y < 0.1f) {
						GetComponent<Rigidbody>().velocity = new Vector3(0f,0f,0f);
						started = false;
					}
			}

		} else {
			GetComponent<Rigidbody>().velocity = new Vector3(0f,0f,0f);
			if((target - transform.position).y < 0f) {
				transform.position = new Vector3(transform.position.x, target.y, transform.position.z);
			}
			if((transform.position - origin).y < 0f) {
				transform.position = new Vector3(transform.position.x, origin.y, transform.position.z);
			}
		}
	}
}
