// Stand-in for the Unity engine (not the engine itself): keeps its contract so the game's scripts run without it. No rendering.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }

		public virtual bool IsActive()
		{
			return isActiveAndEnabled;
		}
	}

	public class EventSystem : UIBehaviour
	{
		/// <summary>
		/// In this stub current has no setter; in Unity, setting current moves that system to the
		/// front of this list.
		/// </summary>
		static readonly List<EventSystem> s_EventSystems = new List<EventSystem>();

		// The first enabled event system.
		public static EventSystem current { get { return s_EventSystems.Count > 0 ? s_EventSystems[0] : null; } }

		public GameObject firstSelectedGameObject;
		public bool sendNavigationEvents = true;
		public int pixelDragThreshold = 5;

		// Run-time state (not copied by Instantiate).
		[NonSerialized] GameObject m_CurrentSelected;
		[NonSerialized] BaseInputModule m_CurrentInputModule;
		[NonSerialized] bool m_SelectionGuard;

		public GameObject currentSelectedGameObject { get { return m_CurrentSelected; } }
		public BaseInputModule currentInputModule { get { return m_CurrentInputModule; } }
		public bool alreadySelecting { get { return m_SelectionGuard; } }

		protected override void OnEnable()
		{
			base.OnEnable();
			s_EventSystems.Add(this);
		}

		protected override void OnDisable()
		{
			if (m_CurrentInputModule != null)
			{
				m_CurrentInputModule.DeactivateModule();
				m_CurrentInputModule = null;
			}
			s_EventSystems.Remove(this);
			base.OnDisable();
		}

		public void SetSelectedGameObject(GameObject selected)
		{
			SetSelectedGameObject(selected, new BaseEventData(this));
		}

		// Deselects the old object and selects the new one through their handlers.
		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			if (m_SelectionGuard)
			{
				Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
				return;
			}
			if (selected == m_CurrentSelected)
				return;
			m_SelectionGuard = true;
			ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
			m_CurrentSelected = selected;
			ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
			m_SelectionGuard = false;
		}

		// Whether the pointer (-1 the mouse, otherwise a touch's fingerId) is over a raycast target.
		public bool IsPointerOverGameObject() { return IsPointerOverGameObject(-1); }

		public bool IsPointerOverGameObject(int pointerId)
		{
			// This raycasts afresh at the present mouse or touch position; Unity asks the current
			// input module, which answers from its last processed frame and gives false when there
			// is no module.
			PointerEventData data = new PointerEventData(this);
			data.pointerId = pointerId;
			if (pointerId < 0)
				data.position = Input.mousePosition;
			else
			{
				Touch[] touches = Array.FindAll(Input.touches, t => t.fingerId == pointerId);
				if (touches.Length == 0)
					return false;
				data.position = touches[0].position;
			}
			List<RaycastResult> results = new List<RaycastResult>();
			RaycastAll(data, results);
			return results.Count > 0;
		}

		// Hits of every active raycaster, the topmost first.
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			foreach (BaseRaycaster module in BaseRaycaster.All())
			{
				if (module != null && module.IsActive())
					module.Raycast(eventData, raycastResults);
			}
			// The higher canvas order first, then what is drawn later within a canvas.
			raycastResults.Sort((a, b) =>
			{
				// Only sorting order, depth and hit index decide here; Unity also compares camera
				// depth, sorting layer and distance, and compares sorting order even within one
				// raycaster.
				if (a.module != b.module && a.sortingOrder != b.sortingOrder)
					return b.sortingOrder.CompareTo(a.sortingOrder);
				if (a.depth != b.depth)
					return b.depth.CompareTo(a.depth);
				return a.index.CompareTo(b.index);
			});
		}

		// Picks the first enabled, supported input module on this object and lets it process input.
		protected virtual void Update()
		{
			if (current != this)
				return;
			BaseInputModule chosen = null;
			foreach (BaseInputModule m in GetComponents<BaseInputModule>())
			{
				if (m.IsActive() && m.IsModuleSupported())
				{
					chosen = m;
					break;
				}
			}
			if (chosen != m_CurrentInputModule)
			{
				if (m_CurrentInputModule != null)
					m_CurrentInputModule.DeactivateModule();
				m_CurrentInputModule = chosen;
				if (chosen != null)
					chosen.ActivateModule();
			}
			// Unlike Unity, the module is processed in the same frame it becomes active, and
			// modules get no UpdateModule tick or ShouldActivateModule check.
			if (m_CurrentInputModule != null)
				m_CurrentInputModule.Process();
		}
	}

	public abstract class BaseRaycaster : UIBehaviour
	{
		static readonly List<BaseRaycaster> s_Raycasters = new List<BaseRaycaster>();

		internal static BaseRaycaster[] All()
		{
			return s_Raycasters.ToArray();
		}

		public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
		public abstract Camera eventCamera { get; }

		protected override void OnEnable()
		{
			base.OnEnable();
			s_Raycasters.Add(this);
		}

		protected override void OnDisable()
		{
			s_Raycasters.Remove(this);
			base.OnDisable();
		}
	}

	public abstract class BaseInputModule : UIBehaviour
	{
		protected EventSystem eventSystem { get { return GetComponent<EventSystem>(); } }

		public abstract void Process();
		public virtual bool IsModuleSupported() { return true; }
		public virtual void ActivateModule() { }
		public virtual void DeactivateModule() { }

		protected virtual AxisEventData GetAxisEventData(float x, float y, float moveDeadZone)
		{
			AxisEventData data = new AxisEventData(eventSystem);
			data.moveVector = new Vector2(x, y);
			data.moveDir = DetermineMoveDirection(x, y, moveDeadZone);
			return data;
		}

		protected virtual BaseEventData GetBaseEventData()
		{
			return new BaseEventData(eventSystem);
		}

		protected static MoveDirection DetermineMoveDirection(float x, float y, float deadZone)
		{
			if (new Vector2(x, y).sqrMagnitude < deadZone * deadZone)
				return MoveDirection.None;
			if (Mathf.Abs(x) > Mathf.Abs(y))
				return x > 0 ? MoveDirection.Right : MoveDirection.Left;
			return y > 0 ? MoveDirection.Up : MoveDirection.Down;
		}

		// The nearest object holding both (itself included), or null.
		protected static GameObject FindCommonRoot(GameObject g1, GameObject g2)
		{
			if (g1 == null || g2 == null)
				return null;
			for (Transform t = g1.transform; t != null; t = t.parent)
			{
				if (g2.transform.IsChildOf(t))
					return t.gameObject;
			}
			return null;
		}

		// Sends exit to the objects the pointer left and enter to those it entered, up to the common root.
		protected void HandlePointerExitAndEnter(PointerEventData data, GameObject newEnterTarget)
		{
			if (data.pointerEnter == newEnterTarget && newEnterTarget != null)
				return;
			GameObject commonRoot = FindCommonRoot(data.pointerEnter, newEnterTarget);
			for (Transform t = data.pointerEnter != null ? data.pointerEnter.transform : null; t != null && t.gameObject != commonRoot; t = t.parent)
			{
				ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerExitHandler);
				data.hovered.Remove(t.gameObject);
			}
			data.pointerEnter = newEnterTarget;
			for (Transform t = newEnterTarget != null ? newEnterTarget.transform : null; t != null && t.gameObject != commonRoot; t = t.parent)
			{
				ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerEnterHandler);
				data.hovered.Add(t.gameObject);
			}
		}
	}
}
