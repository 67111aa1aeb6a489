using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One player's item bar: keeps its inventory slots, the slot currently selected, switches the
/// player's input into item mode while a slot is selected, and places the selected item on the
/// board when the placing rules of its slot allow it.
/// </summary>
public class CYEItemsController : MonoBehaviour
{
	public CYE_PLAYER OwnerPlayer = CYE_PLAYER.PLAYER1;

	/// <summary>
	/// Which side of the screen the bar sits on; swapped when the bars trade places.
	/// </summary>
	public bool OnRightSide = false;

	public int MaxItemsInBar = 3;

	/// <summary>
	/// Button objects of the bar, hidden when the battle ends. Filled with the slots' objects when
	/// left empty.
	/// </summary>
	public List<GameObject> ItemsButtons = new List<GameObject>();

	[HideInInspector]
	public CYEInventoryItemController[] AllInventoryItemControllers;

	[HideInInspector]
	public CYEInventoryItemController CurrentSelectedItem;

	/// <summary>
	/// Ids for items spawned offline; online the net army controller mints them.
	/// </summary>
	private static int LocalItemNetIdPool = 0;

	void Awake()
	{
		// Only the direct children are the bar's slots.
		List<CYEInventoryItemController> slots = new List<CYEInventoryItemController>();
		foreach (Transform child in transform)
		{
			CYEInventoryItemController slot = child.GetComponent<CYEInventoryItemController>();
			if (slot)
			{
				slots.Add(slot);
			}
		}
		AllInventoryItemControllers = slots.ToArray();

		if (ItemsButtons.Count <= 0)
		{
			foreach (CYEInventoryItemController slot in AllInventoryItemControllers)
			{
				ItemsButtons.Add(slot.gameObject);
			}
		}
	}

	void Start()
	{
		// The slots clear their owner in their own Awake, so the owner is handed over here, after
		// every Awake and before any Update.
		foreach (CYEInventoryItemController slot in AllInventoryItemControllers)
		{
			if (slot)
			{
				slot.SetItemsController(this);
			}
		}
	}

	/// <summary>
	/// Puts every input controller of the owner into item mode.
	/// </summary>
	public void EnableInputMode()
	{
		SetModeForOwner(CYEINPUTMODE.ITEMS);
	}

	/// <summary>
	/// Returns the owner's input controllers from item mode to game mode.
	/// </summary>
	public void DisableInputMode()
	{
		SetModeForOwner(CYEINPUTMODE.GAME);
	}

	private void SetModeForOwner(CYEINPUTMODE mode)
	{
		if (!CYEWorldController.Get())
		{
			return;
		}

		// A pad controller's own OnEnable hides the one that lists it, so the owner's human army
		// input controller is taken too.
		List<CYEInputController> controllers = new List<CYEInputController>(CYEWorldController.Get().AllInputControllers);
		CYEHumanArmyController army = CYEWorldController.Get().GetHumanArmyController(OwnerPlayer);
		if (army && army.InputController && !controllers.Contains(army.InputController))
		{
			controllers.Add(army.InputController);
		}

		foreach (CYEInputController controller in controllers)
		{
			// Only switches between game and item mode, so setup or a finished game keep theirs.
			if (controller && controller.OwningPlayer == OwnerPlayer &&
				(controller.GetCurrentMode() == CYEINPUTMODE.GAME || controller.GetCurrentMode() == CYEINPUTMODE.ITEMS))
			{
				controller.EnterMode(mode);
			}
		}
	}

	/// <summary>
	/// Drops the selection, restoring the slot's real count, and leaves item mode.
	/// </summary>
	public void ClearSelection()
	{
		if (CurrentSelectedItem)
		{
			CurrentSelectedItem.SetVisibleCount(CurrentSelectedItem.AvailableCount);
			CurrentSelectedItem = null;
		}
		DisableInputMode();
	}

