/*
 * Visual effects are checked against screen state: lights, LED panel, spotlights, curtains,
 * animations, score popups and the mask sweep. Most checks read one labelled line from
 * Shell.Show's text dump or compare a transform, sprite or alpha before and after a short wait.
 * The main test follows the screens from home into a level and then through a loss.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EffectsTests
{
	/// <summary>
	/// Returns the first line of the Shell.Show dump that starts with the prefix. First throws if
	/// no line matches.
	/// </summary>
	static string Line(Scene scene, string start) { return Shell.Show(scene).Split('\n').First(l => l.StartsWith(start)); }

	/// <summary>
	/// Maps Unity's 0–360 euler z to −180–180, so for example 350 becomes −10 and swings around
	/// zero compare as small numbers.
	/// </summary>
	static float Angle(Transform t) { float z = t.localEulerAngles.z; return z > 180 ? z - 360 : z; }

	[Fact]
	public void Effects_LightsLedsCurtainsAndAnimationsFollowTheScreens()
	{
		var scene = Play.Load();
		Play.Run(scene, "wait 0.2\n");
		Assert.Equal("lights: Home", Line(scene, "lights").Split(';')[0]);
		var led = Line(scene, "led panel");
		Play.Run(scene, "wait 0.1\n");
		// The LED panel text must change within 0.1 s, which shows it is animating.
		Assert.NotEqual(led, Line(scene, "led panel"));
		var spot = scene.ui.spots[0];
		float a = Angle(spot.transform);
		Play.Run(scene, "wait 0.5\n");
		Assert.True(spot.GetComponent<Image>().enabled);
		Assert.NotEqual(a, Angle(spot.transform));
		var mascot = Object.FindObjectOfType<AnimFrame>().GetComponent<Image>().sprite;
		float glow = Object.FindObjectOfType<FadeComeAndGo>().GetComponent<Image>().color.a;
		Play.Run(scene, "wait 0.3\n");
		Assert.NotSame(mascot, Object.FindObjectOfType<AnimFrame>().GetComponent<Image>().sprite);
		Assert.NotEqual(glow, Object.FindObjectOfType<FadeComeAndGo>().GetComponent<Image>().color.a);

		Board.StartLevel(scene, 11);
		Assert.Equal("curtains: -280 / 280", Line(scene, "curtains"));
		Assert.False(scene.ui.spots[0].GetComponent<Image>().enabled);
		var eyes = Board.Bubbles()[0].sp_eyes;
		var look = eyes.sprite;
		Play.Run(scene, "wait 2.1\n");
		Assert.NotSame(look, eyes.sprite);

		// A +10 popup should rise 30 to 50 units and fade to between 0.5 and 0.7 alpha in 0.2 s,
		// and be destroyed by 0.6 s.
		GameScript.Mode.AddOnScore(10, Board.Bubbles()[0].gameObject);
		var popup = Object.FindObjectOfType<FeedbackScript>();
		Assert.Equal("+10", popup.txt.text);
		float y = popup.transform.localPosition.y;
		Play.Run(scene, "wait 0.2\n");
		Assert.InRange(popup.transform.localPosition.y - y, 30, 50);
		Assert.InRange(popup.GetComponent<CanvasGroup>().alpha, 0.5f, 0.7f);
		Play.Run(scene, "wait 0.4\n");
		Assert.False(popup);

		// Waiting out the level timer and refusing the more-time offer leads to the loss, where
		// the lights turn red and the spotlight swings again.
		Play.Run(scene, "wait 60\npress No\n");
		Assert.StartsWith("lights: Red; spotlights: RGBA(1.00, 0.00, 0.00, 0.60)", Line(scene, "lights"));
		a = Angle(spot.transform);
		Play.Run(scene, "wait 0.5\n");
		Assert.NotEqual(a, Angle(spot.transform));
		Play.NoErrors();
	}

	[Fact]
	public void MaskSweep_EndsAndLetsTheNextEffectStart()
	{
		var scene = Play.Load();
		Board.StartLevel(scene, 11);
		scene.patterns.PlayPachinko();
		Play.Run(scene, "wait 1\n");
		// One second into the sweep the mask's top offset is between −800 and −500. After it ends,
		// the mask is hidden and reset to 0, so the speaker effect can reuse it.
		Assert.InRange(-scene.patterns.rt_mask1.offsetMax.y, 500, 800);
		Play.Run(scene, "wait 1.2\n");
		Assert.False(scene.patterns.rt_mask1.gameObject.activeSelf);
		Assert.Equal(0f, scene.patterns.rt_mask1.offsetMax.y);
		PatternManager.PlaySpeaker();
		Assert.True(scene.patterns.rt_mask1.gameObject.activeSelf);
		Play.Run(scene, "wait 2\n");
		Assert.InRange(scene.patterns.rt_mask1.GetComponent<Image>().color.a, 0.9f, 1f);
	}

	[Fact]
	public void Spotlight_SwingsBetweenItsBounds()
	{
		var scene = Play.Load();
		scene.ui.DisableSpot();
		Play.Run(scene, "wait 0.5\n");
		var spot = scene.ui.spots[1];
		// Spotlight 1 swings on its own after WinLight. Sampling 300 frames of raw euler z must
		// stay within its bounds (with 0.01 tolerance) and cover more than 10 degrees.
		spot.WinLight();
		float min = float.MaxValue, max = float.MinValue;
		for (int i = 0; i < 300; i++)
		{
			Host.RunFrames(1);
			float z = spot.transform.localEulerAngles.z;
			min = Mathf.Min(min, z); max = Mathf.Max(max, z);
		}
		Assert.InRange(min, spot.minRot - 0.01f, spot.maxRot);
		Assert.InRange(max, spot.minRot, spot.maxRot + 0.01f);
		Assert.True(max - min > 10);
	}
}
