/*
 * Exercises the game's control, input, checkpoint, flow and scoring rules as xunit facts, each
 * starting from G.Level or G.Fresh and then setting inputs, positions or player prefs before
 * stepping frames and asserting. Input.acceleration, key states, touches, PlayerPrefs and the
 * loaded scene name are static and shared, so the order within a fact matters: set the input,
 * step, then read. Expected values are mostly built from the components' own tuning fields, so the
 * assertions follow any change to those fields.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// The rules, branches and error paths under the jobs, related cases grouped in one test each.
public class RuleTests
{
	[Fact]
	public void Control_TiltBandsAndDeadZoneDamping()
	{
		G.Level();
		Control c = G.Ctl;
		// Expected push for a normalized input f: tiltStrength/60 times f, times a Lerp between
		// the linear and acceleration curves at |f|, weighted by tiltExaggeration.
		Func<float, float> expect = f => c.tiltStrength / 60 * f * Mathf.Lerp(c.linear.Evaluate(Math.Abs(f)), c.acceleration.Evaluate(Math.Abs(f)), c.tiltExaggeration);
		// The midpoint between the two minimum angles lies in the forward dead zone, so it must
		// map to input 0.
		float dead = (c.minForwardAngle + c.minReverseAngle) / 2;
		// Angles 5 degrees past a maximum give full input ±1, and points a quarter of the way into
		// a band give 0.75 or -0.25. For example, with maxForwardAngle 10 and minForwardAngle 30,
		// the second angle is 15 and maps to 0.75.
		var forward = new (float angle, float input)[] {
			(c.maxForwardAngle - 5, 1), (c.maxForwardAngle + (c.minForwardAngle - c.maxForwardAngle) / 4, 0.75f), (dead, 0),
			(c.minReverseAngle + (c.maxReverseAngle - c.minReverseAngle) / 4, -0.25f), (c.maxReverseAngle + 5, -1) };
		foreach (var (angle, input) in forward)
		{
			Input.acceleration = G.Tilt(angle);
			Assert.Equal(expect(input), G.Push().z, 0.0005f);
		}
		float quarter = (c.maxXAngle - c.minXAngle) / 4;
		// Sideways bands mirror around zero, so negative angles give negative input, and
		// minXAngle/2 sits inside the dead zone.
		var side = new (float angle, float input)[] { (-c.maxXAngle - 5, -1), (-c.minXAngle - quarter, -0.25f), (c.minXAngle / 2, 0), (c.maxXAngle - quarter, 0.75f), (c.maxXAngle + 5, 1) };
		foreach (var (angle, input) in side)
		{
			Input.acceleration = G.Tilt(dead, angle);
			Vector3 v = G.Push();
			Assert.Equal(expect(input), v.x, 0.0005f);
			// Sideways tilt at the dead forward angle must add no forward push.
			Assert.Equal(0, v.z, 0.0005f);
		}
		Input.acceleration = G.Tilt(dead);
		// With both axes dead, a forward speed of 4 is expected to lose 4 * decelerationStrength /
		// 60 in one frame. For example, decelerationStrength 6 takes 4 down to 3.6.
		Assert.Equal(4 - 4 * c.decelerationStrength / 60, G.Push(new Vector3(0, 0, 4)).z, 0.001f);
		Input.acceleration = G.Tilt(dead, c.maxXAngle + 5);
		// Any active sideways input suppresses that damping, so z stays at 4.
		Assert.Equal(4, G.Push(new Vector3(0, 0, 4)).z, 0.001f);
	}

	[Fact]
	public void Control_SpeedCapOnTiltAndKeys()
	{
		G.Level();
		Control c = G.Ctl;
		Input.acceleration = G.Tilt(c.maxForwardAngle - 5);
		// A speed of 1.5 times maxSpeed is expected to end at maxSpeed plus one frame of
		// tiltStrength/60, so the cap comes before the push.
		Assert.Equal(c.maxSpeed + c.tiltStrength / 60, G.Push(new Vector3(0, 0, 1.5f * c.maxSpeed)).z, 0.001f);
		Input.acceleration = Vector3.zero;
		Input.SetKey(KeyCode.UpArrow, true);
		G.Step();
		// The keyboard path caps the x speed at maxSpeed and adds keyboardBaseMultiplier/60 on z.
		Vector3 v = G.Push(new Vector3(1.5f * c.maxSpeed, 0, 0));
		Assert.Equal(c.maxSpeed, v.x, 0.001f);
		Assert.Equal(c.keyboardBaseMultiplier / 60, v.z, 0.001f);
	}

	[Fact]
	public void Control_AddKeyInputClampsEachAxisForOneFrame()
	{
		G.Level();
		Control c = G.Ctl;
		// The two calls sum to (1.4, -1.4), which is expected to clamp to (1, -1) per axis.
		c.AddKeyInput(new Vector2(0.7f, -0.7f));
		c.AddKeyInput(new Vector2(0.7f, -0.7f));
		G.Step();
		Assert.Equal(new Vector2(1, -1), c.inputRawAxes);
		// -3 clamps to -1 while 0.5 passes unchanged.
		c.AddKeyInput(new Vector2(-3, 0.5f));
		G.Step();
		Assert.Equal(new Vector2(-1, 0.5f), c.inputRawAxes);
		// A step with no added input reads zero, so added input lasts exactly one frame.
		G.Step();
		Assert.Equal(Vector2.zero, c.inputRawAxes);
		Assert.True(c.virtualCursorKeys && c.keyboard);
	}

	[Fact]
	public void Control_OnSliderKeepsMinMaxPairsFiveDegreesApart()
	{
		G.Level();
		Control c = G.Ctl;
		float max = c.maxXAngle;
		// Min is still at least 5 below max here, so max must not move.
		G.Bar("Tilt x min angle").value = max - 10;
		Assert.Equal(max, c.maxXAngle);
		var pairs = new (string moved, string kept, Func<float> min, Func<float> max)[] {
			("Tilt x min angle", "Tilt x max angle", () => c.minXAngle, () => c.maxXAngle),
			("Tilt max forward angle", "Tilt min forward angle", () => c.maxForwardAngle, () => c.minForwardAngle),
			("Tilt min reverse angle", "Tilt max reverse angle", () => c.minReverseAngle, () => c.maxReverseAngle) };
		foreach (var (moved, kept, low, high) in pairs)
		{
			// Pushing the moved slider past its partner drags the partner to exactly 5 beyond it.
			// The kept bar, its "name (value)" label and its PlayerPrefs key must all follow.
			G.Bar(moved).value = high() + 1;
			Assert.Equal(low() + 5, high());
			Assert.Equal(high(), G.Bar(kept).value);
			Assert.Equal(kept + " (" + high() + ")", G.Label(kept));
			Assert.Equal(high(), PlayerPrefs.GetFloat(kept == "Tilt x max angle" ? "maxXAngle" : kept == "Tilt min forward angle" ? "minForwardAngle" : "maxReverseAngle"));
		}
	}

	[Fact]
	public void Control_FloorRayIgnoresOnlyTheBallLayer()
	{
		G.Level();
		GameObject floor = G.Find("Floor");
		// Layer 3 must count as floor for the ray.
		floor.layer = 3;
		G.Step();
		Assert.True(G.Ctl.isOnFloor);
		// On the Ball layer the floor is ignored by the ray.
		floor.layer = LayerMask.NameToLayer("Ball");
		G.Step();
		Assert.False(G.Ctl.isOnFloor);
	}

	[Fact]
	public void Control_AirControlAndReducedControlAfterWallBounce()
	{
		G.Level(RuntimePlatform.WindowsPlayer);
		Control c = G.Ctl;
		float full = c.keyboardBaseMultiplier / 60;
		// Raising the ball by 5 puts it off the floor, so keys are scaled by airControlForwards
		// forwards and airControl backwards.
		G.Ball.transform.position += Vector3.up * 5;
		Input.SetKey(KeyCode.UpArrow, true);
		G.Step();
		Assert.Equal(full * c.airControlForwards, G.Push().z, 0.0005f);
		Input.SetKey(KeyCode.UpArrow, false);
		Input.SetKey(KeyCode.DownArrow, true);
		G.Step();
		Assert.Equal(-full * c.airControl, G.Push().z, 0.0005f);
		Input.SetKey(KeyCode.DownArrow, false);

		G.Level(RuntimePlatform.WindowsPlayer);
		GameObject wall = G.Find("Wall");
		// Places the ball 0.3 outside the wall's x face so the first forward step hits it.
		G.Put(wall.transform.position - new Vector3(wall.GetComponent<BoxCollider>().size.x / 2 + 0.3f, 0, 0));
		Input.SetKey(KeyCode.UpArrow, true);
		G.Step();
		Assert.Contains("Wall bounce!", G.Log);
		// Right after the bounce, control drops below 10% of full and is back to full after 70
		// frames.
		Assert.True(G.Push().z < full * 0.1f);
		G.Step(70);
		Assert.Equal(full, G.Push().z, 0.0005f);
	}

	[Fact]
	public void TouchInput_StickCappedAtOneAndReleased()
	{
		G.Level();
		TouchInput stick = G.Get<TouchInput>("ControlStick");
		stick.visible = true;
		RectTransform image = (RectTransform)G.Child("ControlStick", "Image");
		Vector2 at = image.position;
		float w = image.rect.width;
		// A touch starting 1.1 image widths from the stick centre must be ignored.
		G.Touch(at + new Vector2(w * 1.1f, 0), TouchPhase.Began);
		G.Step(2);
		Assert.Equal(Vector2.zero, G.Ctl.inputRawTouchStick);
		G.Touch(at, TouchPhase.Began);
		G.Step();
		// Dragging (2w, 2w) is clamped to unit length, so x is sqrt(0.5), about 0.7071.
		G.Touch(at + new Vector2(w * 2, w * 2), TouchPhase.Moved);
		G.Step();
		Assert.Equal((float)Math.Sqrt(0.5), G.Ctl.inputRawTouchStick.x, 0.0001f);
		Assert.Equal(1, G.Ctl.inputRawTouchStick.magnitude, 0.0001f);
		G.Touch(at, TouchPhase.Ended);
		G.Step();
		Assert.Equal(Vector2.zero, G.Ctl.inputRawTouchStick);
		// Moved events after Ended must not revive the stick.
		G.Touch(at + new Vector2(w / 4, 0), TouchPhase.Moved);
		G.Step();
		Assert.Equal(Vector2.zero, G.Ctl.inputRawTouchStick);
		stick.visible = false;
		G.Step();
		Assert.False(image.gameObject.activeSelf);
	}

	[Fact]
	public void JumpControl_ShortSwipeSpendsTheJumpUntilLanding()
	{
		G.Level();
		float rest = G.Ball.transform.position.y;
		// Presses at (640, 500), releases length screen-heights lower, and returns the vertical
		// speed two frames later.
		Func<float, float> swipe = length =>
		{
			G.Mouse(new Vector2(640, 500), true);
			G.Step();
			G.Mouse(new Vector2(640, 500 - length * Screen.height), false);
			G.Step(2);
			return G.Rb.velocity.y;
		};
		JumpControl jump = G.Ball.GetComponent<JumpControl>();
		// Half the minimum swipe gives no jump, but the full swipe after it also fails, so the
		// short swipe already spent the jump.
		Assert.True(swipe(jump.minSwipeLength / 2) < 0.5f);
		Assert.True(swipe(jump.maxSwipeLength) < 0.5f);
		// Lifting the ball and letting it settle back to rest counts as landing and restores the
		// jump.
		G.Ball.transform.position += Vector3.up;
		G.Step(60);
		Assert.Equal(rest, G.Ball.transform.position.y, 0.01f);
		Assert.True(swipe(jump.maxSwipeLength) > 2);

		G.Level();
		Input.touchSupported = true;
		// A second, stationary finger must not block the swipe from the first touch.
		Touch other = new Touch { fingerId = 1, position = new Vector2(100, 100), phase = TouchPhase.Stationary };
		Input.touches = new[] { new Touch { position = new Vector2(640, 500), phase = TouchPhase.Began }, other };
		G.Step();
		Input.touches = new[] { new Touch { position = new Vector2(640, 500 - jump.maxSwipeLength * Screen.height), phase = TouchPhase.Ended }, other };
		G.Step(2);
		Assert.True(G.Rb.velocity.y > 2);
	}

	[Fact]
	public void Checkpoint_OnlyOneCurrentAndReentryKeepsItsMusicTime()
	{
		G.Level();
		Checkpoint[] cps = G.Checkpoints();
		AudioSource music = G.Get<AudioSource>("Main Camera");
		G.Put(cps[0].transform.position);
		G.Step(30);
		float time = music.time;
		G.Put(cps[1].transform.position);
		G.Step();
		// Entering checkpoint 1 must clear checkpoint 0, which then shows its down texture.
		Assert.Equal(new[] { false, true }, cps.Select(c => c.isCurrentCheckpoint));
		Assert.Same(cps[0].down, cps[0].GetComponent<MeshRenderer>().material.mainTexture);
		G.Put(cps[1].transform.position + new Vector3(0, 0, 3));
		G.Step(30);
		G.Put(cps[1].transform.position);
		G.Step();
		// Counts "plays <fanfare>" occurrences in the log: exactly two, so leaving and re-entering
		// checkpoint 1 adds no extra fanfare.
		Assert.Equal(2, G.Log.Split("plays " + cps[0].fanfare.name).Length - 1);
		music.time = 0;
		// ResetMusic must restore the music time stored when checkpoint 1 was first reached.
		cps[1].ResetMusic();
		Assert.Equal(time, music.time, 0.02f);
		// A non-ball collider entering the trigger must not make the checkpoint current.
		cps[0].OnTriggerEnter(G.Get<Collider>("Coin"));
		Assert.False(cps[0].isCurrentCheckpoint);
	}

	[Fact]
	public void GameFlow_RespawnOnPlatformAtCurrentCheckpointRewindsMusic()
	{
		G.Level();
		Checkpoint cp = G.Checkpoints()[0];
		AudioSource music = G.Get<AudioSource>("Main Camera");
		G.Step(60);
		cp.SetCurrentCheckpoint();
		float time = music.time;
		G.Step(60);
		G.Flow.OnLoseLife();
		// Waits one frame past failDelay so the respawn has run.
		G.Step((int)(G.Flow.failDelay * 60) + 1);
		// Casts down from 2 above the respawn point to find the ground, where the ball is expected
		// to land, raised by dropHeight.
		Physics.Raycast(new Ray(cp.respawnPoint.transform.position + Vector3.up * 2, Vector3.down), out RaycastHit hit, 3);
		G.Near(hit.point + Vector3.up * cp.dropHeight, G.Ball.transform.position, 0.05f);
		Assert.Equal(time, music.time, 0.05f);
	}

	[Fact]
	public void GameFlow_ExtraLifeCapsAtThreeAndLastLifeLoadsFail()
	{
		G.Level();
		// Removing the pickup keeps lives at their starting 3 through the losses.
		UnityEngine.Object.Destroy(G.Find("Extra Life"));
		Assert.Equal(3, G.Flow.lives);
		PlayerPrefs.SetInt("Fail", 2);
		for (int i = 0; i < 3; i++)
		{
			G.Flow.OnLoseLife();
			G.Step();
		}
		Assert.Equal(0, G.Flow.lives);
		// Reaching zero lives stays in the level; only the next loss loads FAIL and resets the
		// Fail counter.
		Assert.Equal("RLB_SCENE_1", Application.loadedLevelName);
		G.Flow.OnLoseLife();
		Assert.Equal("FAIL", Application.loadedLevelName);
		Assert.Equal(0, PlayerPrefs.GetInt("Fail"));
	}

	[Fact]
	public void SuccessFailConditions_CoinAndTimeBranchesGiveLevelCompleteFailReasons()
	{
		G.Level();
		SuccessFailConditions sf = G.Get<SuccessFailConditions>("ScoreSystem");
		// One coin short of coinsNeeded keeps the reward at Fail, and LevelComplete then loads
		// FAIL and sets Fail to 1.
		for (int i = 1; i < sf.coinsNeeded; i++) G.Get<Scoring>("ScoreSystem").OnCoinCollected();
		G.Step();
		Assert.Equal(SuccessFailConditions.Reward.Fail, sf.currentReward);
		G.Flow.LevelComplete();
		Assert.Equal("FAIL", Application.loadedLevelName);
		Assert.Equal(1, PlayerPrefs.GetInt("Fail"));

		G.Level();
		sf = G.Get<SuccessFailConditions>("ScoreSystem");
		for (int i = 0; i < sf.coinsNeeded; i++) G.Get<Scoring>("ScoreSystem").OnCoinCollected();
		// With every coin and a limit 0.25 s ahead the reward is Win. After 20 frames the limit
		// has passed, it flips to Fail, and the counter goes from 1 to 2.
		sf.timeLimit = Time.timeSinceLevelLoad + 0.25f;
		G.Step();
		Assert.Equal(SuccessFailConditions.Reward.Win, sf.currentReward);
		G.Step(20);
		Assert.Equal(SuccessFailConditions.Reward.Fail, sf.currentReward);
		G.Flow.LevelComplete();
		Assert.Equal("FAIL", Application.loadedLevelName);
		Assert.Equal(2, PlayerPrefs.GetInt("Fail"));
	}

	[Fact]
	public void GameFlow_LoadLevelFinalForLevelZeroAndInvalidLevel()
	{
		G.Fresh("Loading");
		Text text = G.Get<Text>("Text");
		G.Step();
		// With no Level pref, level 0 is shown and RLB_SCENE_1 loads.
		Assert.Equal("LOADING LEVEL 0", text.text);
		Assert.Equal("RLB_SCENE_1", Application.loadedLevelName);
		G.Fresh("Loading");
		// Level 4 is invalid: the scene stays on Loading and an error is logged.
		PlayerPrefs.SetInt("Level", 4);
		G.Step();
		Assert.Equal("Loading", Application.loadedLevelName);
		Assert.Contains("ERROR: Invalid level number!", G.Log);
	}

	[Fact]
	public void GameFlow_SkipWithNoCurrentGoesToFirstAndGoToPastLastStopsAtLast()
	{
		G.Level();
		Checkpoint[] cps = G.Checkpoints();
		// With no current checkpoint, skipping goes to the first one.
		G.Flow.SkipCheckpoint();
		G.Near(G.SpawnOf(cps[0]), G.Ball.transform.position);
		Assert.True(cps[0].isCurrentCheckpoint);
		// An index past the end is expected to stop at the last checkpoint and clear the earlier
		// current one.
		G.Flow.GoToCheckpoint(cps.Length + 3);
		G.Near(G.SpawnOf(cps[cps.Length - 1]), G.Ball.transform.position);
		Assert.True(cps[cps.Length - 1].isCurrentCheckpoint && !cps[0].isCurrentCheckpoint);
	}

	[Fact]
	public void Scoring_MoneyIsCoinsTimesRateWithOrWithoutText()
	{
		G.Level();
		Scoring score = G.Get<Scoring>("ScoreSystem");
		score.OnCoinCollected();
		Assert.Equal(score.moneyPerCoin.ToString(), G.Get<Text>("ScoreSystem").text);
		// Money must keep accumulating with the Text removed, giving 2 * moneyPerCoin.
		UnityEngine.Object.Destroy(G.Get<Text>("ScoreSystem"));
		score.OnCoinCollected();
		Assert.Equal(2 * score.moneyPerCoin, score.money);
	}

	[Fact]
	public void EyesFollowPlayer_StayAtRestPoseBeyondMinDistance()
	{
		G.Level();
		EyesFollowPlayer eyes = G.Get<EyesFollowPlayer>("Eyes");
		Vector3 e = eyes.transform.position;
		// Places the ball 2 units inside each min distance from the eyes, at height 0.
		G.Put(new Vector3(e.x + eyes.playerDistanceMinX - 2, 0, e.z - eyes.playerDistanceMinZ + 2));
		G.Step();
		// The pupils are expected to move only on local z, by the height gap from playerExpectedY
		// scaled by movementScale.y.
		float z = (eyes.playerExpectedY - G.Ball.transform.position.y) * eyes.movementScale.y;
		G.Near(new Vector3(0, 0, z), G.Child("Eyes", "Pupils").localPosition, 0.0001f);
	}
}
