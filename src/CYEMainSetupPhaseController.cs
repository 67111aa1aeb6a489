using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The setup phase before a battle: each human player in turn fills the item bar, then presses
/// ready. Time stays stopped until the last ready; online the game starts once the opponent has
/// reported ready too.
/// </summary>
public class CYEMainSetupPhaseController : MonoBehaviour
{
	public static bool CanFindInstance = true;
	private static CYEMainSetupPhaseController m_Instance = null;

	public static CYEMainSetupPhaseController Get()
	{
		// Same lookup rule as CYEWorldController.Get: a failed search is not repeated until
		// ResetInstance or Awake.
		if (CanFindInstance && m_Instance == null)
		{
			m_Instance = (CYEMainSetupPhaseController)FindObjectOfType(typeof(CYEMainSetupPhaseController));

			if (!m_Instance)
			{
				CanFindInstance = false;
			}
		}

		return m_Instance;
	}

	public static void ResetInstance()
	{
		m_Instance = null;
		CanFindInstance = true;
	}

	/// <summary>
	/// The panel shown while the setup runs; taken from the in-game UI when left empty.
	/// </summary>
	public GameObject SetupPhasePanel;

	/// <summary>
	/// Lists the player's items to put into the selected bar slot. Its entries are inventory slots
	/// that are not children of a bar.
	/// </summary>
	public GameObject ChoiceBox;

	/// <summary>
	/// Every item a battle can offer; the saved stock says how many of each a player has.
	/// </summary>
	public List<CYEAvailableItemInfoData> AvailableItems = new List<CYEAvailableItemInfoData>();

	[HideInInspector]
	public CYE_PLAYER CurrentPlayer = CYE_PLAYER.PLAYER1;

	[HideInInspector]
	public bool IsGameStarted = false;

	/// <summary>
	/// Set by the last ready; offline the game starts once the prepare splash that follows is gone.
	/// </summary>
	[HideInInspector]
	public bool WasReadyAndStart = false;

	/// <summary>
	/// Online: this side is ready and the opponent is not yet.
	/// </summary>
	[HideInInspector]
	public bool WaitForOpponent = false;

	[HideInInspector]
	public int TotalItemsCountForPlayer1 = 0;
	[HideInInspector]
	public int TotalItemsCountForPlayer2 = 0;

	/// <summary>
	/// The bar slot whose item is being chosen in the choice box.
	/// </summary>
	[HideInInspector]
	public CYESetupPhaseButtonsController CurrentSelectedSlot;

	private bool OpponentIsReady = false;
	private bool WasSetupFinished = false;
	private bool WasIni = false;

	private List<CYEItemInfoData> ItemsForPlayer1 = new List<CYEItemInfoData>();
	private List<CYEItemInfoData> ItemsForPlayer2 = new List<CYEItemInfoData>();

	void Awake()
	{
		m_Instance = this;
		CanFindInstance = true;

		if (!SetupPhasePanel && CYEIngameUI.Get())
		{
			SetupPhasePanel = CYEIngameUI.Get().SetupPhasePanel;
		}

		if (ChoiceBox && ChoiceBox.GetActive())
		{
			ChoiceBox.SetActive(false);
		}
	}

	void OnDestroy()
	{
		CanFindInstance = true;
		if (m_Instance == this)
		{
			m_Instance = null;
		}
	}

	/// <summary>
	/// Runs on the first Update, once every Start has run, so the armies (and online the leading
	/// player) are known.
	/// </summary>
	private void Ini()
	{
		WasIni = true;
		CurrentPlayer = CYEWorldController.Get().IsLocalMultiplayer() ? CYE_PLAYER.PLAYER1 : CYEWorldController.Get().GetLeadingPlayer();

		IniItems();

		// In local versus the first turn is announced like the second one.
		if (CYEWorldController.Get().IsLocalMultiplayer() && CYEIngameUI.Get())
		{
			CYEIngameUI.Get().ShowPrepareSlpash(CYE_PLAYER.PLAYER1);
		}
	}

