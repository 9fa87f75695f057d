/*
 * Moves the first child toward the Ball each frame. The Ball's X offset and its Z distance are
 * each clamped to their min–max range, rescaled to 0–1, negated and scaled by movementScale. The
 * Ball's height below playerExpectedY, scaled by movementScale.y, is added to local Z.
 */
using UnityEngine;

public class EyesFollowPlayer : MonoBehaviour
{
	public float playerDistanceMinZ = 3f;
	public float playerDistanceMaxZ = 15f;
	
	public float playerDistanceMaxX = 4f;
	
	public float playerDistanceMinX;
	
	public float playerExpectedY = -4f;
	
	public Vector3 movementScale;
	
	private GameObject player;
	private GameObject eyes;
	// Use this for initialization
	void Start () {
		player = GameObject.Find("Ball");
		
		eyes = transform.GetChild(0).gameObject;
	}
	
	// Update is called once per frame
	void Update () {
		float difference = (player.transform.position.x - transform.position.x);
		
		difference = Mathf.Clamp(difference, playerDistanceMinX, playerDistanceMaxX);
		
		difference -= playerDistanceMinX;
		// Max and min must differ. With min 0, max 4 and the Ball 2 units to the right, this gives
		// 0.5, so local X is -0.5 × movementScale.x.
		difference /= (playerDistanceMaxX-playerDistanceMinX);
			
		float difference2 = (transform.position.z - player.transform.position.z);
		difference2 = Mathf.Clamp(difference2, playerDistanceMinZ, playerDistanceMaxZ);
		
		difference2 -= playerDistanceMinZ;
		difference2 /= (playerDistanceMaxZ-playerDistanceMinZ);
		
		Vector3 desiredPos = new Vector3( Mathf.Clamp(-difference, -1f, 1f)*movementScale.x, 0f, Mathf.Clamp(-difference2, -1f, 1f)*movementScale.z + (playerExpectedY-player.transform.position.y)*movementScale.y);
		
		eyes.transform.localPosition = desiredPos;
	}
}
