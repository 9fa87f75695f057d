using UnityEngine;

public class ExtraLifeOnDestroy : MonoBehaviour
{
	private void Start ()
	{
	
	}
	
	private void Update ()
	{
	
	}
	
	/// <summary>
	/// Grants one life when this object is destroyed, capped at 3.
	/// </summary>
	public void OnDestroy()
	{
		if (GameFlow.instance != null)
		{
			GameFlow.instance.lives += 1;
			if (GameFlow.instance.lives > 3)
			{
				GameFlow.instance.lives = 3;
			}
		}
	}
}
