using UnityEngine;

/// <summary>
/// Setup phase input: the bar and choice box are buttons that the event system clicks; on the board
/// a click (press and release on the same tile, not over the UI) on a setup slot is handed to the
/// setup controller. Only the player whose setup turn it is acts. Right click drops the slot
/// selection. This base form reads the mouse; the pad and touch forms override ReadPointer. Time is
/// stopped during setup, so nothing here waits for it.
/// </summary>
public class CYEInputModeSetupPhase : ELVONEXInputMode
{
	protected bool IsPointerPressed = false;
	protected int PressedPointerID = -1;
	protected CYETileController PressedTile;

	public CYEInputModeSetupPhase(CYEINPUTMODE mode, CYEInputController inputController) : base(mode, inputController)
	{
	}

	public override void OnExit()
	{
		base.OnExit();
		IsPointerPressed = false;
		PressedTile = null;
	}

	public override void Update()
	{
		base.Update();

		CYEMainSetupPhaseController setup = CYEMainSetupPhaseController.Get();
		if (!CYEWorldController.Get() || !setup || setup.IsGameStarted || setup.WasReadyAndStart || !InputController || setup.CurrentPlayer != InputController.OwningPlayer)
		{
			IsPointerPressed = false;
			return;
		}

		// Panels over the board (pause, splash, message boxes) take the input.
		if (CYEGenericMessageBox.GetCurrentMessageBox() || CYEGenericUILocker.GetCurrentUILocker(false) ||
			(CYEIngameUI.Get() && (CYEIngameUI.Get().IsPrepareSplashPanelActive() || CYEIngameUI.Get().IsPausePanelActive())))
		{
			IsPointerPressed = false;
			return;
		}

		ReadPointer();
	}

	/// <summary>
	/// Mouse: left button clicks, right button drops the slot selection.
	/// </summary>
	protected virtual void ReadPointer()
	{
		if (Input.GetMouseButtonDown(1))
		{
			CancelDrag();
			return;
		}

		if (Input.GetMouseButtonDown(0))
		{
			OnPointerDown(Input.mousePosition, -1);
		}

		if (Input.GetMouseButtonUp(0))
		{
			OnPointerUp(Input.mousePosition, -1);
		}
	}

	protected bool IsPointerOverUI(int pointerID)
	{
		return OwnerController.GlobalEventSystem && OwnerController.GlobalEventSystem.IsPointerOverGameObject(pointerID);
	}

	protected void OnPointerDown(Vector3 screenPosition, int pointerID)
	{
		if (IsPointerOverUI(pointerID))
		{
			return;
		}

		PressedTile = CYEWorldController.Get().GetTileControllerAt(Camera.main.ScreenToWorldPoint(screenPosition));
		IsPointerPressed = PressedTile != null;
		PressedPointerID = pointerID;
	}

	protected void OnPointerUp(Vector3 screenPosition, int pointerID)
	{
		if (!IsPointerPressed || pointerID != PressedPointerID)
		{
			return;
		}
		IsPointerPressed = false;

		Vector3 worldPosition = Camera.main.ScreenToWorldPoint(screenPosition);
		CYETileController tile = CYEWorldController.Get().GetTileControllerAt(worldPosition);
		if (!tile || tile != PressedTile)
		{
			return;
		}

		CYESetupSlotController slot = CYEWorldController.Get().GetSetupSlotAt(worldPosition);
		if (slot)
		{
			CYEMainSetupPhaseController.Get().OnSetupSlotClick(slot);
		}
	}

	/// <summary>
	/// Drops a press in progress and, on this player's turn, the slot selection.
	/// </summary>
	public void CancelDrag()
	{
		IsPointerPressed = false;
		PressedTile = null;

		CYEMainSetupPhaseController setup = CYEMainSetupPhaseController.Get();
		if (setup && InputController && setup.CurrentPlayer == InputController.OwningPlayer)
		{
			setup.ClearCurrentSelection();
		}
	}
}
