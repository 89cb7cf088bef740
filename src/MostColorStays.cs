using UnityEngine;
using System.Collections.Generic;
using System.Linq;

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
		List<Bubble> live = bubbles.Root.GetComponentsInChildren<Bubble>().Where(b => !b.dead).ToList();
		int popped = 0;
		if (live.Count > 0)
		{
			Enums.eBBColor most = live.GroupBy(b => b.bbColor).OrderByDescending(g => g.Count()).First().Key;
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
