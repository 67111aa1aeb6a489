/// <summary>
/// Main menu input from a pad. The pad controller itself moves the UI selection and presses the
/// selected control, so the mode is the plain main menu one.
/// </summary>
public class CYEInputModeMainManuPad : CYEInputModeMainManu
{
	public CYEInputModeMainManuPad(CYEINPUTMODE mode, CYEInputController inputController) : base(mode, inputController)
	{
	}
}
