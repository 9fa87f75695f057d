// Stand-in for Unity's physics engine: rigidbodies integrated with gravity, axis-aligned boxes and
// spheres, contacts, triggers and raycasts, kept plain; not Unity itself.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public enum ForceMode { Force, Acceleration }

public class Rigidbody : Component {
	public Vector3 velocity;
	/// <summary>
	/// Simulate never reads this in the stub, so bodies never turn; Unity rotates a body by its
	/// angular velocity.
	/// </summary>
	public Vector3 angularVelocity;
	public bool useGravity = true;
	public float mass = 1;
	internal Vector3 pending;

	public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);
	public void AddForce(Vector3 force, ForceMode mode) {
		float dt = Time.deltaTime;
		switch (mode) {
			case ForceMode.Force: pending += force * (dt / mass); break;
			default: pending += force * dt; break;
		}
	}
}

public class Collider : Component {
	public bool isTrigger;
	internal Rigidbody attachedRigidbody => GetComponent<Rigidbody>();
	internal float Scale(float r) {
		Vector3 s = transform.lossyScale;
		return r * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
	}
}

public class BoxCollider : Collider {
	public Vector3 center;
	public Vector3 size = Vector3.one;
	internal Vector3 Min => transform.position + Vector3.Scale(center, transform.lossyScale) - Half;
	internal Vector3 Max => transform.position + Vector3.Scale(center, transform.lossyScale) + Half;
	Vector3 Half {
		get {
			Vector3 s = Vector3.Scale(size, transform.lossyScale) / 2;
			return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
		}
	}
}

public class SphereCollider : Collider {
	public float radius = 0.5f;
	internal float WorldRadius => Scale(radius);
}

public class Collision {
	public GameObject gameObject;
}

public struct Ray {
	public Vector3 origin, direction;
	public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
}

public struct RaycastHit {
	public Vector3 point;
	public float distance;
	public Collider collider;
}

public static class LayerMask {
	static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Ball", "Platform" };
	/// <summary>
	/// Layer names come from a fixed table in this stub, while Unity reads them from the project's
	/// tag and layer settings.
	/// </summary>
	public static int NameToLayer(string name) => Array.IndexOf(names, name) is int i && i >= 0 && name != "" ? i : -1;
}

public static class Physics {
	public static Vector3 gravity = new Vector3(0, -9.81f, 0);
	const int DefaultRaycastLayers = ~(1 << 2);
	static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
	static HashSet<(Collider, Collider)> triggers = new HashSet<(Collider, Collider)>();

	static Collider[] Colliders() => Object.FindObjectsOfType<Collider>();

