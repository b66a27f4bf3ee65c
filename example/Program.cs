// The host: registers the scenes, loads scene 0 and runs frames in real time (30 a second), taking one command a line
// from standard input, each followed by a frame; end of input or `quit` ends it.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;

static class Program
{
	/// <summary>
	/// next holds the scheduled time of the next frame, in seconds on this stopwatch.
	/// </summary>
	static readonly Stopwatch clock = Stopwatch.StartNew();
	static double next;

	/// <summary>
	/// Runs one frame, then sleeps until the next 1/30-second slot. If a frame runs past its slot,
	/// next resets to now, so no burst of catch-up frames follows. For example, with next at 0.0667
	/// and the clock at 0.05, it sleeps about 0.0167 seconds.
	/// </summary>
	static void Tick()
	{
		Host.Frame();
		next += 1 / 30.0;
		double wait = next - clock.Elapsed.TotalSeconds;
		if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
		else next = clock.Elapsed.TotalSeconds;
	}

	static void Main()
	{
		var lines = new BlockingCollection<string>();
		// Standard input is read on a background thread, so frames keep running while no line
		// arrives. CompleteAdding at end of input lets the loop below see IsCompleted once the
		// queue is drained.
		new Thread(() =>
		{
			string l;
			while ((l = Console.ReadLine()) != null) lines.Add(l);
			lines.CompleteAdding();
		}) { IsBackground = true }.Start();
		Scenes.Register();
		Host.LoadScene(0);
		Tick();
		while (!Host.QuitRequested)
		{
			// TryTake never blocks, so at most one command runs per frame and a frame still runs
			// when no command is waiting.
			if (lines.TryTake(out var line))
			{
				// Do returns false only for quit. Any exception is reported, and the loop goes on.
				try { if (!Do(line.Trim())) break; }
				catch (Exception e) { Console.WriteLine("Bad command: " + line + " (" + e.Message + ")"); }
			}
			else if (lines.IsCompleted) break;
			Tick();
		}
	}

	static void Msg(GameObject go, string m, object v) => go.SendMessage(m, v, SendMessageOptions.DontRequireReceiver);
	static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);
	static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

	static bool Do(string line)
	{
		// Blank lines and # comments are skipped without being echoed.
		if (line.Length == 0 || line[0] == '#') return true;
		Console.WriteLine("> " + line);
		var a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		string Rest(int i) => string.Join(" ", a.Skip(i));
		GameObject go = null;
		// Commands that name an object check first that it exists, that it is active in the
		// hierarchy (except for show), and, for press and drag, that its collider is not disabled.
		if (a.Length > 1 && "press drag send type show".Split(' ').Contains(a[0]))
		{
			if ((go = Host.Find(a[1])) == null) { Console.WriteLine("No object " + a[1]); return true; }
			if (a[0] != "show" && !go.activeInHierarchy) { Console.WriteLine(a[1] + " is inactive"); return true; }
			if (a[0] is "press" or "drag" && go.collider is { enabled: false }) { Console.WriteLine(a[1] + " is disabled"); return true; }
		}
		switch (a[0])
		{
			case "press":
				SceneKit.Press(go, Tick);
				break;
			case "drag":
				// dx and dy default to 100 and 0 unless both are given. Over 20 frames, the touch
				// moves a tenth of the way per frame for the first 10, so dx = 100 moves it 10
				// pixels each time, and then it holds for 10.
				float dx = a.Length > 3 ? F(a[2]) : 100, dy = a.Length > 3 ? F(a[3]) : 0;
				var cam = Camera.main;
				Vector3 p = cam != null ? cam.WorldToScreenPoint(go.transform.position) : new Vector3(Screen.width / 2f, Screen.height / 2f);
				Host.Touch(p);
				Msg(go, "OnPress", true);
				for (int i = 1; i <= 20; i++)
				{
					Tick();
					if (i > 10) continue;
					Host.Touch(new Vector2(p.x + dx * i / 10, p.y + dy * i / 10));
					Msg(go, "OnDrag", new Vector2(dx / 10, dy / 10));
				}
				Msg(go, "OnPress", false);
				Host.Touch(null);
				break;
			case "send":
				string r = Rest(3);
				// The argument is typed as int first, then float, then bool, then string. "3"
				// becomes an int, "2.5" a float, "true" a bool, and nothing at all becomes null.
				object v = r.Length == 0 ? null : int.TryParse(r, NumberStyles.Integer, CultureInfo.InvariantCulture, out var n) ? n
					: float.TryParse(r, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : bool.TryParse(r, out var b) ? b : r;
				// RequireReceiver makes a missing handler throw, and Main reports that as a bad
				// command.
				go.SendMessage(a[2], v, SendMessageOptions.RequireReceiver);
				break;
			case "type":
				var input = go.GetComponent<UIInput>();
				if (input == null) Console.WriteLine("No input on " + a[1]);
				else { input.value = Rest(2); input.Submit(); }
				break;
			case "touch":
				Host.Touch(new Vector2(Screen.width / 2f, Screen.height / 2f));
				Tick();
				Host.Touch(null);
				break;
			case "key":
				if (a[1] == "escape") Host.KeyUp(KeyCode.Escape);
				else Console.WriteLine("Unknown key " + a[1]);
				break;
			case "answer":
				if (AndroidDialog.Open == null) Console.WriteLine("No dialog open");
				else AndroidDialog.Answer(a[1] == "yes");
				break;
			case "wait":
				// The wait is measured in real seconds on the stopwatch, with frames ticking
				// throughout; it stops early on a quit request.
				double end = clock.Elapsed.TotalSeconds + F(a[1]);
				while (clock.Elapsed.TotalSeconds < end && !Host.QuitRequested) Tick();
				break;
			case "show":
				// Prints every enabled label under the named object, or under every root when none
				// is named, as its full path. Newlines are escaped so each label stays on one
				// line.
				foreach (var root in go != null ? new[] { go } : Host.Roots.ToArray())
					foreach (var l in root.GetComponentsInChildren<UILabel>())
						if (l.enabled) Console.WriteLine(PathOf(l.transform) + ": " + (l.text ?? "").Replace("\n", "\\n"));
				break;
			case "quit":
				return false;
			default:
				Console.WriteLine("Unknown command " + a[0]);
				break;
		}
		return true;
	}
}
