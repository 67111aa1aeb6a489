using UnityEngine;

/// <summary>
/// Mouse and keyboard input: the game mode reads the mouse, and the setup and item modes use their
/// base form, which reads the mouse as well.
/// </summary>
public class CYEMouseKeyboardInputController : CYEInputController
{
	/// <summary>
	/// Slots follow the CYEINPUTMODE order, as in the base controller.
	/// </summary>
	protected override void CreateInputModes()
	{
		InputModes[0] = new ELVONEXInputModeGameMouseKeyboard(CYEINPUTMODE.GAME, this);
		InputModes[1] = new CYEInputModeSetupPhase(CYEINPUTMODE.SETUPPHASE, this);
		InputModes[2] = new CYEInputModeItems(CYEINPUTMODE.ITEMS, this);
		InputModes[3] = new CYEInputModeMainManu(CYEINPUTMODE.MAIN_MENU, this);
		InputModes[4] = new ELVONEXInputMode(CYEINPUTMODE.NONE, this);
	}
}
