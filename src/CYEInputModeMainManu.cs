/// <summary>
/// Main menu input. Pointer clicks reach the menu through the event system, and the escape key is
/// handled by the base mode, so this mode adds nothing of its own.
/// </summary>
public class CYEInputModeMainManu : ELVONEXInputMode
{
	public CYEInputModeMainManu(CYEINPUTMODE mode, CYEInputController inputController) : base(mode, inputController)
	{
	}
}
