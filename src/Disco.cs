using UnityEngine;
using System.Collections;

/// <summary>
/// Arcade only. While it is on screen the score is tripled; it runs the disco phase for its time or
/// until the game ends. Going, even when the level is cleaned away, ends the phase.
/// </summary>
public class Disco : AbstractBonusMalus {
	public float time = 10f;

	private Arcade arcade;

	public override void WakeMeUp(){
		base.WakeMeUp();
		Drop();
		StartCoroutine(Party());
	}

	IEnumerator Party(){
		arcade = (Arcade)GameScript.Mode;
		arcade.DiscoTime = true;
		UIManager.ItsDiscoTime();
		// The phase only runs down while the game is playing.
		float _t = 0f;
		while (_t < time && arcade.DiscoTime)
		{
			if (GameScript.Playing) _t += Time.deltaTime;
			yield return null;
		}
		DeleteMe();
	}

	void OnDestroy(){
		if (arcade != null && arcade.DiscoTime) arcade.DiscoTime = false;
		UIManager.DiscoTimeOver();
	}
}
