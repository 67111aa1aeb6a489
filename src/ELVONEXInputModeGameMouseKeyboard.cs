/*
 * Turns mouse buttons into squad-drag commands. The left button starts and ends drags through the
 * base-class handlers, the right button backs out of the newest radial menu or drag, and the
 * middle button sends the first drag's squad along its path. Every call passes 0 and -1 as the two
 * ids.
 */
using UnityEngine;

public class ELVONEXInputModeGameMouseKeyboard : CYEInputModeGame
{
	public ELVONEXInputModeGameMouseKeyboard(CYEINPUTMODE mode, CYEInputController inputController) : base(mode, inputController)
	{
	}

	//per frame events
	public override void Update()
	{
		base.Update();

		// The radial menu follows the raw mouse position while any drag exists; the mouse's drags
		// use id 0.
		if (DragEntries.Count > 0)
		{
			UpdateRadialMenu(Input.mousePosition, 0, false);
		}

		//right button - remove drag, or if exists destoy radial menu
		if (Input.GetMouseButtonDown(1))
		{
			// Walks from the newest entry but returns after the first non-null one, so one right
			// click undoes one step: it clears that entry's menu buttons if any exist, otherwise
			// it drops the drag.
			for (int i = DragEntries.Count - 1; i >= 0; i--)
			{
				if(DragEntries[i] != null)
				{
					//destroy all radial menu items
					if (DragEntries[i].SquadCountButtonsParentObject &&
						DragEntries[i].SquadCountButtonsParentObject.transform.childCount > 0)
					{
						foreach (Transform child in DragEntries[i].SquadCountButtonsParentObject.transform)
						{
							// Object.Destroy takes effect later in the frame, so destroying
							// children while enumerating the transform leaves the loop intact.
							Object.Destroy(child.gameObject);
						}
					}
					else
					{
						RemoveDrag(DragEntries[i]);
						CurrentMovedSquad = null;
					}
					return;
				}
			}
		}
		if (Input.GetMouseButtonDown(2) && DragEntries.Count > 0 && DragEntries[0].Path.Count > 0)
		{
			//middle button - send squad
			if (CYEMainConfig.Get().InputSettings.RadialMenuForPeopleToSend &&
				DragEntries[0].DraggedSquad)
			{
				DragEntries[0].DraggedSquad.UpdateHPSum();
				// Sends the whole squad, inactive plus active HP sums: 12 + 30 gives 42.
				DragEntries[0].PeopleToSend = DragEntries[0].DraggedSquad.InactivePeopleHPSumValue + DragEntries[0].DraggedSquad.PeopleHPSumValue;
			}
			ReleaseSquadMove(DragEntries[0].PeopleToSend, DragEntries[0]);
		}

		//mouse button down - start squad drag
		if (Input.GetMouseButtonDown(0))
		{
			OnMouseButtonDown();

			CYEInputModeGame.StartScreenDragPosition = Input.mousePosition; //for drag detection
		}

		//mouse button up - try eject squad of target to path
		if (Input.GetMouseButtonUp(0))
		{
			OnMouseButtonUp();
			for (int i = DragEntries.Count - 1; i >= 0; i--)
			{
				if(DragEntries[i] != null && DragEntries[i].SquadCountButtonsParentObject != null)
				{
					// DontRequireReceiver keeps children without a TryClick handler from raising
					// an error.
					DragEntries[i].SquadCountButtonsParentObject.BroadcastMessage("TryClick", SendMessageOptions.DontRequireReceiver);
				}
			}
		}

		CYEInputModeGame.CurrentScreenDragPosition = Input.mousePosition;

		// && binds tighter than ||, so the drag updates whenever any drag exists, or, outside the
		// story map with automatic paths on, while this player's moved squad is current.
		if (DragEntries.Count > 0 ||
		!CYEWorldController.Get().StoryMapController &&
		    (CYEMainConfig.Get().InputSettings.AutomaticPath) && CurrentMovedSquad && InputController.OwningPlayer == CurrentMovedSquad.Player)
		{
			Vector3 worldSpaceMousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			UpdateDrag(worldSpaceMousePosition, 0, -1, Input.GetMouseButton(0));
		}
	}

	//per frame events
	public override void LateUpdate()
	{
		base.LateUpdate();
		
		if (Input.GetMouseButtonUp(0))
		{
			for (int i = DragEntries.Count - 1; i >= 0; i--)
			{
				if(DragEntries[i] != null &&
					DragEntries[i].SquadCountButtonsParentObject)
				{
					DragEntries[i].SquadCountButtonsParentObject.BroadcastMessage("ClearDownFlag", SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}

	void OnMouseButtonDown()
	{
		Vector3 worldSpaceMousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		OnDragAttemptStart(worldSpaceMousePosition, 0, -1);
	}

	void OnMouseButtonUp()
	{
		// A release sends at once only when tap-tap mode is off, the first drag has a path and its
		// menu shows no buttons; otherwise it goes to OnDragAttemptEnd.
		if(DragEntries.Count > 0 &&
		   !CYEMainConfig.Get().InputSettings.RadialMenuTapTap &&
		   DragEntries[0].Path.Count > 0 &&
		   DragEntries[0].SquadCountButtonsParentObject.transform.childCount <= 0)
		{
			//automatically send all people by releasing finger after automatic path created 
			if (CYEMainConfig.Get().InputSettings.RadialMenuForPeopleToSend &&
				DragEntries[0].DraggedSquad)
			{
				DragEntries[0].DraggedSquad.UpdateHPSum();
				DragEntries[0].PeopleToSend = DragEntries[0].DraggedSquad.InactivePeopleHPSumValue + DragEntries[0].DraggedSquad.PeopleHPSumValue;
			}
			ReleaseSquadMove(DragEntries[0].PeopleToSend, DragEntries[0]);
		}
		else
		{
			Vector3 worldSpaceMousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			OnDragAttemptEnd(worldSpaceMousePosition, 0, -1);
		}
	}
}
