/*
 * Rolls a physics ball from one of four input sources: device tilt, keyboard axes, on-screen key
 * presses fed through AddKeyInput, or a visible touch stick. It also builds the tuning sliders,
 * which read and write its public float fields by name and store them in PlayerPrefs. Each Update
 * runs CheckIsOnFloor and GetRawInput, which fill isOnFloor, inputRawTilt, inputRawAxes and the
 * sticky keyboard flag. FixedUpdate turns those into forces and then points the indicator dials.
 * Start must run before FixedUpdate, because it fetches the rigidbody, the touch stick and the
 * calibration.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Reflection;

public class Control : MonoBehaviour {
	public Vector2 inputForce;
	/// <summary>
	/// Accelerometer x/y with the calibrated resting y subtracted, clamped to length 1. GetRawInput
	/// zeroes it while the touch stick shows or keyboard is set.
	/// </summary>
	public Vector2 inputRawTilt;
	public Vector2 inputRawAxes;
	public Vector2 inputRawTouchStick;

	private TouchInput touchInput;

	private GameObject controlStick;

	public Text angleText;

	Rigidbody rb;
	public SphereCollider sphereCollider;

	/// <summary>
	/// Raw Input.acceleration.y captured by Recalibrate. GetRawInput subtracts it so the held pose
	/// reads zero, and FixedUpdate turns it into a neutral angle through asin.
	/// </summary>
	public float tiltRestingAngle;

	/* --- TILTY CONTROL --- */
	// Tilt - Rev - Min

	// Rev - Max >

	// *BALL MOVES FORWARD*

	// Fwd - Max >

	// Tilt - Fwd - Min	

	// in DEGREES
	public float maxReverseAngle;
	/// <summary>
	/// FixedUpdate's band test expects, in corrected pitch degrees, maxForward &lt; minForward &lt;
	/// minReverse &lt; maxReverse. OnSlider keeps a 5 degree gap inside the forward pair and inside
	/// the reverse pair.
	/// </summary>
	public float minReverseAngle;
	public float maxForwardAngle;
	public float minForwardAngle;
	// X
	public float minXAngle;
	/// <summary>
	/// OnSlider keeps this at least 5 above minXAngle; tilt between ±minX is a dead zone and beyond
	/// ±maxX is full input.
	/// </summary>
	public float maxXAngle;

	/// <summary>
	/// Used only on the tilt path, when both tilt inputs are zero, as a pull against horizontal
	/// velocity.
	/// </summary>
	public float decelerationStrength;

	public float tiltStrength;

	public float keyboardBaseMultiplier;

	public float stickBaseMultiplier;

	/// <summary>
	/// Written every Update by the downward raycast in CheckIsOnFloor; false switches force scaling
	/// to the air control factors.
	/// </summary>
	public bool isOnFloor;
	public float airControl;
	public float airControlForwards;

	/// <summary>
	/// One-shot request: SetBraking or a held Space sets it, and the next FixedUpdate applies the
	/// brake and clears it.
	/// </summary>
	public bool braking;


	public float maxSpeed;

	/// <summary>
	/// Forces blend linear (tiltExaggeration 0) toward accelerationKeys (1); the on-floor tilt path
	/// swaps accelerationKeys for acceleration.
	/// </summary>
	public AnimationCurve accelerationKeys;
	public AnimationCurve acceleration;
	public AnimationCurve linear;
	public float tiltExaggeration;

	/// <summary>
	/// Evaluated at seconds since the last wall trigger, so the bounce penalty fades out along this
	/// curve.
	/// </summary>
	public AnimationCurve airControlAfterBounce;
	private float lastBounceTime;
	public float reduceAirControlAfterBounce;

	/// <summary>
	/// Several places set this to true and nothing in this class sets it back to false, so once
	/// set, tilt stays ignored.
	/// </summary>
	public bool keyboard;
	public bool virtualCursorKeys;

	public GameObject slider;

	private GameObject indicator;
	private GameObject minReverseIndicator;
	private GameObject maxReverseIndicator;
	private GameObject maxForwardIndicator;
	private GameObject minForwardIndicator;
	private GameObject dial;
	private GameObject dial2;
	private GameObject minXIndicatorPos;
	private GameObject minXIndicatorNeg;
	private GameObject maxXIndicatorPos;
	private GameObject maxXIndicatorNeg;
	private GameObject tiltIndicator;
	private RectTransform tiltIndicatorRT;

	private Pause pause;

	private Text devOrient;
	/// <summary>
	/// Counts from 0 up to 1 second; while below 1 the ball grows in scale, ignores gravity and has
	/// its velocity held at zero.
	/// </summary>
	public float reappearTimer;

	private GameObject chap;

	public float reduce;

	/// <summary>
	/// Accumulates presses until the next GetRawInput, clamping each axis to [-1, 1]; (1,0) then
	/// (1,1) gives (2,1), stored as (1,1). It also latches virtualCursorKeys, so keyboard mode
	/// follows.
	/// </summary>
	public void AddKeyInput(Vector2 dir) {
		overrideInput += dir;
		if (overrideInput.x < -1) overrideInput.x = -1;
		if (overrideInput.x > 1) overrideInput.x = 1;
		if (overrideInput.y < -1) overrideInput.y = -1;
		if (overrideInput.y > 1) overrideInput.y = 1;
		virtualCursorKeys = true;
	}

	/// <summary>
	/// Restarts the grow-in and takes the current device pose as the new neutral.
	/// </summary>
	public void OnRespawn() {
		reappearTimer = 0;
		Recalibrate();
	}

	class sliderData {
		public string label;
		public float min;
		public float max;
		public string varName;
		public sliderData(string _label, float _min, float _max, string _varName) {
			label = _label;
			min = _min;
			max = _max;
			varName = _varName;
		}
	}

	/// <summary>
	/// Array order is the slider index passed to OnSlider. Each varName must match a public float
	/// field exactly, because Start casts GetField's value to float.
	/// </summary>
	sliderData[] labels = new sliderData[] {
		new sliderData("deceleration strength", 0, 10, "decelerationStrength"),
		new sliderData("Tilt x max angle", 0, 90, "maxXAngle"),
		new sliderData("Tilt x min angle", 0, 90, "minXAngle"),
		new sliderData("Tilt max reverse angle", 0, 90, "maxReverseAngle"),
		new sliderData("Tilt min reverse angle", 0, 90, "minReverseAngle"),
		new sliderData("Tilt min forward angle", 0, 90, "minForwardAngle"),
		new sliderData("Tilt max forward angle", 0, 90, "maxForwardAngle"),
		new sliderData("Tilt multiplier", 1, 15, "tiltStrength"),
		new sliderData("Top speed", 1, 15, "maxSpeed"),
		new sliderData("Linear -> Curved", 0, 1, "tiltExaggeration"),
		new sliderData("Reduced air control after bounce", 0, 1, "reduceAirControlAfterBounce"),
		new sliderData("Air control left/right/back", 0, 1, "airControl"),
		new sliderData("Air control forwards", 0, 1, "airControlForwards"),
		new sliderData("Virtual stick sensitivity", 1, 7, "stickBaseMultiplier"),
	};

	List<Text> sliderLabels = new List<Text>();
	/// <summary>
	/// Keyed by field name so OnSlider can move a partner slider when it enforces an angle gap.
	/// </summary>
	Dictionary<string, UnityEngine.UI.Slider> sliders = new Dictionary<string, UnityEngine.UI.Slider>();

	public void Recalibrate() {
		tiltRestingAngle = Input.acceleration.y;
		Debug.Log("Recalibrated tilt resting angle to " + tiltRestingAngle);
	}

	/// <summary>
	/// Per-frame sum from AddKeyInput; GetRawInput copies it into inputRawAxes and resets it.
	/// </summary>
	Vector2 overrideInput = Vector2.zero;

	/// <summary>
	/// Static, so it outlives this instance. The first Start in the process pushes inspector values
	/// into PlayerPrefs, overwriting stored ones, and every later Start loads them back.
	/// </summary>
	static bool oneTimeDefault = false;

	/// <summary>
	/// Records the spawn point on an object named "Start", creating it when the scene has none.
	/// </summary>
	void Awake() {
		// find starting point, so we can reset to it quickly
		GameObject start = GameObject.Find("Start");
		if (start == null) {
			start = new GameObject();
			start.name = "Start";
		}
		start.transform.position = transform.position;
	}

	// Use this for initialization
	void Start() {
		// pause is used for triggering with back button on tablet
		pause = FindObjectOfType<Pause>();

		controlStick = GameObject.Find("ControlStick");
		// Requires a "ControlStick" object with TouchInput, since GetRawInput and FixedUpdate read
		// touchInput.visible without a null check.
		touchInput = controlStick.GetComponent<TouchInput>();

		indicator = GameObject.Find("tilt indicator");
		// Every named child must exist under the indicator, as .gameObject is read straight off
		// each FindChild result.
		if (indicator != null) {
			minReverseIndicator = indicator.transform.FindChild("min reverse").gameObject;
			minForwardIndicator = indicator.transform.FindChild("min forward").gameObject;
			maxReverseIndicator = indicator.transform.FindChild("max reverse").gameObject;
			maxForwardIndicator = indicator.transform.FindChild("max forward").gameObject;
			dial = indicator.transform.FindChild("dial").gameObject;
			dial2 = indicator.transform.FindChild("dial2").gameObject;
			minXIndicatorPos = indicator.transform.FindChild("min x pos").gameObject;
			minXIndicatorNeg = indicator.transform.FindChild("min x neg").gameObject;
			maxXIndicatorPos = indicator.transform.FindChild("max x pos").gameObject;
			maxXIndicatorNeg = indicator.transform.FindChild("max x neg").gameObject;
		}
		tiltIndicator = GameObject.Find("TiltIndicator");
		if (tiltIndicator != null) {
			tiltIndicatorRT = tiltIndicator.GetComponent<RectTransform>();
		}

		lastBounceTime = -10; // ensure no control reduction on start

		if (GameFlow.instance != null) GameFlow.instance.CheckCheckpointWarp(); // for respawn warp

		// the labels are our own stupid structure
		for (int i = 0; i < labels.Length; i++) {
			FieldInfo field = GetType().GetField(labels[i].varName);
			if (!oneTimeDefault) {
				Debug.Log("Writing variable value \"" + labels[i].varName + "\" to PlayerPrefs.");
				float oldValue = (float)field.GetValue(this);
				PlayerPrefs.SetFloat(labels[i].varName, oldValue);
			}
			else {
				// A missing key reads as 0, which then overwrites the field.
				float newValue = PlayerPrefs.GetFloat(labels[i].varName);
				field.SetValue(this, newValue);
			}
		}
		oneTimeDefault = true;

		sliderLabels.Clear(); // empty just in case it wasn't already?

		// now we update the options panel with the controls
		GameObject panel = GameObject.Find("SliderPanel");
		if (panel != null) {
			// this sizetransform controls the size of the options panel bg for the sliders,
			// so that they fit cleanly when they're added
			RectTransform rt = panel.GetComponent<RectTransform>();
			Vector2 size = rt.sizeDelta;
			// Gives 100 units of height per slider, so the 14 entries make the panel 1400 tall.
			size.y = 100 * labels.Length;
			rt.sizeDelta = size;

			if (panel != null && slider != null) {
				for (int i = 0; i < labels.Length; i++) {
					GameObject newSlider = (GameObject)Instantiate(slider);
					newSlider.transform.SetParent(panel.transform);
					// make the default sizes at least kind of sensible
					RectTransform rt2 = newSlider.GetComponent<RectTransform>();
					Vector2 size2 = rt2.sizeDelta;
					Vector3 position = Vector3.zero;
					size2.x = 0;
					// Centres row i in its 100-unit band: row 0 sits at -50 and row 1 at -150.
					position.y = -50 - 100 * i;
					position.x = 0;
					rt2.sizeDelta = size2;
					newSlider.transform.localPosition = Vector3.zero;
					rt2.anchoredPosition = position;
					rt2.localScale = Vector3.one;

					// modify new slider to fit our style
					GameObject bar = newSlider.transform.FindChild("Bar").gameObject;
					UnityEngine.UI.Slider barComponent = bar.GetComponent<UnityEngine.UI.Slider>();

					// The for variable is shared by every iteration, so without this copy each
					// listener would see labels.Length.
					int index = i;

					FieldInfo field = GetType().GetField(labels[i].varName);
					float oldValue = (float)field.GetValue(this);

					// Routes every slider through OnSlider by reflection, passing the row index
					// and the new value.
					barComponent.onValueChanged.AddListener(delegate (float arg0) {
						object[] args = { index, arg0 };
						GetType().GetMethod("OnSlider").Invoke(this, args);
					});

					// The label has to be in the list before value is set below, because a changed
					// value fires the listener, which indexes sliderLabels.
					sliderLabels.Add(newSlider.transform.FindChild("Label").gameObject.GetComponent<Text>());
					sliderLabels[i].text = labels[i].label;
					barComponent.minValue = labels[i].min;
					barComponent.maxValue = labels[i].max;

					barComponent.value = oldValue;

					// Dictionary.Add throws on a repeated varName.
					sliders.Add(labels[i].varName, barComponent);
				}
			}
			// Hides the panel's grandparent so the options start closed.
			panel.transform.parent.parent.gameObject.SetActive(false); // for start
			GameObject hide = GameObject.Find("hide");
			if (hide != null) {
				hide.SetActive(false);
			}
		}

		rb = GetComponent<Rigidbody>();
		sphereCollider = GetComponent<SphereCollider>();
		GameObject devOrientText = GameObject.Find("devOrient");
		if (devOrientText != null) {
			devOrient = devOrientText.GetComponent<Text>();
		}

		chap = GameObject.Find("Chap");

		reappearTimer = 0;
		// Scale 0 makes the ball invisible until Update's grow-in. The "Chap" object must exist
		// and follows at 0.058 of the ball's scale.
		gameObject.transform.localScale = Vector3.one * reappearTimer;
		chap.transform.localScale = Vector3.one * reappearTimer * 0.058f;

		Recalibrate();
	}

	public void SetBraking() {
		braking = true;
	}

	// Update is called once per frame
	void Update() {
		if (tiltIndicator != null) {
			if (keyboard && tiltIndicator.activeSelf) {
				tiltIndicator.transform.parent.gameObject.SetActive(false);
			}
			if (!keyboard && !tiltIndicator.activeSelf) {
				tiltIndicator.transform.parent.gameObject.SetActive(true);
			}
			// move the indicator around
			if (!keyboard && tiltIndicatorRT != null) {
				// Maps tilt in g units to pixels: a tilt of 0.5 on a 200-wide indicator moves the
				// dot 50.
				float radius = tiltIndicatorRT.rect.width / 2;
				tiltIndicator.transform.localPosition = new Vector3(Input.acceleration.x, Input.acceleration.y-tiltRestingAngle, 0) * radius;
			}
		}

		// Growth is linear in time, so the ball reaches full size about one second after spawn or
		// respawn.
		if (reappearTimer < 1) {
			GetComponent<Rigidbody>().useGravity = false;
			reappearTimer += Time.deltaTime;
			float ease = Mathf.Clamp01(reappearTimer);
			gameObject.transform.localScale = Vector3.one * ease;
			chap.transform.localScale = Vector3.one * ease * 0.058f;
			GetComponent<Rigidbody>().velocity = Vector3.zero;
			GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
		}
		else {
			GetComponent<Rigidbody>().useGravity = true;
		}

		// Only when the "cheat" preference is 1 can C skip ahead to the next checkpoint.
		if (PlayerPrefs.GetInt("cheat") == 1 && Input.GetKeyDown(KeyCode.C)) {
			GameFlow.instance.SkipCheckpoint();
		}

		// Runs every rendered frame, so FixedUpdate uses whatever the latest frame read.
		CheckIsOnFloor();
		GetRawInput();
	}

	private void CheckIsOnFloor() {
		// Leaves out the "Ball" layer. The ray starts at the centre and reaches radius + 0.2, so a
		// 0.5 radius ball counts ground up to 0.2 below its surface.
		int mask = ~(1 << LayerMask.NameToLayer("Ball"));
		isOnFloor = Physics.Raycast(new Ray(transform.position, Vector3.down), sphereCollider.radius + 0.2f, mask);
	}

	private void GetRawInput() {
		// This early return also skips the reset of overrideInput, so key presses keep
		// accumulating, clamped, while the stick is visible.
		if (touchInput.visible) {
			inputRawAxes = inputRawTilt = Vector2.zero;
			return;
		}
		inputRawTilt = new Vector2(Input.acceleration.x, Input.acceleration.y);
		inputRawTilt.y -= tiltRestingAngle;

		if (devOrient != null) {
			devOrient.text = "Orientation:\ny: " + Mathf.Rad2Deg * Mathf.Asin(Input.acceleration.y) * -1 + "\n" + "x: " + inputRawTilt.x;
		}

		// if we have no accel, there is no tilt to read
		if (Input.acceleration.magnitude == 0) inputRawTilt = Vector2.zero;

		// Keeps tilt within the unit circle; (0.8, 0.9) becomes about (0.66, 0.75).
		if (inputRawTilt.magnitude > 1) inputRawTilt.Normalize();

		inputRawAxes = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));

		if (Input.GetKeyDown(KeyCode.Escape) && pause != null) {
			pause.TogglePause();
		}

		if (Input.GetKey(KeyCode.Space)) {
			SetBraking();
		}

		// Windows and WebGL builds always use keyboard mode, whatever the device reports.
		if (Application.platform == RuntimePlatform.WindowsEditor ||
			Application.platform == RuntimePlatform.WindowsPlayer ||
			Application.platform == RuntimePlatform.WebGLPlayer) {
			keyboard = true;
		}

		// override with keyboard if used
		if (inputRawAxes.magnitude > 0) {
			keyboard = true;
		}

		if (keyboard) {
			inputRawTilt = Vector2.zero;
		}

		// Replaces the axes with overrideInput even when it is zero, so after any virtual key
		// press the real Horizontal/Vertical axes no longer move the ball.
		if (virtualCursorKeys) {
			keyboard = true;
			inputRawAxes = overrideInput;
		}
		overrideInput = Vector2.zero;
	}

	/// <summary>
	/// Flattens the camera's forward and right vectors onto the ground, scales each axis by its
	/// blended curve value, applies the bounce and air factors, then caps speed.
	/// </summary>
	private void ApplyInput(Vector3 input, float multiplier) {
		Vector3 look = Camera.main.transform.forward;
		look.y = 0;
		look.Normalize();
		Vector3 right = Camera.main.transform.right;
		right.y = 0;
		right.Normalize();

		Vector3 velocity = rb.velocity;

		float forceFwd = Mathf.Lerp(linear.Evaluate(input.y), accelerationKeys.Evaluate(input.y), tiltExaggeration);
		float forceRight = Mathf.Lerp(linear.Evaluate(input.x), accelerationKeys.Evaluate(input.x), tiltExaggeration);

		// With reduceAirControlAfterBounce 0.5 and a curve value of 0.2, reduce = 0.6.
		reduce = Mathf.Lerp(1, airControlAfterBounce.Evaluate(Time.timeSinceLevelLoad - lastBounceTime), reduceAirControlAfterBounce);
		multiplier *= reduce;

		// if we're not on the floor, apply air control
		if (!isOnFloor) {
			right *= airControl;
			if (input.y > 0) {
				look *= airControlForwards;
			}
			else {
				look *= airControl;
			}
		}

		// The speed check below reads velocity sampled before this force, so the cap trims the
		// speed carried in from the last step.
		rb.AddForce(look * multiplier * forceFwd + right * multiplier * forceRight, ForceMode.Acceleration);

		float tempYVel = velocity.y;
		velocity.y = 0;
		// speed capping, preserve old y so we don't mess up gravity
		if (velocity.magnitude > maxSpeed) {
			velocity = velocity.normalized;
			velocity *= maxSpeed;
			velocity.y = tempYVel;
			rb.velocity = velocity;
		}

	}

	/// <summary>
	/// Applies one input path per step: the touch stick, the tilt bands, or keyboard axes through
	/// ApplyInput. Braking is added on top, and the dials are updated from y and x.
	/// </summary>
	void FixedUpdate() {
		if (rb != null && Camera.main != null) {
			// first check virtual screen pad
			if (touchInput.visible) {
				// The stick force replaces tilt: the tilt branch below is skipped and the keyboard
				// axes are zero while the stick shows.
				ApplyInput(inputRawTouchStick, stickBaseMultiplier);
			}

			// Default dial pitch when there is no tilt reading: halfway between the forward and
			// reverse dead-zone edges.
			float y = Mathf.Lerp(minForwardAngle, minReverseAngle, 0.5f);

			float x = 0;

			if (!keyboard && !touchInput.visible) {
				Vector3 input = inputRawTilt;

				float multiplier = tiltStrength;

				Vector3 look = Camera.main.transform.forward;
				look.y = 0;
				look.Normalize();
				Vector3 right = Camera.main.transform.right;
				right.y = 0;
				right.Normalize();

				Vector3 velocity = rb.velocity;
				float forceFwd = Mathf.Lerp(linear.Evaluate(input.y), accelerationKeys.Evaluate(input.y), tiltExaggeration);
				float forceRight = Mathf.Lerp(linear.Evaluate(input.x), accelerationKeys.Evaluate(input.x), tiltExaggeration);

				reduce = Mathf.Lerp(1, airControlAfterBounce.Evaluate(Time.timeSinceLevelLoad - lastBounceTime), reduceAirControlAfterBounce);
				multiplier *= reduce;

				// if we're not on the floor, apply air control
				if (!isOnFloor) {
					right *= airControl;
					if (input.y > 0) {
						look *= airControlForwards;
					}
					else {
						look *= airControl;
					}
				}
				//MORE TILT BASED

				Vector3 accel = -Input.acceleration;
				accel.x = 0;
				float accelXZAngle = 90 - Vector3.Angle(Vector3.up, accel);

				// This will calulate the angle
				float neutralAngle = Mathf.Rad2Deg * Mathf.Asin(tiltRestingAngle) * -1;

				float midForwardAngle = (minForwardAngle + maxForwardAngle) / 2;
				// Shifts readings so the resting pose lands on the middle of the forward band.
				// With neutral 30, minForward 20 and maxForward 10, the shift is 15, and the
				// resting reading maps to 15, giving forwardInput 0.5.
				float diff = neutralAngle - midForwardAngle;
				accelXZAngle -= diff;

				float forwardInput = 0;
				if (accel.magnitude > 0) {
					if (accelXZAngle > maxReverseAngle) forwardInput = -1;
					else if (accelXZAngle > minReverseAngle) forwardInput = -(Mathf.InverseLerp(minReverseAngle, maxReverseAngle, accelXZAngle));
					else if (accelXZAngle > minForwardAngle) forwardInput = 0;
					else if (accelXZAngle > maxForwardAngle) forwardInput = 1 - Mathf.InverseLerp(maxForwardAngle, minForwardAngle, accelXZAngle);
					else forwardInput = 1;

					y = accelXZAngle; // to set the y value of the indicator

				}

				// Adds the negated z into y, normalises, then drops z, leaving an XY direction
				// whose angle from up measures sideways roll. Its length can fall below 1.
				Vector3 accel2 = -Input.acceleration;
				accel2.y = accel2.y + accel.z;
				accel2.Normalize();
				accel2.z = 0;
				float rightInput = 0;
				if (accel2.magnitude > 0) {
					// 90 - Vector3.Angle gives the actual angle, but positive and negative are always the same,
					// so we multiply it by the sign of the x to get it's direction back
					float accelXYAngle = -Vector3.Angle(Vector3.up, accel2) * Mathf.Sign(accel2.x);

					// Mirrored bands: with minX 10 and maxX 30, an angle of 20 gives 1 -
					// InverseLerp(30,10,20) = 0.5, and -20 gives -0.5.
					if (accelXYAngle < -maxXAngle) rightInput = -1;
					else if (accelXYAngle < -minXAngle) rightInput = -(Mathf.InverseLerp(-minXAngle, -maxXAngle, accelXYAngle));
					else if (accelXYAngle < minXAngle) rightInput = 0;
					else if (accelXYAngle < maxXAngle) rightInput = 1 - Mathf.InverseLerp(maxXAngle, minXAngle, accelXYAngle);
					else rightInput = 1;

					x = accelXYAngle; // just to update the indicator
				}
				if (angleText != null) {
					angleText.text = rightInput.ToString();
				}

				// this overrides the forward values for acceleration in order to make it more clean
				// since the phone turns into an analog stick now
				if (isOnFloor) {
					forceFwd = Mathf.Lerp(linear.Evaluate(Mathf.Abs(forwardInput)), acceleration.Evaluate(Mathf.Abs(forwardInput)), tiltExaggeration);
					forceRight = Mathf.Lerp(linear.Evaluate(Mathf.Abs(rightInput)), acceleration.Evaluate(Mathf.Abs(rightInput)), tiltExaggeration);

					// but we have to multiply by the direction after we do that,
					// mostly due to inverseLerp handling negative stuff badly (it's positive)
					right *= rightInput;
					look *= forwardInput;

				}

				rb.AddForce(
					look * multiplier * forceFwd +
					right * multiplier * forceRight
					, ForceMode.Acceleration
				);

				// Pulls against horizontal velocity in proportion to speed, on the floor or in the
				// air, whenever neither band asks for movement.
				if (forwardInput == 0 && rightInput == 0) {
					Vector3 deceleration = rb.velocity;
					deceleration.y = 0;
					rb.AddForce(-deceleration * decelerationStrength, ForceMode.Acceleration);
				}

				float tempYVel = velocity.y;
				velocity.y = 0;
				if (velocity.magnitude > maxSpeed) {
					velocity = velocity.normalized;
					velocity *= maxSpeed;
					velocity.y = tempYVel;
					rb.velocity = velocity;
				}
			}
			else {
				// Also runs while the touch stick shows, since the tilt branch above is skipped
				// then.
				ApplyInput(inputRawAxes, keyboardBaseMultiplier);
			}

			if (braking) {
				braking = false;
				Vector3 deceleration = rb.velocity;
				deceleration.y = 0;
				// A fixed strength independent of decelerationStrength; with a 0.02 s physics step
				// it removes about 48% of horizontal speed per step.
				float strength = 24;
				rb.AddForce(-deceleration * strength, ForceMode.Acceleration);
			}

			if (indicator != null) {
				if (dial != null) {
					Quaternion rot = dial.transform.localRotation;
					// Dials are rotated -90 plus the pitch, matching the band markers below, so
					// the needle can be read against the band edges.
					rot.eulerAngles = new Vector3(0, 0, -90 + y);
					dial.transform.localRotation = rot;

				}
				if (dial2 != null) {
					Quaternion rot = dial2.transform.localRotation;
					rot.eulerAngles = new Vector3(0, 0, -x);
					dial2.transform.localRotation = rot;
				}
				if (minXIndicatorPos != null) {
					Quaternion rot = minXIndicatorPos.transform.localRotation;
					rot.eulerAngles = new Vector3(0, 0, minXAngle);
					minXIndicatorPos.transform.localRotation = rot;
				}
				if (minXIndicatorNeg != null) {
					Quaternion rot = minXIndicatorNeg.transform.localRotation;
					rot.eulerAngles = new Vector3(0, 0, -minXAngle);
					minXIndicatorNeg.transform.localRotation = rot;
				}
				if (maxXIndicatorPos != null) {
					Quaternion rot = maxXIndicatorPos.transform.localRotation;
					rot.eulerAngles = new Vector3(0, 0, maxXAngle);
					maxXIndicatorPos.transform.localRotation = rot;
				}
				if (maxXIndicatorNeg != null) {
					Quaternion rot = maxXIndicatorNeg.transform.localRotation;
					rot.eulerAngles = new Vector3(0, 0, -maxXAngle);
					maxXIndicatorNeg.transform.localRotation = rot;
				}
				if (minReverseIndicator != null) {
					Quaternion rot = minReverseIndicator.transform.localRotation;
					rot.eulerAngles = new Vector3(0, 0, -90 + minReverseAngle);
					minReverseIndicator.transform.localRotation = rot;
				}
				if (maxReverseIndicator != null) {
					Quaternion rot = maxReverseIndicator.transform.localRotation;
					rot.eulerAngles = new Vector3(0, 0, -90 + maxReverseAngle);
					maxReverseIndicator.transform.localRotation = rot;
				}
				if (minForwardIndicator != null) {
					Quaternion rot = minForwardIndicator.transform.localRotation;
					rot.eulerAngles = new Vector3(0, 0, -90 + minForwardAngle);
					minForwardIndicator.transform.localRotation = rot;
				}
				if (maxForwardIndicator != null) {
					Quaternion rot = maxForwardIndicator.transform.localRotation;
					rot.eulerAngles = new Vector3(0, 0, -90 + maxForwardAngle);
					maxForwardIndicator.transform.localRotation = rot;
				}
			}
		}
	}

	/// <summary>
	/// Editor gizmos: a 24-segment unit circle around the ball and a red ray twice the raw tilt
	/// vector.
	/// </summary>
	void OnDrawGizmos() {
		Gizmos.color = Color.cyan;
		int n = 24;
		for (int i = 0; i < n; i++) {
			Gizmos.DrawLine(
				transform.position + new Vector3(Mathf.Sin(i * Mathf.PI * 2 / n), 0, Mathf.Cos(i * Mathf.PI * 2 / n)),
				transform.position + new Vector3(Mathf.Sin((i + 1) * Mathf.PI * 2 / n), 0, Mathf.Cos((i + 1) * Mathf.PI * 2 / n))
			);
		}

		Gizmos.color = Color.red;
		Gizmos.DrawRay(transform.position, new Vector3(inputRawTilt.x, 0, inputRawTilt.y) * 2);
	}

	/// <summary>
	/// Fires only for trigger contacts; a "wall" tag restarts the bounce timer that scales force
	/// through airControlAfterBounce.
	/// </summary>
	public void OnTriggerEnter(Collider other) {
		if (other.gameObject.tag == "wall") {
			Debug.Log("Wall bounce!");
			lastBounceTime = Time.timeSinceLevelLoad;
		}
	}

	/// <summary>
	/// Updates the label, field and stored preference, then restores the 5 degree gaps. Moving a
	/// partner slider fires its listener, so OnSlider re-enters for that field and stores it.
	/// Dragging maxXAngle to 42 with minXAngle 40 pushes it back to 45.
	/// </summary>
	public void OnSlider(int slider, float value) {
		sliderLabels[slider].text = labels[slider].label + " (" + value + ")";

		GetType().GetField(labels[slider].varName).SetValue(this, value);
		Debug.Log("Writing variable value \"" + labels[slider].varName + "\" to PlayerPrefs.");
		PlayerPrefs.SetFloat(labels[slider].varName, value);

		if (minXAngle > maxXAngle - 5) {
			maxXAngle = minXAngle + 5;
			UnityEngine.UI.Slider slider2 = null;
			if (sliders.TryGetValue("maxXAngle", out slider2)) {
				slider2.value = maxXAngle;
			}
		}
		if (maxForwardAngle > minForwardAngle - 5) {
			minForwardAngle = maxForwardAngle + 5;

			UnityEngine.UI.Slider slider2 = null;
			if (sliders.TryGetValue("minForwardAngle", out slider2)) {
				slider2.value = minForwardAngle;
			}
		}
		if (minReverseAngle > maxReverseAngle - 5) {
			maxReverseAngle = minReverseAngle + 5;

			UnityEngine.UI.Slider slider2 = null;
			if (sliders.TryGetValue("maxReverseAngle", out slider2)) {
				slider2.value = maxReverseAngle;
			}
		}
	}

}
