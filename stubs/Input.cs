// Stand-in for Unity's input: the host sets the device's tilt, touches, mouse and keys between
// frames; not Unity itself.
using System.Collections.Generic;

namespace UnityEngine;

public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

public struct Touch {
	public int fingerId { get; set; }
	public Vector2 position { get; set; }
	public TouchPhase phase { get; set; }
}

public enum KeyCode { UpArrow, DownArrow, LeftArrow, RightArrow, Space, Escape, C }

public static class Input {
	static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
	static bool[] mouseHeld = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];

	public static Vector3 acceleration { get; set; }
	static Vector3 mouse;

	/// Touches work the mouse as in Unity: while a finger is down, the first one is button 0.
	public static Vector3 mousePosition { get => touchCount > 0 ? (Vector3)touches[0].position : mouse; set => mouse = value; }
	public static Touch[] touches { get; set; } = new Touch[0];
	public static int touchCount => touches.Length;
	public static bool touchSupported { get; set; }
	public static Touch GetTouch(int index) => touches[index];

	/// Host: presses or releases a key; GetKeyDown holds for the next frame.
	public static void SetKey(KeyCode key, bool pressed) {
		if (pressed && held.Add(key)) down.Add(key);
		if (!pressed) held.Remove(key);
	}

	/// Host: presses or releases a mouse button; GetMouseButtonDown and Up hold for the next frame.
	public static void SetMouseButton(int button, bool pressed) {
		if (pressed && !mouseHeld[button]) mouseDown[button] = true;
		if (!pressed && mouseHeld[button]) mouseUp[button] = true;
		mouseHeld[button] = pressed;
	}

	public static bool GetKey(KeyCode key) => held.Contains(key);
	public static bool GetKeyDown(KeyCode key) => down.Contains(key);
	public static bool GetMouseButton(int button) => mouseHeld[button] || button == 0 && touchCount > 0 && touches[0].phase < TouchPhase.Ended;
	public static bool GetMouseButtonDown(int button) => mouseDown[button] || button == 0 && touchCount > 0 && touches[0].phase == TouchPhase.Began;
	public static bool GetMouseButtonUp(int button) => mouseUp[button] || button == 0 && touchCount > 0 && touches[0].phase >= TouchPhase.Ended;

	public static float GetAxis(string axisName) {
		if (axisName == "Horizontal") return (GetKey(KeyCode.RightArrow) ? 1 : 0) - (GetKey(KeyCode.LeftArrow) ? 1 : 0);
		if (axisName == "Vertical") return (GetKey(KeyCode.UpArrow) ? 1 : 0) - (GetKey(KeyCode.DownArrow) ? 1 : 0);
		throw new System.ArgumentException("Input Axis " + axisName + " is not setup.");
	}

	internal static void EndFrame() {
		down.Clear();
		mouseDown = new bool[3];
		mouseUp = new bool[3];
	}
}
