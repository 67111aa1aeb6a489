using UnityEngine;
using System.Collections.Generic;
using CYEAISquadHelper;

/// <summary>
/// The computer opponent of a skirmish. CYEWorldController instantiates its prefab from the
/// difficulty set chosen in the menu, so each difficulty is a prefab of its own; a campaign battle
/// holds one of its own. Every ThinkInterval of game time it looks over the board and gives each
/// of its free squads the order worth most: attack a weaker enemy squad, defend a squad or
/// building an enemy stronger than it stands by, take a free tile, building or resource, or join
/// a bigger squad of its own. The orders are the squad's own (a path and the people to send), as
/// a human gives them.
/// </summary>
public class CYEAIArmyController : CYEArmyController
{
	// How often (seconds of game time) the army gives its orders.
	public float ThinkInterval = 1.5f;
	// Part of a squad's people sent to take a tile, building or resource (at least one person).
	public float SendPart = 0.5f;
	// An enemy squad is attacked only by this many times its people (with the army's squads
	// already on their way to it).
	public float AttackAdvantage = 1.5f;

	// What a target is worth; a squad takes the target worth most for each step to it.
	public float TileValue = 1f;
	public float BuildingValue = 3f;
	public float ResourceValue = 2f;
	public float AttackValue = 4f;
	public float DefendValue = 3f;
	public float GatherValue = 0.5f;

	private float ThinkTimer = 0;

	// The same rules of the way as for a squad a human drags.
	private CYEFindPathCostEvaluatorForInput CostEvaluator = new CYEFindPathCostEvaluatorForInput();

	// Tiles a squad of the army stands on to take them, walks to take, or was sent to take now.
	private List<CYETileController> ClaimedTiles = new List<CYETileController>();
	// The people of the weakest enemy squad on the board (0: none).
	private float WeakestEnemy = 0;

	protected override void Update()
	{
		base.Update();

		// Nothing is done while the time stands (setup phase, dialogue, pause) or after the end.
		if(!CYEWorldController.Get() || CYEWorldController.IsStoryMap || CYEWorldController.Get().FinishedGame || Time.deltaTime <= 0)
			return;
		if(CYEMainSetupPhaseController.Get() && !CYEMainSetupPhaseController.Get().IsGameStarted)
			return;

		ThinkTimer += Time.deltaTime;
		if(ThinkTimer < ThinkInterval)
			return;
		ThinkTimer = 0;

		GiveOrders();
	}

	/// <summary>
	/// Every free squad of the army gets the best order for it, the smallest squads first, so a
	/// bigger squad knows who is coming to join it before it is given its own order.
	/// </summary>
	private void GiveOrders()
	{
		List<CYESquadController> squads = new List<CYESquadController>();
		ClaimedTiles.Clear();
		WeakestEnemy = 0;
		foreach(CYESquadController squad in CYEWorldController.Get().AllSquads)
		{
			if(squad && !squad.IsKilled && squad.MyTile && IsEnemy(squad))
			{
				float enemy = squad.PeopleHPSumValue + squad.InactivePeopleHPSumValue;
				if(WeakestEnemy <= 0 || enemy < WeakestEnemy)
					WeakestEnemy = enemy;
			}
			if(!squad || squad.Player != Player || squad.IsKilled || !squad.MyTile)
				continue;

			if(squad.Path.Count > 0)
			{
				CYETileController end = CYEWorldController.Get().GetTileControllerAt(squad.Path[squad.Path.Count - 1]);
				if(end && end.Player != Player)
					ClaimedTiles.Add(end);
			}else if(squad.MyTile.Player != Player)
			{
				ClaimedTiles.Add(squad.MyTile);
			}

			if(IsFree(squad))
				squads.Add(squad);
		}

		squads.Sort(delegate(CYESquadController a, CYESquadController b)
		{
			return a.PeopleHPSumValue.CompareTo(b.PeopleHPSumValue);
		});

		foreach(CYESquadController squad in squads)
			if(squad && !squad.IsKilled && IsFree(squad))
				GiveOrder(squad);
	}

	/// <summary>
	/// A squad that stands on a tile of its side (or a neutral one), not fighting and not held,
	/// alone of the sides there, can be given an order; of the people walking to it only new recruits may still be
	/// on their way. A squad on a tile it is taking stays.
	/// </summary>
	private bool IsFree(CYESquadController squad)
	{
		if(!squad.CanBeControlled || squad.People.Count <= 0)
			return false;
		foreach(CYESquadPersonController person in squad.InactivePeople)
			if(!person.IsNewPerson)
				return false;
		if(squad.IsDuringMovement || squad.Path.Count > 0 || squad.IsDuringCombat || squad.IsUnderBlocking())
			return false;
		if(squad.MyTile.Player != Player && squad.MyTile.Player != CYE_PLAYER.NEUTRAL || squad.MyTile.DuringCombat)
			return false;

		foreach(CYESquadController other in squad.MyTile.SquadsList)
			if(other != squad && other.Player != CYE_PLAYER.NONE)
				return false;
		return true;
	}

