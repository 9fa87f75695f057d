/*
 * Spawns one bonus notification prefab when asked. A canvas must be findable for anything to
 * spawn, but the instance is parented under this object.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameNotificationManager : MonoBehaviour {

	public GameObject bonusUIPrefab;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        
	}

	public void SpawnNotification()
	{
		// A scene object named "MainCanvas" is preferred; any Canvas is the fallback.
		GameObject canvas = GameObject.Find("MainCanvas");
        if (canvas == null) {
            Canvas ourCanvas = GameObject.FindObjectOfType<Canvas>();
            if (ourCanvas != null) {
                canvas = ourCanvas.gameObject;
            }
        }
        if (canvas != null && bonusUIPrefab != null)
		{
			GameObject bonus = GameObject.Instantiate(bonusUIPrefab);
			// Passing false keeps the prefab's local values instead of its world placement, and
			// the position is then reset to this object's origin.
			bonus.transform.SetParent(this.transform, false);
			RectTransform rect = bonus.GetComponent<RectTransform>();
			if (rect != null)
				rect.localPosition = Vector3.zero;
		}
	}

}
