// The host program: loads the scene, runs frames at a fixed step and takes a player's commands,
// one a line, from its standard input. Usage: dotnet run --project example [preferences file]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Drives a loaded Scene from text commands and prints what the screen shows. Run reads one command
/// per line: a tap or a named button press is sent in and followed by one frame, a wait advances
/// time, and pause or resume switch the application's paused state. Show builds a text snapshot
/// from the Scene's references and from searches of live objects, ending with Board, which lists
/// the bubbles with the group numbers that Groups assigns. Preferences are saved when the commands
/// stop, whether by quit, by the end of input or by the game's own quit request.
/// </summary>
public static class Shell
{
	/// <summary>
	/// The exit code is 0 however Run ends.
	/// </summary>
	public static int Main(string[] args)
	{
		var scene = Scene.Load(args.Length > 0 ? args[0] : null);
		Run(scene, Console.In, Console.Out);
		return 0;
	}

	/// <summary>
	/// Printed for any first word that matches no command, including a misspelt one.
	/// </summary>
	const string Help = "commands: tap X Y | press NAME | wait S | pause | resume | show | quit";

	/// <summary>Runs the commands until quit, the end of input or the game quitting; then saves the preferences.</summary>
	public static void Run(Scene scene, TextReader input, TextWriter output)
	{
		string line;
		// quitRequested is checked before each read, so a quit from inside the game stops the loop
		// without taking another line.
		while (!Application.quitRequested && (line = input.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0) continue;
			// Echoing each command lets the output be read as a transcript without the input
			// beside it.
			output.WriteLine("> " + line);
			// Splitting only at the first space keeps the rest as one argument: "press Game
			// services" gives parts[0] = "press" and arg = "Game services", so names with spaces
			// reach Press intact.
			var parts = line.Split(' ', 2);
			var arg = parts.Length > 1 ? parts[1].Trim() : "";
			// Invariant culture parses "1.5" the same way whatever the machine's locale is.
			var inv = CultureInfo.InvariantCulture;
			switch (parts[0])
			{
				case "tap":
					var xy = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
					float x, y;
					// Exactly two numbers are required; "tap 10" or "tap 10 20 30" prints the
					// usage and sends no tap.
					if (xy.Length != 2 || !float.TryParse(xy[0], NumberStyles.Float, inv, out x) || !float.TryParse(xy[1], NumberStyles.Float, inv, out y))
					{ output.WriteLine("usage: tap X Y"); break; }
					Host.Tap(x, y);
					// One frame runs after the tap so the game handles it before the next command
					// is read.
					Host.RunFrames(1);
					break;
				case "press":
					// Press returns false when no active object has that name; a frame still runs
					// either way.
					if (!scene.Press(arg)) output.WriteLine("no button \"" + arg + "\" on screen");
					Host.RunFrames(1);
					break;
				case "wait":
					float s;
					// A value that is not a number prints the usage and advances no time.
					if (!float.TryParse(arg, NumberStyles.Float, inv, out s)) { output.WriteLine("usage: wait S"); break; }
					Host.RunSeconds(s);
					break;
				case "pause": Host.SetApplicationPaused(true); break;
				// Only resume runs a frame, so the game's response to unpausing shows before the
				// next command.
				case "resume": Host.SetApplicationPaused(false); Host.RunFrames(1); break;
				case "show": output.Write(Show(scene)); break;
				// The return skips the save after the loop, so quit saves here.
				case "quit": PlayerPrefs.Save(); return;
				default: output.WriteLine(Help); break;
			}
		}
		// Reached when input runs out or the application has asked to quit.
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Thresholds each channel at 0.5. Red and green both bright with blue low give 'Y'; otherwise
	/// the first bright channel in red, green, blue order wins, and none gives '.'. Example: (1,
	/// 0.6, 0.7) is not 'Y' because blue is high, so red gives 'R'.
	/// </summary>
	static char Led(Color c)
	{
		if (c.r > 0.5f && c.g > 0.5f && c.b < 0.5f) return 'Y';
		return c.r > 0.5f ? 'R' : c.g > 0.5f ? 'G' : c.b > 0.5f ? 'B' : '.';
	}

	static string Pos(Transform t)
	{
		// The world position goes through the main camera and is rounded to whole screen pixels.
		var p = Camera.main.WorldToScreenPoint(t.position);
		return "(" + Mathf.RoundToInt(p.x) + ", " + Mathf.RoundToInt(p.y) + ")";
	}

	/// <summary>What the screen shows: the panels, the lights, the labels and the board.</summary>
	public static string Show(Scene scene)
	{
		var sb = new StringBuilder();
		// Only active panels are listed, in the order Scene created them.
		sb.AppendLine("screens: " + string.Join(", ", scene.panels.Where(p => p.activeInHierarchy).Select(p => p.name)));
		// The name of the texture in the curtains material's "_SndTex" slot is printed as the
		// lights, or "-" when none is set.
		var tex = scene.ui.curtains.GetTexture("_SndTex");
		// Each spotlight prints its colour and its z rotation in whole degrees, or "off" while its
		// Image is disabled.
		sb.AppendLine("lights: " + (tex != null ? tex.name : "-") + "; spotlights: " + string.Join(", ", scene.ui.spots.Select(s =>
			s.GetComponent<Image>().enabled ? s.GetComponent<Image>().color + " at " + s.transform.localEulerAngles.z.ToString("0") + "°" : "off")));
		// The mask's top offset is negated, so a mask moved down prints as a positive number.
		sb.AppendLine("curtains: " + Mathf.RoundToInt(scene.ui.LeftCurtain.GetComponent<RectTransform>().anchoredPosition.x) + " / " + Mathf.RoundToInt(scene.ui.RightCurtain.GetComponent<RectTransform>().anchoredPosition.x)
			+ (scene.patterns.rt_mask1.gameObject.activeSelf ? "; masks " + Mathf.RoundToInt(-scene.patterns.rt_mask1.offsetMax.y) + " down, alpha " + scene.patterns.rt_mask1.GetComponent<Image>().color.a.ToString("0.00", CultureInfo.InvariantCulture) : ""));
		if (scene.ledPanel.gameObject.activeInHierarchy)
		{
			// GetComponentsInChildren also returns the panel's own Image first, and Skip(1) drops
			// it. The flat row of letters is then cut into rows of the panel's width: with width 8
			// and height 4, row 2 is characters 8 to 15.
			var leds = scene.ledPanel.GetComponentsInChildren<Image>().Skip(1).Select(i => Led(i.color)).ToArray();
			sb.AppendLine("led panel: " + string.Join(" ", Enumerable.Range(0, scene.ledPanel.height).Select(r => new string(leds, r * scene.ledPanel.width, scene.ledPanel.width))));
		}
		// Button captions ("label") and level numbers ("number") are left out, and line breaks are
		// flattened so that each text fits on one line.
		foreach (var t in Object.FindObjectsOfType<Text>())
			if (t.enabled && t.name != "label" && t.name != "number" && t.text.Length > 0) sb.AppendLine("  " + t.name + ": " + t.text.Replace("\n", " "));
		var levels = Object.FindObjectsOfType<LevelButton>();
		if (levels.Length > 0)
			sb.AppendLine("  levels: " + string.Join(", ", levels.Select((l, i) => (i + 1) + " " + (l.state == Enums.ButtonState.AVAILABLE ? "open" : l.state.ToString().ToLowerInvariant()))));
		foreach (var l in Object.FindObjectsOfType<LauncherScript>())
			sb.AppendLine("  malus icons: " + string.Join(", ", l.MalusList.Where(m => m.activeSelf).Select(m => m.name.Substring(6)).DefaultIfEmpty("-")) + (l.noMalus.activeSelf ? "; no-malus marker" : ""));
		foreach (var i in new[] { Object.FindObjectOfType<HomeScript>().icn_gamecenter, scene.ui.soundToggle })
			if (i.gameObject.activeInHierarchy) sb.AppendLine("  " + i.name + ": " + i.sprite.name);
		foreach (var s in Object.FindObjectsOfType<Slider>())
			if (s.GetComponentInParent<Canvas>() != null)
				sb.AppendLine("  " + s.name + " slider: " + s.value.ToString("0.00", CultureInfo.InvariantCulture));
		if (scene.ui.WinUI.activeSelf)
			sb.AppendLine("  prizes: " + string.Join(", ", new[] { scene.ui.pachinko1, scene.ui.pachinko2, scene.ui.pachinko3 }.Where(p => p.Active()).Select(p => p.pck.bonus + " " + p.txt.text)));
		if (scene.ui.PachinkoUI.activeSelf)
			sb.AppendLine("  gauges: " + string.Join(", ", Object.FindObjectsOfType<Pachinko>().Select(p => p.bonus + " " + p.Touched.value.ToString("0.00", CultureInfo.InvariantCulture))));
		if (scene.ui.GameUI.activeSelf || scene.ui.PachinkoUI.activeSelf)
			sb.AppendLine("  timer: " + GameScript.Mode.timer.ToString("0.0", CultureInfo.InvariantCulture) + " s");
		Board(sb);
		return sb.ToString();
	}

	/// <summary>The groups as a player sees them: touching live bubbles of one colour, numbered from 1.</summary>
	public static Dictionary<Bubble, int> Groups(Bubble[] bubbles)
	{
		// A flood fill. Each bubble not yet grouped starts the next group number, and a stack
		// walks the colliding lists outward. A neighbour joins only if it has the seed's colour,
		// neither bubble is dead, frozen or painted, and the neighbour is active. A dead, frozen
		// or painted seed therefore stays a group of one. Example: red A touches red B, which
		// touches blue C, so A and B form group 1 and C forms group 2.
		var group = new Dictionary<Bubble, int>();
		int groups = 0;
		foreach (var b in bubbles)
		{
			// Skipping bubbles that are already grouped makes the numbers run 1, 2, 3 without
			// gaps.
			if (group.ContainsKey(b)) continue;
			groups++;
			var todo = new Stack<Bubble>();
			todo.Push(b);
			group[b] = groups;
			while (todo.Count > 0)
				foreach (var c in todo.Pop().colliding)
				{
					// A null or destroyed collider entry, or one whose object has no Bubble, is
					// passed over.
					var o = c != null ? c.GetComponent<Bubble>() : null;
					// Testing the seed b gives the same result as testing the popped bubble,
					// because every pushed bubble has passed the same colour and state checks.
					if (o == null || group.ContainsKey(o) || o.bbColor != b.bbColor || b.dead || o.dead || o.frozen || b.frozen || o.painted || b.painted || !o.gameObject.activeInHierarchy) continue;
					group[o] = groups;
					todo.Push(o);
				}
		}
		return group;
	}

	/// <summary>
	/// Lists the bubbles from top to bottom, each with its group number and that group's size, then
	/// the bonuses and maluses, squares, trophies and the line.
	/// </summary>
	static void Board(StringBuilder sb)
	{
		var bubbles = Object.FindObjectsOfType<Bubble>();
		// With no bubbles at all, the whole board section is omitted, including the bonuses and
		// the line.
		if (bubbles.Length == 0) return;
		var group = Groups(bubbles);
		// Maps each group number to its member count: groups {A:1, B:1, C:2} give {1:2, 2:1}.
		var size = group.GroupBy(p => p.Value).ToDictionary(g => g.Key, g => g.Count());
		sb.AppendLine("board: " + bubbles.Length + " bubbles");
		foreach (var b in bubbles.OrderByDescending(b => b.transform.position.y))
		{
			var state = new List<string>();
			if (b.dead) state.Add("dead");
			if (b.frozen) state.Add("frozen");
			if (b.glasses) state.Add("glasses");
			if (b.outlined) state.Add("outlined");
			if (b.exploding) state.Add("exploding");
			if (b.inflating) state.Add("inflating");
			if (b.painted) state.Add("painted");
			sb.AppendLine("  bubble " + b.bbColor + " " + Pos(b.transform) + " group " + group[b] + " of " + size[group[b]] + (state.Count > 0 ? " " + string.Join(" ", state) : ""));
		}
		foreach (var bm in Object.FindObjectsOfType<AbstractBonusMalus>())
		{
			string extra = bm is ColorBomb cb ? " " + cb.color : bm is Malus.Speakers sp && sp.bliking ? " bliking"
				: bm is Medicine med && med.outline.activeSelf ? " outlined" : "";
			// Speakers and ColorBomb print as "malus" and every other type prints as "bonus".
			sb.AppendLine("  " + (bm.type == Enums.eBonus.Speakers || bm.type == Enums.eBonus.ColorBomb ? "malus " : "bonus ") + bm.type + " " + Pos(bm.transform) + extra);
		}
		foreach (var sq in Object.FindObjectsOfType<Malus.Square>()) sb.AppendLine("  malus Square " + Pos(sq.transform));
		foreach (var tr in Object.FindObjectsOfType<Trophy>()) sb.AppendLine("  trophy " + Pos(tr.transform));
		var line = GameScript.Mode.Line;
		// The line is printed only while it is active, as a rounded screen y.
		if (line.activeInHierarchy) sb.AppendLine("  line at y " + Mathf.RoundToInt(Camera.main.WorldToScreenPoint(line.transform.position).y));
	}
}
