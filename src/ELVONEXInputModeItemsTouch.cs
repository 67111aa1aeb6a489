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
		ReadTouches();
	}
}
