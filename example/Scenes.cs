/*
 * Build is called with a scene name whenever a level loads, and in every scene it first makes a
 * GameFlow object with a lose_life sound and its two URL fields. It then adds what that scene
 * needs: a NextAward display for the Win_ scenes, a loading bar and text for Loading, the Fail
 * script, its messages and a canvas for FAIL, and, for the RLB_SCENE_ scenes, the whole level
 * through Level, whose returned music source Build gives to GameFlow. Level lays out the path from
 * the static arrays, builds the ball and camera rig, and then calls Hud for the canvas, passing it
 * the Control and the two inactive prefabs. Creation order matters where one script's Start relies
 * on objects made before it. Obj, Ui, Box, Pickup, Sound, Curve and the asset makers build each
 * piece.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds each scene of the game in code, in place of the Unity scene files: the objects the
/// scripts look up, by the names they use, with inspector values and blank placeholder art.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// The scene command checks names against this list. Start, Title and LevelSelect match no
	/// branch of Build, so those scenes get only the GameFlow object.
	/// </summary>
	public static readonly string[] Names = {
		"Start", "Title", "LevelSelect", "Loading", "FAIL", "Win_1", "Win_2", "Win_3",
		"RLB_SCENE_1", "RLB_SCENE_2", "RLB_SCENE_3",
	};

	// The one level layout shared by RLB_SCENE_1 to 3; the path runs along +z, its floor top at y = 0.
	static readonly float[] coinZ = { 8, 12, 16, 24, 36, 42, 48, 54, 66, 72, 78 };
	/// <summary>
	/// Each z gets a Checkpoint whose RespawnPoint child sits 0.5 up and 2 further on; for z 30
	/// that is (0, 0.5, 32), because the checkpoint has no parent.
	/// </summary>
	static readonly float[] checkpointZ = { 30, 60 };
	static readonly float goalZ = 90;
	/// <summary>
	/// World positions of Node 1 to Node 4, since their parent sits at the origin; they run at x 2
	/// from z 20 to 41, above the jaw trap at z 20.
	/// </summary>
	static readonly Vector3[] splineNodes = { new Vector3(2, 3.5f, 20), new Vector3(2, 4, 27), new Vector3(2, 4, 34), new Vector3(2, 3.5f, 41) };
	/// <summary>
	/// Every name becomes a 150 by 4 Image child at the tilt indicator's centre, so all the dials
	/// start stacked on one spot.
	/// </summary>
	static readonly string[] dialNames = {
		"min reverse", "min forward", "max reverse", "max forward", "dial", "dial2",
		"min x pos", "min x neg", "max x pos", "max x neg",
	};

	public static void Build(string name)
	{
		GameObject flowObject = Obj("GameFlow", null, 0, 0, 0);
		Sound(flowObject, "lose_life");
		GameFlow flow = flowObject.AddComponent<GameFlow>();
		flow.URL = "http://localhost/more-info";
		flow.secretTrackURL = "http://localhost/secret-track";

		// StartsWith covers Win_1, Win_2 and Win_3 alike.
		if (name.StartsWith("Win_"))
		{
			Obj("NextAward", null, 0, 0, 0).AddComponent<NextAwardDisplay>();
		}
		else if (name == "Loading")
		{
			Obj("LoadingBar", null, 0, 0, 0).AddComponent<LoadingBar>();
			Ui("Text", Obj("Canvas", null, 0, 0, 0), 640, 360, 400, 60).AddComponent<Text>();
		}
		else if (name == "FAIL")
		{
			Fail fail = Obj("Fail", null, 0, 0, 0).AddComponent<Fail>();
			// The \\n in these literals gives a backslash and an n in the string, not a line
			// break.
			fail.notEnoughCoins = "Not enough coins!\\nThe banker wants more.";
			fail.notFastEnough = "Too slow!\\nThe banker has no time for you.";
			fail.didNotEvenReachGoal = "You didn't even reach the goal!\\nTry again.";
			GameObject canvas = Obj("Canvas", null, 0, 0, 0);
			canvas.AddComponent<Canvas>();
			Ui("The arse", canvas, 400, 360, 300, 300).AddComponent<Image>();
			Ui("JudgeJulesUI", canvas, 880, 360, 300, 300).AddComponent<Image>();
			Ui("FailText", canvas, 640, 600, 600, 100).AddComponent<Text>();
		}
		else if (name.StartsWith("RLB_SCENE_"))
		{
			// The camera has only the one AudioSource made by Sound, so GameFlow's musicPlayer is
			// the same source that PlayMusic plays.
			flow.musicPlayer = Level();
		}
	}

	/// <summary>
	/// Builds the level and returns the camera's music source.
	/// </summary>
	static AudioSource Level()
	{
		// inactive holder of the prefabs
		GameObject prefabs = Obj("Prefabs", null, 0, 0, 0);
		// Deactivating the holder at once leaves every child made under it inactive in the
		// hierarchy, while Commands.Find can still reach them because it searches inactive objects
		// too.
		prefabs.SetActive(false);
		// Bar sits 20 below the row's centre and Label 20 above it; Hud hands the row to Control
		// as control.slider.
		GameObject sliderRow = Ui("Slider Row", prefabs, 0, 0, 500, 100);
		Ui("Bar", sliderRow, 0, -20, 400, 30).AddComponent<Slider>();
		Ui("Label", sliderRow, 0, 20, 400, 30).AddComponent<Text>();
		GameObject notice = Ui("Bonus Notice", prefabs, 0, 0, 300, 60);
		// The notification manager receives this object as its bonusUIPrefab in Hud.
		notice.AddComponent<Text>().text = "BANKER BONUS +1200";

		GameObject floor = Obj("Floor", null, 0, -0.5f, 50);
		floor.layer = LayerMask.NameToLayer("Platform");
		// Centred at (0, -0.5, 50) and 8 by 1 by 110, the floor spans x -4 to 4, y -1 to 0 and z
		// -5 to 105, so its top is y 0 and it reaches past the goal at z 90.
		Box(floor, Vector3.zero, new Vector3(8, 1, 110), false);

		// checkpoints first, so their Start runs before Control's checkpoint warp
		foreach (float z in checkpointZ)
		{
			GameObject checkpoint = Obj("Checkpoint", null, 0, 0, z);
			checkpoint.tag = "Checkpoint";
			Obj("RespawnPoint", checkpoint, 0, 0.5f, 2);
			checkpoint.AddComponent<AudioSource>();
			checkpoint.AddComponent<MeshRenderer>();
			Box(checkpoint, new Vector3(0, 2, 0), new Vector3(8, 3, 1), true);
			Checkpoint cp = checkpoint.AddComponent<Checkpoint>();
			cp.fanfare = Clip("checkpoint_fanfare");
			cp.up = Texture("checkpoint_up");
			cp.down = Texture("checkpoint_down");
		}

		// the rig: ball and camera side by side
		GameObject rig = Obj("Player", null, 0, 0, 0);
		// A ball of radius 0.5 centred at y 0.5 rests exactly on the floor top at y 0.
		GameObject ball = Obj("Ball", rig, 0, 0.5f, 0);
		ball.tag = "Player";
		ball.layer = LayerMask.NameToLayer("Ball");
		ball.AddComponent<SphereCollider>().radius = 0.5f;
		ball.AddComponent<Rigidbody>().mass = 1;
		ball.AddComponent<AudioSource>();
		Control control = ball.AddComponent<Control>();
		control.maxReverseAngle = 60;
		control.minReverseAngle = 50;
		control.minForwardAngle = 40;
		control.maxForwardAngle = 20;
		control.minXAngle = 5;
		control.maxXAngle = 30;
		control.decelerationStrength = 2;
		control.tiltStrength = 8;
		control.keyboardBaseMultiplier = 10;
		control.stickBaseMultiplier = 4;
		control.airControl = 0.3f;
		control.airControlForwards = 0.6f;
		control.maxSpeed = 8;
		control.tiltExaggeration = 0.5f;
		control.reduceAirControlAfterBounce = 1;
		control.linear = Curve(-1, -1, 1, 1);
		// Keys at (-1,-1), (-0.5,-0.25), (0,0), (0.5,0.25) and (1,1), so an input of one half
		// gives one quarter, the same for either sign.
		control.accelerationKeys = Curve(-1, -1, -0.5f, -0.25f, 0, 0, 0.5f, 0.25f, 1, 1);
		control.acceleration = Curve(0, 0, 0.5f, 0.25f, 1, 1);
		control.airControlAfterBounce = Curve(0, 0, 1, 1);
		ball.AddComponent<JumpControl>();
		CollectSounds sounds = ball.AddComponent<CollectSounds>();
		sounds.coin = Clip("coin");
		sounds.bonusCoin = Clip("bonus_coin");
		sounds.champagne = Clip("champagne");
		BallTiltControls tilt = ball.AddComponent<BallTiltControls>();
		// The chained assignment sets all three multipliers to 1.
		tilt.xMultiplier = tilt.yMultiplier = tilt.zMultiplier = 1;
		ball.AddComponent<DevKeyboardController>().force = 10;
		ball.AddComponent<PlayMakerFSM>().FsmName = "Ball_Motion";

		// The camera's local position equals restPosition, so it starts in the rest pose; it is
		// the ball's sibling under Player, not its child.
		GameObject cam = Obj("Main Camera", rig, 0, 3, -6);
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		CameraController cc = cam.AddComponent<CameraController>();
		cc.restPosition = new Vector3(0, 3, -6);
		cc.restTarget = new Vector3(0, 0, 2);
		cc.chasePosition = new Vector3(0, 4, -8);
		cc.chaseTarget = new Vector3(0, 0, 4);
		cc.reversePosition = new Vector3(0, 5, -4);
		cc.reverseTarget = new Vector3(0, 0, -2);
		cc.dropPosition = new Vector3(0, 8, -2);
		cc.dropTarget = new Vector3(0, -4, 2);
		cc.transition = Curve(0, 0, 1, 1);
		AudioSource music = Sound(cam, "level_music");
		music.loop = true;
		cam.AddComponent<PlayMusic>();

		Obj("Chap", null, 0, 1.5f, 0).AddComponent<FollowBall>().offset = new Vector3(0, 0.5f, 0);

		GameObject spline = Obj("Camera Spline", null, 0, 0, 0);
		for (int i = 0; i < splineNodes.Length; i++)
		{
			// The nodes are made before Spline and CameraSpline are added, so the children already
			// exist when those components arrive.
			Obj("Node " + (i + 1), spline, splineNodes[i].x, splineNodes[i].y, splineNodes[i].z);
		}
		spline.AddComponent<Spline>();
		spline.AddComponent<CameraSpline>();

		// the path: coins, checkpoints, goal, a wall at the right edge
		foreach (float z in coinZ)
		{
			// This gives 11 plain coin triggers at x 0; Hud asks for only 8 of them.
			Pickup("Coin", "coin", 0, z);
		}
		Pickup("BonusCoin", "bonuscoin", 1, 44);
		Pickup("Champagne", "champers", -1, 84);
		GameObject goal = Obj("Goal", null, 0, 0, goalZ);
		Box(goal, new Vector3(0, 2, 0), new Vector3(8, 3, 1), true);
		goal.AddComponent<Goal>();
		// The solid box spans x 4 to 5, just past the floor edge. The trigger box, centred 0.2
		// further in and 1.4 wide, spans x 3.6 to 5 and reaches 0.4 over the floor.
		GameObject wall = Obj("Wall", null, 4.5f, 1.5f, 50);
		wall.tag = "wall";
		Box(wall, Vector3.zero, new Vector3(1, 3, 100), false);
		Box(wall, new Vector3(-0.2f, 0, 0), new Vector3(1.4f, 3, 100), true);

		Obj("Banker Bonus", null, -2, 0.5f, 14).AddComponent<SpawnBonusOnDisable>();
		Obj("Extra Life", null, 2, 0.5f, 18).AddComponent<ExtraLifeOnDestroy>();

		// hazards and scenery near the path
		GameObject jawTrap = Obj("Jaw Trap", null, 0, 0, 20);
		Obj("jaw target", jawTrap, 0, 1.5f, 0);
		GameObject jaw = Obj("Jaw", jawTrap, 0, 5, 0);
		// Gravity is off, so the jaw keeps its height 5 above the trap instead of falling.
		jaw.AddComponent<Rigidbody>().useGravity = false;
		Sound(jaw, "jaw_snap");
		JawClose jawClose = jaw.AddComponent<JawClose>();
		jawClose.speed = 3;
		jawClose.onCloseStart = Clip("jaw_snap");

		GameObject dragon = Obj("Dragon", null, 0, 1, 50);
		// A radius 3 trigger at (0, 1, 50) covers z 47 to 53 across the full width of the floor.
		SphereCollider dive = dragon.AddComponent<SphereCollider>();
		dive.radius = 3;
		dive.isTrigger = true;
		dragon.AddComponent<AudioSource>();
		Obj("Target", dragon, 0, -0.5f, 0);
		SpriteRenderer dragonSprite = Obj("Dragon Sprite", dragon, 0, 4, 0).AddComponent<SpriteRenderer>();
		DragonAI ai = dragon.AddComponent<DragonAI>();
		// The chained assignment makes idle1 both the sprite the renderer starts with and the AI's
		// first idle frame.
		ai.idle1 = dragonSprite.sprite = Sprite("dragon_idle1");
		ai.idle2 = Sprite("dragon_idle2");
		ai.attack1 = Sprite("dragon_attack");
		ai.attackSound = Clip("dragon_roar");
		ai.attackMode = DragonAI.AttackMode.AttacksWhereYouWere;
		ai.totalDiveTime = 1;
		ai.appearFromPosition = new Vector3(0, 8, 10);
		ai.dropAnimation = Curve(0, 0, 1, 1);
		ai.swoopAnimation = Curve(0, 0, 1, 1);
		ai.appearAnimationX = Curve(0, 1, 1, 0);
		ai.appearAnimationY = Curve(0, 1, 1, 0);

		EyesFollowPlayer eyes = Obj("Eyes", null, -3, 2, 12).AddComponent<EyesFollowPlayer>();
		eyes.movementScale = new Vector3(0.3f, 0.1f, 0.3f);
		Obj("Pupils", eyes.gameObject, 0, 0, 0);
		GameObject totem = Obj("Totem", null, -3, 0, 40);
		totem.AddComponent<Animator>();
		totem.AddComponent<AnimatorDistanceTrigger>().distance = 6;
		GameObject banner = Obj("Banner", null, -3, 3, 58);
		banner.AddComponent<Animator>();
		// The tripwire at z 56 drives the banner's Animator at z 58 from a distance of 4.
		AnimatorSeparatedDistanceTrigger tripwire = Obj("Tripwire", null, 0, 0, 56).AddComponent<AnimatorSeparatedDistanceTrigger>();
		tripwire.targetObject = banner;
		tripwire.distance = 4;
		GameObject waterfall = Obj("Waterfall", null, 3, 0, 70);
		Sound(waterfall, "waterfall").loop = true;
		// Volume by distance falls from 1 at 0 to 0 at 10.
		waterfall.AddComponent<BeQuietIfBehindCamera>().volumeRolloffByDistance = Curve(0, 1, 10, 0);
		Obj("Tilt Gimbal", null, 0, 6, 0).AddComponent<AlignToTilt>();

		Hud(control, sliderRow, notice);
		return music;
	}

	/// <summary>
	/// The UI, in screen pixels of a 1280x720 screen; the menus are made before the Pause button
	/// that hides them.
	/// </summary>
	static void Hud(Control control, GameObject sliderRow, GameObject notice)
	{
		// MainCanvas sits at the origin, so its direct children are placed in screen pixels, while
		// deeper children are placed from their parent's centre.
		GameObject canvas = Obj("MainCanvas", null, 0, 0, 0);
		canvas.AddComponent<Canvas>();
		// The stick centre is at (160, 160). If the Image's rect width is the 120 set here,
		// TouchInput grabs on a press within 120 px, and an offset of 60 px, as at (220, 160), is
		// full deflection (1, 0).
		GameObject stick = Ui("ControlStick", canvas, 160, 160, 240, 240);
		Ui("Image", stick, 0, 0, 120, 120).AddComponent<Image>();
		stick.AddComponent<TouchInput>();

		// Text, Scoring and SuccessFailConditions share one object, because Scoring writes to its
		// own Text and SuccessFailConditions gets Scoring from the same object.
		GameObject score = Ui("ScoreSystem", canvas, 640, 690, 400, 40);
		score.AddComponent<Text>();
		score.AddComponent<Scoring>();
		SuccessFailConditions conditions = score.AddComponent<SuccessFailConditions>();
		conditions.coinsNeeded = 8;
		// At the fixed 1/60 s frames and a timeScale of 1, 90 seconds is 5400 steps.
		conditions.timeLimit = 90;
		Ui("Notifications", canvas, 640, 500, 300, 60).AddComponent<InGameNotificationManager>().bonusUIPrefab = notice;

		GameObject menu = Ui("PauseMenu", canvas, 640, 360, 600, 500);
		Ui("Resume", menu, 0, 150, 300, 60).AddComponent<Button>();
		Ui("MusicVolume", menu, 0, 50, 300, 40).AddComponent<Slider>();
		Ui("Quit", menu, 0, -50, 300, 60).AddComponent<Button>();
		// Quit (1) sits on top of Quit in the same place and size.
		Ui("Quit (1)", menu, 0, -50, 300, 60).AddComponent<Button>();
		GameObject recalibrate = Ui("Recalibrate", menu, 0, -150, 300, 60);
		recalibrate.AddComponent<Button>();
		recalibrate.AddComponent<RecalibrateButton>();
		GameObject confirm = Ui("ConfirmMenu", canvas, 640, 360, 400, 200);
		Ui("QuitConfirmYes", confirm, -100, 0, 150, 60).AddComponent<Button>();
		Ui("QuitConfirmNo", confirm, 100, 0, 150, 60).AddComponent<Button>();

		// A 0 by 0 holder at the canvas origin, so Brake and Pause can still use screen pixels.
		GameObject buttons = Ui("Buttons", canvas, 0, 0, 0, 0);
		buttons.AddComponent<HideButtonsForKeyControls>();
		GameObject brake = Ui("Brake", buttons, 1120, 160, 160, 160);
		Ui("Image", brake, 0, 0, 120, 120).AddComponent<Image>();
		brake.AddComponent<BrakeButton>();
		GameObject pause = Ui("Pause", buttons, 1220, 660, 80, 80);
		pause.AddComponent<Image>();
		pause.AddComponent<Button>();
		pause.AddComponent<Pause>();

		GameObject death = Ui("Death screen", canvas, 640, 360, 1280, 720);
		// A fully transparent black image covering the whole 1280x720 screen.
		death.AddComponent<Image>().color = new Color(0, 0, 0, 0);
		GameObject banker = Ui("Banker", death, 0, 0, 400, 400);
		banker.AddComponent<Image>();
		banker.AddComponent<Animator>();

		LivesDisplay lives = Ui("Lives", canvas, 60, 680, 200, 60).AddComponent<LivesDisplay>();
		lives.lifeIcons = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			// The icons are 60 px apart inside Lives at (60, 680), which puts them at x 60, 120
			// and 180.
			lives.lifeIcons[i] = Ui("Life " + (i + 1), lives.gameObject, 60 * i, 0, 50, 50);
			lives.lifeIcons[i].AddComponent<Image>();
		}

		GameObject dials = Ui("tilt indicator", canvas, 1180, 400, 150, 150);
		foreach (string dial in dialNames)
		{
			Ui(dial, dials, 0, 0, 150, 4).AddComponent<Image>();
		}
		Ui("TiltIndicator", Ui("Tilt", canvas, 640, 560, 200, 200), 0, 0, 100, 100).AddComponent<Image>();
		Ui("devOrient", canvas, 200, 420, 300, 80).AddComponent<Text>();
		GameObject debugText = Ui("Debug Text", canvas, 200, 500, 300, 40);
		debugText.AddComponent<Text>().text = "DEBUG BUILD";
		debugText.AddComponent<DisableForRelease>();

		// the options: SliderPanel's grandparent is the panel that Control hides at start
		Ui("SliderPanel", Ui("Scroll", Ui("Options", canvas, 640, 360, 600, 600), 0, 0, 560, 560), 0, 0, 500, 0);
		Ui("hide", canvas, 1000, 600, 120, 50).AddComponent<Button>();
		control.slider = sliderRow;
	}

	/// <summary>
	/// SetParent with worldPositionStays false, followed by localPosition, makes x, y and z
	/// relative to the parent, or world coordinates when parent is null.
	/// </summary>
	static GameObject Obj(string name, GameObject parent, float x, float y, float z)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.SetParent(parent.transform, false);
		}
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	/// <summary>
	/// Needs a parent, since parent.transform is read unconditionally; the RectTransform is added
	/// before parenting, so size and position apply to it.
	/// </summary>
	static GameObject Ui(string name, GameObject parent, float x, float y, float width, float height)
	{
		GameObject go = new GameObject(name);
		RectTransform rt = go.AddComponent<RectTransform>();
		rt.SetParent(parent.transform, false);
		rt.sizeDelta = new Vector2(width, height);
		rt.localPosition = new Vector3(x, y, 0);
		return go;
	}

	/// <summary>
	/// Each call adds another collider, which is how Wall gets both a solid box and a trigger box.
	/// </summary>
	static void Box(GameObject go, Vector3 center, Vector3 size, bool trigger)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.center = center;
		box.size = size;
		box.isTrigger = trigger;
	}

	/// <summary>
	/// A 0.4 radius trigger centred 0.5 up, identified by its tag.
	/// </summary>
	static void Pickup(string name, string tag, float x, float z)
	{
		GameObject go = Obj(name, null, x, 0.5f, z);
		go.tag = tag;
		SphereCollider sphere = go.AddComponent<SphereCollider>();
		sphere.radius = 0.4f;
		sphere.isTrigger = true;
	}

	static AudioSource Sound(GameObject go, string clip)
	{
		AudioSource source = go.AddComponent<AudioSource>();
		source.clip = Clip(clip);
		return source;
	}

	/// <summary>
	/// A curve through the given time, value pairs.
	/// </summary>
	static AnimationCurve Curve(params float[] tv)
	{
		// Integer division drops an unpaired last number, so five numbers make two keys.
		Keyframe[] keys = new Keyframe[tv.Length / 2];
		for (int i = 0; i < keys.Length; i++)
		{
			keys[i] = new Keyframe(tv[2 * i], tv[2 * i + 1]);
		}
		return new AnimationCurve(keys);
	}

	static AudioClip Clip(string name)
	{
		AudioClip clip = new AudioClip();
		clip.name = name;
		return clip;
	}

	static Sprite Sprite(string name)
	{
		Sprite sprite = new Sprite();
		sprite.name = name;
		return sprite;
	}

	static Texture2D Texture(string name)
	{
		// A 1 by 1 texture that carries only its name.
		Texture2D texture = new Texture2D(1, 1);
		texture.name = name;
		return texture;
	}
}
