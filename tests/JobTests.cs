/*
 * Runs one xunit fact per game job. Each fact starts from a fresh scene through G and drives it
 * only by frame steps, simulated touches, keys, mouse and tilt, button clicks and public members.
 * It then checks component state, scene names and the printed log. Time passes only through
 * G.Step, and the facts turn seconds into frames at 60 a second, as in failDelay * 60. Prefs,
 * Input and Console output are static and shared, so every fact begins with G.Fresh or G.Level
 * before it touches the scene.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// One test a job of ../shared/jobs.md, through the example's own scenes.
public class JobTests
{
	[Fact]
	public void Job01_GameFlowBetweenScenes()
	{
		// Start must still be loaded after 100 frames and Title after 125, so the switch to Title
		// falls between those two frame counts.
		G.Fresh("Start");
		G.Step(100);
		Assert.Equal("Start", Application.loadedLevelName);
		G.Step(25);
		Assert.Equal("Title", Application.loadedLevelName);
		var starts = new (Action go, int level)[] { (() => G.Flow.NewGame(), 1), (() => G.Flow.LoadLevel2(), 2), (() => G.Flow.LoadLevel3(), 3), (() => G.Flow.LoadLevel1(), 1) };
		foreach (var (go, level) in starts)
		{
			// Each entry point first loads the Loading scene, and one step later the numbered
			// level scene is loaded.
			go();
			Assert.Equal("Loading", Application.loadedLevelName);
			// The Loading scene's Text is fetched before the step that replaces the scene; by then
			// its label must read LOADING LEVEL and the level number.
			Text text = G.Get<Text>("Text");
			G.Step();
			Assert.Equal("LOADING LEVEL " + level, text.text);
			Assert.Equal("RLB_SCENE_" + level, Application.loadedLevelName);
		}
		G.Flow.LevelSelect();
		Assert.Equal("LevelSelect", Application.loadedLevelName);
		G.Flow.LoadTitle();
		Assert.Equal("Title", Application.loadedLevelName);
		// These three calls must leave exactly these lines at the end of the log, in this order: a
		// quit marker, then URL, then secretTrackURL.
		G.Flow.QuitApp();
		G.Flow.MoreInfo();
		G.Flow.SecretTrack();
		Assert.EndsWith("[quit]\n[url] " + G.Flow.URL + "\n[url] " + G.Flow.secretTrackURL + "\n", G.Log);
	}

	[Fact]
	public void Job02_RollByTiltWithIndicators()
	{
		G.Fresh("RLB_SCENE_1");
		// Holding this reading through the 90 frames of growing in makes it the calibrated rest,
		// so later tilts are measured against y = -0.3.
		Vector3 rest = Input.acceleration = new Vector3(0, -0.3f, -0.95f);
		G.Step(90);
		Control c = G.Ctl;
		// The forward angle stays 5 degrees inside its limit while the side angle goes 5 past
		// maxXAngle; within 30 frames the ball must pass 0.5 in both z and x.
		Input.acceleration = G.Tilt(c.maxForwardAngle - 5, c.maxXAngle + 5);
		G.Step(30);
		Assert.True(G.Ball.transform.position.z > 0.5f && G.Ball.transform.position.x > 0.5f, G.Ball.transform.position.ToString());
		// eulerAngles come back in 0 to 360, hence the +360: with maxForwardAngle 30, for example,
		// the dial reads -90 + 25 + 360 = 295.
		Assert.Equal(-90 + c.maxForwardAngle - 5 + 360, G.Child("tilt indicator", "dial").localRotation.eulerAngles.z, 0.05f);
		// The side dial shows maxXAngle + 5, negated and wrapped, so it is not clamped at
		// maxXAngle.
		Assert.Equal(360 - c.maxXAngle - 5, G.Child("tilt indicator", "dial2").localRotation.eulerAngles.z, 0.05f);
		Assert.Equal(c.minXAngle, G.Child("tilt indicator", "min x pos").localRotation.eulerAngles.z, 0.05f);
		RectTransform dot = G.Get<RectTransform>("TiltIndicator");
		// The dot moves by the raw x and by y minus the rest y, each scaled by half the
		// indicator's width.
		G.Near(new Vector3(Input.acceleration.x, Input.acceleration.y - rest.y, 0) * dot.rect.width / 2, dot.localPosition);
		Vector3 a = Input.acceleration;
		// The debug text shows y as the negated arcsine of acceleration.y in degrees and x as the
		// raw value, both in float's default formatting.
		Assert.Equal("Orientation:\ny: " + Mathf.Rad2Deg * Mathf.Asin(a.y) * -1 + "\nx: " + a.x, G.Get<Text>("devOrient").text);
	}

	[Fact]
	public void Job03_RecalibrateFromPauseMenuAndOnRespawn()
	{
		G.Level();
		Input.acceleration = G.Tilt(G.Ctl.maxForwardAngle - 5);
		// Recalibrating from the pause menu takes the current acceleration.y as the new rest, so
		// the next frame's raw tilt y is zero.
		G.Click("Pause");
		G.Click("Recalibrate");
		G.Click("Resume");
		Assert.Equal(Input.acceleration.y, G.Ctl.tiltRestingAngle);
		G.Step();
		Assert.Equal(0, G.Ctl.inputRawTilt.y, 0.0001f);
		// A new reading held through a lost life is taken as the rest at respawn: after failDelay
		// seconds plus 2 frames the rest is -0.5.
		Input.acceleration = new Vector3(0, -0.5f, -0.8f);
		G.Flow.OnLoseLife();
		G.Step((int)(G.Flow.failDelay * 60) + 2);
		Assert.Equal(-0.5f, G.Ctl.tiltRestingAngle);
	}

	[Fact]
	public void Job04_RollByKeysCameraRelative()
	{
		G.Level();
		GameObject cam = G.Find("Main Camera");
		// With the camera controller off and the camera yawed 90 degrees, camera forward is +x and
		// camera right is -z; Up arrow must roll toward +x.
		cam.GetComponent<CameraController>().enabled = false;
		cam.transform.rotation = Quaternion.Euler(new Vector3(0, 90, 0));
		G.Key(KeyCode.UpArrow, 20);
		Assert.True(G.Ctl.keyboard);
		Assert.True(G.Rb.velocity.x > 1 && Math.Abs(G.Rb.velocity.z) < 0.01f, G.Rb.velocity.ToString());
		G.Step();
		G.Rb.velocity = Vector3.zero;
		for (int i = 0; i < 20; i++)
		{
			// A right input of (1, 0), given through AddKeyInput once a frame for 20 frames, must
			// roll the ball toward -z.
			G.Ctl.AddKeyInput(new Vector2(1, 0));
			G.Step();
		}
		Assert.True(G.Rb.velocity.z < -1 && Math.Abs(G.Rb.velocity.x) < 0.01f, G.Rb.velocity.ToString());

		// On a desktop player keyboard mode is on and tilt has no effect: a strong forward tilt
		// leaves the z velocity at zero.
		G.Level(RuntimePlatform.WindowsPlayer);
		Input.acceleration = G.Tilt(G.Ctl.maxForwardAngle - 5);
		G.Step(20);
		Assert.True(G.Ctl.keyboard);
		Assert.Equal(0, G.Rb.velocity.z, 0.001f);
	}

	[Fact]
	public void Job05_RollByOnScreenStick()
	{
		G.Level();
		G.Get<TouchInput>("ControlStick").visible = true;
		// tilt is off while the stick shows
		Input.acceleration = G.Tilt(G.Ctl.maxForwardAngle - 5);
		G.Step(30);
		Assert.Equal(0, G.Rb.velocity.z, 0.001f);
		Input.acceleration = Vector3.zero;
		RectTransform image = (RectTransform)G.Child("ControlStick", "Image");
		Vector2 at = image.position;
		float half = image.rect.width / 2;
		// Finger 1 touches elsewhere first, so the stick has to follow finger 2, which began on
		// it, and not the first touch.
		G.Touch(new Vector2(1000, 400), TouchPhase.Began, 1);
		G.Touch(at, TouchPhase.Began, 2);
		G.Step();
		Assert.True(image.gameObject.activeSelf);
		// A drag of a quarter of the image width is half its radius, giving raw stick (0.5, 0),
		// because the offset is divided by half the width.
		G.Touch(at + new Vector2(half / 2, 0), TouchPhase.Moved, 2);
		G.Step(30);
		Assert.Equal(new Vector2(0.5f, 0), G.Ctl.inputRawTouchStick);
		Assert.True(G.Rb.velocity.x > 0.3f, G.Rb.velocity.ToString());
		// another finger lifting leaves the stick with its own
		G.Touch(new Vector2(1000, 400), TouchPhase.Ended, 1);
		G.Step(2);
		Assert.Equal(new Vector2(0.5f, 0), G.Ctl.inputRawTouchStick);
		G.Touch(at, TouchPhase.Ended, 2);
		G.Step();

		// On a desktop platform the left mouse button drives the same stick; a quarter of the
		// radius upward gives (0, 0.25).
		Application.platform = RuntimePlatform.LinuxPlayer;
		G.Mouse(at, true);
		G.Step();
		G.Mouse(at + new Vector2(0, half / 4), true);
		G.Step();
		Assert.Equal(new Vector2(0, 0.25f), G.Ctl.inputRawTouchStick);
	}

	[Fact]
	public void Job06_BrakeBySpaceOrOnScreenButton()
	{
		G.Level();
		Transform image = G.Child("Brake", "Image");
		Vector2 at = image.position;
		// coast is the z speed after 3 free frames from 5; braking with Space for the same 3
		// frames must end at least 1 lower.
		var speed = new Vector3(0, 0, 5);
		G.Rb.velocity = speed;
		G.Step(3);
		float coast = G.Rb.velocity.z;
		G.Rb.velocity = speed;
		G.Key(KeyCode.Space, 3);
		Assert.True(G.Rb.velocity.z < coast - 1, "space " + G.Rb.velocity);

		G.Rb.velocity = speed;
		// Same check by touch, again with an unrelated finger 1 down first; the brake image stays
		// at scale 2 while its own finger holds, even after finger 1 lifts.
		G.Touch(new Vector2(1000, 400), TouchPhase.Began, 1);
		G.Touch(at, TouchPhase.Began, 2);
		G.Step(3);
		Assert.True(G.Rb.velocity.z < coast - 1, "touch " + G.Rb.velocity);
		G.Touch(new Vector2(1000, 400), TouchPhase.Ended, 1);
		G.Step(5);
		Assert.Equal(2, image.localScale.x);
		G.Touch(at, TouchPhase.Ended, 2);
		G.Step(2);
		Assert.Equal(1, image.localScale.x);

		// On a desktop platform the left mouse button held over the image brakes and scales it in
		// the same way.
		Application.platform = RuntimePlatform.LinuxPlayer;
		G.Rb.velocity = speed;
		G.Mouse(at, true);
		G.Step(3);
		Assert.True(G.Rb.velocity.z < coast - 1, "mouse " + G.Rb.velocity);
		Assert.Equal(2, image.localScale.x);
		G.Mouse(at, false);
		G.Step(2);
		Assert.Equal(1, image.localScale.x);
	}

	[Fact]
	public void Job07_JumpBySwipeDown()
	{
		G.Level();
		Vector3 start = G.Ball.transform.position;
		// A swipe from (640, 500) that ends a quarter of the screen height lower must, within 10
		// frames, raise the ball by more than 0.15 and move it forward by more than 0.02.
		G.Touch(new Vector2(640, 500), TouchPhase.Began);
		G.Step();
		G.Touch(new Vector2(640, 500 - 0.25f * Screen.height), TouchPhase.Ended);
		G.Step(10);
		Vector3 p = G.Ball.transform.position;
		Assert.True(p.y > start.y + 0.15f && p.z > start.z + 0.02f, p.ToString());

		// two fingers go down, the other one lifts first: the swipe still jumps
		G.Step(60);
		G.Touch(new Vector2(640, 500), TouchPhase.Began);
		G.Touch(new Vector2(100, 100), TouchPhase.Began, 1);
		G.Step();
		G.Touch(new Vector2(100, 100), TouchPhase.Ended, 1);
		G.Step();
		G.Touch(new Vector2(640, 500 - 0.25f * Screen.height), TouchPhase.Ended);
		G.Step(3);
		Assert.True(G.Rb.velocity.y > 1, G.Rb.velocity.ToString());
	}

	[Fact]
	public void Job08_TuningSlidersSavedAndRestored()
	{
		G.Level();
		Control c = G.Ctl;
		// The options panel holds 14 rows, and each label is the setting name followed by its
		// value in parentheses.
		Assert.Equal(14, G.Find("SliderPanel").transform.childCount);
		Assert.Equal("Top speed (" + c.maxSpeed + ")", G.Label("Top speed"));
		Assert.Equal(c.maxSpeed, G.Bar("Top speed").value);
		float tilt = c.tiltStrength;
		// Setting the bar updates Control.maxSpeed, the maxSpeed pref and the label immediately,
		// with no frame step.
		G.Bar("Top speed").value = 12;
		Assert.Equal(12, c.maxSpeed);
		Assert.Equal(12, PlayerPrefs.GetFloat("maxSpeed"));
		Assert.Equal("Top speed (12)", G.Label("Top speed"));
		// After the reload G.Ctl is read again, since the old Control belonged to the unloaded
		// scene; the saved speed returns and an untouched setting keeps its default.
		Application.LoadLevel("RLB_SCENE_1");
		G.Step();
		Assert.Equal(12, G.Ctl.maxSpeed);
		Assert.Equal(12, G.Bar("Top speed").value);
		Assert.Equal(tilt, G.Ctl.tiltStrength);
	}

	[Fact]
	public void Job09_CameraPosesAndSpline()
	{
		G.Level(RuntimePlatform.WindowsPlayer);
		CameraController cc = G.Get<CameraController>("Main Camera");
		// offset sets the ball's z velocity again on each of 60 frames, then returns the camera's
		// position relative to the ball.
		Func<float, Vector3> offset = speed =>
		{
			for (int i = 0; i < 60; i++) G.Push(new Vector3(0, 0, speed));
			return cc.transform.position - G.Ball.transform.position;
		};
		G.Near(cc.restPosition, offset(0));
		Assert.Equal(CameraController.Mode.Rest, cc.currentMode);
		// Speeds just past threshold2 in either direction select Chase or Reverse, standing still
		// selects Rest, and each mode has its own offset.
		G.Near(cc.chasePosition, offset(cc.threshold2 + 1));
		Assert.Equal(CameraController.Mode.Chase, cc.currentMode);
		G.Near(cc.reversePosition, offset(-cc.threshold2 - 1));
		Assert.Equal(CameraController.Mode.Reverse, cc.currentMode);

		Transform node = G.Find("Node 3").transform;
		// Two units past Node 3 in z, the camera's x must settle on that node's x as it follows
		// the spline.
		G.Put(new Vector3(0, 0, node.position.z + 2));
		offset(0);
		Assert.Equal(node.position.x, cc.transform.position.x, 0.05f);

		// With the ball put at an x equal to the floor collider's full width, after 90 frames the
		// camera must sit at the dropPosition offset.
		G.Put(new Vector3(G.Get<BoxCollider>("Floor").size.x, 0, 0));
		G.Step(90);
		G.Near(cc.dropPosition, cc.transform.position - G.Ball.transform.position, 0.05f);
	}

	[Fact]
	public void Job10_CheckpointBecomesCurrent()
	{
		G.Level();
		Checkpoint[] cps = G.Checkpoints();
		AudioSource music = G.Get<AudioSource>("Main Camera");
		float time = music.time;
		// Reaching the first checkpoint makes it current, plays its fanfare and shows its up
		// texture, while the next checkpoint keeps its down texture.
		G.Put(cps[0].transform.position);
		G.Step();
		Assert.True(cps[0].isCurrentCheckpoint);
		Assert.False(cps[1].isCurrentCheckpoint);
		Assert.Contains("[audio] Checkpoint plays " + cps[0].fanfare.name, G.Log);
		Assert.Same(cps[0].up, cps[0].GetComponent<MeshRenderer>().material.mainTexture);
		Assert.Same(cps[1].down, cps[1].GetComponent<MeshRenderer>().material.mainTexture);
		G.Step(30);
		// ResetMusic, called 30 frames later, returns music.time to the value read before the
		// checkpoint was reached.
		cps[0].ResetMusic();
		Assert.Equal(time, music.time);
	}

	[Fact]
	public void Job11_LoseLifeAndRespawnAtStart()
	{
		G.Level();
		Vector3 start = G.Find("Start").transform.position;
		AudioSource music = G.Get<AudioSource>("Main Camera");
		G.Put(start + new Vector3(1, 0, 10));
		Vector3 lost = G.Ball.transform.position;
		// One loss plays lose_life and lowers lives from 3 to 2.
		G.Flow.OnLoseLife();
		Assert.Contains("[audio] GameFlow plays lose_life", G.Log);
		Assert.Equal(2, G.Flow.lives);
		G.Step(40);
		// 40 frames in, the death screen is fully opaque, the music fade is 0, only the third life
		// icon is off, and the ball stays where it was lost, at zero scale.
		Image screen = G.Get<Image>("Death screen");
		Assert.True(screen.gameObject.activeSelf);
		Assert.Equal(1, screen.color.a);
		Assert.Equal(0, G.Get<PlayMusic>("Main Camera").fadevolume);
		Assert.Equal(new[] { true, true, false }, new[] { "Life 1", "Life 2", "Life 3" }.Select(n => G.Find(n).activeSelf));
		G.Near(lost, G.Ball.transform.position);
		Assert.Equal(Vector3.zero, G.Ball.transform.localScale);
		// This brings the total to failDelay seconds plus 2 frames after the loss; the ball is
		// then back at Start and the music has restarted.
		G.Step((int)(G.Flow.failDelay * 60) - 40 + 2);
		G.Near(start, G.Ball.transform.position, 0.05f);
		Assert.True(music.time < 0.1f);
		G.Step(60);
		Assert.False(screen.gameObject.activeSelf);
		Assert.Equal(1, G.Get<PlayMusic>("Main Camera").fadevolume);
		// Destroying the Extra Life pickup raises lives before any step, and its icon shows after
		// the next frame.
		UnityEngine.Object.Destroy(G.Find("Extra Life"));
		Assert.Equal(3, G.Flow.lives);
		G.Step();
		Assert.True(G.Find("Life 3").activeSelf);
		// leaving the level gives no life
		G.Level();
		GameFlow flow = G.Flow;
		flow.lives = 2;
		flow.LoadTitle();
		Assert.Equal(2, flow.lives);
	}

	[Fact]
	public void Job12_GoalWithEnoughCoinsInTimeWins()
	{
		G.Level(scene: "RLB_SCENE_2");
		SuccessFailConditions sf = G.Get<SuccessFailConditions>("ScoreSystem");
		// Collecting coinsNeeded coins through direct calls to OnCoinCollected, then touching Goal
		// on level 2, loads Win_2.
		for (int i = 0; i < sf.coinsNeeded; i++) G.Get<Scoring>("ScoreSystem").OnCoinCollected();
		G.Step();
		G.Put(G.Find("Goal").transform.position);
		G.Step();
		Assert.Equal("Win_2", Application.loadedLevelName);
	}

	[Fact]
	public void Job13_FailScreenShowsReasonAndTriesAgain()
	{
		// Each code stored in the Fail pref selects one text; codes 1 and 2 show JudgeJulesUI and
		// code 0 shows The arse.
		var reasons = new (int code, Func<Fail, string> text, bool judge)[] { (0, f => f.didNotEvenReachGoal, false), (1, f => f.notEnoughCoins, true), (2, f => f.notFastEnough, true) };
		foreach (var (code, text, judge) in reasons)
		{
			G.Fresh("FAIL");
			PlayerPrefs.SetInt("Fail", code);
			G.Step();
			string shown = G.Get<Text>("FailText").text;
			// The stored texts contain a backslash-n pair, which must appear on screen as a real
			// line break.
			Assert.Equal(text(G.Get<Fail>("Fail")).Replace("\\n", "\n"), shown);
			Assert.Contains("\n", shown);
			Assert.Equal(judge, G.Find("JudgeJulesUI").activeSelf);
			Assert.Equal(!judge, G.Find("The arse").activeSelf);
		}
		// TryAgain loads the level whose number is in the Level pref, here 3.
		PlayerPrefs.SetInt("Level", 3);
		G.Get<Fail>("Fail").TryAgain();
		G.Step();
		Assert.Equal("RLB_SCENE_3", Application.loadedLevelName);
	}

	[Fact]
	public void Job14_PauseMenuMusicAndQuit()
	{
		G.Level();
		AudioSource music = G.Get<AudioSource>("Main Camera");
		// Pausing sets timeScale to 0, but G.Step still runs frames, so within 20 of them the
		// music fades to 0 and pauses.
		G.Click("Pause");
		Assert.True(G.Flow.paused);
		Assert.Equal(0, Time.timeScale);
		Assert.True(G.Find("PauseMenu").activeSelf);
		G.Step(20);
		Assert.Equal(0, music.volume);
		Assert.False(music.isPlaying);
		Assert.Contains("[audio] Main Camera paused", G.Log);
		// One frame of Escape resumes the game: timeScale back to 1, the menu hidden, the music
		// playing, and full volume 20 frames later.
		G.Key(KeyCode.Escape, 1);
		Assert.Equal(1, Time.timeScale);
		Assert.False(G.Find("PauseMenu").activeSelf);
		Assert.True(music.isPlaying);
		G.Step(20);
		Assert.Equal(1, music.volume);
		// The music slider saves the musicVol pref and sets the volume within a frame, and a
		// reload restores both.
		G.Get<Slider>("MusicVolume").value = 0.4f;
		G.Step();
		Assert.Equal(0.4f, PlayerPrefs.GetFloat("musicVol"));
		Assert.Equal(0.4f, music.volume, 0.0001f);
		Application.LoadLevel("RLB_SCENE_1");
		G.Step(2);
		Assert.Equal(0.4f, G.Get<Slider>("MusicVolume").value);
		Assert.Equal(0.4f, G.Get<AudioSource>("Main Camera").volume, 0.0001f);
		// Quit only opens a confirm menu; No closes it and Yes loads Title.
		G.Click("Quit");
		Assert.True(G.Find("ConfirmMenu").activeSelf);
		G.Click("QuitConfirmNo");
		Assert.False(G.Find("ConfirmMenu").activeSelf);
		G.Click("Quit");
		G.Click("QuitConfirmYes");
		Assert.Equal("Title", Application.loadedLevelName);
	}

	[Fact]
	public void Job15_CheckpointWarpAndCheatSkipCollectCoins()
	{
		G.Fresh("RLB_SCENE_1");
		// Set before the first frame, the starting checkpoint places the ball at the first
		// checkpoint's drop point, counts coins with lower z as collected and leaves the
		// Checkpoint pref at 0.
		G.Flow.SetStartingCheckpoint("1");
		Checkpoint[] cps = G.Checkpoints();
		// before[i] counts the coin-tagged objects whose z is less than that of checkpoint i.
		int[] before = cps.Select(cp => GameObject.FindGameObjectsWithTag("coin").Count(c => c.transform.position.z < cp.transform.position.z)).ToArray();
		Scoring score = G.Get<Scoring>("ScoreSystem");
		G.Step();
		G.Near(G.SpawnOf(cps[0]), G.Ball.transform.position);
		Assert.True(cps[0].isCurrentCheckpoint);
		Assert.Equal(before[0], score.coins);
		Assert.Equal(before[0] * score.moneyPerCoin, score.money);
		Assert.Equal(0, PlayerPrefs.GetInt("Checkpoint"));
		G.Step(120);
		// Without the cheat pref, C does not move the ball; with cheat set to 1 it warps to the
		// next checkpoint, makes it current and removes and counts every coin before it.
		G.Key(KeyCode.C, 1);
		Assert.Equal(G.SpawnOf(cps[0]).z, G.Ball.transform.position.z, 0.05f);
		PlayerPrefs.SetInt("cheat", 1);
		G.Key(KeyCode.C, 1);
		G.Near(G.SpawnOf(cps[1]), G.Ball.transform.position);
		Assert.True(cps[1].isCurrentCheckpoint);
		Assert.Equal(before[1], score.coins);
		Assert.DoesNotContain(GameObject.FindGameObjectsWithTag("coin"), c => c.transform.position.z < cps[1].transform.position.z);
	}

	[Fact]
	public void Job16_BonusItemPaysBankerBonus()
	{
		G.Level();
		// Destroying the Banker Bonus object adds a Bonus Notice clone under Notifications and
		// sets bankerBonus to 1200, shown in the score text with no step.
		UnityEngine.Object.Destroy(G.Find("Banker Bonus"));
		Assert.NotNull(G.Child("Notifications", "Bonus Notice(Clone)"));
		Assert.Equal(1200, G.Get<Scoring>("ScoreSystem").bankerBonus);
		Assert.Equal("1200", G.Get<Text>("ScoreSystem").text);
	}

	[Fact]
	public void Job17_CoinSounds()
	{
		G.Level();
		CollectSounds sounds = G.Ball.GetComponent<CollectSounds>();
		// Each collectible name must leave its own clip as the last log line; an object such as
		// Wall logs nothing.
		foreach (var (item, clip) in new[] { ("Coin", sounds.coin), ("BonusCoin", sounds.bonusCoin), ("Champagne", sounds.champagne) })
		{
			sounds.CoinCollect(G.Find(item));
			Assert.EndsWith("[audio] Ball plays " + clip.name + "\n", G.Log);
		}
		int length = G.Log.Length;
		sounds.CoinCollect(G.Find("Wall"));
		Assert.Equal(length, G.Log.Length);
	}

	[Fact]
	public void Job18_MusicPlaysAtVolumeTimesDeathAndPauseFades()
	{
		G.Fresh("RLB_SCENE_1");
		AudioSource music = G.Get<AudioSource>("Main Camera");
		// The first frame must turn loop back on, start the clip and set volume 1.
		music.loop = false;
		G.Step();
		Assert.Contains("[audio] Main Camera plays " + music.clip.name, G.Log);
		Assert.True(music.loop && music.isPlaying);
		Assert.Equal(1, music.volume);
		PlayMusic play = G.Get<PlayMusic>("Main Camera");
		// The music volume is the product of the three factors: 0.5 × 0.4 × 0.25 = 0.05.
		play.volume = 0.5f;
		play.fadevolume = 0.4f;
		G.Flow.musicVolume = 0.25f;
		G.Step();
		Assert.Equal(0.05f, music.volume, 0.0001f);
	}

	[Fact]
	public void Job19_JawSnapsWhenBallNearThenOpensAndSnapsAgain()
	{
		G.Level();
		JawClose jaw = G.Get<JawClose>("Jaw");
		float top = jaw.transform.position.y, bottom = G.Find("jaw target").transform.position.y, low = top;
		Assert.False(jaw.started);
		// Half of jaw.distance in front of the jaw in z is close enough to start it and play its
		// close sound once.
		G.Put(jaw.transform.position - new Vector3(0, 0, jaw.distance / 2));
		G.Step();
		Assert.True(jaw.started);
		Func<int> snaps = () => G.Log.Split("[audio] Jaw plays " + jaw.onCloseStart.name).Length - 1;
		Assert.Equal(1, snaps());
		// While the ball stays near, the jaw gets within 0.15 of jaw target and its close sound
		// plays a second time within 200 frames.
		for (int i = 0; i < 200; i++)
		{
			G.Step();
			low = Math.Min(low, jaw.transform.position.y);
		}
		Assert.Equal(bottom, low, 0.15f);
		Assert.Equal(2, snaps());
		// Once the ball moves away the jaw stops, returns to its top height and plays no further
		// snap.
		G.Put(Vector3.zero);
		G.Step(200);
		Assert.False(jaw.started);
		Assert.Equal(top, jaw.transform.position.y, 0.15f);
		Assert.Equal(2, snaps());
	}

	[Fact]
	public void Job20_DragonAmbushPatrolDiveAndSprites()
	{
		G.Fresh("RLB_SCENE_1");
		DragonAI dragon = G.Get<DragonAI>("Dragon");
		Transform sprite = G.Child("Dragon", "Dragon Sprite");
		Vector3 home = sprite.localPosition;
		// After 130 frames the dragon is waiting in ambush, its sprite at appearFromPosition and
		// showing idle2.
		G.Step(130);
		Assert.Equal(DragonAI.State.WaitingInAmbush, dragon.currentState);
		G.Near(dragon.appearFromPosition, sprite.localPosition);
		Assert.Same(dragon.idle2, sprite.GetComponent<SpriteRenderer>().sprite);
		// With the ball inside appearTriggerDistance, after appearTime seconds plus 5 frames the
		// dragon patrols, back at its home y and z but off its home x.
		G.Put(dragon.transform.position - new Vector3(0, 0, dragon.appearTriggerDistance - 2));
		G.Step((int)(dragon.appearTime * 60) + 5);
		Assert.Equal(DragonAI.State.Patrol, dragon.currentState);
		Assert.Equal(home.y, sprite.localPosition.y, 0.01f);
		Assert.Equal(home.z, sprite.localPosition.z, 0.01f);
		Assert.NotEqual(home.x, sprite.localPosition.x);
		Sprite shown = sprite.GetComponent<SpriteRenderer>().sprite;
		// A ball one unit above the dragon starts the attack on the next frame, with the attack
		// sound and a different sprite.
		Vector3 ball = dragon.transform.position + Vector3.up;
		G.Ball.transform.position = ball;
		G.Step();
		Assert.Equal(DragonAI.State.Attack, dragon.currentState);
		Assert.Contains("[audio] Dragon plays " + dragon.attackSound.name, G.Log);
		Assert.NotSame(shown, sprite.GetComponent<SpriteRenderer>().sprite);
		// Just before totalDiveTime ends, the sprite is within 0.3 of the ball's x and z at the
		// Target child's height; 5 frames later the dragon patrols again.
		G.Step((int)(dragon.totalDiveTime * 60) - 2);
		G.Near(new Vector3(ball.x, G.Child("Dragon", "Target").position.y, ball.z), sprite.position, 0.3f);
		G.Step(5);
		Assert.Equal(DragonAI.State.Patrol, dragon.currentState);
	}

	[Fact]
	public void Job21_SceneryReactsToBall()
	{
		G.Level();
		Animator totem = G.Get<Animator>("Totem"), banner = G.Get<Animator>("Banner");
		AudioSource water = G.Get<AudioSource>("Waterfall");
		Assert.False(totem.enabled || banner.enabled);
		Assert.Equal(1, water.volume);

		EyesFollowPlayer eyes = G.Get<EyesFollowPlayer>("Eyes");
		Vector3 e = eyes.transform.position;
		// The ball sits halfway between the eyes' min and max distances, toward +x and -z; the
		// pupils go to minus half of movementScale in x and z, with z also shifted by the ball's
		// height gap from playerExpectedY times scale.y.
		G.Put(new Vector3(e.x + (eyes.playerDistanceMinX + eyes.playerDistanceMaxX) / 2, 0, e.z - (eyes.playerDistanceMinZ + eyes.playerDistanceMaxZ) / 2));
		G.Step();
		Vector3 scale = eyes.movementScale;
		Vector3 pupils = new Vector3(-scale.x / 2, 0, -scale.z / 2 + (eyes.playerExpectedY - G.Ball.transform.position.y) * scale.y);
		G.Near(pupils, G.Child("Eyes", "Pupils").localPosition, 0.001f);
		G.Near(G.Ball.transform.position + G.Get<FollowBall>("Chap").offset, G.Find("Chap").transform.position, 0.001f);

		// The totem's spot enables only its own animator; the tripwire enables the banner.
		G.Put(totem.transform.position);
		G.Step();
		Assert.True(totem.enabled && !banner.enabled);
		G.Put(G.Find("Tripwire").transform.position);
		G.Step();
		Assert.True(totem.enabled && banner.enabled);
		// Five units from the waterfall in z, its volume follows the rolloff curve at 5 and falls
		// below 1.
		G.Put(water.transform.position + new Vector3(0, 0, 5));
		G.Step();
		Assert.Equal(G.Get<BeQuietIfBehindCamera>("Waterfall").volumeRolloffByDistance.Evaluate(5), water.volume, 0.01f);
		Assert.True(water.volume < 1);

		// The Tilt Gimbal's up vector turns to the opposite of the normalized acceleration.
		Input.acceleration = new Vector3(0.3f, -0.5f, -0.8f);
		G.Step();
		G.Near(-Input.acceleration.normalized, G.Find("Tilt Gimbal").transform.up);
	}

	[Fact]
	public void Job22_PlatformVariants()
	{
		// On WebGL the brake and debug text are hidden, the pause image is disabled and keyboard
		// mode is on.
		G.Level(RuntimePlatform.WebGLPlayer);
		Assert.False(G.Find("Brake").activeSelf);
		Assert.False(G.Get<Image>("Pause").enabled);
		Assert.True(G.Ctl.keyboard);
		Assert.False(G.Find("Debug Text").activeSelf);

		G.Fresh("RLB_SCENE_1");
		// isDebugBuild is set after Fresh but before the first frame; an Android debug build then
		// shows the brake, pause and debug text and keeps the Ball's FSM enabled.
		Debug.isDebugBuild = true;
		G.Step();
		Assert.True(G.Find("Brake").activeSelf && G.Get<Image>("Pause").enabled && G.Find("Debug Text").activeSelf);
		Assert.True(G.Get<PlayMakerFSM>("Ball").enabled);

		// In the editor the Ball's FSM is disabled, and 10 frames of Up arrow must exceed 1.5 ×
		// keyboardBaseMultiplier × 10 / 60 in z, for example 1.5 with a multiplier of 6.
		G.Level(RuntimePlatform.WindowsEditor);
		Assert.False(G.Get<PlayMakerFSM>("Ball").enabled);
		G.Key(KeyCode.UpArrow, 10);
		Assert.True(G.Rb.velocity.z > 1.5f * G.Ctl.keyboardBaseMultiplier * 10 / 60, G.Rb.velocity.ToString());
	}
}
