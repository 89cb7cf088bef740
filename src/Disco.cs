using UnityEngine;
using System.Collections;

/// <summary>
/// Arcade only. While it is on screen the score is tripled; it runs the disco phase for its time,
/// then ends it and goes.
/// </summary>
public class Disco : AbstractBonusMalus {
	public float time = 10f;

	public override void WakeMeUp(){
		base.WakeMeUp();
		Drop();
		StartCoroutine(Party());
	}

	IEnumerator Party(){
		Arcade arcade = (Arcade)GameScript.Mode;
		arcade.DiscoTime = true;
		UIManager.ItsDiscoTime();
		// The phase only runs down while the game is playing.
		float _t = 0f;
		while (_t < time)
		{
			if (GameScript.Playing) _t += Time.deltaTime;
			yield return null;
		}
		arcade.DiscoTime = false;
		UIManager.DiscoTimeOver();
		DeleteMe();
	}
}
