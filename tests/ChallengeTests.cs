/*
 * Challenge-mode play is tested from the first-launch tutorial through scoring, chain and trophy
 * goals, board refills and the timer running out. Each test loads a scene, usually starts level 11
 * through Board.StartLevel, taps groups through the Board helpers and reads UI labels or mode
 * state. ScoreTiers calls the private scoring method by reflection, so it depends on that method's
 * name and its (count, position) parameters.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class ChallengeTests
{
	/// <summary>
	/// Looked up again on every access, so it always returns the Classic component currently on the
	/// game object.
	/// </summary>
	static Classic Mode { get { return GameScript.I.GetComponent<Classic>(); } }

	[Fact]
	public void FirstGame_TutorialStepsThenTheTenComboGoal()
	{
		var scene = Play.Load();
		// A fresh load with no saved progress makes Play open the tutorial instead of the level
		// select.
		Play.Run(scene, "press Play\nwait 4\n");
		Assert.True(scene.ui.GameUI.activeSelf);
		Assert.Contains("Tap the outlined group", Shell.Show(scene));
		var first = Board.Bubbles().First(b => b.outlined);
		Board.Tap(scene, first);
		Assert.Equal("1", scene.ui.comboLabel.text);

		Play.Run(scene, "wait 1.5\n");
		// The second tutorial step outlines a pair. Tapping a group under three kills it and
		// brings up an outlined medicine, and tapping the medicine revives the pair.
		var pair = Board.Bubbles().Where(b => b.outlined).ToList();
		Assert.Equal(2, pair.Count);
		Board.Tap(scene, pair[0]);
		Assert.True(pair.All(b => b.dead));
		var med = Object.FindObjectOfType<Medicine>();
		Assert.True(med.outline.activeSelf);

		Board.Tap(scene, med);
		Assert.True(pair.All(b => !b.dead));
		Play.Run(scene, "wait 1.5\n");
		Assert.Contains("Make 10 combos", Shell.Show(scene));
		Play.Run(scene, "wait 2\n");
		// The timer stays at 60 while the goal popup is up. It only starts counting after OK, and
		// the range below allows for frame steps.
		Assert.Equal(60f, Mode.timer);

		Play.Run(scene, "press OK\nwait 2\n");
		Assert.InRange(Mode.timer, 57f, 58.5f);
		Assert.Equal("/10", scene.ui.comboGoalLabel.text);
		Play.NoErrors();
	}

	[Fact]
	public void ChallengePlay_PopScoreCountHintAndTimer()
	{
		var scene = Play.Load();
		Board.StartLevel(scene, 11);
		Assert.Equal("/30", scene.ui.comboGoalLabel.text);
		// Uses a group of three or four so the score equals the group size. For example, a group
		// of 4 shows "4" and advances the slider by 1/30.
		var b = Board.WithGroup(n => n >= 3 && n < 5);
		var group = Board.Group(b);
		int size = group.Count;
		Board.Tap(scene, b);

		Assert.Equal(size.ToString(), scene.ui.scoreLabel.text);
		Assert.Equal("1", scene.ui.comboLabel.text);
		Assert.Equal(1f / 30f, scene.ui.advancementSlider.value, 3);

		// After 6 s idle a hint outline should appear, and no pop effect should be left under
		// FXHolder.
		Play.Run(scene, "wait 6\n");
		Assert.Contains(Board.Bubbles(), x => x.outlined);
		Assert.Equal(0, GameObject.Find("FXHolder").transform.childCount);
		Assert.InRange(Mode.timer, 40f, 54f);
		Play.NoErrors();
	}

	[Fact]
	public void ScoreTiers_MultiplyBySizeAndTripleIsUsedOnce()
	{
		var scene = Play.Load();
		Board.StartLevel(scene, 11);
		var m = typeof(Classic).GetMethod("CalculScore", BindingFlags.Instance | BindingFlags.NonPublic);
		var classic = Mode;
		// Resets the score to zero, then runs CalculScore for c bubbles and returns what it added.
		int Score(int c) { classic.score = 0; m.Invoke(classic, new object[] { c, Vector2.zero }); return classic.score; }
		// Tier multipliers: 15 gives 15 × 2 = 30, 25 gives 25 × 5 = 125, and 35 gives 35 × 10 =
		// 350.
		Assert.Equal(30, Score(15));
		Assert.Equal(125, Score(25));
		Assert.Equal(350, Score(35));
		// With the flag set, 20 bubbles score 20 × 5 = 100 once. The next call falls back to 20 ×
		// 2 = 40, which shows the flag is used up by the first call.
		typeof(AbstractMode).GetField("gotTriple", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(classic, true);
		Assert.Equal(100, Score(20));
		Assert.Equal(40, Score(20));
	}

	[Fact]
	public void ShortGroup_TurnsDeadAndOnlyOneMedicineAppears()
	{
		var scene = Play.Load();
		Board.StartLevel(scene, 11);
		var b = Board.WithGroup(n => n < 3);
		var group = Board.Group(b);
		Board.Tap(scene, b);
		Assert.True(group.All(x => x.dead));
		Assert.Equal("0", scene.ui.comboLabel.text);
		Assert.Single(Object.FindObjectsOfType<Medicine>());

		// A second short group must not add a medicine while one is already on the board.
		Board.Tap(scene, Board.WithGroup(n => n < 3));
		Assert.Single(Object.FindObjectsOfType<Medicine>());
	}

	[Fact]
	public void BlockedBoard_IsRefilled()
	{
		var scene = Play.Load();
		Board.StartLevel(scene, 11);
		// the first tap refills anyway; the second only when no move is left
		Board.Tap(scene, Board.WithGroup(n => n >= 3));
		Play.Run(scene, "wait 2\n");
		var all = Board.Bubbles();
		// Marking every bubble dead leaves no move, so the tap that follows must trigger a refill
		// of 10 to 20 new bubbles.
		foreach (var b in all) b.dead = true;
		Board.Tap(scene, all[0]);
		Play.Run(scene, "wait 1.5\n");
		Assert.InRange(Board.Bubbles().Length, all.Length + 10, all.Length + 20);
	}

	[Fact]
	public void ChainGoal_CountsOnlyGroupsOfTheLevelsSize()
	{
		var scene = Play.Load();
		Board.StartLevel(scene, 9);
		Play.Run(scene, "press OK\nwait 1\n");
		Assert.Equal("x4", scene.ui.chainBubble.text);
		Assert.Equal("/10", scene.ui.chainGoal.text);
		int chains = 0, threes = 0;
		for (int taps = 1; taps <= 12 && (chains == 0 || threes == 0); taps++)
		{
			// && binds tighter than ||. The test prefers a three-group until one has been tapped
			// and a four-plus group until one has been tapped, and falls back to any group of
			// three or more. If none exists it waits 2 s without counting a tap.
			var b = Board.WithGroup(n => n == 3 && threes == 0 || n >= 4 && chains == 0) ?? Board.WithGroup(n => n >= 3);
			if (b == null) { Play.Run(scene, "wait 2\n"); continue; }
			if (Board.Group(b).Count >= 4) chains++; else threes++;
			Board.Tap(scene, b);
			Assert.Equal(chains.ToString(), scene.ui.chainCount.text);
			// Only groups of four or more move the chain counter, while every group of three or
			// more counts as a combo.
			Assert.Equal((chains + threes).ToString(), scene.ui.comboLabel.text);
			Play.Run(scene, "wait 2\n");
		}
		Assert.True(chains > 0 && threes > 0);
	}

	[Fact]
	public void TrophyGoal_TrophyFallsOnThePileAndIsMetBelowTheLine()
	{
		var scene = Play.Load();
		Board.StartLevel(scene, 10);
		Play.Run(scene, "press OK\nwait 3\n");
		var trophy = Object.FindObjectOfType<Trophy>();
		float line = GameScript.Mode.Line.transform.position.y;
		Assert.True(GameScript.Mode.Line.activeSelf);
		// After OK and 3 s, the trophy rests on the pile between the goal line and y = 6, and the
		// level plays with four colours.
		Assert.InRange(trophy.transform.position.y, line, 6f);
		Assert.Equal(4, GameScript.Mode.available_color.Count);

		// the bubbles under it pop, and it sinks past the line
		for (int i = 0; i < 3 && trophy.transform.position.y >= line; i++)
		{
			// Pops every bubble within 1.2 units horizontally of the trophy, up to three times, so
			// that the trophy sinks past the line.
			foreach (var b in Board.Bubbles().Where(b => Mathf.Abs(b.transform.position.x - trophy.transform.position.x) < 1.2f))
				b.Explode(true);
			Play.Run(scene, "wait 2\n");
		}
		Assert.True(trophy.transform.position.y < line);
		Assert.Equal("1", scene.ui.trophyCount.text);
		Assert.True(scene.ui.PachinkoUI.activeSelf);
	}

	[Fact]
	public void TimerReachingZero_OffersMoreTime()
	{
		var scene = Play.Load();
		Board.StartLevel(scene, 11);
		// 55 s in there is still no offer; at 58 s the timer has run out and the more-time panel
		// is shown.
		Play.Run(scene, "wait 55\n");
		Assert.False(Object.FindObjectOfType<UnityAdsManager>().pan.activeSelf);
		Play.Run(scene, "wait 3\n");
		Assert.True(Object.FindObjectOfType<UnityAdsManager>().pan.activeSelf);
		Assert.Contains("30 more seconds", Shell.Show(scene));
	}
}
