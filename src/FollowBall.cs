/*
 * Moves this object every frame to the Ball's position plus a fixed offset.
 */
using UnityEngine;

public class FollowBall : MonoBehaviour
{
	public Vector3 offset;
	private GameObject ball;
	
	private void Start ()
	{
		ball = GameObject.Find("Ball");
	}
	
	private void Update ()
	{
		transform.position = ball.transform.position + offset;
	}
}