	void Update()
	{
		if (!CYEWorldController.Get())
		{
			return;
		}

		if (!WasIni)
		{
			Ini();
		}

		if (!IsGameStarted)
		{
			SetModeForAll(CYEINPUTMODE.SETUPPHASE);

			if (CYENetArmyController.Get() == null)
			{
				if (!WasReadyAndStart)
				{
					// Nothing moves while the players set up.
					Time.timeScale = 0;
				}
				else if (Time.timeScale > 0 && (!CYEIngameUI.Get() || (!CYEIngameUI.Get().IsPrepareSplashPanelActive() && CYEIngameUI.Get().PrepareSplashTimer <= 0)))
				{
					// Hiding the splash after the last ready gave time back: the battle begins.
					IsGameStarted = true;
				}
			}
		}

		if (IsGameStarted && !WaitForOpponent)
		{
			if (!WasSetupFinished)
			{
				WasSetupFinished = true;
				ClearCurrentSelection();
				SetModeForAll(CYEINPUTMODE.GAME);
			}

			// The in-game UI shows the panel again whenever a prepare splash hides.
			if (SetupPhasePanel && SetupPhasePanel.GetActive())
			{
				SetupPhasePanel.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Moves every input controller from game or item mode into the given mode.
	/// </summary>
	private void SetModeForAll(CYEINPUTMODE mode)
	{
		// A pad controller's own OnEnable hides the one that lists it, so the human armies' input
		// controllers are taken too.
		List<CYEInputController> controllers = new List<CYEInputController>(CYEWorldController.Get().AllInputControllers);
		foreach (CYE_PLAYER player in new CYE_PLAYER[] { CYE_PLAYER.PLAYER1, CYE_PLAYER.PLAYER2 })
		{
			CYEHumanArmyController army = CYEWorldController.Get().GetHumanArmyController(player);
			if (army && army.InputController && !controllers.Contains(army.InputController))
			{
				controllers.Add(army.InputController);
			}
		}

		foreach (CYEInputController controller in controllers)
		{
			if (!controller)
			{
				continue;
			}

			CYEINPUTMODE current = controller.GetCurrentMode();
			if (current != mode && (current == CYEINPUTMODE.GAME || current == CYEINPUTMODE.ITEMS || current == CYEINPUTMODE.SETUPPHASE))
			{
				controller.EnterMode(mode);
			}
		}
	}

	public void OnReadyButtonClick()
	{
		ReadyAndStart(false);
	}

	/// <summary>
	/// Ends the current player's setup. In local versus the turn first passes to PLAYER2. A ready
	/// from the pad also drops the pad's UI selection, so the same press does not click on.
	/// </summary>
	public void ReadyAndStart(bool fromPad)
	{
		if (WasReadyAndStart || IsGameStarted)
		{
			return;
		}

		if (fromPad && UnityEngine.EventSystems.EventSystem.current)
		{
			UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
		}

		ClearCurrentSelection();
		SaveChosenItems(CurrentPlayer);

		if (CYEWorldController.Get() && CYEWorldController.Get().IsLocalMultiplayer() && CurrentPlayer == CYE_PLAYER.PLAYER1)
		{
			CurrentPlayer = CYE_PLAYER.PLAYER2;
			if (CYEIngameUI.Get())
			{
				CYEIngameUI.Get().ShowPrepareSlpash(CYE_PLAYER.PLAYER2);
			}
			return;
		}

		WasReadyAndStart = true;

		if (CYENetArmyController.Get() != null)
		{
			IsGameStarted = true;
			WaitForOpponent = !OpponentIsReady;
			CYENetArmyController.Get().OnSetupPhaseOpponentIsReady();
			if (CYEIngameUI.Get())
			{
				CYEIngameUI.Get().ShowPrepareSlpash(CurrentPlayer);
			}
		}
		else if (CYEIngameUI.Get() && CYEIngameUI.Get().DefaultPrepareSplashTimer > 0)
		{
			CYEIngameUI.Get().ShowPrepareSlpash(CYE_PLAYER.NONE);
		}
		else
		{
			// No splash to wait for: time comes back at once.
			Time.timeScale = CYEMainConfig.Get().GameplaySettings.GameSpeed;
		}
	}

	/// <summary>
	/// The opponent's ready, received online.
	/// </summary>
	public void OnSetupPhaseOpponentIsReady()
	{
		OpponentIsReady = true;

		if (IsGameStarted && WaitForOpponent)
		{
			WaitForOpponent = false;
			if (CYEIngameUI.Get())
			{
				CYEIngameUI.Get().TryHidePrepareSlpash();
			}
		}
	}

	public void ClearCurrentSelection()
	{
		CurrentSelectedSlot = null;

		if (ChoiceBox && ChoiceBox.GetActive())
		{
			ChoiceBox.SetActive(false);
		}
	}

	public int GetTotalItemsCount(CYE_PLAYER player)
	{
		return player == CYE_PLAYER.PLAYER2 ? TotalItemsCountForPlayer2 : TotalItemsCountForPlayer1;
	}

	/// <summary>
	/// A click on a bar slot opens the choice box for it (again closes it); a click on an entry of
	/// the choice box puts that item into the selected slot.
	/// </summary>
	public void OnUISlotClick(CYESetupPhaseButtonsController button)
	{
		if (!button || IsGameStarted || WasReadyAndStart)
		{
			return;
		}

		CYEInventoryItemController slot = button.GetComponent<CYEInventoryItemController>();
		if (!slot || !slot.MyItemsController || slot.MyItemsController.OwnerPlayer != CurrentPlayer)
		{
			return;
		}

		bool isBarSlot = slot.transform.parent && slot.transform.parent.GetComponent<CYEItemsController>();
		if (isBarSlot)
		{
			// With no more items than slots, everything is in the bar already.
			if (GetTotalItemsCount(CurrentPlayer) <= slot.MyItemsController.MaxItemsInBar)
			{
				return;
			}

			if (CurrentSelectedSlot == button)
			{
				ClearCurrentSelection();
				return;
			}

			// Opened before it is filled: an entry's first Awake resets its slot.
			CurrentSelectedSlot = button;
			if (ChoiceBox && !ChoiceBox.GetActive())
			{
				ChoiceBox.SetActive(true);
			}
			FillChoiceBox(slot.MyItemsController);
		}
		else if (CurrentSelectedSlot)
		{
			ChooseItem(slot);
		}
	}

	/// <summary>
	/// Puts the choice box entry's item into the selected bar slot. When the item already sits in
	/// another slot of the bar, the two slots trade their items; choosing the item the slot holds
	/// empties the slot.
	/// </summary>
	private void ChooseItem(CYEInventoryItemController entry)
	{
		CYEInventoryItemController target = CurrentSelectedSlot.GetComponent<CYEInventoryItemController>();
		if (!target || !target.MyItemsController)
		{
			ClearCurrentSelection();
			return;
		}

		CYEInventoryItemController other = target.MyItemsController.GetSlotForItem(entry.GetItemType());
		if (other != target)
		{
			if (other)
			{
				// Ini keeps the old prefab when given none, so an empty target empties the other
				// slot by hand.
				GameObject oldPrefab = target.ItemPrefab;
				other.Ini(oldPrefab, null, oldPrefab ? target.AvailableCount : 0);
				if (!oldPrefab)
				{
					other.ItemPrefab = null;
					other.SetItemSprite(null);
					other.SetName(string.Empty);
				}
			}
			target.Ini(entry.ItemPrefab, null, entry.AvailableCount);
		}
		else
		{
			target.Ini(null, null, 0);
			target.ItemPrefab = null;
			target.SetItemSprite(null);
			target.SetName(string.Empty);
		}

		ClearCurrentSelection();
	}

	/// <summary>
	/// Shows one choice box entry per item of the player; entries left over are hidden.
	/// </summary>
	private void FillChoiceBox(CYEItemsController bar)
	{
		if (!ChoiceBox)
		{
			return;
		}

		List<CYEItemInfoData> items = GetItemsForPlayer(bar.OwnerPlayer);
		int index = 0;
		foreach (CYEInventoryItemController entry in ChoiceBox.GetComponentsInChildren<CYEInventoryItemController>(true))
		{
			if (entry.transform.parent && entry.transform.parent.GetComponent<CYEItemsController>())
			{
				continue;
			}

			if (index < items.Count)
			{
				entry.gameObject.SetActive(true);
				entry.SetItemsController(bar);
				entry.Ini(items[index].ItemPrefab, null, GetQuantityForBattle(items[index]));
			}
			else
			{
				entry.gameObject.SetActive(false);
			}
			index++;
		}
	}

	/// <summary>
	/// A click on a setup slot on the board during the setup phase: one of the selected bar slot's
	/// item is laid there, by the same placing rules and with the same cost as in the battle.
	/// </summary>
	public void OnSetupSlotClick(CYESetupSlotController slot)
	{
		if (!slot || !slot.MyTile || IsGameStarted || WasReadyAndStart || !CurrentSelectedSlot)
		{
			return;
		}

		CYEInventoryItemController selected = CurrentSelectedSlot.GetComponent<CYEInventoryItemController>();
		if (selected && selected.MyItemsController && selected.MyItemsController.OwnerPlayer == CurrentPlayer)
		{
			CYEItemsController bar = selected.MyItemsController;
			bar.CurrentSelectedItem = selected;
			if (!bar.TryUseSelectedItemAt(slot.MyTile.transform.position))
			{
				bar.ClearSelection();
			}
		}

		ClearCurrentSelection();
	}

	public GameObject GetItemPrefab(string nameID)
	{
		foreach (CYEAvailableItemInfoData info in AvailableItems)
		{
			if (info != null && info.ItemPrefab && info.ItemPrefab.GetComponent<CYEItem>() && info.ItemPrefab.GetComponent<CYEItem>().NameID == nameID)
			{
				return info.ItemPrefab;
			}
		}
		return null;
	}

	private List<CYEItemInfoData> GetItemsForPlayer(CYE_PLAYER player)
	{
		return player == CYE_PLAYER.PLAYER2 ? ItemsForPlayer2 : ItemsForPlayer1;
	}

	/// <summary>
	/// How many of the item the bar gets for this battle: the stock, capped by the item's per
	/// battle limit.
	/// </summary>
	private int GetQuantityForBattle(CYEItemInfoData info)
	{
		int quantity = info.State != null ? info.State.Quantity : 0;
		CYEItem item = info.ItemPrefab.GetComponent<CYEItem>();
		return Mathf.Min(quantity, item.MaxQuantityToUsePerBattle);
	}

	/// <summary>
	/// Collects each human player's items and fills the bars, last battle's choice first.
	/// </summary>
	private void IniItems()
	{
		ItemsForPlayer1 = CollectItems(CYE_PLAYER.PLAYER1);
		ItemsForPlayer2 = CollectItems(CYE_PLAYER.PLAYER2);
		TotalItemsCountForPlayer1 = ItemsForPlayer1.Count;
		TotalItemsCountForPlayer2 = ItemsForPlayer2.Count;

		if (!CYEIngameUI.Get())
		{
			return;
		}

		FillBar(CYEIngameUI.Get().ItemsControllerForPlayer1, ItemsForPlayer1, CYEGameStateController.Get().GameState.LastChoosedItems);
		FillBar(CYEIngameUI.Get().ItemsControllerForPlayer2, ItemsForPlayer2, CYEGameStateController.Get().GameState.LastChoosedItemsBySecondPlayer);
	}

	/// <summary>
	/// Single player spends the campaign's saved stock; in a versus game every item is there up to
	/// its MaxQuantity. Only human players (and the local player online) get items.
	/// </summary>
	private List<CYEItemInfoData> CollectItems(CYE_PLAYER player)
	{
		List<CYEItemInfoData> result = new List<CYEItemInfoData>();
		CYEWorldController world = CYEWorldController.Get();
		if (!world || !(world.IsHumanPlayer(player) || (CYENetArmyController.Get() && player == world.GetLeadingPlayer())))
		{
			return result;
		}

		bool fromSave = !world.IsMultiplayer() && !CYEGameStateController.IsLocalMultiplayer();

		foreach (CYEAvailableItemInfoData available in AvailableItems)
		{
			if (available == null || !available.ItemPrefab || !available.ItemPrefab.GetComponent<CYEItem>())
			{
				continue;
			}

			string nameID = available.ItemPrefab.GetComponent<CYEItem>().NameID;
			int quantity = available.MaxQuantity;
			CYEMyItemState savedState = null;

			if (fromSave)
			{
				quantity = 0;
				if (CYEGameStateController.Get().CurrentCampaign != null)
				{
					foreach (CYEMyItemState state in CYEGameStateController.Get().CurrentCampaign.MyItems)
					{
						if (state != null && state.NameID == nameID)
						{
							savedState = state;
							quantity = state.Quantity;
							break;
						}
					}
				}
			}

			available.BeginQuantity = Mathf.Min(quantity, available.MaxQuantity);
			if (available.BeginQuantity <= 0)
			{
				continue;
			}

			CYEItemInfoData info = new CYEItemInfoData();
			info.ItemPrefab = available.ItemPrefab;
			info.NameID = nameID;
			info.IsItemFromSave = savedState != null;
			info.State = new CYEMyItemState();
			info.State.NameID = nameID;
			info.State.Quantity = available.BeginQuantity;
			result.Add(info);
		}

		return result;
	}

	private void FillBar(CYEItemsController bar, List<CYEItemInfoData> items, List<string> lastChosen)
	{
		if (!bar || bar.AllInventoryItemControllers == null)
		{
			return;
		}

		List<CYEItemInfoData> ordered = new List<CYEItemInfoData>();
		if (lastChosen != null)
		{
			foreach (string nameID in lastChosen)
			{
				foreach (CYEItemInfoData info in items)
				{
					if (info.NameID == nameID && !ordered.Contains(info))
					{
						ordered.Add(info);
					}
				}
			}
		}
		foreach (CYEItemInfoData info in items)
		{
			if (!ordered.Contains(info))
			{
				ordered.Add(info);
			}
		}

		int slotsCount = Mathf.Min(bar.AllInventoryItemControllers.Length, bar.MaxItemsInBar);
		for (int i = 0; i < bar.AllInventoryItemControllers.Length; i++)
		{
			CYEInventoryItemController slot = bar.AllInventoryItemControllers[i];
			if (!slot)
			{
				continue;
			}

			if (i < slotsCount && i < ordered.Count)
			{
				slot.Ini(ordered[i].ItemPrefab, null, GetQuantityForBattle(ordered[i]));
			}
			else
			{
				slot.Ini(null, null, 0);
			}
		}
	}

	/// <summary>
	/// Remembers the bar's items, so the next setup of this player starts with them.
	/// </summary>
	private void SaveChosenItems(CYE_PLAYER player)
	{
		if (!CYEIngameUI.Get())
		{
			return;
		}

		CYEItemsController bar = CYEIngameUI.Get().GetItemsControllerForPlayer(player);
		if (!bar || bar.AllInventoryItemControllers == null)
		{
			return;
		}

		List<string> chosen = player == CYE_PLAYER.PLAYER2 ? CYEGameStateController.Get().GameState.LastChoosedItemsBySecondPlayer : CYEGameStateController.Get().GameState.LastChoosedItems;
		if (chosen == null)
		{
			return;
		}

		chosen.Clear();
		foreach (CYEInventoryItemController slot in bar.AllInventoryItemControllers)
		{
			if (slot && slot.GetItemType() != string.Empty)
			{
				chosen.Add(slot.GetItemType());
			}
		}
	}
}
