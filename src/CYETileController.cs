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

	public void NotifyIsClicked()
	{
		throw new System.NotImplementedException();
	}

	public void NotifyIsClickedWhenUnachievable()
	{
		throw new System.NotImplementedException();
	}

	public void NotifyIsSendingPeople()
	{
		throw new System.NotImplementedException();
	}

	public void NotifyIsUnachievable()
	{
		throw new System.NotImplementedException();
	}
}
