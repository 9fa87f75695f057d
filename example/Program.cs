using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: loads the "Start" scene, then runs the commands read from standard input, one a line.
/// </summary>
public static class Program
{
	public static void Main()
	{
		Application.sceneBuilder = Commands.BuildScene;
		Application.LoadLevel("Start");
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			Commands.Run(line);
		}
	}
}

/// <summary>
/// The host's part: builds the scenes Application.LoadLevel asks for and turns each command line
/// into engine input or a call on a loaded object.
/// </summary>
public static class Commands
{
	class CommandError : Exception
	{
		public CommandError(string message) : base(message) { }
	}

	static readonly CultureInfo inv = CultureInfo.InvariantCulture;

	public static void BuildScene(string name)
	{
		Console.WriteLine("[scene] " + name);
		Scenes.Build(name);
	}

	/// <summary>
	/// Runs one command line; a bad line prints a one-line error and changes nothing.
	/// </summary>
	public static void Run(string line)
	{
		line = line.Trim();
		if (line == "" || line.StartsWith("#"))
		{
			return;
		}
		try
		{
			Do(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
		}
		catch (CommandError e)
		{
			Console.WriteLine("error: " + e.Message + " (in \"" + line + "\")");
		}
		catch (Exception e)
		{
			// a script that threw under a click, slide, set or destroy
			Exception inner = e is TargetInvocationException ? e.InnerException : e;
			Console.WriteLine("EXCEPTION: " + inner.GetType().Name + ": " + inner.Message);
		}
	}

	static void Do(string[] w)
	{
		int i = 1;
		GameObject go;
		switch (w[0])
		{
			case "platform":
				Application.platform = Enum<RuntimePlatform>(Word(w, 1));
				break;
			case "debug":
				Debug.isDebugBuild = OnOff(Word(w, 1));
				break;
			case "scene":
				if (Array.IndexOf(Scenes.Names, Word(w, 1)) < 0)
				{
					throw new CommandError("no scene named " + w[1]);
				}
				Application.LoadLevel(w[1]);
				break;
			case "step":
				int frames = (int)Number(w, 1);
				for (int f = 0; f < frames; f++)
				{
					Application.Step();
					// an Ended finger leaves after the frame that saw it end; a Began one is Stationary after it
					Input.touches = Array.ConvertAll(Array.FindAll(Input.touches, t => t.phase != TouchPhase.Ended), t =>
					{
						t.phase = t.phase == TouchPhase.Began ? TouchPhase.Stationary : t.phase;
						return t;
					});
				}
				break;
			case "tilt":
				Input.acceleration = new Vector3(Number(w, 1), Number(w, 2), Number(w, 3));
				break;
			case "key":
			case "release":
				Input.SetKey(Enum<KeyCode>(Word(w, 1)), w[0] == "key");
				break;
			case "mouse":
				Vector3 mouse = new Vector3(Number(w, 1), Number(w, 2), 0);
				bool press = w.Length > 3 && (w[3] == "down" ? true : w[3] == "up" ? false : throw new CommandError("down or up expected"));
				Input.mousePosition = mouse;
				if (w.Length > 3)
				{
					Input.SetMouseButton(0, press);
				}
				break;
			case "touch":
				Touch touch = new Touch();
				touch.fingerId = (int)Number(w, 1);
				touch.position = new Vector2(Number(w, 2), Number(w, 3));
				touch.phase = Enum<TouchPhase>(Word(w, 4));
				List<Touch> touches = new List<Touch>(Input.touches);
				int index = touches.FindIndex(t => t.fingerId == touch.fingerId);
				if (index < 0)
				{
					touches.Add(touch);
				}
				else
				{
					touches[index] = touch;
				}
				Input.touches = touches.ToArray();
				Input.touchSupported = true;
				break;
			case "click":
				Need(Whole(w, 0).GetComponent<Button>(), "Button").onClick.Invoke();
				break;
			case "slide":
				Need(Whole(w, 1).GetComponent<Slider>(), "Slider").value = Number(w, w.Length - 1);
				break;
			case "send":
				go = Named(w, ref i, 1);
				string method = w[i++];
				if (i == w.Length)
				{
					go.SendMessage(method);
				}
				else
				{
					string arg = string.Join(" ", w, i, w.Length - i);
					object value = Find(arg);
					go.SendMessage(method, value ?? Value(arg, ParameterType(go, method)));
				}
				break;
			case "destroy":
				UnityEngine.Object.Destroy(Whole(w, 0));
				break;
			case "set":
				go = Named(w, ref i, 2);
				Set(go, w[i], string.Join(" ", w, i + 1, w.Length - i - 1));
				break;
			case "pref":
				PlayerPrefs.SetInt(Word(w, 1), (int)Number(w, 2));
				break;
			case "show":
				Show(Whole(w, 0), string.Join(" ", w, 1, w.Length - 1));
				break;
			default:
				throw new CommandError("unknown command " + w[0]);
		}
	}

	/// <summary>
	/// The loaded object called NAME, or the K-th made of that name for NAME#K, active or not.
	/// </summary>
	public static GameObject Find(string name)
	{
		int k = 1;
		int hash = name.LastIndexOf('#');
		if (hash > 0 && int.TryParse(name.Substring(hash + 1), out k))
		{
			name = name.Substring(0, hash);
		}
		else
		{
			k = 1;
		}
		foreach (GameObject go in Resources.FindObjectsOfTypeAll<GameObject>())
		{
			if (go.name == name && --k == 0)
			{
				return go;
			}
		}
		return null;
	}

	/// <summary>
	/// Reads the object named from word i on: names may hold spaces, so the longest run of words
	/// that names an object and leaves `rest` words after it is taken.
	/// </summary>
	static GameObject Named(string[] w, ref int i, int rest)
	{
		for (int end = w.Length - rest; end > i; end--)
		{
			GameObject go = Find(string.Join(" ", w, i, end - i));
			if (go != null)
			{
				i = end;
				return go;
			}
		}
		throw new CommandError(w.Length - rest > i ? "no object named " + string.Join(" ", w, i, w.Length - rest - i) : "missing arguments");
	}

	/// <summary>
	/// The object named by all the words after the command but the last `rest`.
	/// </summary>
	static GameObject Whole(string[] w, int rest)
	{
		string name = w.Length > rest + 1 ? string.Join(" ", w, 1, w.Length - 1 - rest) : throw new CommandError("missing arguments");
		return Find(name) ?? throw new CommandError("no object named " + name);
	}

	static string Word(string[] w, int i)
	{
		return i < w.Length ? w[i] : throw new CommandError("missing argument " + i);
	}

	static float Number(string[] w, int i)
	{
		float f;
		return float.TryParse(Word(w, i), NumberStyles.Float, inv, out f) ? f : throw new CommandError("not a number: " + w[i]);
	}

	static bool OnOff(string s)
	{
		return s == "on" ? true : s == "off" ? false : throw new CommandError("on or off expected");
	}

	static T Enum<T>(string s) where T : struct
	{
		T value;
		return System.Enum.TryParse(s, true, out value) ? value : throw new CommandError("no " + typeof(T).Name + " named " + s);
	}

	static T Need<T>(T component, string what) where T : class
	{
		return component ?? throw new CommandError("no " + what + " on that object");
	}

	/// <summary>
	/// The parameter type of the first one-parameter method of that name on the object's scripts.
	/// </summary>
	static Type ParameterType(GameObject go, string method)
	{
		foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
		{
			foreach (MethodInfo m in mb.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
			{
				if (m.Name == method && m.GetParameters().Length == 1)
				{
					return m.GetParameters()[0].ParameterType;
				}
			}
		}
		return typeof(string);
	}

	/// <summary>
	/// Text turned into a value of type t: an object by name, a number, bool, enum, or a vector or
	/// colour written as "x,y[,z[,w]]".
	/// </summary>
	static object Value(string s, Type t)
	{
		if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
		{
			GameObject go = Find(s) ?? throw new CommandError("no object named " + s);
			return t == typeof(GameObject) ? go : Need(go.GetComponent(t), t.Name);
		}
		try
		{
			if (t.IsEnum)
			{
				return System.Enum.Parse(t, s, true);
			}
			if (t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Color))
			{
				float[] f = Array.ConvertAll(s.Trim('(', ')').Split(','), x => float.Parse(x, inv));
				if (t == typeof(Vector2))
				{
					return new Vector2(f[0], f[1]);
				}
				return t == typeof(Vector3) ? new Vector3(f[0], f[1], f[2]) : new Color(f[0], f[1], f[2], f.Length > 3 ? f[3] : 1);
			}
			return Convert.ChangeType(s, t, inv);
		}
		catch (Exception)
		{
			throw new CommandError("cannot read \"" + s + "\" as " + t.Name);
		}
	}

	static void Set(GameObject go, string member, string text)
	{
		foreach (Component c in go.GetComponents<Component>())
		{
			FieldInfo field = c.GetType().GetField(member);
			PropertyInfo property = c.GetType().GetProperty(member);
			if (field != null)
			{
				field.SetValue(c, Value(text, field.FieldType));
				return;
			}
			if (property != null && property.CanWrite)
			{
				property.SetValue(c, Value(text, property.PropertyType));
				return;
			}
		}
		throw new CommandError("no component there has " + member);
	}

	static void Show(GameObject go, string name)
	{
		Console.WriteLine(name + " active=" + Text(go.activeSelf) + " pos=" + Text(go.transform.position) + " scale=" + Text(go.transform.localScale));
		foreach (Component c in go.GetComponents<Component>())
		{
			PropertyInfo enabled = c.GetType().GetProperty("enabled");
			StringBuilder sb = new StringBuilder("  " + c.GetType().Name + " enabled=" + (enabled == null ? "true" : Text(enabled.GetValue(c))));
			foreach (MemberInfo m in c.GetType().GetMembers(BindingFlags.Public | BindingFlags.Instance))
			{
				FieldInfo field = m as FieldInfo;
				PropertyInfo property = m as PropertyInfo;
				Type type = field != null ? field.FieldType : property != null && property.CanRead && property.GetIndexParameters().Length == 0 ? property.PropertyType : null;
				// members of Object, Component and Behaviour (name, tag, enabled) are left out
				if (type == null || m.Name == "enabled" || m.DeclaringType.IsAssignableFrom(typeof(MonoBehaviour)) || !(type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Color)))
				{
					continue;
				}
				try
				{
					sb.Append(" " + m.Name + "=" + Text(field != null ? field.GetValue(c) : property.GetValue(c)));
				}
				catch (TargetInvocationException)
				{
				}
			}
			Console.WriteLine(sb);
		}
	}

	/// <summary>
	/// A plain value as text: invariant numbers to 4 decimals, lower-case bools, quoted text.
	/// </summary>
	static string Text(object v)
	{
		switch (v)
		{
			case null:
				return "null";
			case bool b:
				return b ? "true" : "false";
			case float f:
				return (Math.Round(f, 4) + 0.0).ToString(inv);
			case double d:
				return (Math.Round(d, 4) + 0.0).ToString(inv);
			case string s:
				return "\"" + s.Replace("\n", "\\n") + "\"";
			case Vector2 a:
				return "(" + Text(a.x) + ", " + Text(a.y) + ")";
			case Vector3 a:
				return "(" + Text(a.x) + ", " + Text(a.y) + ", " + Text(a.z) + ")";
			case Color a:
				return "(" + Text(a.r) + ", " + Text(a.g) + ", " + Text(a.b) + ", " + Text(a.a) + ")";
			default:
				return Convert.ToString(v, inv);
		}
	}
}
