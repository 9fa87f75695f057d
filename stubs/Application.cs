// Stand-in for Unity's Application, Time, Debug, PlayerPrefs and Screen: the host loads scenes
// and steps frames of 1/60 s; outside effects are printed; not Unity itself.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor, WebGLPlayer }

public static class Application {
	/// Host: builds the objects of the named scene when it loads.
	public static Action<string> sceneBuilder;
	/// <summary>
	/// Settable here and Android by default; in Unity it is read-only and reports the platform
	/// actually running.
	/// </summary>
	public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
	public static bool isEditor => platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.LinuxEditor;
	public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
	public static bool isPlaying => true;
	public static string loadedLevelName { get; internal set; } = "";

	/// Host: runs one frame.
	public static void Step() => Engine.Step();

	public static void LoadLevel(string name) {
		if (Engine.inFrame) Engine.pendingLevel = name;
		else Engine.Load(name);
	}

	public static void OpenURL(string url) => Console.WriteLine("[url] " + url);
	public static void Quit() => Console.WriteLine("[quit]");
}

public static class Time {
	public static float timeScale { get; set; } = 1;
	public static float deltaTime { get; private set; }
	public static float time { get; private set; }
	public static float realtimeSinceStartup { get; private set; }
	public static float timeSinceLevelLoad { get; internal set; }

	internal static void BeginFrame() {
		realtimeSinceStartup += 1f / 60f;
		deltaTime = timeScale / 60f;
		time += deltaTime;
		timeSinceLevelLoad += deltaTime;
	}
}

public static class Debug {
	/// <summary>
	/// Settable here; in Unity it is read-only and fixed by the build.
	/// </summary>
	public static bool isDebugBuild { get; set; }
	public static void Log(object message) => Console.WriteLine(message);
	public static void LogError(object message) => Console.WriteLine("ERROR: " + message);
}

/// Kept in memory for the run.
public static class PlayerPrefs {
	static Dictionary<string, object> values = new Dictionary<string, object>();
	public static int GetInt(string key) => values.TryGetValue(key, out object v) && v is int i ? i : 0;
	public static void SetInt(string key, int value) => values[key] = value;
	public static float GetFloat(string key) => GetFloat(key, 0);
	public static float GetFloat(string key, float defaultValue) => values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
	public static void SetFloat(string key, float value) => values[key] = value;
	public static void DeleteAll() => values.Clear();
}

public static class Screen {
	/// <summary>
	/// A fixed, settable 720 here; in Unity it is read-only and gives the real screen height.
	/// </summary>
	public static int height { get; set; } = 720;
	public static int sleepTimeout { get; set; }
}

public static class SleepTimeout {
	public const int NeverSleep = -1;
}
