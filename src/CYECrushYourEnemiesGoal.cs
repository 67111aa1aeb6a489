using System.Collections.Generic;

//////////////////////////////////////////////
//
// CYECrushYourEnemiesGoal
//
// Wipe out EnemyPlayer's squads, on AreaTiles only when the list is not empty. Optional
// terms: a number of kills (at least / at most), people left alive (of a squad type), all
// enemy tiles seized. The world controller completes it when the enemy is gone; an area goal
// completes itself once its area is clear.
//
//////////////////////////////////////////////
public class CYECrushYourEnemiesGoal : CYEMissionGoal
{
	public List<CYETileController> AreaTiles = new List<CYETileController>();

	public bool RequiredSeizedAllEnemyTiles = false;

	/// <summary>
	/// Kills MyPlayer must make at least (0: none), or may make at most (below 0: no limit).
	/// </summary>
	public float RequiredMinimumKillsCount = 0;
	public float RequiredMaximumKillsCount = -1;
	[UnityEngine.HideInInspector]
	public float CurrentKillsCount = 0;

	/// <summary>
	/// People of MyPlayer that must be left alive (0: any), counted in squads whose type
	/// contains RequiredRmainingPeopleSquadType when it is set.
	/// </summary>
	public float RequiredRmainingPeopleCount = 0;
	public string RequiredRmainingPeopleSquadType = string.Empty;
	[UnityEngine.HideInInspector]
	public float RequiredRmainingPeopleCurrentCount = 0;

	public string RequairedFinalStrikeSquadType = string.Empty;
	public string RequairedSquadTypes = string.Empty;
	public string ProhibitedSquadTypes = string.Empty;

	public static int GetMyHashType()
	{
		return typeof(CYECrushYourEnemiesGoal).Name.GetHashCode();
	}

	protected override void StartGoal()
	{
		// Which squad types made the kills and the final strike is not known to the goal yet.
		if(RequairedFinalStrikeSquadType != string.Empty || RequairedSquadTypes != string.Empty || ProhibitedSquadTypes != string.Empty)
			throw new System.NotImplementedException();
	}

	protected override void UpdateGoal()
	{
		UpdateCounters();

		if(RequiredMaximumKillsCount >= 0 && CurrentKillsCount > RequiredMaximumKillsCount)
		{
			SetPermanentlyCantBeAchieved();
			return;
		}

		if(AreaTiles.Count > 0 && CanBeAchieved && AreTermsMet())
		{
			if(SetIsCompleted())
				CheckCanShowStuff();
		}
	}

	/// <summary>
	/// Refreshes the counters and sets CanBeAchieved to whether every term is met now.
	/// </summary>
	public bool CheckCanBeCompleted()
	{
		UpdateCounters();
		CanBeAchieved = PermanentlyCanBeAchieved && AreTermsMet();
		return CanBeAchieved;
	}

	void UpdateCounters()
	{
		CYEWorldController world = CYEWorldController.Get();
		if(!world)
			return;

		CurrentKillsCount = world.GetTotalKillsCount(MyPlayer);

		float people = 0;
		foreach(CYESquadController squad in world.AllSquads)
		if(squad && squad.Player == MyPlayer)
		{
			if(RequiredRmainingPeopleSquadType == string.Empty || RequiredRmainingPeopleSquadType.Contains(squad.SquadType))
				people += squad.PeopleHPSumValue + squad.InactivePeopleHPSumValue;
		}
		RequiredRmainingPeopleCurrentCount = people;

		if(RequiredSeizedAllEnemyTiles)
			ChallengeText = CountEnemyTiles().ToString();
	}

	int CountEnemyTiles()
	{
		int count = 0;
		if(CYEWorldController.Get().AllTiles != null)
		{
			foreach(CYETileController tile in CYEWorldController.Get().AllTiles)
			if(tile && tile.Player == EnemyPlayer)
				count++;
		}
		return count;
	}

	bool IsEnemyAlive(CYESquadController squad)
	{
		return squad && squad.Player == EnemyPlayer && !squad.CanMeleeWithHis && squad.PeopleHPSumValue + squad.InactivePeopleHPSumValue > 0;
	}

	bool AreTermsMet()
	{
		CYEWorldController world = CYEWorldController.Get();
		if(!world)
			return false;

		if(AreaTiles.Count > 0)
		{
			foreach(CYETileController tile in AreaTiles)
			if(tile)
			{
				foreach(CYESquadController squad in tile.SquadsList)
				if(IsEnemyAlive(squad))
					return false;
			}
		}
		else
		{
			foreach(CYESquadController squad in world.AllSquads)
			if(IsEnemyAlive(squad))
				return false;
		}

		if(RequiredMinimumKillsCount > 0 && CurrentKillsCount < RequiredMinimumKillsCount)
			return false;
		if(RequiredMaximumKillsCount >= 0 && CurrentKillsCount > RequiredMaximumKillsCount)
			return false;
		if(RequiredRmainingPeopleCount > 0 && RequiredRmainingPeopleCurrentCount < RequiredRmainingPeopleCount)
			return false;
		if(RequiredSeizedAllEnemyTiles && CountEnemyTiles() > 0)
			return false;

		return true;
	}
}
