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
	/// Grants one life when this object is destroyed, capped at 3; not when its scene unloads.
	/// </summary>
	public void OnDestroy()
	{
		if (GameFlow.instance != null && gameObject.scene.isLoaded)
		{
			GameFlow.instance.lives += 1;
			if (GameFlow.instance.lives > 3)
			{
				GameFlow.instance.lives = 3;
			}
		}
	}
}
