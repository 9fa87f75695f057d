using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// Shared helper: each test starts from a fresh scene of the example, with prefs, input and
/// platform reset, and reads the printed output through Log.
static class G
{
	static StringWriter output;
	public static string Log => output.ToString();
	public static GameFlow Flow => GameFlow.instance;
	public static GameObject Ball => Find("Ball");
	public static Rigidbody Rb => Ball.GetComponent<Rigidbody>();
	public static Control Ctl => Ball.GetComponent<Control>();

	public static void Fresh(string scene, RuntimePlatform platform = RuntimePlatform.Android)
	{
		PlayerPrefs.DeleteAll();
		typeof(Control).GetField("oneTimeDefault", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		foreach (KeyCode k in Enum.GetValues<KeyCode>()) Input.SetKey(k, false);
		Input.SetMouseButton(0, false);
		typeof(Input).GetMethod("EndFrame", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
		Input.acceleration = Vector3.zero;
		Input.mousePosition = Vector3.zero;
		Input.touches = new Touch[0];
		Input.touchSupported = false;
		Application.platform = platform;
		Debug.isDebugBuild = false;
		Console.SetOut(output = new StringWriter());
		Application.sceneBuilder = Scenes.Build;
		Application.LoadLevel(scene);
	}

	/// A level with the ball grown in and resting on the floor; no tilt (calibrated rest).
	public static void Level(RuntimePlatform platform = RuntimePlatform.Android, string scene = "RLB_SCENE_1")
	{
		Fresh(scene, platform);
		Step(90);
	}

	public static void Step(int n = 1) => Commands.Run("step " + n);

	public static GameObject Find(string name) => Resources.FindObjectsOfTypeAll<GameObject>().First(g => g.name == name);
	public static T Get<T>(string name) => Find(name).GetComponent<T>();
	public static Transform Child(string parent, string name) => Find(parent).transform.FindChild(name);
	public static void Click(string name) => Get<Button>(name).onClick.Invoke();
	public static void Key(KeyCode key, int frames)
	{
		Input.SetKey(key, true);
		Step(frames);
		Input.SetKey(key, false);
	}

	public static void Touch(Vector2 at, TouchPhase phase, int finger = 0) =>
		Commands.Run(FormattableString.Invariant($"touch {finger} {at.x} {at.y} {phase}"));

	public static void Mouse(Vector2 at, bool down)
	{
		Input.mousePosition = at;
		Input.SetMouseButton(0, down);
	}

	/// The device tilt that Control reads as forward angle `fwd` and sideways angle `side` (degrees),
	/// from the calibrated rest.
	public static Vector3 Tilt(float fwd, float side = 0)
	{
		Control c = Ctl;
		float a = (fwd - (c.minForwardAngle + c.maxForwardAngle) / 2) * Mathf.Deg2Rad - Mathf.Asin(c.tiltRestingAngle);
		float s = Mathf.Sin(a), k = Mathf.Cos(a);
		return new Vector3((s + k) * (float)Math.Tan(side * Mathf.Deg2Rad), -s, -k);
	}

	/// Moves the resting ball over the point's x and z, keeping its height.
	public static void Put(Vector3 at)
	{
		Ball.transform.position = new Vector3(at.x, Ball.transform.position.y, at.z);
		Rb.velocity = Vector3.zero;
	}

	/// Ball velocity after one frame from `v` (zero by default).
	public static Vector3 Push(Vector3 v = default)
	{
		Rb.velocity = v;
		Step();
		return Rb.velocity;
	}

	public static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f) =>
		Assert.True((expected - actual).magnitude < tolerance, "expected " + expected + " got " + actual);

	/// The level's checkpoints from the start onwards.
	public static Checkpoint[] Checkpoints() => UnityEngine.Object.FindObjectsOfType<Checkpoint>().OrderBy(c => c.transform.position.z).ToArray();
	public static Vector3 SpawnOf(Checkpoint c) => c.respawnPoint.transform.position + Vector3.up * c.dropHeight;

	public static Transform[] Children(Transform t) => Enumerable.Range(0, t.childCount).Select(t.GetChild).ToArray();

	/// The options row whose label starts with `label`.
	public static Transform Row(string label) =>
		Children(Find("SliderPanel").transform).First(r => r.FindChild("Label").GetComponent<Text>().text.StartsWith(label + " ("));
	public static Slider Bar(string label) => Row(label).FindChild("Bar").GetComponent<Slider>();
	public static string Label(string label) => Row(label).FindChild("Label").GetComponent<Text>().text;
}