	/// <summary>
	/// Finds the target worth most for each step to it and sends the squad there. Tiles are tried
	/// from the best worth for their straight distance on, and the way is searched only while a
	/// tile could still beat the best found.
	/// </summary>
	private void GiveOrder(CYESquadController squad)
	{
		// A squad that an enemy stronger than it stands by, or that others walk to join, keeps its
		// tile; only an attack moves it.
		bool threatened = IsThreatened(squad.MyTile) || IncomingStrength(squad.MyTile, TASK.GATHER) > 0;

		List<CYETileController> targets = new List<CYETileController>();
		List<float> worths = new List<float>();
		List<float> bounds = new List<float>();
		foreach(CYETileController tile in CYEWorldController.Get().AllTiles)
		{
			TASK task;
			float amount;
			float worth = Evaluate(squad, tile, out task, out amount);
			if(worth <= 0 || threatened && task != TASK.ATTACK)
				continue;

			targets.Add(tile);
			worths.Add(worth);
			bounds.Add(worth / (1 + TileDistance(squad.MyTile, tile)));
		}

		float bestScore = 0;
		List<CYEPathVertex> bestPath = null;
		CYETileController bestTile = null;
		CostEvaluator.Squad = squad;
		while(targets.Count > 0)
		{
			int next = 0;
			for(int i = 1; i < bounds.Count; i++)
				if(bounds[i] > bounds[next])
					next = i;
			if(bounds[next] <= bestScore)
				break;

			CYETileController tile = targets[next];
			float worth = worths[next];
			targets.RemoveAt(next);
			worths.RemoveAt(next);
			bounds.RemoveAt(next);

			List<CYEPathVertex> path = CYEWorldController.Get().WalkingGraph.FindPath(squad.MyTile.TileIndex, tile.TileIndex, Player, 1, CostEvaluator, 0.01f);
			if(path == null || path.Count < 2)
				continue;

			float score = worth / path.Count;
			if(score > bestScore)
			{
				bestScore = score;
				bestPath = path;
				bestTile = tile;
			}
		}
		CostEvaluator.Squad = null;

		if(bestPath == null)
			return;

		TASK bestTask;
		float bestAmount;
		Evaluate(squad, bestTile, out bestTask, out bestAmount);
		if(bestTask == TASK.TAKE_TILE || bestTask == TASK.TAKE_BUILDING || bestTask == TASK.TAKE_RESOURCE)
			ClaimedTiles.Add(bestTile);

		if(squad.InactivePeople.Count <= 0)
		{
			squad.MoveAlongPath(bestPath, bestAmount, bestTask);
			return;
		}

		// With recruits still on their way the standing people go as a human sends them, and the
		// recruits stay to come to the squad's tile.
		List<Vector3> positions = new List<Vector3>();
		foreach(CYEPathVertex vertex in bestPath)
			positions.Add(vertex.Vertex.Position);
		squad.StartMovement(positions, Mathf.Min(bestAmount, squad.PeopleHPSumValue), true, bestTask);
	}

