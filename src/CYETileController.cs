using UnityEngine;
using System.Collections.Generic;

//////////////////////////////////////////////
//
// CYETileController
//
// One tile of the map grid: its owner, whether and how fast it can be walked, and what stands
// on it (squads, building, resource, items, setup slot, campaign battle).
//
//////////////////////////////////////////////
public class CYETileController : MonoBehaviour
{
	/// <summary>
	/// Sent by PlayerChangeEvent when the tile's owner changes.
	/// </summary>
	public class TilePlayerChangeEvent : System.EventArgs
	{
		public CYE_PLAYER NewPlayer;
	}

	public event System.EventHandler<TilePlayerChangeEvent> PlayerChangeEvent;

	[SerializeField]
	private CYE_PLAYER m_Player = CYE_PLAYER.NONE;

	/// <summary>
	/// The tile's owner. A change raises PlayerChangeEvent.
	/// </summary>
	public CYE_PLAYER Player
	{
		get { return m_Player; }
		set
		{
			if(m_Player == value)
				return;

			m_Player = value;

			if(PlayerChangeEvent != null)
			{
				TilePlayerChangeEvent data = new TilePlayerChangeEvent();
				data.NewPlayer = value;
				PlayerChangeEvent(this, data);
			}
		}
	}

	public bool Enterable = true;
	// Walking speed on this tile; below 1 slows squads down.
	public float MovementSpeedMultiplier = 1f;
	// How fast the tile is taken over per person of the capturing squad.
	public float MorphingSpeedPerPerson;

	// Progress of the current takeover, 0 to 1.
	[HideInInspector]
	public float MorphProgress = 0;

	// Index in the world's tile grid, set by CYEWorldController.IniTiles.
	[HideInInspector]
	public Vector2 TileIndex;

	[HideInInspector]
	public bool DuringCombat = false;

	// Score of this tile as a free direction around a squad (scratch value of the squad's
	// spreading).
	[HideInInspector]
	public float FreeDirPoints = 0;

	// False while the dragged squad cannot reach the tile.
	[HideInInspector]
	public bool IsAchievable = true;

	// Darkening of an unreachable destination tile.
	[HideInInspector]
	public float DestTileBlackout = 0;

	// Set while people walk over the tile (it sinks a little).
	[HideInInspector]
	public bool SubsidenceBySquadPersons = false;

	// Squads standing on the tile, without animals.
	[HideInInspector]
	public List<CYESquadController> SquadsList = new List<CYESquadController>();
	// Squads standing on the tile, animals too.
	[HideInInspector]
	public List<CYESquadController> AllSquadsList = new List<CYESquadController>();
	// Squads whose ranged attacks reach this tile.
	[HideInInspector]
	public List<CYESquadController> SquadsWithDistantAttackList = new List<CYESquadController>();

	[HideInInspector]
	public List<CYEItem> AllItemsList = new List<CYEItem>();

	[HideInInspector]
	public CYEBuildingController BuildingOnTile;
	[HideInInspector]
	public CYEResourceController ResourceOnTile;
	[HideInInspector]
	public CYESetupSlotController SetupSlotOnTile;
	[HideInInspector]
	public CYEStoryMapBattleController StoryBattleOnTile;
	// Campaign map path piece on this tile; paths over such tiles are preferred.
	public GameObject StoryMapPathController;

	/// <summary>
	/// Adds a squad standing on the tile. Squads in the world's AllAnimalSquads go only to
	/// AllSquadsList.
	/// </summary>
	public void AddSquad(CYESquadController squad)
	{
		if(!squad)
			return;

		if(!AllSquadsList.Contains(squad))
			AllSquadsList.Add(squad);

		bool isAnimal = CYEWorldController.Get() && CYEWorldController.Get().AllAnimalSquads.Contains(squad);
		if(!isAnimal && !SquadsList.Contains(squad))
			SquadsList.Add(squad);
	}

	public void RemoveSquad(CYESquadController squad)
	{
		AllSquadsList.Remove(squad);
		SquadsList.Remove(squad);
	}

