using System.Collections.Generic;

//////////////////////////////////////////////
//
// CYECaptureBuildingGoal
//
// Own every building on AllBuildingTileObjects (all buildings of the map when the list is
// empty); with MustRebuildOwnBuilding they must also be complete; with RequairedSquadTypes
// each must be taken while a squad of one of those types stands on it.
//
//////////////////////////////////////////////
public class CYECaptureBuildingGoal : CYEMissionGoal
{
	public List<CYETileController> AllBuildingTileObjects = new List<CYETileController>();
	public bool MustRebuildOwnBuilding = false;
	public string RequairedSquadTypes = string.Empty;

	/// <summary>
	/// Buildings seen owned by MyPlayer while a squad of a required type stood on their tile.
	/// </summary>
	List<CYETileController> TakenByRequiredSquadTypes = new List<CYETileController>();

	public static int GetMyHashType()
	{
		return typeof(CYECaptureBuildingGoal).Name.GetHashCode();
	}

	protected override void StartGoal()
	{
		if(AllBuildingTileObjects.Count <= 0 && CYEWorldController.Get())
		{
			foreach(CYEBuildingController building in CYEWorldController.Get().AllBuildings)
			if(building && building.Tile && !AllBuildingTileObjects.Contains(building.Tile))
				AllBuildingTileObjects.Add(building.Tile);
		}
	}

	protected override void UpdateGoal()
	{
		if(RequairedSquadTypes != string.Empty)
			UpdateTakenByRequiredSquadTypes();

		UpdateGameState(CheckCanBeCompleted(false));
	}

	void UpdateTakenByRequiredSquadTypes()
	{
		foreach(CYETileController tile in AllBuildingTileObjects)
		{
			if(!tile || !tile.BuildingOnTile)
				continue;

			if(tile.BuildingOnTile.OwnerPlayer != MyPlayer)
			{
				TakenByRequiredSquadTypes.Remove(tile);
				continue;
			}

			if(TakenByRequiredSquadTypes.Contains(tile))
				continue;

			foreach(CYESquadController squad in tile.SquadsList)
			if(squad && squad.Player == MyPlayer && squad.SquadType != string.Empty && RequairedSquadTypes.Contains(squad.SquadType))
			{
				TakenByRequiredSquadTypes.Add(tile);
				break;
			}
		}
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
			if(RequairedSquadTypes != string.Empty && !TakenByRequiredSquadTypes.Contains(tile))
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