	/// <summary>
	/// Checks the placing rules the slot took from its item prefab against the tile at position.
	/// </summary>
	public bool CanUseItemAt(CYEInventoryItemController slot, Vector3 position)
	{
		if (!slot || !slot.ItemPrefab || slot.AvailableCount <= 0 || !CYEWorldController.Get())
		{
			return false;
		}

		CYETileController tile = CYEWorldController.Get().GetTileControllerAt(position);
		if (!tile || !tile.Enterable)
		{
			return false;
		}

		bool hasMySquad = false;
		bool hasSquad = false;
		List<CYESquadController> squads = CYEWorldController.Get().GetSquadAt(tile.transform.position);
		if (squads != null)
		{
			foreach (CYESquadController squad in squads)
			{
				if (!squad || squad.PeopleHPSumValue + squad.InactivePeopleHPSumValue <= 0)
				{
					continue;
				}
				hasSquad = true;
				if (squad.Player == OwnerPlayer)
				{
					hasMySquad = true;
				}
			}
		}

		List<CYEItem> items = CYEWorldController.Get().GetItemsAt(tile.transform.position);
		bool hasItem = false;
		if (items != null)
		{
			foreach (CYEItem item in items)
			{
				if (item)
				{
					hasItem = true;
					break;
				}
			}
		}

		if (!slot.CanBePlacedOnExist && hasItem)
		{
			return false;
		}
		if (!slot.CanBePlacedOnBuilding && tile.BuildingOnTile)
		{
			return false;
		}
		if (slot.OnlyForBuildings && !tile.BuildingOnTile)
		{
			return false;
		}
		if (!slot.CanBePlacedOnResources && tile.ResourceOnTile)
		{
			return false;
		}
		if (!slot.CanBePlacedOnSquad && hasSquad)
		{
			return false;
		}
		if (!slot.CanBePlacedOnMySquad && hasMySquad)
		{
			return false;
		}
		if (slot.OnlyOnMySquad && !hasMySquad)
		{
			return false;
		}
		if (!slot.CanBePlacedOnTile && !hasSquad && !tile.BuildingOnTile)
		{
			return false;
		}
		// OnlyOnMyTilesOrSquad lets an own squad stand in for an own tile.
		if (slot.OnlyOnMyTiles && tile.Player != OwnerPlayer && !(slot.OnlyOnMyTilesOrSquad && hasMySquad))
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Places the selected item at position when its rules allow, tells the opponent online, takes
	/// one from the slot and drops the selection. Returns whether an item was placed.
	/// </summary>
	public bool TryUseSelectedItemAt(Vector3 position)
	{
		CYEInventoryItemController slot = CurrentSelectedItem;
		if (!CanUseItemAt(slot, position))
		{
			return false;
		}

		CYETileController tile = CYEWorldController.Get().GetTileControllerAt(position);
		string nameID = slot.GetItemType();

		int netID;
		int dummySquadNetId = -1;
		if (CYENetArmyController.Get())
		{
			netID = CYENetArmyController.Get().GetNextItemNetId(OwnerPlayer);
			if (slot.ItemPrefab.GetComponent<CYEDummyItemController>())
			{
				dummySquadNetId = CYENetArmyController.Get().GetNextSquadNetId(OwnerPlayer);
			}
		}
		else
		{
			netID = LocalItemNetIdPool++;
		}

		CYEItem newItem = SpawnItem(slot.ItemPrefab, tile, OwnerPlayer, tile.transform.position, netID, dummySquadNetId);
		if (!newItem)
		{
			return false;
		}

		if (CYENetArmyController.Get())
		{
			CYENetArmyController.Get().UseItem(nameID, tile, OwnerPlayer, tile.transform.position, netID, dummySquadNetId);
		}

		slot.SetCount(slot.AvailableCount - 1);
		ConsumeSavedItem(nameID);

		ClearSelection();
		return true;
	}

	/// <summary>
	/// Spawns an item of this bar by its NameID; the receiving side of an opponent's item use.
	/// </summary>
	public CYEItem UseItem(string nameID, CYETileController tile, CYE_PLAYER player, Vector3 startPos, int netID, int dummySquadNetId)
	{
		GameObject prefab = GetItemPrefab(nameID);
		if (!prefab)
		{
			Debug.LogError("No item prefab for " + nameID);
			return null;
		}

		CYEInventoryItemController slot = GetSlotForItem(nameID);
		if (slot)
		{
			slot.SetCount(slot.AvailableCount - 1);
		}

		return SpawnItem(prefab, tile, player, startPos, netID, dummySquadNetId);
	}

	/// <summary>
	/// Creates the item on the tile, under the own squad standing there when there is one, so the
	/// item goes along with the squad.
	/// </summary>
	public CYEItem SpawnItem(GameObject prefab, CYETileController tile, CYE_PLAYER player, Vector3 startPos, int netID, int dummySquadNetId)
	{
		if (!prefab || !tile)
		{
			return null;
		}

		Vector3 pos = tile.transform.position;
		GameObject itemObject = (GameObject)Instantiate(prefab, pos, Quaternion.identity);

		Transform parent = CYEWorldController.Get().ItemsContainerObject ? CYEWorldController.Get().ItemsContainerObject.transform : null;
		List<CYESquadController> squads = CYEWorldController.Get().GetSquadAt(pos);
		if (squads != null)
		{
			foreach (CYESquadController squad in squads)
			{
				// A squad the item brings along (the dummy's) is not one to go under.
				if (squad && squad.Player == player && !squad.transform.IsChildOf(itemObject.transform))
				{
					parent = squad.transform;
					break;
				}
			}
		}
		itemObject.transform.parent = parent;

		if (CYEMissionController.Get())
		{
			foreach (CYEMissionGoal goal in CYEMissionController.Get().Goals)
			{
				if (goal)
				{
					goal.NotifyItemUsed(player);
				}
			}
		}

		CYEItem item = itemObject.GetComponent<CYEItem>();
		if (item)
		{
			item.OwnerPlayer = player;
			item.NetID = netID;
			item.StartPos = startPos;
			item.DestPos = pos;
		}

		CYEDummyItemController dummy = itemObject.GetComponent<CYEDummyItemController>();
		if (dummy)
		{
			dummy.MySquadNetID = dummySquadNetId;
		}

		return item;
	}

	public CYEInventoryItemController GetSlotForItem(string nameID)
	{
		foreach (CYEInventoryItemController slot in AllInventoryItemControllers)
		{
			if (slot && slot.ItemPrefab && slot.GetItemType() == nameID)
			{
				return slot;
			}
		}
		return null;
	}

	public GameObject GetItemPrefab(string nameID)
	{
		CYEInventoryItemController slot = GetSlotForItem(nameID);
		if (slot)
		{
			return slot.ItemPrefab;
		}
		if (CYEMainSetupPhaseController.Get())
		{
			return CYEMainSetupPhaseController.Get().GetItemPrefab(nameID);
		}
		return null;
	}

	/// <summary>
	/// A used item leaves the campaign's stock; only single player battles spend the saved items.
	/// </summary>
	private void ConsumeSavedItem(string nameID)
	{
		if (CYEWorldController.Get().IsMultiplayer() || CYEGameStateController.IsLocalMultiplayer() || CYEGameStateController.Get().CurrentCampaign == null)
		{
			return;
		}

		foreach (CYEMyItemState state in CYEGameStateController.Get().CurrentCampaign.MyItems)
		{
			if (state.NameID == nameID && state.Quantity > 0)
			{
				state.Quantity--;
				CYEGameStateController.Get().NotifySaveState(1f);
				break;
			}
		}
	}
}
