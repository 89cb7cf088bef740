using UnityEngine;

/// <summary>
/// Dropped on the pile; it sinks as the bubbles under it go. Classic checks it against the line.
/// </summary>
public class Trophy : MonoBehaviour {

	public void WakeMeUp(){
		// Drops from 50 units above the top of the view, like a bubble.
		Vector3 top = Camera.main.ViewportToWorldPoint(new Vector3(1f, 1f, Camera.main.nearClipPlane));
		top = transform.parent.InverseTransformPoint(top);
		transform.localPosition = new Vector2(Random.Range(-50f, 50f), top.y + 50f);
		Rigidbody2D rb = GetComponent<Rigidbody2D>();
		rb.isKinematic = false;
		rb.WakeUp();
		SoundEventManager.I.Play(AudioCollection.I.trophy);
	}
}
