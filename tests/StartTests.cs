/*
 * Checks three things about start-up: what a fresh start shows on the home screen and which
 * singletons it sets up, that the level list stays the same whatever seed is given, and that
 * progress set before a quit is read back when the same preferences file is loaded again. Each
 * test loads its own scene through Play, which makes a new temporary preferences file unless one
 * is passed.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void Start_ShowsTheHomeScreenWithProgressTicketsLightsAndSignIn()
	{
		var scene = Play.Load();
		var shown = Shell.Show(scene);

		Assert.Contains("screens: Tickets, Home", shown);
		Assert.Contains("progression: 1-1 (0%)", shown);
		Assert.Contains("ticket count: x10", shown);
		Assert.Contains("lights: Home", shown);
		Assert.NotNull(Globals.I);
		Assert.NotNull(LevelManager.I);
		Assert.NotNull(UIManager.I);
		Assert.NotNull(GameScript.I);
		Assert.NotNull(AudioCollection.I);
		Assert.NotNull(SoundEventManager.I);
		Assert.True(PluginScript.Instance.isSignedIn());
		Assert.Contains("game services icon: connected", shown);
		Play.NoErrors();
	}

	[Fact]
	public void LevelList_HasFixedOpeningLevelsAndTheSameSeededPicksOnEveryRun()
	{
		Play.Load();
		var first = Enumerable.Range(0, 100).Select(i => LevelManager.I[i]).ToList();
		Assert.Equal(Enums.eGoal.Combo, first[0].goal);
		Assert.Equal(10, first[0].amount);
		Assert.Equal(Enums.eAvailableMalus.Exploding, first[1].malus.Single());
		Assert.Equal(Enums.eAvailableMalus.Ice, first[7].malus.Single());
		Assert.Equal(Enums.eGoal.ChainReaction, first[8].goal);
		Assert.Equal(Enums.eGoal.Trophy, first[9].goal);
		Assert.Equal(100, first.Select(l => l.id).Distinct().Count());
		Assert.Equal(4, first.Skip(10).Take(10).Count(l => l.goal == Enums.eGoal.Combo));

		// Reloading with another seed must give the same 100 ids in the same order, so the picks
		// beyond the fixed openings do not follow the seed passed to Random.InitState.
		Play.Load(seed: 7);
		Assert.Equal(first.Select(l => l.id), Enumerable.Range(0, 100).Select(i => LevelManager.I[i].id));
	}

	[Fact]
	public void SavedProgress_WrittenInOneRunIsReadBackInTheNext()
	{
		// The same path goes to both loads, so the second run reads the file the first one used.
		var prefs = Play.NewPrefs();
		var scene = Play.Load(prefs);
		Globals.I.lastUnlocked.val = 23;
		for (int i = 20; i < 23; i++) Globals.I.finished_level[i] = true;
		Globals.I.bestScore.val = 480;
		// Spending 2 of the starting 10 tickets is what makes the reload show x8.
		Globals.I.tickets.Spend(2);
		var spentAt = Globals.I.LastTicket.val;
		Globals.I.ZapCount.val = 7;
		Globals.I.poppedBubble.val = 250;
		Globals.I.first_arcade.val = false;
		Globals.I.ask4Rate_never.val = true;
		// Quitting through the host ends the first run before the same file is loaded again.
		Play.Run(scene, "quit\n");

		scene = Play.Load(prefs);
		var shown = Shell.Show(scene);
		Assert.Contains("progression: 2-4 (15%)", shown);
		Assert.Contains("ticket count: x8", shown);
		Assert.Equal(480, Globals.I.bestScore.val);
		Assert.True(Globals.I.finished_level[20]);
		Assert.Equal(spentAt, Globals.I.LastTicket.val);
		Assert.Equal(7, Globals.I.ZapCount.val);
		Assert.Equal(250, Globals.I.poppedBubble.val);
		Assert.False(Globals.I.first_arcade.val);
		Assert.True(Globals.I.ask4Rate_never.val);
		Assert.Equal(3, Globals.I.level);
		Assert.Equal(1, Globals.I.current_pack);
	}
}
