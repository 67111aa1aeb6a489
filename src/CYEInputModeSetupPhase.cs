using UnityEngine;

/// <summary>
/// Setup phase input: the bar and choice box are buttons that the event system clicks; on the board
/// a click (press and release on the same tile, not over the UI) on a setup slot is handed to the
/// setup controller. Only the player whose setup turn it is acts. Right click drops the slot
/// selection. This base form reads the mouse; the pad and touch forms override ReadPointer. Time is
/// stopped during setup, so nothing here waits for it.
/// </summary>
public class CYEInputModeSetupPhase : CYEInputModeBoardClick
{
	public CYEInputModeSetupPhase(CYEINPUTMODE mode, CYEInputController inputController) : base(mode, inputController)
	{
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
	/// Hands a click on a setup slot to the setup controller.
	/// </summary>
	protected override void OnTileClicked(CYETileController tile, Vector3 worldPosition)
	{
		CYESetupSlotController slot = CYEWorldController.Get().GetSetupSlotAt(worldPosition);
		if (slot)
		{
			CYEMainSetupPhaseController.Get().OnSetupSlotClick(slot);
		}
	}

	/// <summary>
	/// Drops a press in progress and, on this player's turn, the slot selection.
	/// </summary>
	public override void CancelDrag()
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
