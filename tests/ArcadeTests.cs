/*
 * Drives the Arcade mode through scripted scene runs. Each test loads a scene, sets lastUnlocked
 * to 1 and walks the menus with press and wait steps, then checks board contents, score labels and
 * saved preferences. Board helpers pick or tap bubbles by group size or settled state. Two tests
 * reach private members by reflection: CheckGameOver is called directly, and chain_need is read
 * after Disco time.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class ArcadeTests
{
	/// <summary>
	/// Read anew from GameScript.I at each use rather than cached, so it follows the scene the last
	/// StartArcade loaded.
	/// </summary>
	static Arcade Mode { get { return GameScript.I.GetComponent<Arcade>(); } }

	/// <summary>
	/// The seed goes to Play.Load; the Disco test relies on seed 17 to bring a Disco. lastUnlocked
	/// is set after loading and before the script presses anything.
	/// </summary>
	static Scene StartArcade(int seed = 1)
	{
		var scene = Play.Load(seed: seed);
		Globals.I.lastUnlocked.val = 1;
		Play.Run(scene, "press Play\nwait 1\npress Arcade\nwait 2\npress OK\nwait 1\n");
		return scene;
	}

	[Fact]
	public void Arcade_WavesUntilThePilePassesTheLineThenTheEndScreenWithTheBest()
	{
		var scene = StartArcade();
		// Entering Arcade through the menu script leaves 8 tickets and clears the first_arcade
		// flag.
		Assert.Equal(8, Globals.I.tickets.GetCount());
		Assert.False(Globals.I.first_arcade.val);
		Assert.Contains("level: Arcade", Shell.Show(scene));
		Assert.Equal(35, Board.Bubbles().Length);
		// Taps a bubble in a group of 3 or more so that the score is above 0 before the waves are
		// watched.
		Board.Tap(scene, Board.WithGroup(n => n >= 3));
		int score = Mode.score;
		Assert.True(score > 0);
		// After 8 more seconds, the board holds more than the 35 bubbles it started with.
		Play.Run(scene, "wait 8\n");
		Assert.True(Board.Bubbles().Length > 35);

		// left alone, the pile passes the line in a few waves, well before the pool (120) is used up
		for (int i = 0; i < 60 && scene.ui.GameUI.activeSelf; i++) Play.Run(scene, "wait 1\n");
		// The rewarded-ad offer may be open when the game is lost; declining it lets the lost
		// screen be checked.
		if (Object.FindObjectOfType<UnityAdsManager>().pan.activeSelf) Play.Run(scene, "press No\n");
		Assert.True(scene.ui.ArcadeLostUI.activeSelf);
		Assert.True(Board.Bubbles().Length < 100);
		// At least one bubble sits above the line, which is the condition that ended the run.
		Assert.Contains(Board.Bubbles(), b => b.transform.position.y > Mode.Line.transform.position.y);
		Assert.Equal("Score " + score, scene.ui.endScoreLabel.text);
		// The end label, the record label and the saved bestScore all take this run's score.
		Assert.Equal("New record! " + score, scene.ui.bestScoreLabel.text);
		Assert.Equal(score, Globals.I.bestScore.val);
		Play.NoErrors();
	}

	[Fact]
	public void DiscoTime_DroppedInPlayPartiesWhileTheDiscoIsOnScreenThenBackToNormal()
	{
		// play until a Disco drops (this seed brings one); Zap and Afro come first
		var scene = StartArcade(17);
		var dropped = new HashSet<Enums.eBonus>();
		// Up to 400 rounds of tap, then wait 0.2 s. Each round records the type of every bonus or
		// malus on screen, so dropped gathers every kind seen before a Disco appears.
		for (int i = 0; i < 400 && !Object.FindObjectOfType<Disco>(); i++)
		{
			// A round with no settled, living bubble in a group of 3 or more only lets time pass.
			var b = Board.Settled().FirstOrDefault(x => !x.dead && Board.Group(x).Count >= 3);
			if (b != null) Board.Tap(scene, b);
			Play.Run(scene, "wait 0.2\n");
			foreach (var bm in Object.FindObjectsOfType<AbstractBonusMalus>()) dropped.Add(bm.type);
		}
		Assert.Contains(Enums.eBonus.ZapColor, dropped);
		Assert.Contains(Enums.eBonus.Afro, dropped);
		// After the short wait, DiscoTime is on, its music plays, the lights show Disco and the
		// ball is up.
		Play.Run(scene, "wait 0.1\n");
		Assert.True(Mode.DiscoTime);
		Assert.True(SoundEventManager.I.findcfg(AudioCollection.I.music_discotime).isPlaying);
		var shown = Shell.Show(scene);
		Assert.Contains("lights: Disco", shown);
		Assert.Contains("disco: <color=#FF0000>D</color><color=#FF7F00>I</color>", shown);
		Assert.True(Mode.DiscoBall.activeSelf);

		// During Disco time a lone bubble can be tapped, and it is worth 4 points.
		var single = Board.WithGroup(n => n == 1);
		int score = Mode.score;
		Board.Tap(scene, single);
		Assert.Equal(score + 4, Mode.score);
		Play.Run(scene, "wait 5\n");
		int stream = Board.Bubbles().Length;
		Play.Run(scene, "wait 1\n");
		// After 5 s the stream has filled the board to at least 75 bubbles, and a further second
		// adds none.
		Assert.True(stream >= 75);
		Assert.Equal(stream, Board.Bubbles().Length);

		// About 10 s after the Disco appeared, the party is over: the Disco is gone, its UI is
		// hidden and its music has stopped.
		Play.Run(scene, "wait 4\n");
		Assert.False(Mode.DiscoTime);
		Assert.Null(Object.FindObjectOfType<Disco>());
		Assert.False(scene.ui.DiscoTimeUI.activeSelf);
		Assert.False(SoundEventManager.I.findcfg(AudioCollection.I.music_discotime).isPlaying);
		Play.Run(scene, "wait 1\n");
		// The ball stays up one second longer than the rest of the Disco display.
		Assert.False(Mode.DiscoBall.activeSelf);
		// The private chain_need field on AbstractMode is back to 3 once the party is over.
		Assert.Equal(3, typeof(AbstractMode).GetField("chain_need", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Mode));
	}

	[Fact]
	public void GameOver_IgnoresFallingAndStillSmallBubbles()
	{
		StartArcade();
		// CheckGameOver is private, so it is invoked by reflection on one bubble made kinematic
		// and placed 1 unit above the line. Only the last of three cases counts as game over:
		// falling, then a radius of 0.6, then a radius of 1.24.
		var over = typeof(Arcade).GetMethod("CheckGameOver", BindingFlags.Instance | BindingFlags.NonPublic);
		var b = Board.Bubbles().First();
		b.GetComponent<Rigidbody2D>().isKinematic = true;
		b.transform.position = Mode.Line.transform.position + new Vector3(0, 1);
		b.falling = true;
		Assert.False((bool)over.Invoke(Mode, null));
		b.falling = false;
		b.bbCollider.radius = 0.6f;
		Assert.False((bool)over.Invoke(Mode, null));
		b.bbCollider.radius = 1.24f;
		Assert.True((bool)over.Invoke(Mode, null));
	}

	[Fact]
	public void BestScore_OnlyRises()
	{
		var scene = StartArcade();
		// With a stored best of 100 and a score of 50, SetScore shows the stored best and leaves
		// it at 100.
		Globals.I.bestScore.val = 100;
		Mode.score = 50;
		scene.ui.SetScore();
		Assert.Equal("Best score 100", scene.ui.bestScoreLabel.text);
		Assert.Equal(100, Globals.I.bestScore.val);
	}

	[Fact]
	public void DeleteBubblesAd_PopsTheTopThirdAndPlayGoesOn()
	{
		var scene = StartArcade();
		Play.Run(scene, "wait 6\n");
		var before = Board.Bubbles();
		// The highest bubble by local y; the test expects the ad to pop it.
		var top = before.OrderByDescending(b => b.transform.localPosition.y).First();
		Object.FindObjectOfType<UnityAdsManager>().AskForArcade();
		Play.Run(scene, "press Yes\nwait 0.1\n");
		// Ceil(n / 3) - 1 bubbles are popped. With 36 bubbles that is 12 - 1 = 11, which leaves
		// 25.
		Assert.Equal(before.Length - (Mathf.CeilToInt(before.Length / 3f) - 1), Board.Bubbles().Length);
		Assert.False(top.gameObject.activeSelf);
		// After the ad, play goes on and the line is still shown.
		Assert.True(GameScript.Playing);
		Assert.True(Mode.Line.activeSelf);
	}
}
