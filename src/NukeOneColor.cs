using UnityEngine;

/// <summary>
/// Zap: pops every live bubble of its colour, and the points are the bubbles popped.
/// </summary>
public class NukeOneColor : AbstractBonusMalus {
	public Sprite[] sprites;
	public SpriteRenderer sp;

	private Enums.eBBColor color;

	public override void WakeMeUp(){
		base.WakeMeUp();
		Drop();
		color = GameScript.Mode.available_color[Random.Range(0, GameScript.Mode.available_color.Count)];
		sp.sprite = sprites[(int)color];
	}

	public override int ClickMe(Spawner<Bubble> bubbles){
		SoundEventManager.I.Play(AudioCollection.I.bonus_zap);
		int popped = 0;
		foreach (Bubble b in bubbles.Root.GetComponentsInChildren<Bubble>())
		{
			if (b.dead || b.bbColor != color) continue;
			b.Explode(true);
			popped++;
		}
		DeleteMe();
		return popped;
	}
}
