using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Counts the coins collected; the money is coins x moneyPerCoin plus the banker bonus, shown in
/// this object's Text when it has one.
/// </summary>
public class Scoring : MonoBehaviour {

	public int coins;
	public int moneyPerCoin = 100;
	public int bankerBonus;
	public int money;

	public void OnCoinCollected() {
		coins++;
		UpdateMoney();
	}

	public void UpdateMoney() {
		money = coins * moneyPerCoin + bankerBonus;
		Text moneyText = GetComponent<Text>();
		if (moneyText != null) {
			moneyText.text = money.ToString();
		}
	}
}
