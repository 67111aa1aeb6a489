// Stand-in for the Unity engine (not the engine itself): keeps its contract so the game's scripts run without it. No rendering.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool> { }

		[SerializeField] bool m_IsOn;
		[SerializeField] ToggleGroup m_Group;
		public Graphic graphic;
		public ToggleEvent onValueChanged = new ToggleEvent();

		public ToggleGroup group
		{
			get { return m_Group; }
			set
			{
				if (m_Group != null)
					m_Group.UnregisterToggle(this);
				m_Group = value;
				if (m_Group != null && IsActive())
					m_Group.RegisterToggle(this);
			}
		}

		// A new value tells the group (which may keep this one on) and fires onValueChanged.
		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value)
					return;
				m_IsOn = value;
				if (m_Group != null && IsActive() && (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)))
				{
					m_IsOn = true;
					m_Group.NotifyToggleOn(this);
					// A switch-off that the group refuses returns here with no callback, whereas
					// Unity still invokes onValueChanged with true in that case.
					if (!value)
						return;
				}
				// The graphic switches at once in this stub; Unity fades it over 0.1 seconds when
				// toggleTransition is Fade, a setting this stub lacks.
				if (graphic != null)
					graphic.CrossFadeAlpha(m_IsOn ? 1f : 0f, 0f, true);
				onValueChanged.Invoke(m_IsOn);
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (m_Group != null)
				m_Group.RegisterToggle(this);
		}

		protected override void OnDisable()
		{
			if (m_Group != null)
				m_Group.UnregisterToggle(this);
			base.OnDisable();
		}

		void InternalToggle()
		{
			if (IsActive() && IsInteractable())
				isOn = !isOn;
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left)
				InternalToggle();
		}

		public virtual void OnSubmit(BaseEventData eventData)
		{
			InternalToggle();
		}
	}

	public class ToggleGroup : UIBehaviour
	{
		public bool allowSwitchOff;

		// The toggles register themselves while enabled.
		[NonSerialized] readonly List<Toggle> m_Toggles = new List<Toggle>();

		public void RegisterToggle(Toggle toggle)
		{
			if (!m_Toggles.Contains(toggle))
				m_Toggles.Add(toggle);
		}

		public void UnregisterToggle(Toggle toggle) { m_Toggles.Remove(toggle); }
		public bool AnyTogglesOn() { return m_Toggles.Exists(t => t.isOn); }
		public IEnumerable<Toggle> ActiveToggles() { return m_Toggles.FindAll(t => t.isOn); }

		// Turns the others off.
		public void NotifyToggleOn(Toggle toggle)
		{
			// No check that the toggle belongs to this group here; Unity throws an
			// ArgumentException for a null or unregistered toggle.
			foreach (Toggle t in m_Toggles.ToArray())
			{
				if (t != toggle)
					t.isOn = false;
			}
		}

		public void SetAllTogglesOff()
		{
			bool old = allowSwitchOff;
			allowSwitchOff = true;
			foreach (Toggle t in m_Toggles.ToArray())
				t.isOn = false;
			allowSwitchOff = old;
		}
	}

	/// <summary>
	/// Pointer presses and drags never set the value in this stub, and there are no fill or handle
	/// rects; Unity's slider takes its value from the pointer position along the slider.
	/// </summary>
	public class Slider : Selectable
	{
		public enum Direction { LeftToRight = 0, RightToLeft = 1, BottomToTop = 2, TopToBottom = 3 }

		[Serializable]
		public class SliderEvent : UnityEvent<float> { }

		[SerializeField] float m_MinValue;
		[SerializeField] float m_MaxValue = 1f;
		[SerializeField] bool m_WholeNumbers;
		[SerializeField] float m_Value;
		public Direction direction = Direction.LeftToRight;
		public SliderEvent onValueChanged = new SliderEvent();

		// A new range or rounding applies to the value at once.
		public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value); } }
		public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value); } }
		public bool wholeNumbers { get { return m_WholeNumbers; } set { m_WholeNumbers = value; Set(m_Value); } }

		// Clamped to the range, rounded for whole numbers; a change fires onValueChanged.
		public virtual float value { get { return m_Value; } set { Set(value); } }

		public float normalizedValue
		{
			get { return Mathf.Approximately(minValue, maxValue) ? 0f : Mathf.InverseLerp(minValue, maxValue, value); }
			set { this.value = Mathf.Lerp(minValue, maxValue, value); }
		}

		void Set(float input)
		{
			float v = Mathf.Clamp(input, minValue, maxValue);
			if (m_WholeNumbers)
				v = Mathf.Round(v);
			if (m_Value == v)
				return;
			m_Value = v;
			onValueChanged.Invoke(v);
		}

		bool Horizontal { get { return direction == Direction.LeftToRight || direction == Direction.RightToLeft; } }
		bool Reversed { get { return direction == Direction.RightToLeft || direction == Direction.TopToBottom; } }
		float StepSize { get { return m_WholeNumbers ? 1f : (maxValue - minValue) * 0.1f; } }

		// A move along the slider's own axis changes the value when automatic navigation has
		// nothing there; other moves navigate.
		public override void OnMove(AxisEventData eventData)
		{
			bool alongAxis = Horizontal == (eventData.moveDir == MoveDirection.Left || eventData.moveDir == MoveDirection.Right);
			if (!IsActive() || !IsInteractable() || !alongAxis || FindSelectableIn(eventData.moveDir) != null)
			{
				base.OnMove(eventData);
				return;
			}
			bool increase = (eventData.moveDir == MoveDirection.Right || eventData.moveDir == MoveDirection.Up) != Reversed;
			Set(m_Value + (increase ? StepSize : -StepSize));
		}

		// Automatic navigation leaves the slider's own axis to the value.
		bool OwnAxis(bool horizontal) { return navigation.mode == Navigation.Mode.Automatic && Horizontal == horizontal; }
		public override Selectable FindSelectableOnLeft() { return OwnAxis(true) ? null : base.FindSelectableOnLeft(); }
		public override Selectable FindSelectableOnRight() { return OwnAxis(true) ? null : base.FindSelectableOnRight(); }
		public override Selectable FindSelectableOnUp() { return OwnAxis(false) ? null : base.FindSelectableOnUp(); }
		public override Selectable FindSelectableOnDown() { return OwnAxis(false) ? null : base.FindSelectableOnDown(); }
	}

	// Moves its content by the velocity (slowed by inertia) each frame, kept within the viewport.
	// The content is taken to be a child of the viewport.
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour
	{
		public enum MovementType { Unrestricted = 0, Elastic = 1, Clamped = 2 }

		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2> { }

		public RectTransform content;
		public RectTransform viewport;
		public bool horizontal = true;
		public bool vertical = true;
		public MovementType movementType = MovementType.Elastic;
		public bool inertia = true;
		public float decelerationRate = 0.135f;
		public ScrollRectEvent onValueChanged = new ScrollRectEvent();

		[NonSerialized] Vector2 m_Velocity;

		public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }

		RectTransform ViewRect { get { return viewport != null ? viewport : transform as RectTransform; } }

		public void StopMovement()
		{
			m_Velocity = Vector2.zero;
		}

		// Content size beyond the view along an axis (0 or less: it fits).
		float Hidden(int axis)
		{
			return content.rect.size[axis] - ViewRect.rect.size[axis];
		}

		// 0 shows the start (left / bottom) of the content, 1 the end (right / top).
		float GetNormalized(int axis)
		{
			float cMin = content.localPosition[axis] + content.rect.min[axis];
			float viewMin = ViewRect.rect.min[axis];
			if (Hidden(axis) <= 0f)
				return cMin > viewMin ? 1f : 0f;
			return (viewMin - cMin) / Hidden(axis);
		}

		void PlaceNormalized(float n, int axis)
		{
			Vector3 p = content.localPosition;
			p[axis] = ViewRect.rect.min[axis] - n * Hidden(axis) - content.rect.min[axis];
			content.localPosition = p;
		}

		void SetNormalized(float n, int axis)
		{
			Vector2 before = content.anchoredPosition;
			PlaceNormalized(n, axis);
			if (content.anchoredPosition != before)
				onValueChanged.Invoke(normalizedPosition);
		}

		public float horizontalNormalizedPosition { get { return GetNormalized(0); } set { SetNormalized(value, 0); } }
		public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalized(value, 1); } }

		public Vector2 normalizedPosition
		{
			get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
			set { SetNormalized(value.x, 0); SetNormalized(value.y, 1); }
		}

		/// <summary>
		/// Only a velocity set from code moves the content here, with no drag, scroll wheel or
		/// scrollbars as in Unity's ScrollRect.
		/// </summary>
		protected virtual void LateUpdate()
		{
			if (content == null || m_Velocity == Vector2.zero)
				return;
			float dt = Time.unscaledDeltaTime;
			Vector2 before = content.anchoredPosition;
			bool restricted = movementType != MovementType.Unrestricted;
			for (int axis = 0; axis < 2; axis++)
			{
				// An axis that may not scroll, or whose content fits the view, stays.
				if (!(axis == 0 ? horizontal : vertical) || (restricted && Hidden(axis) <= 0f))
				{
					m_Velocity[axis] = 0f;
					continue;
				}
				Vector2 pos = content.anchoredPosition;
				pos[axis] += m_Velocity[axis] * dt;
				content.anchoredPosition = pos;
				float n = GetNormalized(axis);
				// Elastic stops at the edge just as Clamped does in this stub; Unity lets Elastic
				// content overshoot and spring back.
				if (restricted && (n < 0f || n > 1f))
				{
					PlaceNormalized(Mathf.Clamp01(n), axis);
					m_Velocity[axis] = 0f;
				}
			}
			m_Velocity = inertia ? m_Velocity * Mathf.Pow(decelerationRate, dt) : Vector2.zero;
			if (m_Velocity.magnitude < 1f)
				m_Velocity = Vector2.zero;
			if (content.anchoredPosition != before)
				onValueChanged.Invoke(normalizedPosition);
		}
	}

	// Keeps its text (there is no typing: callers set text); focus comes with selection.
	public class InputField : Selectable, IPointerClickHandler, ISubmitHandler
	{
		public enum ContentType { Standard = 0, Autocorrected = 1, IntegerNumber = 2, DecimalNumber = 3, Alphanumeric = 4, Name = 5, EmailAddress = 6, Password = 7, Pin = 8, Custom = 9 }

		[Serializable]
		public class SubmitEvent : UnityEvent<string> { }

		[Serializable]
		public class OnChangeEvent : UnityEvent<string> { }

		[SerializeField] string m_Text = string.Empty;
		[SerializeField] int m_CharacterLimit;
		public ContentType contentType = ContentType.Standard;
		public Text textComponent;
		public Graphic placeholder;
		public SubmitEvent onEndEdit = new SubmitEvent();
		public OnChangeEvent onValueChanged = new OnChangeEvent();

		[NonSerialized] bool m_Focused;

		public bool isFocused { get { return m_Focused; } }

		// Longer text is cut to the limit (0: no limit).
		public int characterLimit
		{
			get { return m_CharacterLimit; }
			set { m_CharacterLimit = Math.Max(0, value); text = m_Text; }
		}

		// A change fires onValueChanged.
		public string text
		{
			get { return m_Text; }
			set
			{
				// contentType is ignored here and every character is kept; Unity filters the text
				// by its content type, so IntegerNumber keeps only digits and a sign.
				string v = value ?? string.Empty;
				if (m_CharacterLimit > 0 && v.Length > m_CharacterLimit)
					v = v.Substring(0, m_CharacterLimit);
				if (v == m_Text)
					return;
				m_Text = v;
				ShowText();
				onValueChanged.Invoke(m_Text);
			}
		}

		// The text component shows the text; the placeholder shows while it is empty.
		void ShowText()
		{
			if (textComponent != null)
				textComponent.text = m_Text;
			if (placeholder != null)
				placeholder.enabled = m_Text.Length == 0;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			ShowText();
		}

		protected override void OnDisable()
		{
			m_Focused = false;
			base.OnDisable();
		}

		public void ActivateInputField()
		{
			// Focus is set at once here; Unity only marks the field for activation on its next
			// update, so isFocused turns true a frame later.
			if (IsActive() && IsInteractable())
				m_Focused = true;
		}

		// Ends editing: onEndEdit gets the text.
		public void DeactivateInputField()
		{
			if (!m_Focused)
				return;
			m_Focused = false;
			onEndEdit.Invoke(m_Text);
		}

		public override void OnSelect(BaseEventData eventData)
		{
			base.OnSelect(eventData);
			ActivateInputField();
		}

		public override void OnDeselect(BaseEventData eventData)
		{
			DeactivateInputField();
			base.OnDeselect(eventData);
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left)
				ActivateInputField();
		}

		public virtual void OnSubmit(BaseEventData eventData)
		{
			ActivateInputField();
		}
	}
}
