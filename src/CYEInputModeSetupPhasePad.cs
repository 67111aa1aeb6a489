using UnityEngine;

/// <summary>
/// Setup phase input from a pad: A at the virtual cursor clicks a setup slot on the board. The pad
/// controller moves the UI selection itself and handles B (clear) and Y (ready).
/// </summary>
public class CYEInputModeSetupPhasePad : CYEInputModeSetupPhase
{
	private CYEPadController MyPadController;

	public CYEInputModeSetupPhasePad(CYEINPUTMODE mode, CYEInputController inputController) : base(mode, inputController)
	{
		// The controller passed in must be a CYEPadController; the cast throws otherwise.
		MyPadController = (CYEPadController)inputController;
	}

	protected override void ReadPointer()
	{
		// The cursor is hidden while time is stopped, and a hidden cursor points at nothing.
		if (!MyPadController.PadCursor || !MyPadController.PadCursor.GetActive())
		{
			IsPointerPressed = false;
			return;
		}

		Vector3 cursor = MyPadController.UpdateVirtualCursorPosition();

		if (MyPadController.GetButtonDown(CYEPadController.PAD_BUTTON.A))
		{
			OnPointerDown(cursor, MyPadController.PadID);
		}

		if (MyPadController.GetButtonUp(CYEPadController.PAD_BUTTON.A))
		{
			OnPointerUp(cursor, MyPadController.PadID);
		}
	}
}
