// Replacement for the maker's UI framework (not the original): AdvancedButton (a button that plays
// its clip when pressed), Pan (a panel that runs its entries' "in" animations when it is enabled),
// Lerp (an easing curve), UI (animateFor, which has nothing to redraw here) and the [achievment] tag.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class achievment : Attribute { }

public class AdvancedButton : Button
{
	public RefAudioClip clipSound;

	protected override void Press()
	{
		base.Press();
		if (clipSound != null) SoundEventManager.I.Play(clipSound);
	}
}

[Serializable]
public class Lerp
{
	public AnimationCurve curve = AnimationCurve.Linear(0, 0, 1, 1);
	public float Evaluate(float t) { return curve.Evaluate(t); }
}

public class Pan : MonoBehaviour
{
	public enum Transition { Action, ScaleToZero }
	public enum Active { In }

	[Serializable]
	public class Anim
	{
		public Transition mode;
		public Active active;
		public Button.ButtonClickedEvent run;
		public float delayIn;
		public float timeIn;
		public Lerp lerpIN;
		public RectTransform rect;
	}

	public List<Anim> anim = new List<Anim>();

	void OnEnable()
	{
		foreach (var a in anim)
		{
			if (a.active != Active.In) continue;
			if (a.mode == Transition.ScaleToZero) a.rect.localScale = Vector3.zero;
			StartCoroutine(In(a));
		}
	}

	IEnumerator In(Anim a)
	{
		if (a.delayIn > 0) yield return new WaitForSeconds(a.delayIn);
		if (a.mode == Transition.Action)
		{
			a.run.Invoke();
			yield break;
		}
		for (float t = 0; t < a.timeIn; t += Time.deltaTime)
		{
			a.rect.localScale = Vector3.one * a.lerpIN.Evaluate(t / a.timeIn);
			yield return null;
		}
		a.rect.localScale = Vector3.one;
	}
}

public class UI : MonoBehaviour
{
	// nothing is drawn here, so there is no redraw to keep going
	public void animateFor(float seconds) { }
}
