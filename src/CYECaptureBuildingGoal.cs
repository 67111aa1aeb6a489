using System.Collections.Generic;

//////////////////////////////////////////////
//
// CYECaptureBuildingGoal
//
// Own every building on AllBuildingTileObjects (all buildings of the map when the list is
// empty); with MustRebuildOwnBuilding they must also be complete.
//
//////////////////////////////////////////////
public class CYECaptureBuildingGoal : CYEMissionGoal
{
	public List<CYETileController> AllBuildingTileObjects = new List<CYETileController>();
	public bool MustRebuildOwnBuilding = false;
	public string RequairedSquadTypes = string.Empty;

	public static int GetMyHashType()
	{
		return typeof(CYECaptureBuildingGoal).Name.GetHashCode();
	}

	protected override void StartGoal()
	{
		// Which squad type took a building is not known to the goal yet.
		if(RequairedSquadTypes != string.Empty)
			throw new System.NotImplementedException();

		if(AllBuildingTileObjects.Count <= 0 && CYEWorldController.Get())
		{
			foreach(CYEBuildingController building in CYEWorldController.Get().AllBuildings)
			if(building && building.Tile && !AllBuildingTileObjects.Contains(building.Tile))
				AllBuildingTileObjects.Add(building.Tile);
		}
	}

	protected override void UpdateGoal()
	{
		UpdateGameState(CheckCanBeCompleted(false));
	}

	/// <summary>
	/// True when MyPlayer owns every listed building (complete ones, with MustRebuildOwnBuilding).
	/// Tiles without a building count as done. isFinalCheck: the enemy army is gone.
	/// </summary>
	public bool CheckCanBeCompleted(bool isFinalCheck)
	{
		if(AllBuildingTileObjects.Count <= 0)
			return false;

		foreach(CYETileController tile in AllBuildingTileObjects)
		{
			if(!tile || !tile.BuildingOnTile)
				continue;

			if(tile.BuildingOnTile.OwnerPlayer != MyPlayer || (MustRebuildOwnBuilding && tile.BuildingOnTile.Incomplete))
				return false;
		}

		return true;
	}

	/// <summary>
	/// Completes the goal when it can be completed and is still open.
	/// </summary>
	public void UpdateGameState(bool canBeCompleted)
	{
		if(!canBeCompleted || IsCompleted || !CanBeAchieved || !PermanentlyCanBeAchieved)
			return;

		if(SetIsCompleted())
			CheckCanShowStuff();
	}
}
