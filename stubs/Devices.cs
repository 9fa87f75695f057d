// Stand-in for Unity's devices and assets (audio, camera, animator, renderers, art, gizmos): sound
// is printed as a player would hear it, nothing is drawn; not Unity itself.
using System;

namespace UnityEngine;

/// <summary>
/// ~~~
/// </summary>
public class AudioClip : Object { }
public class Sprite : Object { }
public class Texture : Object { }

public class Texture2D : Texture {
	public Texture2D(int width, int height) { }
}

public class Material : Object {
	public Texture mainTexture;
	public Material() { }
	public Material(Material source) {
		name = source.name;
		mainTexture = source.mainTexture;
	}
}

public class Renderer : Component {
	Material own;
	public Material sharedMaterial = new Material();
	/// A copy of its own, made on first use.
	public Material material => own ??= new Material(sharedMaterial);
}

public class MeshRenderer : Renderer { }

public class SpriteRenderer : Renderer {
	public Sprite sprite;
}

public class AudioSource : Behaviour {
	public AudioClip clip;
	/// <summary>
	/// Never read in this stub: a playing source stays playing and its time keeps growing, while
	/// Unity stops a non-looping source at the clip's end.
	/// </summary>
	public bool loop;
	public float volume = 1;
	public float time;
	public bool isPlaying { get; private set; }
	bool paused;

	public void Play() {
		time = 0;
		isPlaying = true;
		paused = false;
		Console.WriteLine("[audio] " + name + " plays " + (clip ? clip.name : "nothing"));
	}
	public void Pause() {
		if (!isPlaying) return;
		isPlaying = false;
		paused = true;
		Console.WriteLine("[audio] " + name + " paused");
	}
	public void UnPause() {
		if (!paused) return;
		paused = false;
		isPlaying = true;
		Console.WriteLine("[audio] " + name + " resumed");
	}
	public void PlayOneShot(AudioClip clip) => Console.WriteLine("[audio] " + name + " plays " + (clip ? clip.name : "nothing"));
	internal void Advance(float seconds) {
		if (isPlaying && enabled) time += seconds;
	}
}

public class Camera : Behaviour {
	public static Camera main {
		get {
			foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera")) {
				Camera c = go.GetComponent<Camera>();
				if (c && c.enabled) return c;
			}
			return null;
		}
	}
}

public class Animator : Behaviour {
	/// <summary>
	/// An empty body in this stub; Unity's Animator moves to the named state.
	/// </summary>
	public void Play(string stateName, int layer, float normalizedTime) { }
}

public class Canvas : Behaviour { }

/// Nothing is drawn: there is no renderer.
public static class Gizmos {
	public static Color color { get; set; }
	public static void DrawLine(Vector3 from, Vector3 to) { }
	public static void DrawRay(Vector3 from, Vector3 direction) { }
	public static void DrawSphere(Vector3 center, float radius) { }
	public static void DrawWireSphere(Vector3 center, float radius) { }
}
