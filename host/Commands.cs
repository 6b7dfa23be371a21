// Typed input for the host: one command a line, run against the game; returns the game's log lines and what the command shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Turns one typed line into game input and frames: Run captures everything written during the
/// command, Execute dispatches on the first token, and most commands step at least one frame so
/// their effect is seen before the text is returned.
/// </summary>
public class HostInput
{
	/// <summary>
	/// Seconds of game time per stepped frame, so 30 frames advance one second; "wait 30" therefore
	/// moves the game one second on.
	/// </summary>
	public const float Step = 1f / 30f;
	public const string Help = "commands: boot | restart | wait N | until TEXT [N] | screen | tap OBJ [METHOD [ARG]] | slide OBJ VALUE | press OBJ [up] | drag OBJ DX DY"
		+ " | swipe left|right|up|down | touch X Y [X Y...] | tilt X | key KEY... | gui LABEL | pause | resume | quit   (OBJ: Name, Name@label-text, Name:index, Parent/Name)";

	readonly string m_DataPath;

	public bool Quit { get; private set; }

	public HostInput(string dataPath)
	{
		m_DataPath = dataPath;
	}

	/// <summary>
	/// Console.Out is redirected into w for the whole command, so anything the game prints lands in
	/// the returned text; the finally restores the previous writer even when a command throws.
	/// </summary>
	public string Run(string line)
	{
		StringWriter w = new StringWriter();
		TextWriter old = Console.Out;
		Console.SetOut(w);
		try
		{
			Execute(Tokens(line), w);
		}
		catch (Exception e)
		{
			// An exception ends only this command, reported as "! message", so the host loop keeps
			// reading lines.
			w.WriteLine("! " + e.Message);
		}
		finally
		{
			Console.SetOut(old);
		}
		// Checked after every command; Quit latches, so the notice is written once and Program's
		// read loop then stops.
		if (Application.quitRequested && !Quit)
		{
			Quit = true;
			w.WriteLine("[host] the game quit");
		}
		return w.ToString();
	}

	void Execute(List<string> a, StringWriter w)
	{
		// Blank lines and lines whose first token starts with "#" do nothing.
		if (a.Count == 0 || a[0].StartsWith("#")) return;
		string arg = a.Count > 1 ? a[1] : null;
		switch (a[0])
		{
			case "boot": case "restart": Scenes.Boot(m_DataPath); break;
			case "wait": Frames(int.Parse(arg)); break;
			case "until":
				// Without a count the wait is 900 frames, 30 seconds at Step; "until Play 60"
				// steps at most 60 frames.
				int max = a.Count > 2 ? int.Parse(a[2]) : 900, n = 0;
				// Matches either in text already written during this command (game log included)
				// or in the current Screen() dump.
				while (n < max && !w.ToString().Contains(arg) && !Screen().Contains(arg))
				{
					Thread.Sleep(5);
					Frames(1);
					n++;
				}
				// The test is repeated after the loop so a match on the last frame counts; n is 0
				// when the text was already there.
				w.WriteLine(w.ToString().Contains(arg) || Screen().Contains(arg) ? "[host] found \"" + arg + "\" after " + n + " frames" : "[host] not found: " + arg);
				break;
			case "screen": w.Write(Screen()); break;
			case "tap":
				GameObject g = Find(arg);
				// Handlers that read UIButton.current see the tapped button; the finally clears it
				// even if the handler throws.
				UIButton.current = g.GetComponent<UIButton>();
				try
				{
					if (a.Count > 2) Invoke(g, a[2], a.Count > 3 ? a[3] : null);
					else EventDelegate.Execute(UIButton.current.onClick);
				}
				finally
				{
					UIButton.current = null;
				}
				Frames(1);
				break;
			case "slide":
				g = Find(arg);
				UIProgressBar bar = g.GetComponent<UIProgressBar>();
				bar.value = Num(a[2]);
				// Only sliders Scenes built with a handler have an entry; a toggle's inner slider
				// has none and just gets OnDragEnd.
				if (Scenes.OnChange.TryGetValue(bar, out EventDelegate changed)) changed.Execute();
				g.SendMessage("OnDragEnd");
				Frames(1);
				break;
			// Sends OnPress(true) unless the third token is "up", which sends OnPress(false).
			case "press": Find(arg).SendMessage("OnPress", a.Count < 3 || a[2] != "up"); Frames(1); break;
			case "drag":
				g = Find(arg);
				g.SendMessage("OnDrag", new Vector2(Num(a[2]), Num(a[3])));
				g.SendMessage("OnDragEnd");
				Frames(1);
				break;
			case "swipe":
				// Moves 150 units; an unknown direction gives 0 both ways. "swipe up" begins at
				// (300, 400) and ends a frame later at (300, 550) with delta (0, 150).
				float dx = arg == "left" ? -150f : arg == "right" ? 150f : 0f, dy = arg == "up" ? 150f : arg == "down" ? -150f : 0f;
				Input.SetTouches(new Touch { position = new Vector2(300f, 400f), phase = TouchPhase.Began });
				Frames(1);
				Input.SetTouches(new Touch { position = new Vector2(300f + dx, 400f + dy), deltaPosition = new Vector2(dx, dy), phase = TouchPhase.Ended });
				Frames(1);
				break;
			case "touch":
				// Coordinates come in pairs and integer division drops a trailing odd one: "touch
				// 1 2 3" makes a single touch at (1, 2).
				Touch[] ts = new Touch[(a.Count - 1) / 2];
				for (int i = 0; i < ts.Length; i++) ts[i] = new Touch { position = new Vector2(Num(a[1 + 2 * i]), Num(a[2 + 2 * i])) };
				Input.SetTouches(ts);
				Frames(1);
				break;
			case "tilt": Input.acceleration = new Vector3(Num(arg), 0f, -1f); Frames(1); break;
			case "key":
				// Keys stay down for exactly one frame; the release steps no frame, so the next
				// stepped frame sees them up.
				for (int i = 1; i < a.Count; i++) Input.SetKey(a[i], true);
				Frames(1);
				for (int i = 1; i < a.Count; i++) Input.SetKey(a[i], false);
				break;
			case "gui":
				// Tokens are rejoined with spaces so a multi-word label needs no quotes; if
				// pressed is still set after the frame, no control took it.
				GUI.pressed = string.Join(" ", a.GetRange(1, a.Count - 1));
				Frames(1);
				if (GUI.pressed != null) w.WriteLine("[host] no console control \"" + GUI.pressed + "\"");
				GUI.pressed = null;
				break;
			case "pause": case "resume": PlayerLoop.SendApplicationPause(a[0] == "pause"); Frames(1); break;
			case "quit": Quit = true; break;
			default: w.WriteLine(Help); break;
		}
	}

