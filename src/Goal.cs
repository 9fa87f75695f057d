/*
 * Completes the level through the shared GameFlow when any collider enters this trigger.
 */
using UnityEngine;

public class Goal : MonoBehaviour
{
	private void Start ()
	{
	
	}
	
	private void Update ()
	{
	
	}
	
	private void OnTriggerEnter()
	{
		if (GameFlow.instance != null)
		{
			GameFlow.instance.LevelComplete();
		}
	}
}
