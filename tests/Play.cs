// Helpers shared by the tests: a scene loaded through the example's scene class, with its own
// preferences file, driven by the host's commands.
using System;
using System.IO;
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