	public void OnItemEnter(CYEItem item)
	{
		if(!AllItemsList.Contains(item))
			AllItemsList.Add(item);
	}

	public void OnItemExit(CYEItem item)
	{
		AllItemsList.Remove(item);
	}

	// Brightening of a clicked tile, and of a tile people are sent to; both fade out.
	[HideInInspector]
	public float ClickHighlight = 0;
	[HideInInspector]
	public float SendingHighlight = 0;

	// The side taking the tile over now (NONE: nobody).
	[HideInInspector]
	public CYE_PLAYER MorphingPlayer = CYE_PLAYER.NONE;

	// Time to the next combat tick on the tile.
	private float CombatTimer = 0;

	public void NotifyIsClicked()
	{
		ClickHighlight = 1;
	}

	/// <summary>
	/// A click on a tile the squad can't reach: the tile darkens; on the campaign map the army is
	/// told it can't march there.
	/// </summary>
	public void NotifyIsClickedWhenUnachievable()
	{
		DestTileBlackout = 1;
		IsAchievable = false;
		if(CYEWorldController.IsStoryMap && CYEStoryMapUI.Get())
			CYEStoryMapUI.Get().NotifyCantMoveSquad();
	}

	public void NotifyIsSendingPeople()
	{
		SendingHighlight = 1;
	}

	/// <summary>
	/// The dragged squad can't reach the tile: it stays marked so until its darkening has faded.
	/// </summary>
	public void NotifyIsUnachievable()
	{
		IsAchievable = false;
		if(DestTileBlackout <= 0)
			DestTileBlackout = CYETileSubsidenceController.Get() ? CYETileSubsidenceController.Get().UnachievableTileDarkening : 0.5f;
	}

	void Update()
	{
		float fade = Time.unscaledDeltaTime * 2;
		ClickHighlight = Mathf.Max(0, ClickHighlight - fade);
		SendingHighlight = Mathf.Max(0, SendingHighlight - fade);
		if(DestTileBlackout > 0)
		{
			DestTileBlackout = Mathf.Max(0, DestTileBlackout - fade);
			if(DestTileBlackout <= 0)
				IsAchievable = true;
		}

		if(Time.deltaTime <= 0)
			return;

		UpdateCombat();
		UpdateTakeOver();
	}

	static bool AreEnemies(CYESquadController a, CYESquadController b)
	{
		if(a.Player == b.Player)
			return false;
		// Neutral people are taken over, not fought; a neutral dragon fights everybody.
		if(a.Player == CYE_PLAYER.NONE)
			return a.ThisIsDragon;
		if(b.Player == CYE_PLAYER.NONE)
			return b.ThisIsDragon;
		return true;
	}

