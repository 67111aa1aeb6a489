//////////////////////////////////////////////
//
// CYELetTheEnemiesCrushYouGoal
//
// Achieved when the player's army is gone (the world controller completes it).
//
//////////////////////////////////////////////
public class CYELetTheEnemiesCrushYouGoal : CYEMissionGoal
{
	public static int GetMyHashType()
	{
		return typeof(CYELetTheEnemiesCrushYouGoal).Name.GetHashCode();
	}
}
