// Stand-in for the Unity engine (not the engine itself): keeps its contract so the game's scripts run without it. No rendering.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	// Each frame, while the event system sends navigation events: move, submit and cancel to the
	// selected object; then the mouse or the touches as pointers.
	public class StandaloneInputModule : BaseInputModule
	{
		public string horizontalAxis = "Horizontal";
		public string verticalAxis = "Vertical";
		public string submitButton = "Submit";
		public string cancelButton = "Cancel";
		public float inputActionsPerSecond = 10f;
		public float repeatDelay = 0.5f;

		const float kMoveDeadZone = 0.5f;
		const float kDoubleClickTime = 0.3f;

		// Run-time state (not copied by Instantiate).
		[NonSerialized] MoveDirection m_LastMoveDir;
		[NonSerialized] float m_PrevActionTime;
		[NonSerialized] int m_ConsecutiveMoveCount;
		[NonSerialized] readonly Dictionary<int, PointerEventData> m_PointerData = new Dictionary<int, PointerEventData>();
		[NonSerialized] readonly List<RaycastResult> m_RaycastResultCache = new List<RaycastResult>();

		public override void ActivateModule()
		{
			base.ActivateModule();
			EventSystem es = eventSystem;
			GameObject toSelect = es.currentSelectedGameObject;
			if (toSelect == null)
				toSelect = es.firstSelectedGameObject;
			es.SetSelectedGameObject(toSelect, GetBaseEventData());
		}

		public override void DeactivateModule()
		{
			base.DeactivateModule();
			foreach (PointerEventData data in m_PointerData.Values)
				HandlePointerExitAndEnter(data, null);
			m_PointerData.Clear();
		}

		public override void Process()
		{
			// Unity first sends an update-selected event to the selected object and sends no move
			// or submit if that event is used, while this stub sends no update-selected event.
			if (eventSystem.sendNavigationEvents)
			{
				if (!SendMoveEventToSelectedObject())
					SendSubmitEventToSelectedObject();
			}
			if (Input.touchCount > 0)
				ProcessTouchEvents();
			else
				ProcessMouseEvent();
		}

		protected bool SendSubmitEventToSelectedObject()
		{
			GameObject selected = eventSystem.currentSelectedGameObject;
			if (selected == null)
				return false;
			BaseEventData data = GetBaseEventData();
			if (Input.GetButtonDown(submitButton))
				ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, data, ExecuteEvents.submitHandler);
			if (Input.GetButtonDown(cancelButton))
				ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, data, ExecuteEvents.cancelHandler);
			return data.used;
		}

		// A new press past the dead zone moves at once; a held one repeats after repeatDelay,
		// then inputActionsPerSecond times a second.
		protected bool SendMoveEventToSelectedObject()
		{
			float time = Time.unscaledTime;
			AxisEventData data = GetAxisEventData(Input.GetAxisRaw(horizontalAxis), Input.GetAxisRaw(verticalAxis), kMoveDeadZone);
			if (data.moveDir == MoveDirection.None)
			{
				m_ConsecutiveMoveCount = 0;
				return false;
			}
			// Unity also holds back a new or turned direction until 1 / inputActionsPerSecond has
			// passed since the last move, but here a new direction moves at once.
			if (m_ConsecutiveMoveCount > 0 && data.moveDir == m_LastMoveDir)
			{
				float wait = m_ConsecutiveMoveCount == 1 ? repeatDelay : 1f / inputActionsPerSecond;
				if (time < m_PrevActionTime + wait)
					return false;
			}
			else
				m_ConsecutiveMoveCount = 0;
			ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, data, ExecuteEvents.moveHandler);
			m_ConsecutiveMoveCount++;
			m_PrevActionTime = time;
			m_LastMoveDir = data.moveDir;
			return data.used;
		}

		// The pointer's data, moved to the new position.
		PointerEventData Pointer(int id, Vector2 position)
		{
			PointerEventData data;
			if (!m_PointerData.TryGetValue(id, out data))
			{
				data = new PointerEventData(eventSystem);
				data.pointerId = id;
				data.position = position;
				m_PointerData[id] = data;
			}
			data.delta = position - data.position;
			data.position = position;
			return data;
		}

		protected void ProcessMouseEvent()
		{
			PointerEventData data = Pointer(-1, Input.mousePosition);
			// Unity also handles the right and middle buttons and the scroll wheel, while this
			// stub passes only the left button, so no scroll event is ever sent.
			ProcessPointer(data, Input.GetMouseButtonDown(0), Input.GetMouseButtonUp(0), Input.GetMouseButton(0), false);
		}

		protected void ProcessTouchEvents()
		{
			foreach (Touch touch in Input.touches)
			{
				PointerEventData data = Pointer(touch.fingerId, touch.position);
				bool released = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
				ProcessPointer(data, touch.phase == TouchPhase.Began, released, !released, true);
				if (released)
					m_PointerData.Remove(touch.fingerId);
			}
		}

		// Hover, press, release/click and drag of one pointer. A touch leaves its object on release.
		void ProcessPointer(PointerEventData data, bool pressed, bool released, bool held, bool isTouch)
		{
			EventSystem es = eventSystem;
			es.RaycastAll(data, m_RaycastResultCache);
			RaycastResult hit = m_RaycastResultCache.Count > 0 ? m_RaycastResultCache[0] : new RaycastResult();
			data.pointerCurrentRaycast = hit;
			m_RaycastResultCache.Clear();
			GameObject currentOverGo = hit.gameObject;

			if (!isTouch || pressed)
				HandlePointerExitAndEnter(data, currentOverGo);

			if (pressed)
			{
				data.eligibleForClick = true;
				data.delta = Vector2.zero;
				data.dragging = false;
				data.pressPosition = data.position;

				// Pressing elsewhere than the selection drops the selection.
				GameObject selectHandlerGO = ExecuteEvents.GetEventHandler<ISelectHandler>(currentOverGo);
				if (selectHandlerGO != es.currentSelectedGameObject)
					es.SetSelectedGameObject(null, data);

				GameObject newPressed = ExecuteEvents.ExecuteHierarchy(currentOverGo, data, ExecuteEvents.pointerDownHandler);
				if (newPressed == null)
					newPressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(currentOverGo);

				float time = Time.unscaledTime;
				if (newPressed == data.lastPress && time - data.clickTime < kDoubleClickTime)
					data.clickCount++;
				else
					data.clickCount = 1;
				data.clickTime = time;

				data.pointerPress = newPressed;
				// Unity then sends an initialize-potential-drag event to this drag handler, but
				// this stub sends none.
				data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(currentOverGo);
			}

			if (held && !pressed && data.pointerDrag != null)
			{
				if (!data.dragging && (data.position - data.pressPosition).sqrMagnitude >= es.pixelDragThreshold * es.pixelDragThreshold)
				{
					ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
					data.dragging = true;
					// A drag cancels the press of another object.
					if (data.pointerPress != data.pointerDrag)
					{
						ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
						data.eligibleForClick = false;
						data.pointerPress = null;
					}
				}
				if (data.dragging && data.IsPointerMoving())
					ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
			}

			if (released)
			{
				ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
				GameObject pointerUpHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(currentOverGo);
				if (data.pointerPress == pointerUpHandler && data.eligibleForClick)
					ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
				// Unity sends a drop event up the hierarchy from the object under the pointer
				// before ending a drag, but this stub sends no drop event.
				if (data.pointerDrag != null && data.dragging)
					ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
				data.eligibleForClick = false;
				data.pointerPress = null;
				data.dragging = false;
				data.pointerDrag = null;
				if (isTouch)
					HandlePointerExitAndEnter(data, null);
			}
		}
	}
}
