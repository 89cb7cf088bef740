/*
 * Bonuses (power-ups) and maluses are tested by loading a scene, driving it with newline-separated
 * "press" and "wait" scripts passed to Play.Run, and then asserting on live Unity objects and the
 * score. Most tests enter a level through StartLevel, use Wait to find the bonus or malus object
 * once it spawns, and then tap bubbles through the Board helpers. Several tests use Unity's
 * object-to-bool conversion, so an assertion like Assert.False(bomb) passes once the object has
 * been destroyed. A few tests read or write private fields by reflection, so renaming those fields
 * breaks the tests.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class BonusMalusTests
{
	/// <summary>
	/// Checks for an instance of T before each 0.5 s step of play and returns it as soon as one
	/// exists, otherwise null. With seconds = 8 it makes 16 checks, each followed by a half-second
	/// wait, so an object that appears only during the final wait is not returned.
	/// </summary>
	static T Wait<T>(Scene scene, float seconds) where T : Object
	{
		for (float t = 0; t < seconds; t += 0.5f)
		{
			var found = Object.FindObjectOfType<T>();
			if (found) return found;
			Play.Run(scene, "wait 0.5\n");
		}
		return null;
	}

	/// <summary>
	/// Starts the given level button on a freshly loaded scene, then presses OK on the screen that
	/// follows and lets 0.5 s run, so play is live when the caller gets the scene back.
	/// </summary>
	static Scene StartLevel(int button)
	{
		var scene = Play.Load();
		Board.StartLevel(scene, button);
		Play.Run(scene, "press OK\nwait 0.5\n");
		return scene;
	}

	[Fact]
	public void Maluses_ColorBombGoesOffAfterTapsAndFreezesItsNeighbours()
	{
		var scene = StartLevel(7);
		var bomb = Wait<ColorBomb>(scene, 8);
		Assert.NotNull(bomb);
		// the fuse does not burn in pause
		Play.Run(scene, "press Pause\nwait 20\npress Resume\n");
		// Tapping a group of another colour must not set the bomb off on the first tap, which the
		// next assertion checks.
		Board.Tap(scene, Board.WithGroup(n => n >= 3, x => x.bbColor != bomb.color));
		Assert.True(bomb);
		// Collects every colour the bomb shows while it counts down. A final count above one
		// proves the bomb changed colour at least once before going off.
		var colours = new System.Collections.Generic.HashSet<Enums.eBBColor> { bomb.color };
		// Up to 12 rounds of a tap plus 1.5 s. The loop stops early once the bomb object has been
		// destroyed.
		for (int i = 0; i < 12 && bomb; i++)
		{
			var b = Board.WithGroup(n => n >= 3, x => x.bbColor != bomb.color);
			if (b != null) Board.Tap(scene, b);
			if (bomb) colours.Add(bomb.color);
			Play.Run(scene, "wait 1.5\n");
		}
		Assert.False(bomb);
		Assert.True(colours.Count > 1);
		Assert.Contains(Board.Bubbles(), b => b.frozen);
		Play.NoErrors();
	}

	[Fact]
	public void PowerUps_ZapSelectedOnTheLauncherDropsAndPopsItsColour()
	{
		var scene = Play.Load();
		// Unlocking up to 10 makes the "level 11" button pressable, and "press Zap" selects the
		// power-up on the launcher before play starts.
		Globals.I.lastUnlocked.val = 10;
		Play.Run(scene, "press Play\nwait 1\npress Challenge\nwait 1\npress level 11\nwait 1\npress Zap\n");
		Play.Run(scene, "press Play\nwait 3\n");

		NukeOneColor zap = null;
		// Keeps tapping groups of three or more, up to ten times, until the zap power-up drops
		// onto the board.
		for (int i = 0; i < 10 && !zap; i++)
		{
			Board.Tap(scene, Board.WithGroup(n => n >= 3));
			zap = Wait<NukeOneColor>(scene, 1);
		}
		Assert.NotNull(zap);
		Play.Run(scene, "wait 2\n");
		int score = GameScript.Mode.score;
		// The zap's colour is private, so it is read by reflection. The count on the next line is
		// then compared against the score change, which means one point for each live bubble of
		// that colour.
		var colour = (Enums.eBBColor)typeof(NukeOneColor).GetField("color", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(zap);
		int same = Board.Bubbles().Count(b => b.bbColor == colour && !b.dead);
		Board.Tap(scene, zap);
		Assert.False(zap);
		Assert.Equal(score + same, GameScript.Mode.score);
		Play.Run(scene, "wait 0.1\n");
		// Only bubbles below y = 6 that are not falling are checked, so bubbles of that colour
		// that are still coming in do not fail the test.
		Assert.DoesNotContain(Board.Bubbles(), b => b.bbColor == colour && b.transform.position.y < 6f && !b.falling);
		Assert.True(Globals.I.zapUsed.val);
	}

	[Fact]
	public void Speakers_ATapDuringTheBlinkOnlyKills()
	{
		var scene = StartLevel(6);
		var speaker = Wait<Malus.Speakers>(scene, 8);
		// Polls for up to 4 s (40 × 0.1 s) for the speaker to start blinking.
		for (int i = 0; i < 40 && !speaker.bliking; i++) Play.Run(scene, "wait 0.1\n");
		Assert.True(speaker.bliking);
		int score = GameScript.Mode.score;
		var b = Board.WithGroup(n => n >= 3);
		var group = Board.Group(b);
		Board.Tap(scene, b);
		// While the speaker blinks, the tapped group dies and the score stays exactly where it
		// was.
		Assert.True(group.All(x => x.dead));
		Assert.Equal(score, GameScript.Mode.score);
	}

	[Fact]
	public void ColorBomb_InAChainOfItsColourIsDefused()
	{
		var scene = StartLevel(11);
		BonusFactory.Create(Enums.eBonus.ColorBomb);
		var bomb = Object.FindObjectOfType<ColorBomb>();
		Play.Run(scene, "wait 2\n");
		// a bubble touching the bomb and two of its neighbours take the bomb's colour
		var b = Board.WithGroup(n => true, x => x.colliding.Contains(bomb.GetComponent<Collider2D>()));
		b.bbColor = bomb.color;
		foreach (var n in b.colliding.Select(c => c.GetComponent<Bubble>()).Where(x => x != null).Take(2)) n.bbColor = bomb.color;
		Board.Tap(scene, b);
		Assert.False(bomb);
		// Defusing must not freeze any neighbours, unlike the bomb going off in the first test.
		Assert.DoesNotContain(Board.Bubbles(), x => x.frozen);
	}

	[Fact]
	public void Ice_SpreadsOverTimeAndThawsBesideAPop()
	{
		var scene = StartLevel(8);
		Play.Run(scene, "wait 1\n");
		int first = Board.Bubbles().Count(b => b.frozen);
		Play.Run(scene, "wait 10\n");
		Assert.True(Board.Bubbles().Count(b => b.frozen) > first);
		// The warmup counter is sampled here so the test can show that popping beside ice raises
		// it.
		int warm = Globals.I.warmup.val;
		// a group beside a frozen bubble, once one has formed
		Bubble beside = null;
		for (int i = 0; i < 10; i++)
		{
			// Looks for a live, unfrozen, settled bubble in a group of three or more where some
			// member touches a frozen bubble. It retries once a second for up to 10 s while the
			// ice spreads.
			beside = Board.Settled().Where(x => !x.dead && !x.frozen && Board.Group(x).Count >= 3)
				.FirstOrDefault(x => Board.Group(x).Any(m => m.colliding.Any(c => c != null && c.GetComponent<Bubble>() && c.GetComponent<Bubble>().frozen)));
			if (beside != null) break;
			Play.Run(scene, "wait 1\n");
		}
		Board.Tap(scene, beside);
		Assert.True(Globals.I.warmup.val > warm);
	}

	[Fact]
	public void Glasses_AbsorbOneTap()
	{
		var scene = StartLevel(3);
		// If no glasses bubble starts in a group of three or more, the loop pops groups (up to
		// eight times, 1 s apart) until one does.
		var b = Board.Settled().FirstOrDefault(x => x.glasses && Board.Group(x).Count >= 3);
		for (int i = 0; i < 8 && b == null; i++)
		{
			Board.Tap(scene, Board.WithGroup(n => n >= 3));
			Play.Run(scene, "wait 1\n");
			b = Board.Settled().FirstOrDefault(x => x.glasses && Board.Group(x).Count >= 3);
		}
		var others = Board.Group(b).Where(x => x != b).ToList();
		// Taps a neighbour in the same group, not the glasses bubble itself. The glasses bubble
		// should lose its glasses and stay active, and a popped member ends up at local position
		// (1000, 0).
		Board.Tap(scene, others[0]);
		Assert.False(b.glasses);
		Assert.True(b.gameObject.activeSelf);
		Assert.Equal(new Vector3(1000, 0), others.First(x => !x.glasses).transform.localPosition);
	}

	[Fact]
	public void Square_TakesABubblesPlaceThenGoes()
	{
		var scene = StartLevel(4);
		var square = Wait<Malus.Square>(scene, 10);
		Play.Run(scene, "wait 0.5\n");
		// After half a second, some bubble's collision list must contain the square's collider.
		// This shows the square has taken a bubble's place.
		Assert.Contains(Board.Bubbles(), b => b.colliding.Contains(square.GetComponent<Collider2D>()));
		Play.Run(scene, "wait 10\n");
		Assert.False(square);
	}

	[Fact]
	public void Inflating_ABubbleGrowsThenTheNextComesAtItsDrawnDelay()
	{
		var scene = StartLevel(5);
		// Polls in 0.05 s steps, for at most 10 s, until a bubble starts inflating. Single then
		// requires that exactly one is inflating.
		for (int i = 0; i < 200 && !Board.Bubbles().Any(b => b.inflating); i++) Play.Run(scene, "wait 0.05\n");
		var first = Board.Bubbles().Single(b => b.inflating);
		Play.Run(scene, "wait 1\n");
		Assert.True(first.transform.localScale.x >= 82);
		// then at the drawn delay (over 5 s for this seed), no longer at 5 s
		float delay = (float)typeof(AbstractMode).GetField("next_inflating", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(GameScript.Mode);
		Assert.True(delay > 5.5f);
		Host.RunSeconds(delay - 1.4f);
		Assert.Single(Board.Bubbles(), b => b.inflating);
		Play.Run(scene, "wait 1\n");
		Assert.Equal(2, Board.Bubbles().Count(b => b.inflating));
	}

	[Fact]
	public void ExplodingBubble_MakesFive()
	{
		var scene = StartLevel(2);
		// A bubble without glasses is chosen, and Explode is called on it directly; the board must
		// then hold exactly five more bubbles.
		var b = Board.Bubbles().First(x => x.exploding && !x.glasses);
		int before = Board.Bubbles().Length;
		b.Explode();
		Assert.Equal(before + 5, Board.Bubbles().Length);
	}

	[Fact]
	public void MoreTime_TimePiecesAddASecondEachOnArrival()
	{
		var scene = StartLevel(11);
		BonusFactory.Create(Enums.eBonus.MoreTime);
		var more = Object.FindObjectOfType<MoreTime>();
		Play.Run(scene, "wait 1\n");
		float timer = GameScript.Mode.timer;
		Board.Tap(scene, more);
		// A tap spawns ten time pieces (CurveAtoB), and all of them have landed after 2 s.
		Assert.Equal(10, Object.FindObjectsOfType<CurveAtoB>().Length);
		Play.Run(scene, "wait 2\n");
		Assert.Empty(Object.FindObjectsOfType<CurveAtoB>());
		// Ten pieces add 10 s, and about 2 s have counted down meanwhile. With timer = 50 the
		// expected range is 57.8 to 58.2.
		Assert.InRange(GameScript.Mode.timer, timer + 10 - 2.2f, timer + 10 - 1.8f);
	}

	[Fact]
	public void AfroAndMostColor_RecolourTouchedAndKeepTheCommonest()
	{
		var scene = StartLevel(11);
		BonusFactory.Create(Enums.eBonus.Afro);
		var afro = Object.FindObjectOfType<BBAfro>();
		Play.Run(scene, "wait 2\n");
		Board.Tap(scene, afro);
		// Takes the second Collider2D among the afro's own and its children's colliders. Bubbles
		// overlapping that collider 0.9 s into the effect are the ones expected to share a single
		// colour afterwards.
		var hair = afro.GetComponentsInChildren<Collider2D>()[1];
		Play.Run(scene, "wait 0.9\n");
		var touched = Board.Bubbles().Where(b => b.CollideWith(hair) && !b.dead).ToList();
		Play.Run(scene, "wait 0.3\n");
		Assert.False(afro);
		Assert.NotEmpty(touched);
		Assert.Single(touched.Select(b => b.bbColor).Distinct());

		BonusFactory.Create(Enums.eBonus.MostColorStays);
		var most = Object.FindObjectOfType<MostColorStays>();
		Play.Run(scene, "wait 2\n");
		var live = Board.Bubbles().Where(b => !b.dead).ToList();
		// Groups live bubbles by colour and keeps the largest group. OrderByDescending is stable,
		// so on a tie the colour met first wins.
		var commonest = live.GroupBy(b => b.bbColor).OrderByDescending(g => g.Count()).First();
		int score = GameScript.Mode.score;
		Board.Tap(scene, most);
		// Every live bubble not of the commonest colour scores one point. For example, 40 live
		// with 15 commonest gives +25.
		Assert.Equal(score + live.Count - commonest.Count(), GameScript.Mode.score);
		// Bubbles parked at local x = 1000 are left out, because popped bubbles end up there.
		Assert.All(Board.Bubbles().Where(b => b.gameObject.activeSelf && b.transform.localPosition.x != 1000), b => Assert.Equal(commonest.Key, b.bbColor));
	}
}