	/// Closest point of a collider's surface or volume to p.
	static Vector3 Closest(Collider c, Vector3 p) {
		if (c is BoxCollider b) {
			Vector3 min = b.Min, max = b.Max;
			return new Vector3(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y), Mathf.Clamp(p.z, min.z, max.z));
		}
		var s = (SphereCollider)c;
		Vector3 d = p - s.transform.position;
		return d.magnitude <= s.WorldRadius ? p : s.transform.position + d.normalized * s.WorldRadius;
	}

	static bool Overlaps(Collider a, Collider b) {
		if (a is SphereCollider s) return (Closest(b, s.transform.position) - s.transform.position).magnitude <= s.WorldRadius;
		if (b is SphereCollider) return Overlaps(b, a);
		var x = (BoxCollider)a;
		var y = (BoxCollider)b;
		Vector3 amin = x.Min, amax = x.Max, bmin = y.Min, bmax = y.Max;
		return amin.x <= bmax.x && bmin.x <= amax.x && amin.y <= bmax.y && bmin.y <= amax.y && amin.z <= bmax.z && bmin.z <= amax.z;
	}

	internal static void Simulate(float dt) {
		foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>()) {
			if (rb.useGravity) rb.velocity += gravity * dt;
			rb.velocity += rb.pending;
			rb.pending = Vector3.zero;
			rb.transform.position += rb.velocity * dt;
		}
		Collider[] all = Colliders();
		var nowContacts = new HashSet<(Collider, Collider)>();
		// Only non-trigger spheres with a rigidbody are pushed out of other colliders here; in
		// this stub a box with a rigidbody passes through everything, while in Unity it collides.
		foreach (SphereCollider s in all.OfType<SphereCollider>().Where(c => !c.isTrigger && c.attachedRigidbody != null)) {
			Rigidbody rb = s.attachedRigidbody;
			foreach (Collider c in all.Where(c => !c.isTrigger && c.gameObject != s.gameObject)) {
				Vector3 p = s.transform.position, q = Closest(c, p), n = p - q;
				float r = s.WorldRadius, dist = n.magnitude;
				if (r <= 0 || dist > r + 0.01f) continue;
				if (dist < 1e-6f) {
					n = Vector3.up;
					dist = 0;
				}
				else n = n / dist;
				if (dist < r) s.transform.position = p + n * (r - dist);
				float into = Vector3.Dot(rb.velocity, n);
				if (into < 0) rb.velocity -= n * into;
				nowContacts.Add((s, c));
			}
		}
		// Only Enter messages are sent in this stub; Unity also sends Stay and Exit messages for
		// collisions and triggers.
		foreach (var (a, b) in nowContacts.Except(contacts).ToArray()) {
			Notify(a.gameObject, "OnCollisionEnter", new Collision { gameObject = b.gameObject });
			Notify(b.gameObject, "OnCollisionEnter", new Collision { gameObject = a.gameObject });
		}
		contacts = nowContacts;

		var nowTriggers = new HashSet<(Collider, Collider)>();
		for (int i = 0; i < all.Length; i++)
			for (int j = i + 1; j < all.Length; j++) {
				Collider a = all[i], b = all[j];
				if (a.gameObject == b.gameObject || !(a.isTrigger || b.isTrigger)) continue;
				if (a.attachedRigidbody == null && b.attachedRigidbody == null) continue;
				if (Overlaps(a, b)) nowTriggers.Add((a, b));
			}
		foreach (var (a, b) in nowTriggers.Except(triggers).ToArray()) {
			Notify(a.gameObject, "OnTriggerEnter", b);
			Notify(b.gameObject, "OnTriggerEnter", a);
		}
		triggers = nowTriggers;
	}

	static void Notify(GameObject go, string message, object value) {
		if (!go) return;
		foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>()) Engine.Call(mb, message, value, true);
	}

	public static bool Raycast(Ray ray, float maxDistance, int layerMask) => Raycast(ray, out _, maxDistance, layerMask);
	public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers);
	public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) {
		hitInfo = new RaycastHit { distance = float.MaxValue };
		foreach (Collider c in Colliders()) {
			if (c.isTrigger || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
			if ((Closest(c, ray.origin) - ray.origin).magnitude < 1e-6f) continue;
			float d = Hit(c, ray);
			if (d >= 0 && d <= maxDistance && d < hitInfo.distance)
				hitInfo = new RaycastHit { distance = d, point = ray.origin + ray.direction * d, collider = c };
		}
		return hitInfo.collider != null;
	}

	/// Distance along the ray to the collider, or -1.
	static float Hit(Collider c, Ray ray) {
		if (c is SphereCollider s) {
			Vector3 m = ray.origin - s.transform.position;
			float b = Vector3.Dot(m, ray.direction), k = Vector3.Dot(m, m) - s.WorldRadius * s.WorldRadius, disc = b * b - k;
			if (disc < 0) return -1;
			float t = -b - (float)Math.Sqrt(disc);
			return t >= 0 ? t : -1;
		}
		var box = (BoxCollider)c;
		float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
		float[] lo = { box.Min.x, box.Min.y, box.Min.z }, hi = { box.Max.x, box.Max.y, box.Max.z };
		float near = 0, far = float.MaxValue;
		for (int i = 0; i < 3; i++) {
			if (Math.Abs(d[i]) < 1e-8f) {
				if (o[i] < lo[i] || o[i] > hi[i]) return -1;
				continue;
			}
			float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
			near = Math.Max(near, Math.Min(t1, t2));
			far = Math.Min(far, Math.Max(t1, t2));
			if (near > far) return -1;
		}
		return near;
	}
}
