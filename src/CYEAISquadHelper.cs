namespace CYEAISquadHelper
{
	/// <summary>
	/// What the computer opponent sent a squad to do. NONE, the default, is a plain move order as
	/// a human player gives it; the opponent's own kinds of task come with CYEAIArmyController.
	/// </summary>
	public enum TASK
	{
		NONE
	}
}
