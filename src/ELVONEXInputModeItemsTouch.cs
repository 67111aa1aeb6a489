using UnityEngine;

/// <summary>
/// Item input from touches: a tap on a board tile places the selected item. The first finger down
/// is followed until it lifts.
/// </summary>
public class ELVONEXInputModeItemsTouch : CYEInputModeItems
{
	public ELVONEXInputModeItemsTouch(CYEINPUTMODE mode, CYEInputController inputController) : base(mode, inputController)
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
