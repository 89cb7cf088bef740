using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The commonest colour stays and every other live bubble pops; the points are the bubbles popped.
/// </summary>
public class MostColorStays : AbstractBonusMalus {

	public override void WakeMeUp(){
		base.WakeMeUp();
		Drop();
	}

	public override int ClickMe(Spawner<Bubble> bubbles){
		SoundEventManager.I.Play(AudioCollection.I.bonus_mostcolor);
		List<Bubble> live = new List<Bubble>();
		int[] count = new int[System.Enum.GetNames(typeof(Enums.eBBColor)).Length];
		foreach (Bubble b in bubbles.Root.GetComponentsInChildren<Bubble>())
		{
			if (b.dead) continue;
			live.Add(b);
			count[(int)b.bbColor]++;
		}
		int popped = 0;
		if (live.Count > 0)
		{
			// On a tie, the colour met first stays.
			Enums.eBBColor most = live[0].bbColor;
			foreach (Bubble b in live)
			{
				if (count[(int)b.bbColor] > count[(int)most]) most = b.bbColor;
			}
			FXManager.MostColor(most);
			foreach (Bubble b in live)
			{
				if (b.bbColor == most) continue;
				b.Explode(true);
				popped++;
			}
		}
		DeleteMe();
		return popped;
	}
}
