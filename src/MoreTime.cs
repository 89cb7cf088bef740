using UnityEngine;

/// <summary>
/// Sends time pieces from where it lies to the timer; each adds a second on arrival.
/// </summary>
public class MoreTime : AbstractBonusMalus {
	public GameObject piece;
	public int seconds = 10;

	public override void WakeMeUp(){
		base.WakeMeUp();
		Drop();
	}

	public override void ClickMe(){
		for (int i = 0; i < seconds; i++)
		{
			GameObject p = Instantiate(piece);
			p.transform.SetParent(transform.parent, false);
			CurveAtoB c = p.GetComponent<CurveAtoB>();
			Vector2 from = transform.localPosition;
			p.GetComponent<RectTransform>().anchoredPosition = from;
			c.StartLife(from + new Vector2(Random.Range(-100f, 100f), Random.Range(-100f, 100f)));
		}
		DeleteMe();
	}
}