	/// <summary>
	/// Squads of enemy sides on the tile fight: each combat tick every squad with standing people
	/// kills some of the first enemy's, more the more it has. All blows of a tick land together.
	/// </summary>
	void UpdateCombat()
	{
		bool combat = false;
		foreach(CYESquadController squad in SquadsList)
			foreach(CYESquadController other in SquadsList)
				if(squad.PeopleHPSumValue > 0 && other.PeopleHPSumValue > 0 && AreEnemies(squad, other))
					combat = true;

		if(combat != DuringCombat)
		{
			DuringCombat = combat;
			CombatTimer = 0;
			foreach(CYESquadController squad in SquadsList.ToArray())
			{
				squad.DuringCombat = combat;
				squad.IsThisRealCombat = combat;
				foreach(CYESquadPersonController person in squad.People)
					person.SetCombat(combat);
				squad.ReorganizeSquadDuringBattle();
			}
		}
		if(!combat)
			return;

		CYECombatSettings settings = CYEMainConfig.Get().CombatSettings;
		CombatTimer += Time.deltaTime;
		while(CombatTimer >= settings.CombatTickInterval)
		{
			CombatTimer -= settings.CombatTickInterval;

			List<KeyValuePair<CYESquadController, CYESquadController>> blows = new List<KeyValuePair<CYESquadController, CYESquadController>>();
			List<float> power = new List<float>();
			foreach(CYESquadController squad in SquadsList)
			{
				if(squad.PeopleHPSumValue <= 0)
					continue;
				foreach(CYESquadController other in SquadsList)
				{
					if(other.PeopleHPSumValue <= 0 || !AreEnemies(squad, other))
						continue;
					blows.Add(new KeyValuePair<CYESquadController, CYESquadController>(squad, other));
					power.Add(Mathf.Max(CYEMainConfig.Get().GameplaySettings.MinimumKillCountPerSquad, settings.CombatTickPowerMultiplier * Mathf.Pow(squad.PeopleHPSumValue, settings.MassEffectConst)));
					break;
				}
			}

			for(int i = 0; i < blows.Count; i++)
			{
				CYESquadController killer = blows[i].Key, target = blows[i].Value;
				if(!target || target.IsKilled)
					continue;
				float killed = Mathf.Min(power[i], target.PeopleHPSumValue + target.InactivePeopleHPSumValue);
				if(target.Player != CYE_PLAYER.NONE)
					CYEWorldController.Get().UpdateKillStatistics(killer.Player, killer.SquadType, killed, this);

				// Online every side kills only its own people (and the master the neutral ones),
				// and tells the other how much life they lost, walking or not.
				if(target.IsRemoteSquad())
					continue;
				float before = target.PeopleHPSumValue + target.InactivePeopleHPSumValue;
				float sideX = killer.transform.position.x - target.transform.position.x, sideY = killer.transform.position.y - target.transform.position.y;
				target.KillPeople(killed, power[i], true, false, sideX, sideY);
				if(CYENetArmyController.Get())
					CYENetArmyController.Get().KillPeopleComplex(target.NetID, before - target.PeopleHPSumValue - target.InactivePeopleHPSumValue, power[i], true, true, sideX, sideY, false);
			}
		}
	}

	/// <summary>
	/// The one side with standing people on a tile not its own takes it over, the faster the
	/// more people it has; the tile's building follows the tile's owner. With nobody taking it,
	/// the progress falls back.
	/// </summary>
	void UpdateTakeOver()
	{
		if(Player == CYE_PLAYER.NEUTRAL || DuringCombat)
			return;

		CYE_PLAYER taker = CYE_PLAYER.NONE;
		float speed = 0;
		foreach(CYESquadController squad in SquadsList)
		{
			if(squad.PeopleHPSumValue <= 0 || squad.Player == Player || (squad.Player != CYE_PLAYER.PLAYER1 && squad.Player != CYE_PLAYER.PLAYER2))
				continue;
			taker = squad.Player;
			speed += MorphingSpeedPerPerson * squad.RealTileMorphingSpeed;
		}

		CYEGameplaySettings settings = CYEMainConfig.Get().GameplaySettings;
		if(taker == CYE_PLAYER.NONE)
		{
			MorphingPlayer = CYE_PLAYER.NONE;
			MorphProgress = Mathf.Max(0, MorphProgress - settings.TileMorphingProgressFalldownTimeMult * Time.deltaTime);
			return;
		}

		if(MorphingPlayer != taker)
		{
			MorphingPlayer = taker;
			MorphProgress = 0;
			if(CYEWorldController.Get().IsHumanPlayer(taker))
				CYESoundManager.Get().SpawnRandomSound(CYEMainConfig.Get().AudioSettings.TileTakingOverSounds, transform.position);
		}

		// Online each side takes tiles for itself only; the other side's tiles come as messages.
		if(CYENetArmyController.Get() && taker != CYEWorldController.Get().GetLeadingPlayer())
			return;

		MorphProgress += Mathf.Max(settings.MinimumTileTakeOverSpeed, speed) * Time.deltaTime;
		if(MorphProgress < 1)
			return;

		MorphProgress = 0;
		MorphingPlayer = CYE_PLAYER.NONE;
		Player = taker;
		CYESoundManager.Get().SpawnRandomSound(CYEMainConfig.Get().AudioSettings.TileTakeOverFinishSounds, transform.position);
	}
}
