// Stand-in for the engine's UnityEngine.UI selectables: Selectable, Button, Toggle, ToggleGroup, Slider (only the members the game calls).
using System;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, ISelectHandler, IDeselectHandler
	{
		bool m_Interactable = true;

		public Graphic targetGraphic { get; set; }
		public bool interactable
		{
			get { return m_Interactable; }
			set
			{
				m_Interactable = value;
				var es = EventSystem.current;
				if (!value && es != null && es.currentSelectedGameObject == gameObject) es.SetSelectedGameObject(null);
			}
		}

		// Its own flag and every enabled CanvasGroup above it (up to one that ignores its parents).
		public virtual bool IsInteractable() { return m_Interactable && CanvasGroup.Allow(transform, g => g.interactable); }

		public virtual void Select()
		{
			var es = EventSystem.current;
			if (es != null && !es.alreadySelecting) es.SetSelectedGameObject(gameObject);
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left && IsInteractable()) Select();
		}
		public virtual void OnPointerUp(PointerEventData eventData) { }
		public virtual void OnSelect(BaseEventData eventData) { }
		public virtual void OnDeselect(BaseEventData eventData) { }
	}

	public class Button : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

		void Press() { if (IsActive() && IsInteractable()) onClick.Invoke(); }
		public virtual void OnPointerClick(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) Press(); }
		public virtual void OnSubmit(BaseEventData eventData) { Press(); }
	}

	public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }

		bool m_IsOn;
		public Graphic graphic { get; set; }
		public ToggleGroup group { get; set; }
		public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

		// Setting it sends onValueChanged; switching on turns the group's others off; the group may refuse the last off.
		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value) return;
				m_IsOn = value;
				if (group != null && group.isActiveAndEnabled && IsActive() && (m_IsOn || !group.allowSwitchOff && !group.AnyTogglesOn()))
				{
					m_IsOn = true;
					group.NotifyToggleOn(this);
				}
				if (graphic != null) graphic.canvasRenderer.SetAlpha(m_IsOn ? 1f : 0f);
				onValueChanged.Invoke(m_IsOn);
			}
		}

		void InternalToggle() { if (IsActive() && IsInteractable()) isOn = !isOn; }
		public virtual void OnPointerClick(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) InternalToggle(); }
		public virtual void OnSubmit(BaseEventData eventData) { InternalToggle(); }
	}

	public class ToggleGroup : UIBehaviour
	{
		public bool allowSwitchOff { get; set; }

		// The active, enabled toggles of this group.
		Toggle[] Toggles() { return FindObjectsOfType<Toggle>().Where(t => t.group == this).ToArray(); }
		public bool AnyTogglesOn() { return Toggles().Any(t => t.isOn); }
		internal void NotifyToggleOn(Toggle toggle) { foreach (var t in Toggles()) if (t != toggle) t.isOn = false; }
	}

	public class Slider : Selectable, IMoveHandler, IDragHandler
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }

		float m_Value;
		public float minValue { get; set; }
		public float maxValue { get; set; } = 1f;
		public SliderEvent onValueChanged { get; set; } = new SliderEvent();

		public float value
		{
			get { return m_Value; }
			set
			{
				float v = Mathf.Clamp(value, minValue, maxValue);
				if (v == m_Value) return;
				m_Value = v;
				onValueChanged.Invoke(v);
			}
		}

		// Selected, a move left or right steps the value a tenth of its range.
		public virtual void OnMove(AxisEventData eventData)
		{
			if (!IsActive() || !IsInteractable()) return;
			if (eventData.moveDir == MoveDirection.Left) value -= (maxValue - minValue) * 0.1f;
			else if (eventData.moveDir == MoveDirection.Right) value += (maxValue - minValue) * 0.1f;
		}

		// A drag sets the value from the pointer's place across the slider's rect, left end the minimum.
		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!IsActive() || !IsInteractable() || eventData.button != PointerEventData.InputButton.Left) return;
			var rt = (RectTransform)transform;
			Rect r = rt.rect;
			value = Mathf.Lerp(minValue, maxValue, (rt.ScreenToLocal(eventData.position).x - r.x) / r.width);
		}
	}
}
