// Stand-in for Unity's math types (Vector2, Vector3, Quaternion, Mathf, Random, Color, Rect,
// AnimationCurve): plain versions of the members the game's scripts call; not Unity itself.
using System;
using System.Globalization;

namespace UnityEngine;

public struct Vector2 {
	public float x, y;
	public Vector2(float x, float y) { this.x = x; this.y = y; }
	public static Vector2 zero => new Vector2(0, 0);
	public float magnitude => (float)Math.Sqrt(x * x + y * y);
	public void Normalize() {
		float m = magnitude;
		this = m > 1e-5f ? new Vector2(x / m, y / m) : zero;
	}
	public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
	public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
	public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
	public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y);
}

public struct Vector3 {
	public float x, y, z;
	public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
	public static Vector3 zero => new Vector3(0, 0, 0);
	public static Vector3 one => new Vector3(1, 1, 1);
	public static Vector3 up => new Vector3(0, 1, 0);
	public static Vector3 down => new Vector3(0, -1, 0);
	public static Vector3 right => new Vector3(1, 0, 0);
	public static Vector3 forward => new Vector3(0, 0, 1);
	public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
	public Vector3 normalized {
		get {
			Vector3 v = this;
			v.Normalize();
			return v;
		}
	}
	public void Normalize() {
		float m = magnitude;
		this = m > 1e-5f ? this / m : zero;
	}
	public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
	public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
	public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
	public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
	public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
	public static float Angle(Vector3 from, Vector3 to) {
		float m = from.magnitude * to.magnitude;
		return m < 1e-10f ? 0 : (float)(Math.Acos(Mathf.Clamp(Dot(from, to) / m, -1, 1)) * Mathf.Rad2Deg);
	}
	public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
	public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
	public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
	public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
	public static Vector3 operator *(float d, Vector3 a) => a * d;
	public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
	public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
}

public struct Quaternion {
	public float x, y, z, w;
	public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
	public static Quaternion identity => new Quaternion(0, 0, 0, 1);

	public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
		a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
		a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
		a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
		a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

	public static Vector3 operator *(Quaternion q, Vector3 v) {
		var u = new Vector3(q.x, q.y, q.z);
		Vector3 t = Vector3.Cross(u, v) * 2;
		return v + t * q.w + Vector3.Cross(u, t);
	}

	public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

	static Quaternion Axis(Vector3 axis, float degrees) {
		float h = degrees * Mathf.Deg2Rad / 2, s = (float)Math.Sin(h);
		return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(h));
	}

	/// Unity's order: z first, then x, then y.
	public static Quaternion Euler(Vector3 e) => Axis(Vector3.up, e.y) * Axis(Vector3.right, e.x) * Axis(Vector3.forward, e.z);

	public Vector3 eulerAngles {
		get {
			float m02 = 2 * (x * z + w * y), m12 = 2 * (y * z - w * x), m22 = 1 - 2 * (x * x + y * y);
			float m10 = 2 * (x * y + w * z), m11 = 1 - 2 * (x * x + z * z);
			float ex = (float)Math.Asin(Mathf.Clamp(-m12, -1, 1));
			var e = new Vector3(ex, (float)Math.Atan2(m02, m22), (float)Math.Atan2(m10, m11)) * Mathf.Rad2Deg;
			return new Vector3(Wrap(e.x), Wrap(e.y), Wrap(e.z));
		}
		set => this = Euler(value);
	}

	static float Wrap(float a) => (a % 360 + 360) % 360;

	public static Quaternion LookRotation(Vector3 forward, Vector3 up) {
		Vector3 f = forward.normalized, r = Vector3.Cross(up, f).normalized;
		if (r.magnitude == 0) r = Vector3.right;
		Vector3 u = Vector3.Cross(f, r);
		float trace = r.x + u.y + f.z;
		if (trace > 0) {
			float s = (float)Math.Sqrt(trace + 1) * 2;
			return new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, s / 4);
		}
		if (r.x > u.y && r.x > f.z) {
			float s = (float)Math.Sqrt(1 + r.x - u.y - f.z) * 2;
			return new Quaternion(s / 4, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
		}
		if (u.y > f.z) {
			float s = (float)Math.Sqrt(1 + u.y - r.x - f.z) * 2;
			return new Quaternion((u.x + r.y) / s, s / 4, (f.y + u.z) / s, (f.x - r.z) / s);
		}
		float s2 = (float)Math.Sqrt(1 + f.z - r.x - u.y) * 2;
		return new Quaternion((f.x + r.z) / s2, (f.y + u.z) / s2, s2 / 4, (r.y - u.x) / s2);
	}

	public static Quaternion FromToRotation(Vector3 from, Vector3 to) {
		Vector3 axis = Vector3.Cross(from, to);
		float angle = Vector3.Angle(from, to);
		if (axis.magnitude < 1e-6f) return angle < 90 ? identity : Axis(Math.Abs(from.x) < 0.9f ? Vector3.right : Vector3.up, 180);
		return Axis(axis.normalized, angle);
	}
}

public static class Mathf {
	public const float PI = (float)Math.PI;
	public const float Rad2Deg = 180f / PI;
	public const float Deg2Rad = PI / 180f;
	public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
	public static float Clamp01(float v) => Clamp(v, 0, 1);
	public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
	public static float InverseLerp(float a, float b, float v) => a != b ? Clamp01((v - a) / (b - a)) : 0;
	public static float Max(float a, float b) => a > b ? a : b;
	public static float Min(float a, float b) => a < b ? a : b;
	public static float Abs(float v) => Math.Abs(v);
	public static float Sign(float v) => v >= 0 ? 1 : -1;
	public static float Sin(float v) => (float)Math.Sin(v);
	public static float Cos(float v) => (float)Math.Cos(v);
	public static float Asin(float v) => (float)Math.Asin(v);
}

public static class Random {
	static System.Random random = new System.Random();
	/// <summary>
	/// Only a float overload exists here, and max itself is never returned because NextDouble stays
	/// below 1; Unity's float Range can return max, and Unity also has an int overload that
	/// excludes max.
	/// </summary>
	public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
}

public struct Color {
	public float r, g, b, a;
	public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
	public static Color white => new Color(1, 1, 1);
	public static Color red => new Color(1, 0, 0);
	public static Color green => new Color(0, 1, 0);
	public static Color cyan => new Color(0, 1, 1);
	public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
}

public struct Rect {
	public float width;
	/// <summary>
	/// Unity's Rect also has x, y and height and no one-argument constructor; this stub keeps only
	/// a width.
	/// </summary>
	public Rect(float width) { this.width = width; }
}

public struct Keyframe {
	public float time, value;
	public Keyframe(float time, float value) { this.time = time; this.value = value; }
}

/// Linear between keys, holding the end values outside them.
public class AnimationCurve {
	public Keyframe[] keys;
	public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
	public float Evaluate(float t) {
		if (keys.Length == 0) return 0;
		if (t <= keys[0].time) return keys[0].value;
		for (int i = 1; i < keys.Length; i++)
			if (t <= keys[i].time) return Mathf.Lerp(keys[i - 1].value, keys[i].value, Mathf.InverseLerp(keys[i - 1].time, keys[i].time, t));
		return keys[keys.Length - 1].value;
	}
}
