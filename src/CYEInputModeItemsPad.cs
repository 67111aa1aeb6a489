using UnityEngine;

/// <summary>
/// Item input from a pad: A at the virtual cursor places the selected item, B drops it.
/// </summary>
public class CYEInputModeItemsPad : CYEInputModeItems
{
	private CYEPadController MyPadController;

	public CYEInputModeItemsPad(CYEINPUTMODE mode, CYEInputController inputController) : base(mode, inputController)
	{
		// The controller passed in must be a CYEPadController; the cast throws otherwise.
		MyPadController = (CYEPadController)inputController;
	}

	protected override void ReadPointer()
	{
		Vector3 cursor = MyPadController.UpdateVirtualCursorPosition();

		if (MyPadController.GetButtonDown(CYEPadController.PAD_BUTTON.B))
		{
			CancelDrag();
			return;
		}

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