	/// <summary>
	/// What a tile is worth as the squad's target (0: not a target), what the squad would do there
	/// and how many of its people it would send.
	/// </summary>
	private float Evaluate(CYESquadController squad, CYETileController tile, out TASK task, out float amount)
	{
		task = TASK.NONE;
		amount = 0;
		if(!tile || tile == squad.MyTile || !tile.Enterable)
			return 0;

		float strength = squad.PeopleHPSumValue;
		float enemies = 0;
		CYESquadController friend = null;
		foreach(CYESquadController other in tile.SquadsList)
		{
			if(!other || other.IsKilled)
				continue;
			if(IsEnemy(other))
				enemies += other.PeopleHPSumValue + other.InactivePeopleHPSumValue;
			else if(other.Player == Player)
			{
				// Squads of one side and different types can't share a tile.
				if(!squad.CanStandWithOtherSquad(other))
					return 0;
				friend = other;
			}
		}

		if(enemies > 0)
		{
			if(strength + IncomingStrength(tile, TASK.ATTACK) < enemies * AttackAdvantage)
				return 0;
			task = TASK.ATTACK;
			amount = strength;
			return AttackValue;
		}

		if(tile.Player != Player && tile.Player != CYE_PLAYER.NEUTRAL)
		{
			if(ClaimedTiles.Contains(tile))
				return 0;

			float worth = TileValue;
			task = TASK.TAKE_TILE;
			if(tile.ResourceOnTile && tile.ResourceOnTile.Quantity > 0)
			{
				worth += ResourceValue;
				task = TASK.TAKE_RESOURCE;
			}
			if(tile.BuildingOnTile)
			{
				worth += BuildingValue;
				task = TASK.TAKE_BUILDING;
			}
			amount = Mathf.Min(strength, Mathf.Max(1, Mathf.Ceil(strength * SendPart)));
			// A squad gathering a resource of the side leaves one person at it.
			if(IsGathering(squad) && amount >= strength && strength > 1)
				amount = strength - 1;
			return worth;
		}

		if(tile.Player != Player)
			return 0;

		if(IsThreatened(tile))
		{
			task = TASK.DEFEND;
			amount = strength;
			return DefendValue;
		}

		// The smaller squad walks to the bigger one (of two alike, the later to the earlier); the
		// more when together they are enough to attack the weakest enemy.
		if(friend && !friend.IsDuringMovement && friend.Path.Count <= 0 && !IsGathering(squad))
		{
			float friendStrength = friend.PeopleHPSumValue + friend.InactivePeopleHPSumValue;
			if(friendStrength > strength || friendStrength == strength && IsEarlier(friend, squad))
			{
				task = TASK.GATHER;
				amount = strength;
				if(WeakestEnemy > 0 && strength < WeakestEnemy * AttackAdvantage && strength + friendStrength >= WeakestEnemy * AttackAdvantage)
					return AttackValue * 0.5f;
				return GatherValue;
			}
		}
		return 0;
	}

	// The enemies of the army: the other side's squads and neutral dragons.
	private bool IsEnemy(CYESquadController squad)
	{
		if(squad.Player == Player || squad.PeopleHPSumValue + squad.InactivePeopleHPSumValue <= 0)
			return false;
		if(squad.Player == CYE_PLAYER.NONE)
			return squad.ThisIsDragon;
		return squad.Player == CYE_PLAYER.PLAYER1 || squad.Player == CYE_PLAYER.PLAYER2;
	}

	// Standing on a resource tile of its side with some resource left, the squad gathers it.
	private bool IsGathering(CYESquadController squad)
	{
		CYEResourceController resource = squad.MyTile.ResourceOnTile;
		return resource && resource.Quantity > 0 && squad.MyTile.Player == Player;
	}

	/// <summary>
	/// A tile of the army with its squad or building on it is threatened when the enemies on it
	/// and next to it are more than the army's people there.
	/// </summary>
	private bool IsThreatened(CYETileController tile)
	{
		if(tile.Player != Player)
			return false;

		float mine = IncomingStrength(tile, TASK.DEFEND);
		bool holdsSomething = tile.BuildingOnTile;
		foreach(CYESquadController squad in tile.SquadsList)
			if(squad && squad.Player == Player && !squad.IsKilled)
			{
				mine += squad.PeopleHPSumValue + squad.InactivePeopleHPSumValue;
				holdsSomething = true;
			}
		if(!holdsSomething)
			return false;

		float enemies = 0;
		for(int x = -1; x <= 1; x++)
			for(int y = -1; y <= 1; y++)
			{
				CYETileController near = CYEWorldController.Get().GetTileAtIndex((int)tile.TileIndex.x + x, (int)tile.TileIndex.y + y);
				if(!near)
					continue;
				foreach(CYESquadController squad in near.SquadsList)
					if(squad && !squad.IsKilled && IsEnemy(squad))
						enemies += squad.PeopleHPSumValue + squad.InactivePeopleHPSumValue;
			}
		return enemies > mine;
	}

	// The people of the army walking to a tile with the task.
	private float IncomingStrength(CYETileController tile, TASK task)
	{
		float strength = 0;
		foreach(CYESquadController squad in CYEWorldController.Get().AllSquads)
		{
			if(!squad || squad.Player != Player || squad.IsKilled || squad.CurrentTask != task || squad.Path.Count <= 0)
				continue;
			if(CYEWorldController.Get().GetTileControllerAt(squad.Path[squad.Path.Count - 1]) == tile)
				strength += squad.PeopleHPSumValue + squad.InactivePeopleHPSumValue;
		}
		return strength;
	}

	// Steps between two tiles on an open board (a diagonal step is one step).
	private static int TileDistance(CYETileController a, CYETileController b)
	{
		return (int)Mathf.Max(Mathf.Abs(a.TileIndex.x - b.TileIndex.x), Mathf.Abs(a.TileIndex.y - b.TileIndex.y));
	}

	private static bool IsEarlier(CYESquadController a, CYESquadController b)
	{
		foreach(CYESquadController squad in CYEWorldController.Get().AllSquads)
		{
			if(squad == a)
				return true;
			if(squad == b)
				return false;
		}
		return false;
	}
}
