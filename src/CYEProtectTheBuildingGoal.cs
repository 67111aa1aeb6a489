using System.Collections.Generic;

//////////////////////////////////////////////
//
// CYEProtectTheBuildingGoal
//
// Keep the buildings on AllBuildingTileObjects: losing one fails the goal. It is achieved
// when InTime runs out or when the enemy is wiped out.
//
//////////////////////////////////////////////
public class CYEProtectTheBuildingGoal : CYEMissionGoal
{
	public List<CYETileController> AllBuildingTileObjects = new List<CYETileController>();

	public CYEProtectTheBuildingGoal()
	{
		CompleteAfterInTime = true;
	}

	public static int GetMyHashType()
	{
		return typeof(CYEProtectTheBuildingGoal).Name.GetHashCode();
	}

	protected override void UpdateGoal()
	{
		foreach(CYETileController tile in AllBuildingTileObjects)
		if(tile && tile.BuildingOnTile && tile.BuildingOnTile.OwnerPlayer != MyPlayer)
		{
			SetPermanentlyCantBeAchieved();
			return;
		}
	}
}
