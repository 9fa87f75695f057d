using UnityEngine;

public class SpawnBonusOnDisable : MonoBehaviour {

	private InGameNotificationManager igm;
	// Use this for initialization
	void Start () {
		igm = FindObjectOfType<InGameNotificationManager>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnDestroy()
	{
		// Stays null if destroyed before Start ran, and then no bonus is paid; nor is one
		// when the scene unloads.
		if (igm != null && gameObject.scene.isLoaded)
		{
			igm.SpawnNotification();
			Scoring scoring = GameObject.FindObjectOfType<Scoring>();
			// Each destroyed item adds a flat 1200 to the bonus before the money display
			// refreshes.
			scoring.bankerBonus += 1200;
			scoring.UpdateMoney();
		}
	}
}