	static void Frames(int n)
	{
		for (int i = 0; i < n; i++)
		{
			PlayerLoop.Step(Step);
			Thread.Sleep(1);
		}
	}

	/// <summary>
	/// Invariant culture, so "0.5" parses the same whatever the system locale.
	/// </summary>
	static float Num(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	static List<string> Tokens(string line)
	{
		List<string> l = new List<string>();
		// A quoted run becomes one token without its quotes, anything else splits on whitespace:
		// `until "Tap to play" 60` gives until, Tap to play, 60; a null line gives no tokens.
		foreach (Match m in Regex.Matches(line ?? "", "\"([^\"]*)\"|(\\S+)")) l.Add(m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value);
		return l;
	}

	// The active panels (not tagged IgnorePanel), each with its visible labels as "Owner: label=text, ..." by the object holding them.
	public static string Screen()
	{
		StringBuilder s = new StringBuilder("[screen] " + Application.loadedLevelName + "\n");
		Dictionary<GameObject, List<string>> lines = new Dictionary<GameObject, List<string>>();
		List<GameObject> order = new List<GameObject>();
		foreach (UIPanel p in (UIPanel[])Object.FindObjectsOfType(typeof(UIPanel)))
			if (IsPanel(p.gameObject)) Group(p.gameObject, lines, order);
		Dictionary<Transform, int> rows = new Dictionary<Transform, int>();
		foreach (UILabel l in (UILabel[])Object.FindObjectsOfType(typeof(UILabel)))
		{
			if (l.text == "") continue;
			// The owner is the label's parent, or the label itself at the root; all labels under
			// one owner share a row.
			Transform t = l.transform, owner = (object)t.parent != null ? t.parent : t;
			while ((object)t.parent != null && !IsPanel(t.gameObject)) t = t.parent;
			List<string> g = Group(t.gameObject, lines, order);
			string item = l.name + "=" + l.text.Replace("\n", " ");
			// rows maps an owner to its row index, so later labels are appended: Title="Shop" and
			// Gold="10" under Header give "  Header: Title=Shop, Gold=10".
			if (rows.TryGetValue(owner, out int row)) g[row] += ", " + item;
			else
			{
				rows[owner] = g.Count;
				g.Add("  " + Bare(owner.name) + ": " + item);
			}
		}
		foreach (GameObject g in order)
		{
			s.Append(IsPanel(g) ? "[" + g.name + "]\n" : "(" + g.name + ")\n");
			foreach (string l in lines[g]) s.Append(l + "\n");
		}
		return s.ToString();
	}

	static bool IsPanel(GameObject g)
	{
		// Scenes.Blank tags the panels it makes for unset fields "IgnorePanel"; their labels then
		// group under the next panel up.
		return g.GetComponent<UIPanel>() != null && g.tag != "IgnorePanel";
	}

	/// <summary>
	/// Get-or-create that records first-seen order, so output follows discovery order: panels
	/// first, then roots found through labels.
	/// </summary>
	static List<string> Group(GameObject g, Dictionary<GameObject, List<string>> labels, List<GameObject> order)
	{
		if (!labels.ContainsKey(g))
		{
			labels[g] = new List<string>();
			order.Add(g);
		}
		return labels[g];
	}

	// OBJ: an active object by name ("(Clone)" ignored), optionally "Parent/Name", "Name@text" (has a label containing text) or "Name:index".
	static GameObject Find(string spec)
	{
		string text = null;
		// "Row:2" picks the third match of Row; with an "@" present any colon stays in the label
		// text, and a leading colon is not an index.
		int index = 0, at = spec.IndexOf('@'), colon = spec.LastIndexOf(':');
		if (at >= 0)
		{
			text = spec.Substring(at + 1);
			spec = spec.Substring(0, at);
		}
		else if (colon > 0)
		{
			index = int.Parse(spec.Substring(colon + 1));
			spec = spec.Substring(0, colon);
		}
		string[] parts = spec.Split('/');
		foreach (Transform t in (Transform[])Object.FindObjectsOfType(typeof(Transform)))
		{
			Transform p = t;
			int i = parts.Length - 1;
			// Matches the path from its end upwards, so "Parent/Name" finds Name under any Parent,
			// not only at the root; i < 0 means every part matched.
			for (; i >= 0 && (object)p != null && Bare(p.name) == parts[i]; i--) p = p.parent;
			if (i >= 0) continue;
			if (text != null && !Array.Exists(t.GetComponentsInChildren<UILabel>(), l => l.text.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)) continue;
			// Counts down over matches in FindObjectsOfType order.
			if (index-- == 0) return t.gameObject;
		}
		throw new Exception("no active object " + spec + (text != null ? "@" + text : ""));
	}

	static string Bare(string name)
	{
		// Strips the 7-character suffix: "Coin(Clone)" becomes "Coin".
		return name.EndsWith("(Clone)") ? name.Substring(0, name.Length - 7) : name;
	}

	// Runs METHOD on the first of the object's scripts that has it, as a scene-wired NGUI callback would.
	static void Invoke(GameObject g, string name, string arg)
	{
		// Each component's class chain is searched level by level up to MonoBehaviour, private
		// methods included; a one-parameter method needs ARG, while a parameterless one also
		// matches when ARG is given and ignores it.
		foreach (MonoBehaviour b in g.transform.GetComponents<MonoBehaviour>())
			for (Type t = b.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					ParameterInfo[] ps = m.GetParameters();
					if (m.Name != name || ps.Length > 1 || ps.Length == 1 && arg == null) continue;
					object[] args = ps.Length == 0 ? null : new[] { Convert(arg, ps[0].ParameterType) };
					try
					{
						m.Invoke(b, args);
					}
					catch (TargetInvocationException e)
					{
						// An exception inside the handler is logged and the tap still counts; only
						// a missing handler throws.
						Debug.LogException(e.InnerException);
					}
					return;
				}
		throw new Exception(g.name + " has no handler " + name);
	}

	static object Convert(string s, Type t)
	{
		// Enums parse case-insensitively; GameObject and Component parameters take an OBJ spec
		// through Find (plus GetComponent<T>); anything else converts in invariant culture.
		if (t.IsEnum) return Enum.Parse(t, s, true);
		if (t == typeof(GameObject)) return Find(s);
		if (typeof(Component).IsAssignableFrom(t)) return typeof(GameObject).GetMethod("GetComponent").MakeGenericMethod(t).Invoke(Find(s), null);
		return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
	}
}
