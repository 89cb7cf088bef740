/*
 * Shows a "+i" popup that rises 100 units and fades out over half a second, then destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class FeedbackScript : MonoBehaviour {
	public Text txt;
	public Image icn;
	float life = 0;

	Vector3 startPos, endPos;

	CanvasGroup _canvasGroup;
	CanvasGroup canvasGroup{
		get{
			if (_canvasGroup == null) {
				_canvasGroup = GetComponent<CanvasGroup> ();
			}

			return _canvasGroup;
		}
	}

	// Use this for initialization
	void Start () {
		life = 0;
	}

	public void Set(Vector3 p, int i, bool star){
		txt.text = "+" + i;
		startPos = p;
		p.y += 100;
		endPos = p;
		icn.gameObject.SetActive (star);
	}
	
	// Update is called once per frame
	void Update () {
		// life grows at twice deltaTime, so it reaches 1 after 0.5 s. At 0.25 s the popup is half
		// faded and halfway up.
		life += Time.deltaTime * 2;
		if (life >= 1) {
			Destroy (this.gameObject);
			return;
		}

		canvasGroup.alpha = Mathf.Lerp (1, 0, life);
		transform.localPosition = Vector3.Lerp (startPos, endPos, life);
	}
}
