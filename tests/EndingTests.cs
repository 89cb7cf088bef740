/*
 * Win, loss and post-game flows are tested: the pachinko stage with its camera scroll and prize
 * gauges, the win screen, the rating prompt, the more-time ad, retries and navigation after a
 * game. Tests reach a win with Board.MeetFirstGoal or a loss by waiting out level 11's timer, then
 * press buttons by name through Play.Run. Persistence tests create prefs with Play.NewPrefs and
 * reload with the same object after "quit".
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class EndingTests
{
	/// <summary>
	/// Found again on every access, so it always refers to the ads manager in the current scene.
	/// </summary>
	static UnityAdsManager Ads { get { return Object.FindObjectOfType<UnityAdsManager>(); } }

	[Fact]
	public void Win_ThroughThePachinkoStageToTheWinScreenWithItsPrizes()
	{
		// The same prefs object is passed to the reload below, so the reload can check that the
		// unlock was saved.
		var prefs = Play.NewPrefs();
		var scene = Play.Load(prefs);
		Board.MeetFirstGoal(scene);
		Assert.True(scene.ui.PachinkoUI.activeSelf);
		Assert.True(scene.ui.PachinkoLabelVictory.activeSelf);
		Assert.False(GameScript.Playing);
		// The victory label shows for 2 s, and the gate is disabled by then. By 5 s the camera has
		// scrolled below −5 and at least one prize gauge has been touched.
		Play.Run(scene, "wait 2\n");
		Assert.False(scene.ui.PachinkoLabelVictory.activeSelf);
		Assert.False(GameScript.Mode.Gate.enabled);
		Play.Run(scene, "wait 3\n");
		Assert.True(scene.camera.transform.position.y < -5f);
		Assert.True(scene.ui.pachinko1.pck.Touched.value + scene.ui.pachinko2.pck.Touched.value + scene.ui.pachinko3.pck.Touched.value > 0);

		Play.Run(scene, "wait 8\n");
		Assert.True(scene.ui.WinUI.activeSelf);
		Assert.Contains("lights: Rainbow", Shell.Show(scene));
		var won = new[] { scene.ui.pachinko1, scene.ui.pachinko2, scene.ui.pachinko3 }.Where(p => p.Active()).ToList();
		// The no-prize marker must be shown exactly when no gauge ended active, and each active
		// gauge shows "x1".
		Assert.Equal(won.Count == 0, scene.ui.no_pachinko.activeSelf);
		Assert.All(won, p => Assert.Equal("x1", p.txt.text));
		Assert.Equal(1, Globals.I.lastUnlocked.val);
		Assert.True(Globals.I.finished_level[0]);
		Play.Run(scene, "quit\n");

		Play.Load(prefs);
		Assert.Equal(1, Globals.I.lastUnlocked.val);
		Play.NoErrors();
	}

	[Fact]
	public void PachinkoStage_EndsEarlyWhenAllPrizesAreTaken()
	{
		var scene = Play.Load();
		Board.MeetFirstGoal(scene);
		Play.Run(scene, "wait 2\n");
		// Filling all three gauges at once ends the stage within 0.1 s and increments
		// putyourhandsup by one.
		foreach (var p in new[] { scene.ui.pachinko1, scene.ui.pachinko2, scene.ui.pachinko3 }) p.pck.Touched.value = 1f;
		int putyourhandsup = Globals.I.putyourhandsup.val;
		Play.Run(scene, "wait 0.1\n");
		Assert.True(scene.ui.WinUI.activeSelf);
		Assert.Equal(putyourhandsup + 1, Globals.I.putyourhandsup.val);
	}

	[Fact]
	public void PachinkoStage_TheCameraMoveLastsItsDistanceOverTheSpeed()
	{
		var scene = Play.Load();
		scene.camera.GetComponent<CameraScroller>().speed = 20f;
		Board.MeetFirstGoal(scene);
		// Polls in 0.05 s steps, for at most 10 s, until the camera starts moving below 0. The
		// move covers 10.04 units at speed 20, which takes about 0.5 s, so the further 0.55 s must
		// find it at its end.
		for (int i = 0; i < 200 && scene.camera.transform.position.y >= 0f; i++) Play.Run(scene, "wait 0.05\n");
		Play.Run(scene, "wait 0.55\n");
		Assert.Equal(-10.04f, scene.camera.transform.position.y, 2);
	}

	[Fact]
	public void Prizes_ATicketPrizeIsCappedAtTheMaximumAndOthersCountAPowerUp()
	{
		var scene = Play.Load();
		var gauge = scene.ui.pachinko1.pck;
		gauge.Reset();
		gauge.bonus = Enums.eBonus.Ticket;
		gauge.Touched.value = 1f;
		// One ticket is spent first so the ticket prize has room to add. The count must then read
		// 10, the maximum, however much the prize would give.
		Globals.I.tickets.Spend(1);
		gauge.AddBonus();
		Assert.Equal(10, Globals.I.tickets.GetCount());
		// A full gauge with Afro adds one Afro power-up (to 4), while a half-filled gauge adds
		// nothing.
		gauge.bonus = Enums.eBonus.Afro;
		gauge.AddBonus();
		Assert.Equal(4, Globals.I.AfroCount.val);
		gauge.Touched.value = 0.5f;
		gauge.AddBonus();
		Assert.Equal(4, Globals.I.AfroCount.val);
	}

	[Fact]
	public void AskForRate_ReplacesEveryFifthWinScreenUnlessNever()
	{
		var scene = Play.Load();
		Board.MeetFirstGoal(scene);
		// Four is set after the win has started, so the win screen 13 s later is the fifth. It is
		// replaced by the rating prompt, and the counter is reset to 0.
		Globals.I.ask4rateCount.val = 4;
		Play.Run(scene, "wait 13\n");
		Assert.True(scene.ui.Ask4RateUI.activeSelf);
		Assert.False(scene.ui.WinUI.activeSelf);
		Assert.Equal(0, Globals.I.ask4rateCount.val);
		Play.Run(scene, "press No\n");
		Assert.True(scene.ui.WinUI.activeSelf);
		// the next fifth wins: Yes opens the store's rating page; after Never no more asking
		string FifthWin(string answer)
		{
			Globals.I.ask4rateCount.val = 4;
			UIManager.Win();
			string printed = null;
			return Said.During(() => printed = Play.Run(scene, "press " + answer + "\n")) + printed;
		}
		Assert.Contains("[services] store rating page", FifthWin("Yes"));
		Assert.False(Globals.I.ask4Rate_never.val);
		FifthWin("Never");
		Assert.True(Globals.I.ask4Rate_never.val);
		Assert.Contains("no button \"Yes\"", FifthWin("Yes"));
		Assert.True(scene.ui.WinUI.activeSelf);
	}

	[Fact]
	public void Losing_TheMoreTimeAdGivesThirtySecondsOnceThenTheLostScreen()
	{
		var scene = Play.Load();
		Board.StartLevel(scene, 11);
		// boogie is set to a non-zero value here so the test can show that losing resets it to 0.
		Globals.I.boogie.val = 3;
		Play.Run(scene, "wait 58\n");
		Assert.True(Ads.pan.activeSelf);
		// Accepting the ad gives 30 s. After 1 s of play the timer is between 28 and 30.
		Play.Run(scene, "press Yes\nwait 1\n");
		Assert.False(Ads.pan.activeSelf);
		Assert.InRange(GameScript.Mode.timer, 28f, 30f);
		Assert.True(GameScript.Playing);

		// When time runs out the second time, no ad is offered, and the level goes straight to the
		// lost screens.
		Play.Run(scene, "wait 30\n");
		Assert.False(Ads.pan.activeSelf);
		Assert.True(scene.ui.LostUI.activeSelf);
		Assert.True(scene.ui.ChallengeLostUI.activeSelf);
		Assert.Equal(0, Globals.I.boogie.val);
	}

	[Fact]
	public void Losing_NoOrASkippedAdShowsTheLostScreen()
	{
		var scene = Play.Load();
		Board.StartLevel(scene, 11);
		Play.Run(scene, "wait 58\npress No\n");
		Assert.True(scene.ui.LostUI.activeSelf);

		Play.Run(scene, "press Retry\nwait 1\npress Play\nwait 3\nwait 58\n");
		Assert.True(Ads.pan.activeSelf);
		// Makes the next ad report Skipped, so accepting it still ends in a loss instead of extra
		// time.
		Advertisement.nextResult = ShowResult.Skipped;
		Play.Run(scene, "press Yes\n");
		Assert.True(scene.ui.LostUI.activeSelf);
		Assert.False(GameScript.Playing);

		// the challenge's loss panel doesn't come back with the arcade end screen
		Play.Run(scene, "press Mode\nwait 1\npress Arcade\nwait 2\npress OK\n");
		Assert.True(GameScript.Playing);
		Assert.False(scene.ui.ChallengeLostUI.activeSelf);
	}

	[Fact]
	public void AfterAGame_NextRetryHomeModeAndBack()
	{
		var scene = Play.Load();
		Board.MeetFirstGoal(scene);
		// After the win screen, Next opens the launcher for the following level with
		// Globals.I.level at 1, and Back goes to the mode screen.
		Play.Run(scene, "wait 13\npress Next\nwait 1\n");
		Assert.True(scene.ui.LauncherWinUI.activeSelf);
		Assert.Equal(1, Globals.I.level);
		Play.Run(scene, "press Back\nwait 1.5\n");
		Assert.True(scene.ui.ModeUI.activeSelf);
		Play.Run(scene, "press Challenge\nwait 1\npress level 2\nwait 1\npress Play\nwait 3\npress OK\npress Pause\n");
		Assert.True(scene.ui.PauseUI.activeSelf);
		// Retry from the pause menu opens the launcher, and Back from there returns to the pause
		// menu, not home.
		Play.Run(scene, "press Retry\nwait 1\n");
		Assert.True(scene.ui.LauncherWinUI.activeSelf);
		Play.Run(scene, "press Back\nwait 1\n");
		Assert.True(scene.ui.PauseUI.activeSelf);
		Play.Run(scene, "press Mode\nwait 1\npress Challenge\nwait 1\n");
		Assert.Contains("screens: Tickets, Levels\n", Shell.Show(scene));
		Play.Run(scene, "press level 2\nwait 1\npress Play\nwait 3\npress OK\npress Pause\npress Home\nwait 1\n");
		Assert.True(scene.ui.HomeUI.activeSelf);
		Assert.False(scene.ui.GameUI.activeSelf);
		// Going home from a paused level hides the game UI, puts the camera back at y = 0 and
		// restores the home lights.
		Assert.Equal(0f, scene.camera.transform.position.y);
		Assert.Contains("lights: Home", Shell.Show(scene));
		Play.NoErrors();
	}

	[Fact]
	public void Retry_FromTheSecondLossDropsAColourAndNeedsTwoTickets()
	{
		var scene = Play.Load();
		Board.StartLevel(scene, 11);
		for (int retry = 1; retry <= 2; retry++)
		{
			// Each round loses level 11 (61 s covers the 60 s timer), refuses the ad, and retries.
			// retryFromLost counts the retries 1 and then 2, and by the second retry the level has
			// dropped to four colours.
			Play.Run(scene, "wait 61\npress No\npress Retry\nwait 1\npress Play\nwait 1\n");
			Assert.Equal(retry, GameScript.retryFromLost);
		}
		Assert.Equal(4, GameScript.Mode.available_color.Count);

		Play.Run(scene, "wait 61\npress No\n");
		// Leaves exactly one ticket. Retry then offers the ticket ad instead of opening the
		// launcher, and shows the info screen once no ticket videos are left.
		Globals.I.tickets.Spend(Globals.I.tickets.GetCount() - 1);
		Play.Run(scene, "press Retry\n");
		Assert.False(scene.ui.LauncherWinUI.activeSelf);
		Assert.True(Ads.pan.activeSelf);
		Play.Run(scene, "press No\n");
		Ads.videoAvailableTicket.val = 0;
		Play.Run(scene, "press Retry\n");
		Assert.True(scene.ui.InfoUI.activeSelf);
	}

	[Fact]
	public void NextLevel_AfterTheLastPackShowsTheEndScreen()
	{
		var scene = Play.Load();
		// Sets the last pack and level 19, then presses Next on the win screen. This must show the
		// end screen instead of another level.
		Globals.I.current_pack = Globals.I.maxPack - 1;
		Globals.I.level = 19;
		scene.ui.WinUI.SetActive(true);
		Play.Run(scene, "press Next\n");
		Assert.True(scene.ui.EndScreenUI.activeSelf);
		Assert.False(scene.ui.WinUI.activeSelf);
	}
}
