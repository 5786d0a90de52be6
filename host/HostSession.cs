using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;

// One run of the game as a player drives it: boots like a fresh start of the program, then runs
// frames as the typed commands of DESIGN.md ask.
public class HostSession
{
	public bool Ended { get; private set; }

	public HostSession(string prefsPath)
	{
		EngineDriver.Reset();
		EngineDriver.PrefsPath = prefsPath;
		RestartStatics(typeof(UIButton).Assembly, typeof(UserStats).Assembly);
		EngineDriver.RegisterScene("CharacterSelector", MenuScene.Build);
		EngineDriver.RegisterScene("MapGeneratorTest", RunScene.Build);
		EngineDriver.RegisterScene("Results", ResultsScene.Build);
		EngineDriver.LoadScene("CharacterSelector");
		EngineDriver.Frame();
	}

	// The game's and plug-ins' statics as a fresh process has them, taken at the first boot.
	static List<KeyValuePair<FieldInfo, object>> fresh;

	// A new process starts the statics over: each takes its fresh value again (arrays and
	// collections as new copies of it), then UserStats loads the saved stats from the prefs file.
	static void RestartStatics(params Assembly[] assemblies)
	{
		if (fresh == null) {
			fresh = new List<KeyValuePair<FieldInfo, object>>();
			List<Type> types = new List<Type>();
			foreach (Assembly asm in assemblies)
				foreach (Type t in asm.GetTypes())
					if (!t.ContainsGenericParameters)
						types.Add(t);
			foreach (Type t in types)
				RuntimeHelpers.RunClassConstructor(t.TypeHandle);
			foreach (Type t in types)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsLiteral && !f.IsInitOnly)
						fresh.Add(new KeyValuePair<FieldInfo, object>(f, f.GetValue(null)));
		}
		foreach (KeyValuePair<FieldInfo, object> kv in fresh) {
			object v = kv.Value;
			if (v is Array a)
				v = a.Clone();
			else if (v is System.Collections.ICollection && v.GetType().IsGenericType)
				v = Activator.CreateInstance(v.GetType(), v);
			kv.Key.SetValue(null, v);
		}
		UserStats.LoadStats();
	}

	public string Execute(string commandLine)
	{
		string[] w = commandLine.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0)
			return "";
		try {
			string output = Run(w);
			// The game may quit by itself (Application.Quit).
			if (EngineDriver.QuitRequested)
				Ended = true;
			return output;
		}
		catch (IndexOutOfRangeException) {
			return "error: missing argument to " + w[0] + "\n";
		}
		catch (FormatException) {
			return "error: bad argument to " + w[0] + "\n";
		}
		catch (ArgumentException) {
			return "error: bad argument to " + w[0] + "\n";
		}
	}

	string Run(string[] w)
	{
		switch (w[0]) {
		case "show": return Show();
		case "stats": return Stats();
		case "tap": return Tap(w[1]);
		case "key":
			EngineDriver.PressKey(Key(w[1]));
			EngineDriver.Frame();
			return "";
		case "hold":
			EngineDriver.SetKey(Key(w[1]), true);
			EngineDriver.Run(F(w[2]));
			EngineDriver.SetKey(Key(w[1]), false);
			EngineDriver.Frame();
			return "";
		case "touch":
			EngineDriver.TouchDown(new Vector2(F(w[1]), F(w[2])));
			EngineDriver.Run(F(w[3]));
			EngineDriver.TouchUp();
			EngineDriver.Frame();
			return "";
		case "swipe": return Swipe(new Vector2(F(w[1]), F(w[2])), new Vector2(F(w[3]), F(w[4])), F(w[5]));
		case "tilt":
			EngineDriver.SetAcceleration(new Vector3(F(w[1]), 0f, -1f));
			EngineDriver.Run(F(w[2]));
			EngineDriver.SetAcceleration(new Vector3(0f, 0f, -1f));
			return "";
		case "wait":
			EngineDriver.Run(F(w[1]));
			return "";
		case "quit":
			PlayerPrefs.Save();
			Ended = true;
			return "bye\n";
		default:
			return "error: unknown command " + w[0] + "\n";
		}
	}

	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	static KeyCode Key(string s) { return (KeyCode)Enum.Parse(typeof(KeyCode), s, true); }

	// Scene name, then every active button, label and 3D text with its text (in hierarchy order; the
	// k-th button of a repeated name is shown as NAME#k), then every sound playing.
	static string Show()
	{
		StringBuilder sb = new StringBuilder("scene " + EngineDriver.CurrentScene + "\n");
		Dictionary<string, int> seen = new Dictionary<string, int>();
		foreach (Transform t in Walk()) {
			UIButton b = t.GetComponent<UIButton>();
			if (b != null)
				sb.Append("button " + ButtonName(b, seen) + " \"" + b.Text + "\"\n");
			SpriteText l = t.GetComponent<SpriteText>();
			if (l != null)
				sb.Append("label " + t.name + " \"" + l.Text + "\"\n");
			TextMesh m = t.GetComponent<TextMesh>();
			if (m != null)
				sb.Append("text " + t.name + " \"" + m.text + "\"\n");
		}
		foreach (AudioSource a in UnityEngine.Object.FindObjectsOfType<AudioSource>())
			if (a.isPlaying)
				sb.Append("sound " + a.clip.name + (a.mute ? " muted" : "") + "\n");
		return sb.ToString();
	}

	static string ButtonName(UIButton b, Dictionary<string, int> seen)
	{
		int k;
		seen.TryGetValue(b.name, out k);
		seen[b.name] = ++k;
		return k == 1 ? b.name : b.name + "#" + k;
	}

	// Every active object, roots in creation order, each followed by its children.
	static List<Transform> Walk()
	{
		List<Transform> list = new List<Transform>();
		foreach (GameObject g in EngineDriver.AllObjects())
			if (g.transform.parent == null)
				Walk(g.transform, list);
		return list;
	}

	static void Walk(Transform t, List<Transform> list)
	{
		if (!t.gameObject.activeInHierarchy)
			return;
		list.Add(t);
		foreach (Transform c in t)
			Walk(c, list);
	}

	// Every UserStats figure, one "Name value" per line.
	static string Stats()
	{
		StringBuilder sb = new StringBuilder();
		foreach (FieldInfo f in typeof(UserStats).GetFields(BindingFlags.Static | BindingFlags.Public))
			sb.Append(f.Name + " " + Convert.ToString(f.GetValue(null), CultureInfo.InvariantCulture) + "\n");
		return sb.ToString();
	}

	static string Tap(string name)
	{
		Dictionary<string, int> seen = new Dictionary<string, int>();
		foreach (Transform t in Walk()) {
			UIButton b = t.GetComponent<UIButton>();
			if (b != null && ButtonName(b, seen) == name) {
				try {
					EZGUIDriver.Tap(b);
				}
				catch (Exception e) {
					Debug.LogException(e);
				}
				EngineDriver.Frame();
				return "";
			}
		}
		return "error: no active button " + name + "\n";
	}

	// One finger put down at a, dragged to b over the given time, then lifted.
	static string Swipe(Vector2 a, Vector2 b, float seconds)
	{
		EngineDriver.TouchDown(a);
		EngineDriver.Frame();
		int frames = Math.Max(1, (int)Math.Round(seconds / EngineDriver.FrameTime));
		for (int i = 1; i <= frames; i++) {
			EngineDriver.TouchMove(a + (b - a) * ((float)i / frames));
			EngineDriver.Frame();
		}
		EngineDriver.TouchUp();
		EngineDriver.Frame();
		return "";
	}
}
