/*
 * Sets up the fail scene from the reason code GameFlow stores under the "Fail" PlayerPrefs key: 1
 * means too few coins, 2 means too slow, and 0 or any other value means the goal was not reached.
 * Each reason picks a message and which of two scene objects is shown. TryAgain replays the stored
 * level.
 */
using UnityEngine;
using UnityEngine.UI;

public class Fail : MonoBehaviour
{
	//Must edit these in the inspector or will have no effect on level issues
	public string notEnoughCoins;
	public string notFastEnough;
	public string didNotEvenReachGoal;
	
	private void Start ()
	{
		GameObject player = GameObject.Find("The arse");
		GameObject chap = GameObject.Find("JudgeJulesUI");
		Text failText = GameObject.Find("FailText").GetComponent<Text>();
		
		int level = PlayerPrefs.GetInt ("Level");
		
		int fail = PlayerPrefs.GetInt( "Fail" );
		
		switch (fail)
		{
			case 0:
			default:
				// Turns literal backslash-n pairs typed in the inspector into real line breaks.
				failText.text = didNotEvenReachGoal.Replace("\\n","\n");
				
				player.SetActive(true);
				chap.SetActive(false);
				break;
			case 1:
				failText.text = notEnoughCoins.Replace("\\n","\n");
				
				player.SetActive(false);
				chap.SetActive(true);
				break;
			case 2:
				failText.text = notFastEnough.Replace("\\n","\n");
				
				player.SetActive(false);
				chap.SetActive(true);
				break;				
		}
		
		switch (level)
		{
			case 1:
				break;
			
			
			case 2:
				break;
			
			
			default: 
				break;
		}
	}
	
	private void Update ()
	{}
	
	public void TryAgain()
	{
		GameFlow.instance.Restart();
	}
}
