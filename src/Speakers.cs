using UnityEngine;
using System.Collections;

namespace Malus
{
	/// <summary>
	/// "1 2 3 Soleil": quiet for a while, then it blinks, and a tap during the blink only kills.
	/// It leaves after its cycles.
	/// </summary>
	public class Speakers : AbstractBonusMalus {
		public bool bliking;
		public SpriteRenderer sp;
		public int cycles = 3;
		public float quiet = 3f;
		public float loud = 2f;

		public override void WakeMeUp(){
			base.WakeMeUp();
			Drop();
			StartCoroutine(Cycle());
		}

		IEnumerator Cycle(){
			for (int i = 0; i < cycles; i++)
			{
				yield return new WaitForSeconds(quiet);
				bliking = true;
				PatternManager.PlaySpeaker();
				SoundEventManager.I.Play(AudioCollection.I.malus_baffle);
				for (float _t = 0f; _t < loud; _t += 0.1f)
				{
					sp.enabled = !sp.enabled;
					yield return new WaitForSeconds(0.1f);
				}
				sp.enabled = true;
				bliking = false;
				PatternManager.StopSpeaker();
			}
			DeleteMe();
		}
	}
}
