/*
 * Runs the game's flow between scenes and within a level. Level loads pass through the "Loading"
 * scene, with the level number kept in PlayerPrefs under "Level"; LoadLevelFinal, Restart and
 * LevelComplete read it back. The "Fail" and "Checkpoint" keys carry a fail reason and a warp
 * target across scene loads. Losing a life freezes the Ball, fades the music and the death screen,
 * then after failDelay moves the Ball to the current checkpoint. Pausing sets timeScale to 0, so
 * the music and screen fades wait on real time through WaitForRealSeconds.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public static class CoroutineUtil
{
	/// <summary>
	/// Polls Time.realtimeSinceStartup every frame, so the wait keeps counting while Time.timeScale
	/// is 0. A zero or negative time ends at once.
	/// </summary>
	public static IEnumerator WaitForRealSeconds(float time)
	{
		float start = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup < start + time)
		{
			yield return null;
		}
	}
}

public class GameFlow : MonoBehaviour {
	
	/// <summary>
	/// Each GameFlow's Awake overwrites this, so it holds the most recently awakened one. Other
	/// scripts reach the game flow through it.
	/// </summary>
	public static GameFlow instance = null;
	/// <summary>
	/// Checked before it is decremented in OnLoseLife. Starting from 3, the first three losses
	/// respawn the Ball (3→2→1→0) and the fourth loads the fail scene.
	/// </summary>
	public int lives = 3;
	
	public bool paused = false;
	
	public float musicVolume = 1.0f;
	public AudioSource musicPlayer;
	
	private GameObject failScreen;

	public string URL;
	public string secretTrackURL;
	
	/// <summary>
	/// Each 1/60 s real-time tick moves musicVolume by 7/60 ≈ 0.117, so a full fade takes 9 ticks,
	/// about 0.15 s.
	/// </summary>
	private static readonly float musicFadeSpeed = 7f;
	
	public void QuitApp()
	{
		Application.Quit();
	}
	
	/// <summary>
	/// Records the level number from the scene name, so Restart and LevelComplete work even when a
	/// level scene is opened directly. timeScale is reset because it carries over from a scene that
	/// was left while paused.
	/// </summary>
	void Awake () {
		instance = this;
		
		if (Application.loadedLevelName.Equals("Start"))
		{
			StartCoroutine("SplashScreen");
		}
		
		paused = false;
		Time.timeScale = 1;
		musicVolume = 1.0f;
		if (Application.loadedLevelName.Equals("RLB_SCENE_1"))
		{
			PlayerPrefs.SetInt("Level", 1);
		}
		
		if (Application.loadedLevelName.Equals("RLB_SCENE_2"))
		{
			PlayerPrefs.SetInt("Level", 2);
		}
		
		if (Application.loadedLevelName.Equals("RLB_SCENE_3"))
		{
			PlayerPrefs.SetInt("Level", 3);
		}
		
		// Keeps the device screen from dimming during play.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}
	
	public void Start()
	{
		Debug.Log ("Gameflow dot start()");
		
		// GameObject.Find only sees active objects, so the death screen is looked up here, before
		// it is hidden, to be kept for later fades.
		failScreen = GameObject.Find("Death screen");
		
		if (failScreen != null)
		{
			failScreen.SetActive(false);
		}
	}

	void Update () {
	}

	public void NewGame () {
		Debug.Log("New Game! Wiping player data and loading level 1.");
		LoadLevel(1);
	}
	
	public void LevelSelect()
	{
		Debug.Log("Loading level select screen.");
		Application.LoadLevel("LevelSelect");
	}
	
	public void LoadTitle()
	{
		Debug.Log("Loading Title screen.");
		Application.LoadLevel("Title");
	}
	
	public void LoadLevel1()
	{
		LoadLevel(1);
	}
	
	public void LoadLevel2()
	{
		LoadLevel(2);
	}
	
	public void LoadLevel3()
	{
		LoadLevel(3);
	}

	public void TogglePause()
	{
		SetPaused(!paused);
	}
	
	/// <summary>
	/// The music fades are started by name so the opposite one can be stopped by name; otherwise
	/// both would step musicVolume at once.
	/// </summary>
	public void SetPaused (bool pause)
	{
		paused = pause;
		
		if (paused)
		{
			Time.timeScale = 0f;
			StopCoroutine("UnpauseMusic");
			StartCoroutine("PauseMusic");
		}
		else
		{
			Time.timeScale = 1f;
			StartCoroutine("UnpauseMusic");
			StopCoroutine("PauseMusic");
		}
	}

	public void MoreInfo()
	{
		Application.OpenURL(URL);
	}
	
	public void SecretTrack()
	{
		Application.OpenURL(secretTrackURL);
	}

	/// <summary>
	/// Ramps musicVolume down and pauses the player only once it reaches 0.
	/// </summary>
	public IEnumerator PauseMusic()
	{
		while (musicVolume > 0f)
		{
			musicVolume -= (1f/60f)*musicFadeSpeed;
			if (musicVolume < 0f)
			{
				musicVolume = 0f;
			}
			
			yield return StartCoroutine( CoroutineUtil.WaitForRealSeconds(1f / 60f) );
		}
		
		if (musicPlayer != null)
		{
			musicPlayer.Pause();
		}
	}
	
	/// <summary>
	/// Unpauses first so the rising volume is heard.
	/// </summary>
	public IEnumerator UnpauseMusic()
	{
		if (musicPlayer != null)
		{
			musicPlayer.UnPause();
		}
	
		while (musicVolume < 1f)
		{
			musicVolume += (1f/60f)*musicFadeSpeed;
			if (musicVolume > 1f)
			{
				musicVolume = 1f;
			}
			yield return StartCoroutine( CoroutineUtil.WaitForRealSeconds(1f / 60f) );
		}
	}
	
	/// <summary>
	/// A missing "Level" key reads as 0, which LoadLevelFinal sends to the first level.
	/// </summary>
	public void Restart ()
	{
		LoadLevel(PlayerPrefs.GetInt("Level"));
	}
	
	/// <summary>
	/// LoadLevelFinal reads this stored number back to choose the scene.
	/// </summary>
	private void LoadLevel (int level)
	{
		PlayerPrefs.SetInt ("Level", level);
		
		lives = 3;
		
		Application.LoadLevel("Loading");
	}

	public void LoadLevelFinal () {
	
		int level = PlayerPrefs.GetInt ("Level");


		Debug.Log("Loading level " + level + ".");
		
		lives = 3;
		
		switch (level)
		{
			// An unknown number only logs an error and loads nothing.
			default:
				Debug.LogError("Invalid level number!");
				break;
				
			case 0:
			case 1:
				Application.LoadLevel("RLB_SCENE_1");
				break;
			
			case 2:
				Application.LoadLevel("RLB_SCENE_2");
				break;
			
			case 3:
				Application.LoadLevel("RLB_SCENE_3");
				break;
		}
	}
	
	public void LevelComplete()
	{
		LevelComplete (PlayerPrefs.GetInt("Level"));
	}
	
	/// <summary>
	/// Does nothing unless a ScoreSystem object with SuccessFailConditions exists. A failed run
	/// stores reason 1 when coins fall short and 2 otherwise. A win loads "Win_" plus the level
	/// number, for example "Win_2".
	/// </summary>
	private void LevelComplete (int currentLevel)
	{
		Debug.Log("Level complete! Obtaining performance data...");
		
		GameObject system = GameObject.Find("ScoreSystem");
		if (system != null)
		{
			SuccessFailConditions sf = system.GetComponent<SuccessFailConditions>();
			if (sf != null)
			{
				switch (sf.currentReward)
				{
					case SuccessFailConditions.Reward.Fail:
					default:
						Debug.Log("Loading fail screen.");
						
						if (!sf.EnoughCoins())
						{
							Debug.Log("Reason: not enough coins.");
							PlayerPrefs.SetInt("Fail", 1);
						}
						else
						{
							Debug.Log("Reason: not fast enough.");
							PlayerPrefs.SetInt("Fail", 2);
						}
						
						Application.LoadLevel("FAIL");
						break;
					case SuccessFailConditions.Reward.Win:
						Debug.Log("Win conditions met: Loading award screen.");
						Application.LoadLevel("Win_" + currentLevel);
						break;
				}
			}
		}
	}
	
	private void FailedByFalling (int level)
	{
		// Reason 0 selects the fail scene's default message.
		PlayerPrefs.SetInt("Fail", 0);
	
		Debug.Log("Loading fail screen. Reason: lives exhausted.");
		Application.LoadLevel("FAIL");
	}
	
	public void OnLoseLife()
	{
		// Finding the screen again only works while it is still active.
		if (failScreen == null)
		{
			failScreen = GameObject.Find("Death screen");
		}
	
		int level = PlayerPrefs.GetInt("Level");
		
		Debug.Log("Lost a life! Lives was " + lives + " and is now " + (lives-1) + ".");
		if (lives == 0)
		{
			FailedByFalling(level);
		}
		else
		{
			
			GetComponent<AudioSource>().Play ();
			GetComponent<AudioSource>().loop = false;
			
			lives--;
			
			GameObject ball = GameObject.Find("Ball");
			
			if (ball != null)
			{
				// The Ball is held still with gravity off until TeleportToCheckpoint turns gravity
				// back on.
				ball.GetComponent<Rigidbody>().velocity = Vector3.zero;
				ball.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
				ball.GetComponent<Rigidbody>().useGravity = false;
				
				Control c = ball.GetComponent<Control>();
				if (c != null)
				{
					c.reappearTimer = -failDelay;
				}
			}
			
			StartCoroutine("FadeOutIn");
			
			if (failScreen != null)
			{
				StartCoroutine("FadeInFailScreen");
			}
			else
			{
				Debug.LogError("No fail screen!");
			}
			// Invoke runs on scaled time, so pausing during this delay postpones the respawn.
			Invoke("TeleportToCheckpoint", failDelay);
		}
	}

	/// <summary>
	/// Requires a "Banker" child with an Image and an Animator. Alpha steps by failSpeed/60 per
	/// 1/60 real second; with failSpeed 3 that is 20 steps, about 0.33 s.
	/// </summary>
	private IEnumerator FadeInFailScreen()
	{
		Debug.Log ("fading in fail screen");
	
		if (failScreen != null)
		{
			failScreen.SetActive(true);
		}
		
		Image chap = failScreen.transform.FindChild("Banker").gameObject.GetComponent<Image>();
		chap.color = Color.white;
		
		Animator animator = chap.GetComponent<Animator>();
		
		animator.Play("New Animation", -1, 0f);
		
		float x = 0f;
		while (x < 1f)
		{
			x += failSpeed/60f;
			if (x > 1f)
			{
				x = 1f;
			}
			if (failScreen != null)
			{
				Image im = failScreen.GetComponent<Image>();
				
				Color c = im.color;
				c.a = x;
				im.color = c;
			}
			yield return StartCoroutine( CoroutineUtil.WaitForRealSeconds(1f / 60f) );
		}
	}
	
	/// <summary>
	/// Fades the screen and its "Banker" image together, then deactivates the screen.
	/// </summary>
	private IEnumerator FadeOutFailScreen ()
	{
		float x = 1f;
		while (x > 0f)
		{
			x -= failSpeed/60f;
			if (x < 0f)
			{
				x = 0f;
			}
			if (failScreen != null)
			{
				Image im = failScreen.GetComponent<Image>();
				
				Image im2 = failScreen.transform.FindChild("Banker").gameObject.GetComponent<Image>();
				
				Color c = im.color;
				c.a = x;
				im.color = c;
		
				c = im2.color;
				c.a = x;
				im2.color = c;
			}
			yield return StartCoroutine( CoroutineUtil.WaitForRealSeconds(1f / 60f) );
		}
		if (failScreen != null)
		{
			failScreen.SetActive(false);
		}
	}
	
	private void TeleportToCheckpoint ()
	{	
		StartCoroutine("FadeOutFailScreen");

		GameObject ball = GameObject.Find("Ball");

		if (ball != null)
		{
			ball.GetComponent<Rigidbody>().velocity = Vector3.zero;
			ball.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
			ball.GetComponent<Rigidbody>().useGravity = true;
			
			Control c = ball.GetComponent<Control>();
			if (c != null)
			{
				c.OnRespawn();
			}
			
			bool foundCheckpoint = false;
			
			GameObject[] checkpoints = GameObject.FindGameObjectsWithTag("Checkpoint");
			foreach (GameObject checkpoint in checkpoints)
			{
				Checkpoint checkpointComponent = checkpoint.GetComponent<Checkpoint>();
				// If several checkpoints are marked current, each one moves the Ball and is reset,
				// and the last one found decides the position.
				if (checkpointComponent.isCurrentCheckpoint)
				{
					RaycastHit info;
					// Casts 3 units down from 2 units above the respawn point, so it finds ground
					// up to 1 unit below it. For example, respawn y 5, platform top y 4.5 and
					// dropHeight 1 put the Ball at y 5.5.
					if (Physics.Raycast (new Ray(checkpointComponent.respawnPoint.transform.position + Vector3.up * 2f, Vector3.down), out info, 3f)) {
						Debug.Log ("respot to platform.");
						ball.transform.position = info.point + Vector3.up * checkpointComponent.dropHeight;
					}
					else {
						ball.transform.position = checkpointComponent.respawnPoint.transform.position + Vector3.up * checkpointComponent.dropHeight;
					}
					foundCheckpoint = true;
					Debug.Log ("Found a checkpoint, moving player there");
					checkpointComponent.OnCheckpointReset();
				}
			}
			// With no current checkpoint, the music restarts from 0 and the Ball goes to the
			// object named Start.
			if (!foundCheckpoint)
			{
				PlayMusic pm = Camera.main.gameObject.GetComponent<PlayMusic>();
				if (pm != null)
				{
					pm.GetComponent<AudioSource>().time = 0;
				}
			
				GameObject s = GameObject.Find("Start");
				if (s != null)
				{
					ball.transform.position = s.transform.position;
					Debug.Log("Moving player to start location");
				}
 				else
				{
					Debug.LogError ("Must have a Start object in the level!");
				}
			}
		}
		else
		{
			Debug.LogError("Can't find Ball object");
		}
	}
	
	/// <summary>
	/// Music fades out at 3 per scaled second (about 0.33 s), waits failDelay − 0.5 real seconds,
	/// then fades in at 2 per second. With failDelay 3, the fade-in begins about 2.83 s after the
	/// loss. Scaled steps stall while paused. Needs PlayMusic on the main camera.
	/// </summary>
	public IEnumerator FadeOutIn () {
		
		PlayMusic music = Camera.main.gameObject.GetComponent<PlayMusic>();
		
		float x = 1f;
		while (x > 0f)
		{
			x -= Time.deltaTime*3f;
			if (x < 0f)
			{
				x = 0f;
			}
			
			music.fadevolume = x;
			
			yield return null;
		}
		
		yield return StartCoroutine( CoroutineUtil.WaitForRealSeconds(failDelay-0.5f) );
		
		
		while (x < 1f)
		{
			x += Time.deltaTime*2f;
			if (x > 1f)
			{
				x = 1f;
			}
			
			music.fadevolume = x;
			
			yield return null;
		}
		
	}

	/// <summary>
	/// Also the respawn Invoke delay. Below 0.5, the music's real-time wait ends at once.
	/// </summary>
	public float failDelay = 3.0f; // How soon to transition from fail screen back to action.
	public float failSpeed = 3.0f; // How quickly to transition from fail screen back to action.
	
	private IEnumerator SplashScreen()
	{
		Debug.Log ("Game flow starts.");
		yield return new WaitForSeconds(2f);
		
		LoadTitle();
	}
	
	/// <summary>
	/// The warp key is cleared before warping, so it applies to one load only.
	/// </summary>
	public void CheckCheckpointWarp()
	{
		Debug.Log("Level load: check for checkpoint warp...");
		
		int warpcheck = PlayerPrefs.GetInt("Checkpoint");
		if (warpcheck != 0)
		{
			Debug.Log("Warping to checkpoint " + warpcheck + ".");
			PlayerPrefs.SetInt("Checkpoint", 0);
			GoToCheckpoint(warpcheck);
		}
		else
		{
			Debug.Log("No warp. Begin at start.");
		}
	}
	
	public void SetStartingCheckpoint(string n)
	{
		// int.Parse throws a FormatException on text that is not an integer.
		PlayerPrefs.SetInt("Checkpoint", int.Parse (n));
	}
	
	/// <summary>
	/// Moves to the checkpoint after the current one in CompareByDistance order. It wraps to the
	/// first when the current one is last or none is current. For example, with three checkpoints
	/// and the first current, index 1 is reached and GoToCheckpoint(2) is called.
	/// </summary>
	public void SkipCheckpoint ()
	{	
		GameObject ball = GameObject.Find("Ball");
		
		if (ball != null)
		{
			ball.GetComponent<Rigidbody>().velocity = Vector3.zero;
			ball.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
			
			Control c = ball.GetComponent<Control>();
			if (c != null)
			{
				c.OnRespawn();
			}
			
			GameObject[] checkpointObjects = GameObject.FindGameObjectsWithTag("Checkpoint");
			
			if (checkpointObjects.Length == 0)
			{
				return;
			}
			
			System.Collections.Generic.List<Checkpoint> checkpoints = new System.Collections.Generic.List<Checkpoint>();
			
			foreach(GameObject checkpoint in checkpointObjects)
			{
				checkpoints.Add (checkpoint.GetComponent<Checkpoint>());
			}
			
			System.Comparison<Checkpoint> comp = new System.Comparison<Checkpoint> (Checkpoint.CompareByDistance);
			checkpoints.Sort(comp);
				
			bool foundCurrent = false;
			for (int cpnum = 0; cpnum < checkpoints.Count; cpnum++)
			{
				Checkpoint checkpointComponent = checkpoints[cpnum];
				
				if (foundCurrent)
				{
				
					GoToCheckpoint(cpnum + 1);
					break;
				}
				
				if (checkpointComponent.isCurrentCheckpoint)
				{
					foundCurrent = cpnum + 1 < checkpoints.Count;
				}
				
			}
			if (!foundCurrent)
			{
				GoToCheckpoint(1);
			}
		}
	}
	
	/// <summary>
	/// cpnum is 1-based, in CompareByDistance order. Values above the count clamp to the last
	/// checkpoint, and values below 1 give an invalid index. Needs a ScoreSystem object with
	/// Scoring.
	/// </summary>
	public void GoToCheckpoint(int cpnum)
	{
		GameObject ball = GameObject.Find("Ball");
		
		if (ball != null)
		{
			// reset ball physics
			ball.GetComponent<Rigidbody>().velocity = Vector3.zero;
			ball.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
			
			// reset control script just in case
			Control c = ball.GetComponent<Control>();
			if (c != null)
			{
				c.OnRespawn();
			}
			
			// obtain list of checkpoint objects in order of distance
			GameObject[] checkpointObjects = GameObject.FindGameObjectsWithTag("Checkpoint");
			
			if (checkpointObjects.Length == 0)
			{
				return;
			}
			
			System.Collections.Generic.List<Checkpoint> checkpoints = new System.Collections.Generic.List<Checkpoint>();
			
			foreach(GameObject checkpoint in checkpointObjects)
			{
				checkpoints.Add (checkpoint.GetComponent<Checkpoint>());
			}
			
			System.Comparison<Checkpoint> comp = new System.Comparison<Checkpoint> (Checkpoint.CompareByDistance);
			checkpoints.Sort(comp);
				
			// select the checkpoint at the given position on this list
			if (cpnum > checkpoints.Count)
			{
				cpnum = checkpoints.Count;
			}
			
			Checkpoint selected = checkpoints[cpnum-1];
			
			// move the ball to the respawn point of the selected checkpoint
			ball.transform.position = selected.respawnPoint.transform.position + Vector3.up * selected.dropHeight;
			
			// set selected checkpoint as active
			selected.SetCurrentCheckpoint();
			
			Debug.Log ("Found a checkpoint, moving player there.");
			
			GameObject[] coins = GameObject.FindGameObjectsWithTag("coin");
			
			GameObject scoringSystem = GameObject.Find ("ScoreSystem");
			Scoring scoreScript = scoringSystem.GetComponent<Scoring>();
			
			int count = 0;
			
			// Coins with a Z below the chosen checkpoint's are destroyed at once and credited one
			// by one, as if collected on the way.
			foreach (GameObject coin in coins)
			{
				if (coin.transform.position.z < selected.transform.position.z)
				{
					DestroyImmediate( coin );
					scoreScript.OnCoinCollected();
					count++;
				}
			}
			
			Debug.Log ("Auto-collecting " + count + " coins...");
		}
		else
		{
			Debug.LogError("Can't find Ball object");
		}
	}
}
