//////////////////////////////////////////////
//
// CYETimeSurvivalGoal
//
// Survive until InTime runs out (or wipe the enemy out first).
//
//////////////////////////////////////////////
public class CYETimeSurvivalGoal : CYEMissionGoal
{
	public CYETimeSurvivalGoal()
	{
		CompleteAfterInTime = true;
	}

	public static int GetMyHashType()
	{
		return typeof(CYETimeSurvivalGoal).Name.GetHashCode();
	}
}
