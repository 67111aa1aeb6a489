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
		ReadTouches();
	}
}
