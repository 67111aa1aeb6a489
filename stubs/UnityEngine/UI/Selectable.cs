// Stand-in for the Unity engine (not the engine itself): keeps its contract so the game's scripts run without it. No rendering.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[Serializable]
	public struct Navigation
	{
		[Flags]
		public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }

		public Mode mode;
		public Selectable selectOnUp;
		public Selectable selectOnDown;
		public Selectable selectOnLeft;
		public Selectable selectOnRight;

		public static Navigation defaultNavigation
		{
			get
			{
				Navigation n = new Navigation();
				n.mode = Mode.Automatic;
				return n;
			}
		}
	}

	[Serializable]
	public struct ColorBlock
	{
		public Color normalColor;
		public Color highlightedColor;
		public Color pressedColor;
		public Color disabledColor;
		public float colorMultiplier;
		public float fadeDuration;

		public static ColorBlock defaultColorBlock
		{
			get
			{
				ColorBlock c = new ColorBlock();
				c.normalColor = Color.white;
				c.highlightedColor = new Color(0.96f, 0.96f, 0.96f, 1f);
				c.pressedColor = new Color(0.78f, 0.78f, 0.78f, 1f);
				c.disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f);
				c.colorMultiplier = 1f;
				c.fadeDuration = 0.1f;
				return c;
			}
		}
	}

	[Serializable]
	public struct SpriteState
	{
		public Sprite highlightedSprite;
		public Sprite pressedSprite;
		public Sprite disabledSprite;
	}

	// A UI element that can be selected, navigated to and pressed. Transitions are not drawn.
	public class Selectable : UIBehaviour, IMoveHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
	{
		public enum Transition { None = 0, ColorTint = 1, SpriteSwap = 2, Animation = 3 }

		static readonly List<Selectable> s_List = new List<Selectable>();

		// The active, enabled selectables.
		public static List<Selectable> allSelectables { get { return s_List; } }

		public Navigation navigation = Navigation.defaultNavigation;
		public Transition transition = Transition.ColorTint;
		public ColorBlock colors = ColorBlock.defaultColorBlock;
		public SpriteState spriteState;
		public Graphic targetGraphic;
		public bool interactable = true;

		// Run-time state (not copied by Instantiate).
		[field: NonSerialized] protected bool isPointerInside { get; set; }
		[field: NonSerialized] protected bool isPointerDown { get; set; }
		[field: NonSerialized] protected bool hasSelection { get; set; }

		public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }

		protected override void Awake()
		{
			if (targetGraphic == null)
				targetGraphic = GetComponent<Graphic>();
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			s_List.Add(this);
			if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
				hasSelection = true;
		}

		protected override void OnDisable()
		{
			s_List.Remove(this);
			isPointerInside = false;
			isPointerDown = false;
			hasSelection = false;
			base.OnDisable();
		}

		// Interactable itself and not below a canvas group that forbids interaction.
		public virtual bool IsInteractable()
		{
			return interactable && GroupsAllowInteraction();
		}

		bool GroupsAllowInteraction()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				bool stop = false;
				foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
				{
					if (!g.enabled)
						continue;
					if (!g.interactable)
						return false;
					if (g.ignoreParentGroups)
						stop = true;
				}
				if (stop)
					break;
			}
			return true;
		}

		// The nearest navigable selectable whose centre lies in the direction (world space), seen
		// from the point of this one's edge on that side.
		public Selectable FindSelectable(Vector3 dir)
		{
			dir = dir.normalized;
			RectTransform own = transform as RectTransform;
			Vector2 edge = Quaternion.Inverse(transform.rotation) * dir;
			// Unity skips this division when the direction is zero, but this stub divides by zero
			// there.
			edge /= Mathf.Max(Mathf.Abs(edge.x), Mathf.Abs(edge.y));
			Vector3 from = own != null ? own.TransformPoint(own.rect.center + Vector2.Scale(own.rect.size, edge * 0.5f)) : transform.position;
			Selectable best = null;
			float bestScore = float.NegativeInfinity;
			foreach (Selectable sel in s_List)
			{
				if (sel == this || sel == null)
					continue;
				if (!sel.IsInteractable() || sel.navigation.mode == Navigation.Mode.None)
					continue;
				Vector3 v = CenterOf(sel) - from;
				float dot = Vector3.Dot(dir, v);
				if (dot <= 0f)
					continue;
				// Favours close objects and those straight along the direction.
				float score = dot / v.sqrMagnitude;
				if (score > bestScore)
				{
					bestScore = score;
					best = sel;
				}
			}
			return best;
		}

		static Vector3 CenterOf(Selectable s)
		{
			RectTransform rt = s.transform as RectTransform;
			return rt != null ? rt.TransformPoint(rt.rect.center) : s.transform.position;
		}

		// Explicit: the set neighbour; a mode covering the axis: the nearest one that way.
		Selectable Neighbour(Selectable explicitTarget, Navigation.Mode axis, Vector3 dir)
		{
			if (navigation.mode == Navigation.Mode.Explicit)
				return explicitTarget;
			return (navigation.mode & axis) != 0 ? FindSelectable(transform.rotation * dir) : null;
		}

		public virtual Selectable FindSelectableOnLeft() { return Neighbour(navigation.selectOnLeft, Navigation.Mode.Horizontal, Vector3.left); }
		public virtual Selectable FindSelectableOnRight() { return Neighbour(navigation.selectOnRight, Navigation.Mode.Horizontal, Vector3.right); }
		public virtual Selectable FindSelectableOnUp() { return Neighbour(navigation.selectOnUp, Navigation.Mode.Vertical, Vector3.up); }
		public virtual Selectable FindSelectableOnDown() { return Neighbour(navigation.selectOnDown, Navigation.Mode.Vertical, Vector3.down); }

		protected Selectable FindSelectableIn(MoveDirection dir)
		{
			switch (dir)
			{
				case MoveDirection.Left: return FindSelectableOnLeft();
				case MoveDirection.Right: return FindSelectableOnRight();
				case MoveDirection.Up: return FindSelectableOnUp();
				case MoveDirection.Down: return FindSelectableOnDown();
			}
			return null;
		}

		public virtual void OnMove(AxisEventData eventData)
		{
			Selectable next = FindSelectableIn(eventData.moveDir);
			if (next != null && next.IsActive())
				eventData.selectedObject = next.gameObject;
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			// A left press selects this (the event system sends OnSelect).
			if (eventData.button != PointerEventData.InputButton.Left)
				return;
			if (IsInteractable() && navigation.mode != Navigation.Mode.None && EventSystem.current != null)
				EventSystem.current.SetSelectedGameObject(gameObject, eventData);
			isPointerDown = true;
		}

		// The state the (not drawn) transitions would show.
		public virtual void OnPointerUp(PointerEventData eventData) { isPointerDown = false; }
		public virtual void OnPointerEnter(PointerEventData eventData) { isPointerInside = true; }
		public virtual void OnPointerExit(PointerEventData eventData) { isPointerInside = false; }
		public virtual void OnSelect(BaseEventData eventData) { hasSelection = true; }
		public virtual void OnDeselect(BaseEventData eventData) { hasSelection = false; }

		public virtual void Select()
		{
			if (EventSystem.current == null || EventSystem.current.alreadySelecting)
				return;
			EventSystem.current.SetSelectedGameObject(gameObject);
		}
	}

	public class Button : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		void Press()
		{
			if (!IsActive() || !IsInteractable())
				return;
			onClick.Invoke();
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
				return;
			Press();
		}

		public virtual void OnSubmit(BaseEventData eventData)
		{
			Press();
		}
	}
}
