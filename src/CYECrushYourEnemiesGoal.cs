using System.Collections.Generic;

//////////////////////////////////////////////
//
// CYECrushYourEnemiesGoal
//
// Wipe out EnemyPlayer's squads, on AreaTiles only when the list is not empty. Optional
// terms: a number of kills (at least / at most), people left alive (of a squad type), all
// enemy tiles seized, kills only by (or never by) some squad types, the final strike by a
// squad type. It completes itself once the enemy (of its area) is gone and the terms are met.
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

	/// <summary>
	/// MyPlayer's kills by squad type as last counted, and the types that made the latest kills.
	/// </summary>
	Dictionary<string, float> LastKillsByType = new Dictionary<string, float>();
	List<string> LastStrikeSquadTypes = new List<string>();

	public static int GetMyHashType()
	{
		return typeof(CYECrushYourEnemiesGoal).Name.GetHashCode();
	}

	protected override void StartGoal()
	{
		foreach(CYEWorldController.KillStatistics kills in GetMyKillStatistics())
			LastKillsByType[kills.KillerSquadType] = kills.KillsCount;
	}

	protected override void UpdateGoal()
	{
		UpdateCounters();

		if((RequiredMaximumKillsCount >= 0 && CurrentKillsCount > RequiredMaximumKillsCount) || HasKillsOfWrongSquadType())
		{
			SetPermanentlyCantBeAchieved();
			return;
		}

		if(CanBeAchieved && AreTermsMet())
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

		List<string> strikers = new List<string>();
		foreach(CYEWorldController.KillStatistics kills in GetMyKillStatistics())
		{
			float last;
			if(!LastKillsByType.TryGetValue(kills.KillerSquadType, out last) || kills.KillsCount > last)
				strikers.Add(kills.KillerSquadType);
			LastKillsByType[kills.KillerSquadType] = kills.KillsCount;
		}
		if(strikers.Count > 0)
			LastStrikeSquadTypes = strikers;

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
		if(HasKillsOfWrongSquadType())
			return false;
		// The last kills that wiped the enemy out must be made by the named squad type.
		if(RequairedFinalStrikeSquadType != string.Empty && !LastStrikeSquadTypes.Exists(type => type != string.Empty && RequairedFinalStrikeSquadType.Contains(type)))
			return false;

		return true;
	}

	/// <summary>
	/// Kills of MyPlayer made by a squad type outside RequairedSquadTypes (when set) or inside
	/// ProhibitedSquadTypes.
	/// </summary>
	bool HasKillsOfWrongSquadType()
	{
		foreach(CYEWorldController.KillStatistics kills in GetMyKillStatistics())
		{
			if(kills.KillsCount <= 0)
				continue;
			if(RequairedSquadTypes != string.Empty && (kills.KillerSquadType == string.Empty || !RequairedSquadTypes.Contains(kills.KillerSquadType)))
				return true;
			if(ProhibitedSquadTypes != string.Empty && kills.KillerSquadType != string.Empty && ProhibitedSquadTypes.Contains(kills.KillerSquadType))
				return true;
		}
		return false;
	}

	List<CYEWorldController.KillStatistics> GetMyKillStatistics()
	{
		CYEWorldController world = CYEWorldController.Get();
		if(!world)
			return new List<CYEWorldController.KillStatistics>();
		if(MyPlayer == CYE_PLAYER.PLAYER1)
			return world.KillStatisticsForPlayer1;
		if(MyPlayer == CYE_PLAYER.PLAYER2)
			return world.KillStatisticsForPlayer2;
		return world.KillStatisticsForOtherPlayers;
	}
}
