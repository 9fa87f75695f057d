// Stand-in for the Unity engine's object model (Object, GameObject, Component, MonoBehaviour):
// a plain headless version that lets the game's scripts run; not Unity itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object {
	internal bool destroyed;
	public virtual string name { get; set; }

	public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
	public static bool operator ==(Object a, Object b) => (!a || !b) ? (!a && !b) : ReferenceEquals(a, b);
	public static bool operator !=(Object a, Object b) => !(a == b);
	public override bool Equals(object o) => o is Object other ? this == other : (o == null && !this);
	public override int GetHashCode() => base.GetHashCode();
	public override string ToString() => name;
	internal Object CloneRaw() => (Object)MemberwiseClone();

	public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
	public static Object Instantiate(Object original) {
		GameObject source = original is Component c ? c.gameObject : (GameObject)original;
		Engine.holdAwake++;
		var map = new Dictionary<Object, Object>();
		GameObject copy = Engine.CloneTree(source, map);
		copy.name = source.name + "(Clone)";
		copy.transform.localPosition = source.transform.position;
		copy.transform.localRotation = source.transform.rotation;
		foreach (Object o in map.Values) if (o is Component comp) Engine.Remap(comp, map);
		Engine.holdAwake--;
		Engine.AwakeTree(copy);
		return original is Component ? map[original] : copy;
	}

	public static void Destroy(Object obj) {
		if (!obj) return;
		// Outside Engine.Step the object is destroyed at once in this stub, while Unity always
		// delays Destroy until after the current Update loop.
		if (Engine.inFrame) Engine.toDestroy.Add(obj);
		else Engine.DestroyNow(obj);
	}
	public static void DestroyImmediate(Object obj) {
		if (obj) Engine.DestroyNow(obj);
	}
	public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
	public static T[] FindObjectsOfType<T>() where T : Object =>
		Engine.objects.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
}

public sealed class GameObject : Object {
	internal List<Component> components = new List<Component>();
	internal bool active = true;
	public string tag = "Untagged";
	public int layer;

	public GameObject() : this("New Game Object") { }
	public GameObject(string name) {
		this.name = name;
		Attach(new Transform());
		Engine.objects.Add(this);
	}

	public Transform transform => (Transform)components[0];
	public GameObject gameObject => this;
	public bool activeSelf => active;
	public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
	public Scene scene => new Scene { isLoaded = !Engine.unloading };

	public void SetActive(bool value) {
		if (active == value) return;
		active = value;
		if (value) Engine.AwakeTree(this);
	}

	internal void Attach(Component c) {
		c.go = this;
		components.Add(c);
	}

	public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
	public Component AddComponent(Type type) {
		foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
			if (GetComponent(r.type) == null) AddComponent(r.type);
		bool ui = typeof(UnityEngine.EventSystems.UIBehaviour).IsAssignableFrom(type) || type == typeof(Canvas);
		if ((ui || type == typeof(RectTransform)) && !(transform is RectTransform)) {
			var rt = new RectTransform();
			rt.CopyFrom(transform);
			transform.MoveLinksTo(rt);
			rt.go = this;
			components[0] = rt;
		}
		if (type == typeof(RectTransform)) return transform;
		var c = (Component)Activator.CreateInstance(type);
		Attach(c);
		if (c is MonoBehaviour mb && Engine.holdAwake == 0 && activeInHierarchy) Engine.Awake(mb);
		return c;
	}

	public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
	public T GetComponent<T>() => components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();
	public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();

	public void SendMessage(string methodName) => SendMessage(methodName, null, false);
	public void SendMessage(string methodName, object value) => SendMessage(methodName, value, true);
	void SendMessage(string methodName, object value, bool hasValue) {
		bool received = false;
		foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToArray())
			received |= Engine.Call(mb, methodName, value, hasValue);
		if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
	}

	/// <summary>
	/// Only an exact name is matched here; Unity's Find also accepts a slash-separated path through
	/// the hierarchy.
	/// </summary>
	public static GameObject Find(string name) => Engine.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
	public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
}

/// The scene an object is in (UnityEngine.SceneManagement in Unity); not loaded while it unloads.
public struct Scene {
	public bool isLoaded { get; internal set; }
}

public class Component : Object {
	internal GameObject go;
	public GameObject gameObject => go;
	public Transform transform => go.transform;
	public override string name { get => go.name; set => go.name = value; }
	public string tag => go.tag;
	public T GetComponent<T>() => go.GetComponent<T>();
}

public class Behaviour : Component {
	public bool enabled { get; set; } = true;
}

public sealed class WaitForSeconds {
	internal float seconds;
	public WaitForSeconds(float seconds) { this.seconds = seconds; }
}

public sealed class Coroutine {
	internal MonoBehaviour owner;
	internal string methodName;
	internal IEnumerator routine;
	internal object waitFor;
	internal float resumeAt;
	internal bool done;
}

public class MonoBehaviour : Behaviour {
	internal bool awoken, started;

	public Coroutine StartCoroutine(string methodName) {
		MethodInfo m = Engine.FindMethod(GetType(), methodName, false);
		var co = StartCoroutine((IEnumerator)m.Invoke(this, null));
		co.methodName = methodName;
		return co;
	}
	public Coroutine StartCoroutine(IEnumerator routine) {
		var co = new Coroutine { owner = this, routine = routine };
		Engine.coroutines.Add(co);
		Engine.Resume(co);
		return co;
	}
	public void StopCoroutine(string methodName) {
		foreach (Coroutine co in Engine.coroutines)
			if (co.owner == this && co.methodName == methodName) co.done = true;
	}
	public void Invoke(string methodName, float time) {
		Engine.invokes.Add((this, methodName, Time.time + time));
	}
}

[AttributeUsage(AttributeTargets.Class)]
public sealed class ExecuteInEditMode : Attribute { }

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public sealed class RequireComponent : Attribute {
	public Type type;
	public RequireComponent(Type type) { this.type = type; }
}

public static class Resources {
	/// <summary>
	/// Only scene objects and their components are searched in this stub, so assets such as clips,
	/// sprites and materials are never found, unlike Unity.
	/// </summary>
	public static T[] FindObjectsOfTypeAll<T>() where T : Object =>
		Engine.objects.Where(g => !g.destroyed).SelectMany(g => g.components.Prepend<Object>(g)).OfType<T>().Distinct().ToArray();
}
