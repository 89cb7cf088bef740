using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Lies in the pile with the bubbles. After each tap that did not take it in a chain of its colour
/// it changes colour; once its fuse has burnt it goes off, freezing the bubbles around it.
/// </summary>
public class ColorBomb : AbstractBonusMalus {
	public Sprite[] sprites;
	public SpriteRenderer sp;
	public float fuse = 10f;
	public float blast = 1.5f;

	private float burnt;
	private Enums.eBBColor _color;

	public Enums.eBBColor color {
		get { return _color; }
		set {
			_color = value;
			sp.sprite = sprites[(int)_color];
		}
	}

	public override void WakeMeUp(){
		base.WakeMeUp();
		Drop();
		color = GameScript.Mode.ColorAssignation();
	}

	void Update(){
		// The fuse burns in play time only.
		if (GameScript.Playing) burnt += Time.deltaTime;
	}

	public override bool UpdateMe(){
		List<Enums.eBBColor> others = new List<Enums.eBBColor>(GameScript.Mode.available_color);
		if (others.Count > 1) others.Remove(color);
		color = others[Random.Range(0, others.Count)];
		SoundEventManager.I.Play(AudioCollection.I.malus_bomb_tick);
		return burnt >= fuse;
	}

	public override int ClickMe(Spawner<Bubble> bubbles){
		SoundEventManager.I.Play(AudioCollection.I.malus_bomb);
		FXManager.ColorBomb(transform);
		foreach (Bubble b in bubbles.Root.GetComponentsInChildren<Bubble>())
		{
			if (!b.dead && Vector2.Distance(b.transform.position, transform.position) <= blast)
				b.frozen = true;
		}
		DeleteMe();
		return 0;
	}
}
