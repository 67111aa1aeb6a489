using UnityEngine;

/// <summary>
/// Setup phase input from touches: a tap on a setup slot on the board is handed to the setup
/// controller. The first finger down is followed until it lifts.
/// </summary>
public class ELVONEXInputModeSetupPhaseTouch : CYEInputModeSetupPhase
{
	public ELVONEXInputModeSetupPhaseTouch(CYEINPUTMODE mode, CYEInputController inputController) : base(mode, inputController)
	{
	}

	protected override void ReadPointer()
	{
		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);
			switch (touch.phase)
			{
				case TouchPhase.Began:
					if (!IsPointerPressed)
					{
						OnPointerDown(touch.position, touch.fingerId);
					}
					break;
				case TouchPhase.Ended:
					OnPointerUp(touch.position, touch.fingerId);
					break;
				case TouchPhase.Canceled:
					if (touch.fingerId == PressedPointerID)
					{
						IsPointerPressed = false;
					}
					break;
			}
		}
	}
}
