using UnityEngine;

/// <summary>
/// Win while enough coins are collected within the time limit (seconds since the level loaded),
/// otherwise Fail.
/// </summary>
public class SuccessFailConditions : MonoBehaviour {

	public enum Reward { Fail, Win }
	public Reward currentReward;

	public int coinsNeeded = 10;
	public float timeLimit = 120f;

	// Update is called once per frame
	void Update () {
		if (EnoughCoins() && Time.timeSinceLevelLoad <= timeLimit) {
			currentReward = Reward.Win;
		}
		else {
			currentReward = Reward.Fail;
		}
	}

	public bool EnoughCoins() {
		return GetComponent<Scoring>().coins >= coinsNeeded;
	}
}
