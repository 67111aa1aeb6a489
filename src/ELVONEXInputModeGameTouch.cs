using UnityEngine;

/// <summary>
/// Touch game input, the finger form of the mouse mode: each finger is its own drag, keyed by its
/// finger id (used as both entry id and event system pointer id). Touching starts a squad drag,
/// moving the finger draws the path, lifting it sends the squad or ends the drag attempt.
/// </summary>
public class ELVONEXInputModeGameTouch : CYEInputModeGame
{
	public ELVONEXInputModeGameTouch(CYEINPUTMODE mode, CYEInputController inputController) : base(mode, inputController)
	{
	}

	//per frame events
	public override void Update()
	{
		base.Update();

		for (int t = 0; t < Input.touchCount; t++)
		{
			Touch touch = Input.GetTouch(t);
			int id = touch.fingerId;
			Vector3 screenPosition = touch.position;

			// The radial menu follows the finger that owns the drag.
			if (GetDragEntry(id) != null)
			{
				UpdateRadialMenu(screenPosition, id, false);
			}

			if (touch.phase == TouchPhase.Began)
			{
				OnDragAttemptStart(Camera.main.ScreenToWorldPoint(screenPosition), id, id);

				// Recorded after OnDragAttemptStart so drag detection measures from the touch
				// position.
				CYEInputModeGame.StartScreenDragPosition = screenPosition; //for drag detection
			}
			else if (touch.phase == TouchPhase.Ended)
			{
				OnTouchEnded(screenPosition, id);

				// Buttons receive TryClick after the drag end is processed.
				for (int i = DragEntries.Count - 1; i >= 0; i--)
				{
					if (DragEntries[i] != null && DragEntries[i].ID == id && DragEntries[i].SquadCountButtonsParentObject != null)
					{
						DragEntries[i].SquadCountButtonsParentObject.BroadcastMessage("TryClick", SendMessageOptions.DontRequireReceiver);
					}
				}
			}
			else if (touch.phase == TouchPhase.Canceled)
			{
				// A touch taken away by the system drops its drag.
				DragEntry entry = GetDragEntry(id);
				if (entry != null)
				{
					RemoveDrag(entry);
					CurrentMovedSquad = null;
				}
			}
		}

		if (Input.touchCount > 0)
		{
			CYEInputModeGame.CurrentScreenDragPosition = Input.GetTouch(0).position;
		}

		// As with the mouse, an automatic path keeps following the finger even with no drag entry.
		for (int t = 0; t < Input.touchCount; t++)
		{
			Touch touch = Input.GetTouch(t);
			if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
			{
				continue;
			}

			if (GetDragEntry(touch.fingerId) != null ||
				!CYEWorldController.Get().StoryMapController &&
				CYEMainConfig.Get().InputSettings.AutomaticPath && CurrentMovedSquad && InputController.OwningPlayer == CurrentMovedSquad.Player)
			{
				Vector3 worldSpaceTouchPosition = Camera.main.ScreenToWorldPoint(touch.position);
				UpdateDrag(worldSpaceTouchPosition, touch.fingerId, touch.fingerId, true);
			}
		}
	}

	//per frame events
	public override void LateUpdate()
	{
		base.LateUpdate();

		// Down flags are cleared in LateUpdate so every TryClick sent during Update has already
		// seen them.
		for (int t = 0; t < Input.touchCount; t++)
		{
			Touch touch = Input.GetTouch(t);
			if (touch.phase != TouchPhase.Ended)
			{
				continue;
			}

			for (int i = DragEntries.Count - 1; i >= 0; i--)
			{
				if (DragEntries[i] != null && DragEntries[i].ID == touch.fingerId && DragEntries[i].SquadCountButtonsParentObject)
				{
					DragEntries[i].SquadCountButtonsParentObject.BroadcastMessage("ClearDownFlag", SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}

	void OnTouchEnded(Vector3 screenPosition, int id)
	{
		DragEntry entry = GetDragEntry(id);

		// Lifting the finger sends the squad at once only when tap-tap mode is off, a path exists
		// and no menu items are shown; otherwise the drag attempt ends normally.
		if (entry != null &&
			!CYEMainConfig.Get().InputSettings.RadialMenuTapTap &&
			entry.Path.Count > 0 &&
			(!entry.SquadCountButtonsParentObject || entry.SquadCountButtonsParentObject.transform.childCount <= 0))
		{
			//automatically send all people by releasing finger after automatic path created
			if (CYEMainConfig.Get().InputSettings.RadialMenuForPeopleToSend && entry.DraggedSquad)
			{
				entry.DraggedSquad.UpdateHPSum();
				entry.PeopleToSend = entry.DraggedSquad.InactivePeopleHPSumValue + entry.DraggedSquad.PeopleHPSumValue;
			}
			ReleaseSquadMove(entry.PeopleToSend, entry);
		}
		else
		{
			OnDragAttemptEnd(Camera.main.ScreenToWorldPoint(screenPosition), id, id);
		}
	}
}
