// Helpers shared by the tests: a scene loaded through the example's scene class, with its own
// preferences file, driven by the host's commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
	/// <summary>Loads the scene with a fresh (or the given) preferences file, seeded randomness.</summary>
	public static Scene Load(string prefs = null, int seed = 1)
	{
		UnityEngine.Random.InitState(seed);
		return Scene.Load(prefs ?? NewPrefs());
	}

	/// <summary>Loads the scene with a preferences file that already holds these "key=type:value" lines.</summary>
	public static Scene LoadWith(params string[] prefs)
	{
		var file = NewPrefs();
		File.WriteAllLines(file, prefs);
		return Load(file);
	}

	public static string NewPrefs() { return Path.Combine(Path.GetTempPath(), "bubbles-" + Guid.NewGuid().ToString("N") + ".prefs"); }

	/// <summary>Runs host commands, one a line, and returns what the host printed.</summary>
	public static string Run(Scene scene, string commands)
	{
		var output = new StringWriter();
		Shell.Run(scene, new StringReader(commands), output);
		return output.ToString();
	}

	public static void NoErrors() { Assert.Empty(Host.Errors); }
}

public static class Board
{
	public static Bubble[] Bubbles() { return UnityEngine.Object.FindObjectsOfType<Bubble>(); }

	public static Bubble[] Settled() { return Bubbles().Where(b => !b.falling && b.transform.position.y < 6f).ToArray(); }

	public static List<Bubble> Group(Bubble b)
	{
		var g = Shell.Groups(Bubbles());
		return g.Where(p => p.Value == g[b]).Select(p => p.Key).ToList();
	}

	/// <summary>A settled live bubble whose group size passes the test, or null; waits for the board to settle first.</summary>
	public static Bubble WithGroup(Func<int, bool> size, Func<Bubble, bool> also = null)
	{
		for (int i = 0; i < 20 && Bubbles().Any(b => b.falling); i++) Host.RunSeconds(0.25f);
		return Settled().Where(b => !b.dead && !b.frozen && (also == null || also(b))).FirstOrDefault(b => size(Group(b).Count));
	}

	/// <summary>Taps the screen where the object is, through the host's tap command.</summary>
	public static void Tap(Scene scene, Component c)
	{
		var p = Camera.main.WorldToScreenPoint(c.transform.position);
		Play.Run(scene, "tap " + p.x.ToString(CultureInfo.InvariantCulture) + " " + p.y.ToString(CultureInfo.InvariantCulture) + "\n");
	}

	/// <summary>Opens the level through the menus (home Play, Challenge, the level's button, launcher Play).</summary>
	public static void StartLevel(Scene scene, int button)
	{
		Globals.I.lastUnlocked.val = Math.Max(Globals.I.lastUnlocked.val, button - 1);
		Play.Run(scene, "press Play\nwait 1\npress Challenge\nwait 1\npress level " + button + "\nwait 1\npress Play\nwait 3\n");
	}

	/// <summary>Plays the first level: the tutorial's steps, then groups until the goal is met.</summary>
	public static void MeetFirstGoal(Scene scene)
	{
		Play.Run(scene, "press Play\nwait 4\n");
		Tap(scene, Bubbles().First(b => b.outlined));
		Play.Run(scene, "wait 1.5\n");
		Tap(scene, Bubbles().First(b => b.outlined));
		Tap(scene, UnityEngine.Object.FindObjectOfType<Medicine>());
		Play.Run(scene, "wait 1.5\npress OK\n");
		for (int i = 0; i < 40 && !scene.ui.PachinkoUI.activeSelf; i++)
		{
			var b = WithGroup(n => n >= 3);
			if (b != null) Tap(scene, b);
			Play.Run(scene, "wait 0.3\n");
		}
	}
}

public static class Said
{
	/// <summary>What the program printed (the stand-ins' lines) while the action ran.</summary>
	public static string During(Action action)
	{
		var old = Console.Out;
		var output = new StringWriter();
		Console.SetOut(output);
		try { action(); }
		finally { Console.SetOut(old); }
		return output.ToString();
	}
}
