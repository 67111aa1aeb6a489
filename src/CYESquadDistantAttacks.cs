using UnityEngine;
using System.Collections.Generic;

//////////////////////////////////////////////
//
// CYESquadDistantAttacks
//
// Ranged attacks of a squad (archers). Attacks come in series of TickCountForDistantAttackSeries
// ticks, then the squad regenerates for TickCountForDistantAttackCooldown ticks. One tick lasts
// the combat tick interval times PeopleKillIntervalMult. The world controller ticks every active
// one once a frame.
//
//////////////////////////////////////////////
public class CYESquadDistantAttacks : MonoBehaviour
{
	public float PeopleKillIntervalMult = 1f;

	/// <summary>
	/// Enemy paths avoid the tiles this squad covers.
	/// </summary>
	public bool BlockDistantAttackTarget = false;

	public int TickCountForDistantAttackSeries = 1;
	public int TickCountForDistantAttackCooldown = 1;

	[HideInInspector]
	public int TickCounterForDistantAttackSeries = 0;
	[HideInInspector]
	public int TickCounterForDistantAttackCooldown = 0;
	[HideInInspector]
	public float TimeToNextDistantAttack = 0;
	[HideInInspector]
	public bool IsDuringRegeneration = false;

	void Awake()
	{
		if(CYEWorldController.Get() && !CYEWorldController.Get().AllDistantAttackSquads.Contains(this))
			CYEWorldController.Get().AllDistantAttackSquads.Add(this);
	}

	void OnDestroy()
	{
		if(CYEWorldController.Get())
			CYEWorldController.Get().AllDistantAttackSquads.Remove(this);
		ClearCoveredTiles(GetComponent<CYESquadController>());
	}

	// How many tiles around its own the squad reaches.
	public int Range = 1;
	// The squad's ranged power against the melee power of as many people.
	public float KillPowerMult = 0.25f;

	// The squad shot at now (null: none).
	[HideInInspector]
	public CYESquadController CurrentTarget;

	// The tiles that list this squad in their SquadsWithDistantAttackList.
	private List<CYETileController> CoveredTiles = new List<CYETileController>();

	/// <summary>
	/// One frame of the ranged attacks: while the squad stands out of melee it shoots at the
	/// first enemy squad in range once a tick, a series of ticks, then regenerates.
	/// </summary>
	public void TickDistantAttacks()
	{
		CYESquadController squad = GetComponent<CYESquadController>();
		if(!squad || !squad.SquadTile)
			return;

		UpdateCoveredTiles(squad);

		CYESquadController target = null;
		if(squad.PeopleHPSumValue > 0 && !squad.IsDuringCombat && squad.MovementPath.Count <= 0)
			target = FindTarget(squad);
		SetTarget(squad, target);

		TimeToNextDistantAttack -= Time.deltaTime;
		if(TimeToNextDistantAttack > 0)
			return;
		TimeToNextDistantAttack += CYEMainConfig.Get().CombatSettings.CombatTickInterval * PeopleKillIntervalMult;

		if(IsDuringRegeneration)
		{
			if(++TickCounterForDistantAttackCooldown >= TickCountForDistantAttackCooldown)
			{
				IsDuringRegeneration = false;
				TickCounterForDistantAttackCooldown = 0;
			}
			return;
		}

		if(!target)
		{
			TimeToNextDistantAttack = Mathf.Max(TimeToNextDistantAttack, 0);
			return;
		}

		CYECombatSettings settings = CYEMainConfig.Get().CombatSettings;
		CYEWorldController.DistantCombatDamage damage = new CYEWorldController.DistantCombatDamage();
		damage.KillCount = Mathf.Max(CYEMainConfig.Get().GameplaySettings.MinimumKillCountPerSquad, KillPowerMult * settings.CombatTickPowerMultiplier * Mathf.Pow(squad.PeopleHPSumValue, settings.MassEffectConst));
		damage.KillForce = damage.KillCount;
		damage.SquadToDamage = target;
		damage.SquadToDamageNetID = target.NetID;
		damage.DamagerDistantAttacksSquad = this;
		damage.AttackFromSide = new Vector2(transform.position.x - target.transform.position.x, transform.position.y - target.transform.position.y);
		damage.KillerPlayer = squad.Player;
		damage.KillerSquadType = squad.SquadType;
		CYEWorldController.Get().RegisterDistantCombatDamage(damage);

		if(++TickCounterForDistantAttackSeries >= TickCountForDistantAttackSeries)
		{
			IsDuringRegeneration = true;
			TickCounterForDistantAttackSeries = 0;
		}
	}

	// The first enemy squad with people on a tile within range (its own tile is melee).
	CYESquadController FindTarget(CYESquadController squad)
	{
		foreach(CYETileController tile in CoveredTiles)
		{
			if(tile == squad.SquadTile)
				continue;
			foreach(CYESquadController other in tile.SquadsList)
				if(other.Player != squad.Player && other.Player != CYE_PLAYER.NONE && !other.IsKilled && other.PeopleHPSumValue + other.InactivePeopleHPSumValue > 0)
					return other;
		}
		return null;
	}

	// Online the other side is told when the squad starts or stops shooting.
	void SetTarget(CYESquadController squad, CYESquadController target)
	{
		if(target == CurrentTarget)
			return;
		CurrentTarget = target;
		if(!CYENetArmyController.Get() || squad.Player != CYEWorldController.Get().GetLeadingPlayer())
			return;
		if(target)
			CYENetArmyController.Get().DistantAttackStart(squad, target);
		else
			CYENetArmyController.Get().DistantAttackStop(squad);
	}

	// The tiles in range list the squad, for the paths of its enemies.
	void UpdateCoveredTiles(CYESquadController squad)
	{
		if(CoveredTiles.Count > 0 && CoveredTiles[0] == squad.SquadTile)
			return;
		ClearCoveredTiles(squad);
		Vector3 index = CYEWorldController.Get().CalculateIndexOfPositon(squad.SquadTile.transform.position);
		int x = (int)index.x, y = (int)index.y;
		CoveredTiles.Add(squad.SquadTile);
		for(int i = -Range; i <= Range; i++)
			for(int k = -Range; k <= Range; k++)
			{
				CYETileController tile = CYEWorldController.Get().GetTileAtIndex(x + i, y + k);
				if(tile && !CoveredTiles.Contains(tile))
					CoveredTiles.Add(tile);
			}
		foreach(CYETileController tile in CoveredTiles)
			tile.SquadsWithDistantAttackList.Add(squad);
	}

	void ClearCoveredTiles(CYESquadController squad)
	{
		foreach(CYETileController tile in CoveredTiles)
			if(tile)
				tile.SquadsWithDistantAttackList.Remove(squad);
		CoveredTiles.Clear();
	}
}
