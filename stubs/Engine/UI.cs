// Stand-in for Unity's UI, events and event-system types (not Unity itself): graphics keep their
// colour, sprite and text as plain state; a button's click runs its onClick listeners.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg);

	public class UnityEvent
	{
		readonly List<UnityAction> calls = new List<UnityAction>();
		public void AddListener(UnityAction call) { calls.Add(call); }
		public void Invoke() { foreach (var c in calls.ToArray()) c(); }
	}

	public class UnityEvent<T0>
	{
		readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { calls.Add(call); }
		public void Invoke(T0 arg) { foreach (var c in calls.ToArray()) c(arg); }
	}
}

namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
		public Vector2 position;
	}
	public interface IEventSystemHandler { }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
		public RectTransform rectTransform { get { return (RectTransform)transform; } }
	}

	public class Image : Graphic { public Sprite sprite; }

	public class Text : Graphic { public string text = ""; }

	public class Button : Behaviour, IPointerClickHandler
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		/// <summary>
		/// Checks only isActiveAndEnabled; Unity's Button also requires interactable to be true,
		/// which this stub lacks.
		/// </summary>
		public void OnPointerClick(PointerEventData eventData) { if (isActiveAndEnabled) Press(); }
		protected virtual void Press() { onClick.Invoke(); }
	}

	public class Slider : Behaviour
	{
		public float maxValue = 1f;
		float _value;
		/// <summary>
		/// The lower bound is fixed at 0 and no event fires, whereas Unity's Slider clamps to
		/// minValue and calls onValueChanged.
		/// </summary>
		public float value { get { return _value; } set { _value = Mathf.Clamp(value, 0f, maxValue); } }
	}

	public class Toggle : Behaviour, IPointerClickHandler
	{
		public class ToggleEvent : UnityEvent<bool> { }
		public bool isOn = true;
		public ToggleEvent onValueChanged = new ToggleEvent();
		public void OnPointerClick(PointerEventData eventData)
		{
			if (!isActiveAndEnabled) return;
			isOn = !isOn;
			onValueChanged.Invoke(isOn);
		}
	}

	public class LayoutElement : Behaviour { public float preferredHeight; }

	public class Outline : Behaviour { }
}
