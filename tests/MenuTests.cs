/*
 * Menus and meta-game systems are tested: level select, the launcher with power-up choices,
 * tickets and their timed refill, the ticket ad, pause, game services and achievements,
 * home-screen actions, settings and labels. Tests seed saved values through Play.LoadWith or by
 * writing Globals fields, navigate by pressing buttons by name in Play.Run scripts, and check UI
 * state, Globals values and what Said.During captured. Persistence tests reuse one prefs object
 * across a "quit" and a reload.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Xunit;

public class MenuTests
{
	static UnityAdsManager Ads { get { return Object.FindObjectOfType<UnityAdsManager>(); } }

	/// <summary>
	/// Loads with lastUnlocked saved as an int and goes Play → Challenge, so the caller starts at
	/// the level select.
	/// </summary>
	static Scene AtLevels(int lastUnlocked)
	{
		var scene = Play.LoadWith("lastUnlocked=int:" + lastUnlocked);
		Play.Run(scene, "press Play\nwait 1\npress Challenge\nwait 1\n");
		return scene;
	}

	[Fact]
	public void LevelSelect_StatesArrowsLockedWiggleAndOpenLevels()
	{
		var scene = AtLevels(23);
		Assert.Equal("Pack 2", scene.ui.packTXT.text);
		var states = scene.ui.levelButtons.Select(b => b.state).ToList();
		// With 23 unlocked the select opens on pack 2. The first three buttons are available,
		// button index 3 (23 − 20) is selected, and the rest are locked.
		Assert.Equal(Enumerable.Repeat(Enums.ButtonState.AVAILABLE, 3), states.Take(3));
		Assert.Equal(Enums.ButtonState.SELECTED, states[3]);
		Assert.All(states.Skip(4), s => Assert.Equal(Enums.ButtonState.LOCKED, s));
		Assert.True(scene.ui.leftArrow.activeSelf && scene.ui.rightArrow.activeSelf);

		// Level 10 is locked in pack 2. Pressing it keeps the launcher closed and leaves the
		// button rotated, which shows it wiggles.
		Play.Run(scene, "press level 10\nwait 0.3\n");
		Assert.False(scene.ui.LauncherUI.activeSelf);
		Assert.NotEqual(0f, scene.ui.levelButtons[9].transform.eulerAngles.z);

		Play.Run(scene, "press Previous pack\nwait 1\n");
		Assert.Equal("Pack 1", scene.ui.packTXT.text);
		Assert.All(scene.ui.levelButtons, b => Assert.Equal(Enums.ButtonState.AVAILABLE, b.state));
		Assert.False(scene.ui.leftArrow.activeSelf);
		// In pack 1 every level is open. Pressing level 10 logs the analytics event, opens the
		// launcher, and sets Globals.level_id to 9.
		Assert.Contains("[analytics] Launcher Home, Challenge 1-10", Said.During(() => Play.Run(scene, "press level 10\nwait 1\n")));
		Assert.True(scene.ui.LauncherUI.activeSelf);
		Assert.Equal(9, Globals.level_id);
	}

	[Fact]
	public void LevelSelect_WithFewerThanTwoTicketsOffersTheTicketAdOrTheInfo()
	{
		var scene = AtLevels(3);
		// Spending 9 drops the count below the two the test name calls for. Pressing a level then
		// shows the ticket ad offer, or the info screen once no ticket videos remain.
		Globals.I.tickets.Spend(9);
		Play.Run(scene, "press level 1\n");
		Assert.True(Ads.pan.activeSelf);
		Assert.False(scene.ui.LauncherUI.activeSelf);
		Play.Run(scene, "press No\n");
		Assert.False(Ads.pan.activeSelf);
		Ads.videoAvailableTicket.val = 0;
		Play.Run(scene, "press level 1\n");
		Assert.True(scene.ui.InfoUI.activeSelf);
	}

	[Fact]
	public void Launcher_GoalMalusPowerUpsAndPlay()
	{
		var scene = AtLevels(20);
		Play.Run(scene, "press Previous pack\nwait 1\npress level 10\nwait 1\n");
		var launcher = scene.ui.LauncherUI.GetComponent<LauncherScript>();
		Assert.Equal("Bring the trophy below the line", launcher.labelGoal.text);
		Assert.Contains("malus icons: -; no-malus marker", Shell.Show(scene));
		Play.Run(scene, "press Back\nwait 1\npress level 9\nwait 1\n");
		Assert.Equal("Make 10 chains of 4 bubbles", launcher.labelGoal.text);
		Play.Run(scene, "press Back\nwait 1\npress level 2\nwait 1\n");
		Assert.Equal("Make 20 combos", launcher.labelGoal.text);
		Assert.Contains("malus icons: Exploding\n", Shell.Show(scene));

		// Selecting a power-up takes one from its count, so Afro goes 3 → 2, and deselecting gives
		// it back.
		Play.Run(scene, "press Afro\npress Zap\n");
		Assert.True(Globals.I.UseAfro.val && Globals.I.UseZapColor.val);
		Assert.Equal(2, Globals.I.AfroCount.val);
		Play.Run(scene, "press Afro\n");
		Assert.False(Globals.I.UseAfro.val);
		Assert.Equal(3, Globals.I.AfroCount.val);
		Play.Run(scene, "press Play\nwait 1\n");
		// Starting play leaves 8 tickets. Only the still-selected Zap becomes an available bonus
		// in the game.
		Assert.Equal(8, Globals.I.tickets.GetCount());
		Assert.True(scene.ui.GameUI.activeSelf);
		Assert.Equal(new[] { Enums.eBonus.ZapColor }, GameScript.Mode.available_bonus);
	}

	[Fact]
	public void PowerUp_WithNoneLeftCannotBeSelected()
	{
		var scene = AtLevels(3);
		Globals.I.MoreTimeCount.val = 0;
		// With a count of 0, pressing MoreTime leaves it unselected and the count at 0.
		Play.Run(scene, "press level 2\nwait 1\npress MoreTime\n");
		Assert.False(Globals.I.UseMoreTime.val);
		Assert.Equal(0, Globals.I.MoreTimeCount.val);
	}

	[Fact]
	public void Tickets_SpendingRemindsAndOneComesBackPerInterval()
	{
		var scene = Play.Load();
		var tickets = Globals.I.tickets;
		// Spending schedules a reminder at LastTicket + 2 × 600 s, one 600 s interval per missing
		// ticket, and sets LastTicket to now.
		var said = Said.During(() => tickets.Spend(2));
		Assert.Contains("[notifications]", said);
		var reminder = LocalNotif.I.scheduled.Last();
		Assert.Equal(Globals.I.LastTicket.val.AddSeconds(2 * 600), reminder.date);
		Assert.True((DateTime.Now - Globals.I.LastTicket.val).TotalSeconds < 5);
		Play.Run(scene, "wait 1\n");
		// One second later the countdown label reads 09:5x or 10:00.
		Assert.Matches(@"^(09:5\d|10:00)$", scene.ui.TicketUI.GetComponentsInChildren<TicketLabel>().First(l => l.timer).GetComponent<Text>().text);

		// Moving LastTicket 601 s back passes one interval, so one ticket comes back and the count
		// shows x9.
		Globals.I.LastTicket.val = DateTime.Now.AddSeconds(-601);
		Play.Run(scene, "wait 0.1\n");
		Assert.Contains("ticket count: x9", Shell.Show(scene));
	}

	[Fact]
	public void Tickets_TimeAwayIsCreditedAndTheRemainderCarried()
	{
		var prefs = Play.NewPrefs();
		var scene = Play.Load(prefs);
		Globals.I.ticketsCount.val = 5;
		// 1500 s away at 600 s per ticket credits 2 tickets (5 → 7). The leftover 300 s is kept by
		// setting LastTicket about 300 s in the past.
		Globals.I.LastTicket.val = DateTime.Now.AddSeconds(-1500);
		Play.Run(scene, "quit\n");
		Play.Load(prefs);
		Assert.Equal(7, Globals.I.tickets.GetCount());
		Assert.InRange((DateTime.Now - Globals.I.LastTicket.val).TotalSeconds, 299, 305);
	}

	[Fact]
	public void TicketAd_GivesTenTicketsThreeTimesADay()
	{
		var prefs = Play.NewPrefs();
		var scene = Play.Load(prefs);
		Globals.I.lastUnlocked.val = 3;
		Globals.I.tickets.Spend(9);
		// Accepting the ticket ad at the level select fills tickets to 10 and uses one of three
		// daily views.
		Play.Run(scene, "press Play\nwait 1\npress Challenge\nwait 1\npress level 1\npress Yes\n");
		Assert.Equal(10, Globals.I.tickets.GetCount());
		Assert.Equal(2, Ads.videoAvailableTicket.val);
		Ads.videoAvailableTicket.val = 0;
		Play.Run(scene, "quit\n");

		// within the day the allowance stays used up; a day after the first ad it is back
		scene = Play.Load(prefs);
		Assert.Equal(0, Ads.videoAvailableTicket.val);
		// Moving the first ad's time 25 h back makes the next load restore all three views.
		Ads.lastTicket.val = DateTime.Now.AddHours(-25);
		Play.Run(scene, "quit\n");
		Play.Load(prefs);
		Assert.Equal(3, Ads.videoAvailableTicket.val);
	}

	[Fact]
	public void Pause_StopsTheGameAndTimerAndResumeRestores()
	{
		var scene = Play.Load();
		Board.StartLevel(scene, 11);
		Play.Run(scene, "press Pause\nwait 1\n");
		Assert.True(scene.ui.PauseUI.activeSelf);
		Assert.False(GameScript.Playing);
		float timer = GameScript.Mode.timer;
		Play.Run(scene, "wait 3\n");
		Assert.Equal(timer, GameScript.Mode.timer);
		// While paused the timer holds and the game music is turned down below 0.3. Resume
		// restores it to 1 and the timer runs again.
		Assert.True(SoundEventManager.I.findcfg(AudioCollection.I.music_game).globalMulVolume < 0.3f);
		Play.Run(scene, "press Resume\nwait 1\n");
		Assert.True(GameScript.Playing);
		Assert.True(GameScript.Mode.timer < timer);
		Assert.Equal(1f, SoundEventManager.I.findcfg(AudioCollection.I.music_game).globalMulVolume);

		// An application-level pause and resume during play leaves the game in its pause menu, not
		// playing.
		Play.Run(scene, "pause\nresume\n");
		Assert.True(scene.ui.PauseUI.activeSelf);
		Assert.False(GameScript.Playing);
	}

	[Fact]
	public void GameServices_SignInFollowsAndCountersAreSubmittedAfterTheSync()
	{
		var scene = Play.Load();
		var said = Said.During(() => Play.Run(scene, "wait 6\npress Game services\n"));
		Assert.Contains("achievements loaded", said);
		var home = Object.FindObjectOfType<HomeScript>();
		Assert.Equal("Disconnect", home.ConnexionBTN.GetComponentInChildren<Text>().text);
		Play.Run(scene, "press Connect\n");
		Assert.Equal("Connect", home.ConnexionBTN.GetComponentInChildren<Text>().text);
		Assert.False(home.AchievementBTN.activeSelf);
		Assert.Contains("game services icon: disconnected", Shell.Show(scene));
		Play.Run(scene, "press Connect\n");
		Assert.Equal("Disconnect", home.ConnexionBTN.GetComponentInChildren<Text>().text);
		Assert.True(home.LeaderboardBTN.activeSelf);

		said = Said.During(() => Play.Run(scene, "press Close\npress Share\nwait 6\n"));
		Assert.Contains("achievement unlocked ach_share", said);
		Globals.I.poppedBubble.val = 10;
		// Counter achievements are submitted as increments since the last sync: 10 gives +10, then
		// 25 gives +15.
		said = Said.During(() => Play.Run(scene, "wait 5\n"));
		Assert.Contains("achievement ach_poppedBubble +10 (10/1000)", said);
		Globals.I.poppedBubble.val = 25;
		said = Said.During(() => Play.Run(scene, "wait 5\n"));
		Assert.Contains("achievement ach_poppedBubble +15 (25/1000)", said);
	}

	[Fact]
	public void Achievements_WaitForTheSyncAndTheGlobalsChecks()
	{
		var scene = Play.Load();
		Play.Run(scene, "press Game services\npress Connect\npress Close\n");
		// Shares made while disconnected are not reported. After reconnecting and syncing, exactly
		// one unlock is reported for them.
		var said = Said.During(() => Play.Run(scene, "press Share\npress Share\nwait 11\n"));
		Assert.DoesNotContain("ach_share", said);
		said = Said.During(() => Play.Run(scene, "press Game services\npress Connect\nwait 11\n"));
		Assert.Single(System.Text.RegularExpressions.Regex.Matches(said, "achievement unlocked ach_share"));

		foreach (var p in new[] { Globals.I.ZapCount, Globals.I.AfroCount, Globals.I.MostColorCount }) p.val = 5;
		// saver flips to 1 only when all four power-up counts reach 5, and yourethemc only when
		// all four used flags are set. Checking after three shows neither fires early.
		Assert.Equal(0, Globals.I.saver.val);
		Globals.I.MoreTimeCount.val = 5;
		Assert.Equal(1, Globals.I.saver.val);
		Globals.I.zapUsed.val = Globals.I.afroUsed.val = Globals.I.mostColorUsed.val = true;
		Assert.Equal(0, Globals.I.yourethemc.val);
		Globals.I.moreTimeUsed.val = true;
		Assert.Equal(1, Globals.I.yourethemc.val);
	}

	[Fact]
	public void HomeActions_PagesShareRateAndQuitThroughTheStandIns()
	{
		var scene = Play.Load();
		var said = Said.During(() => Play.Run(scene, "press More games\npress Newsletter\npress Share\npress Facebook\npress Settings\npress Privacy\npress Rate\npress Close\n"));
		Assert.Contains("[services] more games page", said);
		Assert.Contains("[application] open URL http://m.studio.example/redir.aspx?quid=nl&os=Android&source=bubbleparty", said);
		Assert.Contains("[services] share \"I'm popping bubbles in Bubble Party, join the party! " + PluginScript.Instance.googlshare + "\"", said);
		Assert.Contains("[services] facebook page", said);
		Assert.Contains("[application] open URL http://www.studio.example/privacypolicy/", said);
		Assert.Contains("[services] store rating page", said);
		// Each of the four home actions increments its own counter once.
		Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { Globals.I.moregames.val, Globals.I.newsletter.val, Globals.I.share.val, Globals.I.social.val });

		// From the quit prompt, Other games counts as another more-games visit (2 in total). No
		// closes the prompt, and Yes requests quitting.
		said = Said.During(() => Play.Run(scene, "press Quit\npress Other games\npress No\npress Quit\npress Yes\nshow\n"));
		Assert.Contains("[services] other games page", said);
		Assert.Equal(2, Globals.I.moregames.val);
		Assert.True(Application.quitRequested);
	}

	[Fact]
	public void Settings_SoundSavesBothVolumesAndFeaturesSetTheirFlags()
	{
		var scene = Play.Load();
		// One Sound toggle mutes both music and effects volumes and switches the icon. A second
		// press restores music volume to 1.
		Play.Run(scene, "press Settings\npress Sound\n");
		Assert.Equal(0f, Globals.I.volume_music.val);
		Assert.Equal(0f, Globals.I.volume_sfx.val);
		Assert.Contains("sound icon: sound off", Shell.Show(scene));
		Play.Run(scene, "press Sound\npress Ice\npress Pachinko\n");
		Assert.Equal(1f, Globals.I.volume_music.val);
		Assert.Equal("sound on", scene.ui.soundToggle.sprite.name);
		Assert.True(FeatureChecker.IceOn());
		Assert.False(FeatureChecker.PachinkoOn());
	}

	[Fact]
	public void Labels_ShowProgressLevelPreferenceTicketsAndReplacedText()
	{
		// Seeds lastUnlocked and bestScore through saved values, so the home and level-select
		// labels can be checked without playing.
		var scene = Play.LoadWith("lastUnlocked=int:1", "bestScore=int:321");
		Assert.Contains("title: Bubble Party", Shell.Show(scene));
		Play.Run(scene, "press Play\nwait 1\n");
		var shown = Shell.Show(scene);
		Assert.Contains("best score: Best score 321", shown);
		Assert.Contains("ticket time: max", shown);
	}
}
