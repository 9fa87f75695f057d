// Stand-in for the Unity player's loop: scene loading, messages, frames, coroutines and invokes,
// run headless for the game's scripts; not Unity itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

internal static class Engine {
	internal static List<GameObject> objects = new List<GameObject>();
	internal static List<Coroutine> coroutines = new List<Coroutine>();
	internal static List<(MonoBehaviour owner, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
	internal static List<Object> toDestroy = new List<Object>();
	internal static int holdAwake;
	internal static bool inFrame;
	internal static string pendingLevel;
	internal static bool unloading;
	static Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();

	internal static MethodInfo FindMethod(Type type, string name, bool withArgument) {
		if (methods.TryGetValue((type, name, withArgument), out MethodInfo found)) return found;
		for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType) {
			var candidates = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
				.Where(m => m.Name == name && m.GetParameters().Length <= 1).OrderBy(m => m.GetParameters().Length == (withArgument ? 1 : 0) ? 0 : 1);
			found = candidates.FirstOrDefault();
		}
		return methods[(type, name, withArgument)] = found;
	}

	/// Calls a message on one behaviour; returns whether it has such a method.
	internal static bool Call(MonoBehaviour mb, string name, object value = null, bool hasValue = false) {
		MethodInfo m = FindMethod(mb.GetType(), name, hasValue);
		if (m == null) return false;
		ParameterInfo[] ps = m.GetParameters();
		object[] args = ps.Length == 0 ? null : new[] { value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
		try {
			m.Invoke(mb, args);
		}
		catch (TargetInvocationException e) {
			Report(e.InnerException);
		}
		return true;
	}

	internal static void Report(Exception e) {
		Console.WriteLine("EXCEPTION: " + e.GetType().Name + ": " + e.Message);
	}

	internal static void Awake(MonoBehaviour mb) {
		if (mb.awoken) return;
		mb.awoken = true;
		// Only Awake is sent here; OnEnable, which Unity sends right after Awake to an enabled
		// behaviour, never is.
		Call(mb, "Awake");
	}

	internal static void AwakeTree(GameObject go) {
		if (holdAwake > 0 || !go.activeInHierarchy) return;
		foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray()) Awake(mb);
		foreach (Transform child in go.transform.children.ToArray()) AwakeTree(child.gameObject);
	}

	static IEnumerable<MonoBehaviour> Live() =>
		objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>().ToArray();

	static bool Runs(MonoBehaviour mb) => !mb.destroyed && mb.enabled && mb.awoken && mb.gameObject.activeInHierarchy;

	static void RunStarts() {
		foreach (MonoBehaviour mb in Live())
			if (Runs(mb) && !mb.started) {
				mb.started = true;
				Call(mb, "Start");
			}
	}

	static void Broadcast(string message) {
		foreach (MonoBehaviour mb in Live())
			if (Runs(mb) && mb.started) Call(mb, message);
	}

	internal static void Step() {
		inFrame = true;
		Time.BeginFrame();
		RunStarts();
		if (Time.timeScale > 0) {
			// FixedUpdate and the physics step run once per frame here, with that frame's delta,
			// whereas Unity runs them on a fixed timestep, zero or more times per frame.
			Broadcast("FixedUpdate");
			Physics.Simulate(Time.deltaTime);
		}
		RunStarts();
		// LateUpdate, which Unity sends after Update, is never sent by this stub.
		Broadcast("Update");
		foreach (Coroutine co in coroutines.ToArray())
			if (!co.done && Ready(co)) Resume(co);
		coroutines.RemoveAll(co => co.done);
		foreach (var call in invokes.ToArray())
			if (call.at <= Time.time) {
				invokes.Remove(call);
				if (call.owner) Call(call.owner, call.method);
			}
		foreach (AudioSource source in Object.FindObjectsOfType<AudioSource>()) source.Advance(1f / 60f);
		Input.EndFrame();
		inFrame = false;
		foreach (Object o in toDestroy.ToArray()) Object.DestroyImmediate(o);
		toDestroy.Clear();
		if (pendingLevel != null) Load(pendingLevel);
	}

	static bool Ready(Coroutine co) {
		if (!co.owner || !co.owner.gameObject.activeInHierarchy) {
			co.done = true;
			return false;
		}
		if (co.waitFor is WaitForSeconds) return Time.time >= co.resumeAt;
		if (co.waitFor is Coroutine inner) return inner.done;
		return true;
	}

	internal static void Resume(Coroutine co) {
		try {
			if (!co.routine.MoveNext()) co.done = true;
		}
		catch (Exception e) {
			Report(e);
			co.done = true;
		}
		if (co.done) {
			foreach (Coroutine waiting in coroutines.ToArray())
				if (waiting.waitFor == co && !waiting.done) Resume(waiting);
			return;
		}
		co.waitFor = co.routine.Current;
		if (co.waitFor is WaitForSeconds wait) co.resumeAt = Time.time + wait.seconds;
	}

	internal static void DestroyNow(Object obj) {
		if (obj is GameObject go) {
			foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
			foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray())
				if (mb.awoken) Call(mb, "OnDestroy");
			foreach (Component c in go.components) c.destroyed = true;
			go.destroyed = true;
			go.transform.SetParent(null, false);
			objects.Remove(go);
		}
		else if (obj is Component c) {
			if (c is MonoBehaviour mb && mb.awoken) Call(mb, "OnDestroy");
			c.destroyed = true;
			c.gameObject.components.Remove(c);
		}
		else obj.destroyed = true;
	}

	internal static void Load(string name) {
		pendingLevel = null;
		unloading = true;
		foreach (MonoBehaviour mb in objects.SelectMany(g => g.components).OfType<MonoBehaviour>().ToArray())
			if (mb.awoken && !mb.destroyed) Call(mb, "OnDestroy");
		unloading = false;
		foreach (GameObject go in objects) {
			go.destroyed = true;
			foreach (Component c in go.components) c.destroyed = true;
		}
		objects.Clear();
		coroutines.Clear();
		invokes.Clear();
		toDestroy.Clear();
		Application.loadedLevelName = name;
		Time.timeSinceLevelLoad = 0;
		holdAwake++;
		try {
			Application.sceneBuilder?.Invoke(name);
		}
		finally {
			holdAwake--;
		}
		foreach (GameObject go in objects.ToArray())
			if (go.activeInHierarchy)
				foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray()) Awake(mb);
	}

	internal static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map) {
		var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer, active = source.active };
		if (source.transform is RectTransform) copy.AddComponent<RectTransform>();
		copy.transform.CopyFrom(source.transform);
		map[source] = copy;
		map[source.transform] = copy.transform;
		foreach (Component c in source.components.Skip(1)) {
			// Every field is copied here by a shallow member-wise copy, serialized or not; Unity's
			// Instantiate copies only serialized fields.
			var clone = (Component)c.CloneRaw();
			if (clone is MonoBehaviour mb) mb.awoken = mb.started = false;
			copy.Attach(clone);
			map[c] = clone;
		}
		foreach (Transform child in source.transform.children) CloneTree(child.gameObject, map).transform.SetParent(copy.transform, false);
		return copy;
	}

	internal static void Remap(Component c, Dictionary<Object, Object> map) {
		if (c is Transform) return;
		for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				object value = f.GetValue(c);
				// UnityEvent fields get a fresh empty event here, so a clone loses its listeners,
				// which Unity's Instantiate carries over for persistent ones.
				if (value is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(c, mapped);
				else if (value is UnityEngine.Events.UnityEventBase) f.SetValue(c, Activator.CreateInstance(value.GetType()));
			}
	}
}
