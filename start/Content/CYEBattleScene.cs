using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A small battle: a 4x3 grid (PLAYER1 holds the left column, PLAYER2 the right one), two squads
/// a side, a neutral building and a food resource in the middle, the mission goals, the setup
/// phase with the six items (a setup slot on the board, a choice box), and the battle UI.
/// </summary>
public static class CYEBattleScene
{
	public enum Kind { Campaign, Local, Online }

	public const string Player1SquadType = "Barbarian";
	public const string Player2SquadType = "Generia";

	public static void Build(string sceneName, Kind kind, int variant)
	{
		CYEContentKit.CameraAndEvents(new Vector3(1.5f, 1f, 0), 3f);

		CYEWorldController world = CYEContentKit.World("World");
		CYEHumanArmyController human = world.gameObject.AddComponent<CYEHumanArmyController>();
		human.Player = CYE_PLAYER.PLAYER1;
		if (kind == Kind.Campaign)
		{
			// The campaign's enemy is the scene's own; skirmish opponents come from the config.
			world.gameObject.AddComponent<CYEAIArmyController>().Player = CYE_PLAYER.PLAYER2;
		}
		else if (kind == Kind.Online)
		{
			world.gameObject.AddComponent<CYENetArmyController>().Player = CYE_PLAYER.PLAYER2;
		}

		CYETileController[,] tiles = CYEContentKit.Tiles(CYEContentKit.Child(world, "Tiles"), Vector3.zero, 4, 3,
			(x, y) => x == 0 ? CYE_PLAYER.PLAYER1 : x == 3 ? CYE_PLAYER.PLAYER2 : CYE_PLAYER.NONE);
		Transform squads = CYEContentKit.Child(world, "Squads");
		CYEContentKit.Squad(squads, tiles[0, 0], CYE_PLAYER.PLAYER1, Player1SquadType, 6);
		CYEContentKit.Squad(squads, tiles[0, 2], CYE_PLAYER.PLAYER1, Player1SquadType, 4);
		CYEContentKit.Squad(squads, tiles[3, 0], CYE_PLAYER.PLAYER2, Player2SquadType, 3 + variant);
		CYEContentKit.Squad(squads, tiles[3, 2], CYE_PLAYER.PLAYER2, Player2SquadType, 3 + variant);
		CYEContentKit.Building(CYEContentKit.Child(world, "Buildings"), tiles[1, 1], CYE_PLAYER.NONE, "hut");
		CYEContentKit.Building(CYEContentKit.Child(world, "Buildings"), tiles[3, 1], CYE_PLAYER.PLAYER2, "barracks");
		CYEContentKit.Resource(CYEContentKit.Child(world, "Resources"), tiles[2, 1], "Food");

		// The battle's own description (the world controller looks it up), named like the scene.
		CYEStartContent.Battle(sceneName, null, true);

		Goals(variant, tiles[1, 1]);

		CYEMainSetupPhaseController setup = CYEContentKit.Obj("SetupPhaseController", null, typeof(CYEMainSetupPhaseController)).GetComponent<CYEMainSetupPhaseController>();
		setup.AvailableItems.Add(Item("booze_item", typeof(CYEBoozeItemController)));
		setup.AvailableItems.Add(Item("tent_item", typeof(CYETentItemController)));
		CYEAvailableItemInfoData dummy = Item("dummy_item", typeof(CYEDummyItemController));
		setup.AvailableItems.Add(dummy);
		setup.AvailableItems.Add(Item("smokescreen_item", typeof(CYESmokescreenItemController)));
		setup.AvailableItems.Add(Item("landmine_item", typeof(CYELandmineItemController)));
		setup.AvailableItems.Add(Item("portal_item", typeof(CYEPortalItemController)));
		// The dummy's own squad is a part of its prefab.
		CYESquadController dummySquad = CYEContentKit.Squad(dummy.ItemPrefab.transform, tiles[0, 0], CYE_PLAYER.PLAYER1, "Dummy", 5);
		dummySquad.name = "DummySquad";
		dummySquad.transform.localPosition = Vector3.zero;
		EngineHost.MakeAsset(dummySquad.gameObject);
		dummySquad.transform.SetParent(dummy.ItemPrefab.transform, false);
		CYEContentKit.Obj("SetupSlot", world.transform, typeof(CYESetupSlotController)).transform.position = tiles[0, 1].transform.position;
		CYEContentKit.Obj("PoolManager", null, typeof(CYEPoolManager));

		CYEIngameUI ui = IngameUI(setup);
		CYEContentKit.DialogueUI(ui.DialoguePanel);
	}

	/// <summary>
	/// Crush the enemy (main goal) with a respect reward; from the second battle on, taking the
	/// middle building as an additional goal.
	/// </summary>
	static void Goals(int variant, CYETileController buildingTile)
	{
		GameObject go = CYEContentKit.Obj("MissionController", null, typeof(CYEMissionController));
		CYECrushYourEnemiesGoal crush = go.AddComponent<CYECrushYourEnemiesGoal>();
		crush.NameID = "crush";
		crush.Name = "Crush your enemies";
		crush.Description = "Defeat every enemy squad.";
		crush.IsMainGoal = true;
		crush.Rewards.Add(new CYEGoalReward { Name = "Respect", Quantity = 2 });
		go.GetComponent<CYEMissionController>().DefaultMainGoal = crush;
		if (variant > 0)
		{
			CYECaptureBuildingGoal capture = go.AddComponent<CYECaptureBuildingGoal>();
			capture.NameID = "capture";
			capture.Name = "Take the hut";
			capture.Description = "Capture the building in the middle.";
			capture.SortID = 1;
			capture.AllBuildingTileObjects.Add(buildingTile);
			capture.Rewards.Add(new CYEGoalReward { Name = "Respect", Quantity = 1 });
		}
	}

	/// <summary>
	/// An item prefab for the setup phase (an asset: the item and its helper), named by its term.
	/// </summary>
	static CYEAvailableItemInfoData Item(string nameID, System.Type helper)
	{
		GameObject go = CYEContentKit.Obj("Items/" + nameID, null, typeof(CYEItem), helper);
		CYEContentKit.Look(go, nameID);
		CYEItem item = go.GetComponent<CYEItem>();
		item.NameID = nameID;
		item.ItemSprite = item.ItemBigSprite = CYEContentKit.Art("icon_" + nameID);
		EngineHost.MakeAsset(go);
		CYEAvailableItemInfoData data = new CYEAvailableItemInfoData();
		data.ItemPrefab = go;
		data.MaxQuantity = 3;
		return data;
	}

	/// <summary>
	/// The battle UI: its panels and texts (named like its fields), the named children its Start
	/// and the mission controller look up, the item bars, and the buttons wired to its handlers.
	/// </summary>
	static CYEIngameUI IngameUI(CYEMainSetupPhaseController setup)
	{
		GameObject root = CYEContentKit.Canvas("IngameUI", typeof(CYEIngameUI), typeof(CYEForGamePadObjectsActivator));
		CYEIngameUI ui = root.GetComponent<CYEIngameUI>();

		ui.ItemsControllerForPlayer1 = ItemBar("ItemsPlayer1", root.transform, CYE_PLAYER.PLAYER1, false);
		ui.ItemsControllerForPlayer2 = ItemBar("ItemsPlayer2", root.transform, CYE_PLAYER.PLAYER2, true);
		ui.RespectObjectPrefab = RespectPrefab();

		Dictionary<string, string> prefixes = new Dictionary<string, string>
		{
			{ "SS_", "SuccessSplash" }, { "FS_", "FailureSplash" }, { "PP_", "PausePanel" },
			{ "PrepareSplash", "PrepareSplash" }, { "MultiPanel", "MultiPanel" }, { "PlayerDesc", "MultiPanel" }
		};
		CYEContentKit.FillUI(ui, root.transform, prefixes);
		ui.HeadAnimators = new Animator[0];
		foreach (string box in new[] { "checkbox_none", "checkbox_yes", "checkbox_no" })
		{
			ui.CheckboxSprites.Add(CYEContentKit.Art(box));
		}

		// Pause panels: the goal rows, and per variant (pause, after a goal, won, lost) the buttons.
		ui.SimplePanelInPausePanel.transform.SetParent(ui.PausePanel.transform, false);
		GoalRows(ui.SimplePanelInPausePanel.transform);
		UnityEngine.Events.UnityAction resume = () => { ui.SetPausePanelActive(false); ui.OnIngameMenuHide(); ui.SetGamePanelActive(true); };
		CYEContentKit.Button("BackToBattleButton", ui.SimplePanelInPausePanel.transform, "Back to battle", resume);
		foreach (GameObject variant in new[] { ui.PP_PauseOnly, ui.PP_PauseAfterGoalWonOnly, ui.PP_WinOnly, ui.PP_LoseOnly })
		{
			GameObject tryAgain = CYEContentKit.Button("TryAgainButton", variant.transform, "Try again", ui.OnTryAgainFromIngameMenu).gameObject;
			CYEContentKit.Button("CampaignMapButton", variant.transform, "Campaign map", () => ui.OnContinue(CYEStartContent.CampaignMapScene));
			if (variant == ui.PP_PauseOnly)
			{
				Object.DestroyImmediate(ui.TryAgainButton);
				ui.TryAgainButton = tryAgain;
			}
		}
		CYEContentKit.Button("BackToBattleButton", ui.PauseSkirmishPanel.transform, "Back to battle", resume);
		CYEContentKit.Button("TryAgainButton", ui.PauseSkirmishPanel.transform, "Try again", ui.OnTryAgainFromIngameMenu);
		CYEContentKit.Button("MainMenuButton", ui.PauseSkirmishPanel.transform, "Main menu", ui.OnMainMenu);

		GameObject goals = ui.MissionGoalsPanel;
		CYEContentKit.Panel("SimplePanel", goals.transform);
		CYEContentKit.Label("Goal", CYEContentKit.Panel("GoalCompletedPanel", goals.transform).transform, string.Empty);
		GameObject summary = CYEContentKit.Panel("SummaryPanel", goals.transform);
		CYEContentKit.Label("Summary", summary.transform, string.Empty);
		CYEContentKit.Label("Header", summary.transform, string.Empty);
		GoalRows(summary.transform);
		CYEContentKit.Panel("SummaryObjects", summary.transform);
		CYEContentKit.Panel("VictoryObjects", summary.transform);
		CYEContentKit.Panel("FailObjects", summary.transform);

		CYEContentKit.Label("TimeText", CYEContentKit.Panel("Panel", ui.TimerPanelObject.transform).transform, string.Empty);

		foreach (string challenge in new[] { "Challenge1", "Challenge2", "Challenge3" })
		{
			Transform c = CYEContentKit.Panel(challenge, ui.ChallengesBar.transform).transform;
			foreach (string image in new[] { "Challenge_icon", "Challenge_yes", "Challenge_no", "Challenge_none" })
			{
				CYEContentKit.Obj(image, c, typeof(RectTransform), typeof(Image));
			}
			CYEContentKit.Label("Challenge_text", c, string.Empty);
			Transform banner = CYEContentKit.Panel("Challenge_banner", c).transform;
			CYEContentKit.Label("Positive", banner, string.Empty);
			CYEContentKit.Label("Negative", banner, string.Empty);
		}

		// Game panel: the top bar with the pause, exit and speed buttons.
		foreach (GameObject part in new[] { ui.TopBar, ui.InGameElements, ui.ChallengesBar, ui.PauseButton, ui.ExitButton, ui.FasterButton, ui.LeftResourcesSlots, ui.RightResourcesSlots, ui.VS_Text.gameObject })
		{
			part.transform.SetParent(ui.GamePanel.transform, false);
		}
		CYEContentKit.Wire(ui, "PauseButton", ui.OnPauseButtonClick);
		CYEContentKit.Wire(ui, "ExitButton", ui.OnExitButtonClick);

		// Result splashes.
		CYEContentKit.Button("YeahButton", ui.SS_ButtonsForSingleFinal.transform, "Yeah", () => ui.OnContinue(CYEStartContent.CampaignMapScene));
		CYEContentKit.Button("NextButton", ui.SS_ButtonsForSingleOneGoal.transform, "Continue", ui.OnCloseSplashButtonClick);
		CYEContentKit.Button("DamnButton", ui.FS_ButtonsForSingle.transform, "Damn", ui.OnTryAgain);
		CYEContentKit.Button("MainMenuButton", ui.SS_ButtonsForMulti.transform, "Main menu", ui.OnMainMenu);
		CYEContentKit.Button("MainMenuButton", ui.FS_ButtonsForMulti.transform, "Main menu", ui.OnMainMenu);
		foreach (string f in new[] { "SS_RequestRematchSameLocationButton", "FS_RequestRematchSameLocationButton" })
		{
			CYEContentKit.Wire(ui, f, ui.OnRequestRematchSameLocationButtonClick);
		}
		foreach (string f in new[] { "SS_RequestRematchAnyLocationButton", "FS_RequestRematchAnyLocationButton" })
		{
			CYEContentKit.Wire(ui, f, ui.OnRequestRematchAnyLocationButtonClick);
		}
		foreach (string f in new[] { "SS_AcceptRematchSameLocationButton", "FS_AcceptRematchSameLocationButton", "SS_AcceptRematchAnyLocationButton", "FS_AcceptRematchAnyLocationButton" })
		{
			CYEContentKit.Wire(ui, f, ui.OnAcceptRematch);
		}
		CYEContentKit.Wire(ui, "PrepareSplashButton", ui.OnPrepareSlpashClick);
		CYEContentKit.Wire(ui, "FasterButton", ui.FasterButtonOnClick);
		CYEContentKit.Button("GoalsButton", ui.GamePanel.transform, "Goals", ui.ShowMissionSummary);
		CYEContentKit.Button("CloseGoalsButton", ui.MissionGoalsPanel.transform, "OK", ui.HideMissionSummary);
		CYEContentKit.Button("CloseButton", ui.MultiPanel.transform, "OK", ui.OnMultiPanelClose);

		// Setup phase: ready, and the choice box of the items to put into a bar slot.
		// Laid out (x, y from the parent's centre) so that pad navigation finds its way.
		((RectTransform)CYEContentKit.Button("ReadyButton", ui.SetupPhasePanel.transform, "Ready", setup.OnReadyButtonClick).transform).anchoredPosition = new Vector2(0, -300);
		setup.SetupPhasePanel = ui.SetupPhasePanel;
		setup.ChoiceBox = CYEContentKit.Panel("ChoiceBox", ui.SetupPhasePanel.transform);
		for (int i = 0; i < 6; i++)
		{
			ItemSlot("ChoiceItem" + i, setup.ChoiceBox.transform, new Vector2(100 * i - 250, -150));
		}

		// Closed until the battle shows them.
		foreach (GameObject closed in new[] { ui.PausePanel, ui.PauseSkirmishPanel, ui.SuccessSplash, ui.FailureSplash, ui.PrepareSplash, ui.MissionGoalsPanel, ui.MultiPanel, ui.DialoguePanel, ui.SelectionRectangle, ui.P1PadCursor, ui.P2PadCursor })
		{
			closed.SetActive(false);
		}
		return ui;
	}

	static void GoalRows(Transform parent)
	{
		string[] rows = { "MainGoal", "AdditionalGoal", "AdditionalGoal" };
		for (int i = 0; i < rows.Length; i++)
		{
			string n = i == 0 ? string.Empty : i.ToString();
			Text row = CYEContentKit.Label(rows[i] + "Text" + n, parent, string.Empty);
			CYEContentKit.Label(rows[i] + "DescText" + n, row.transform, string.Empty);
			CYEContentKit.Obj(rows[i] + "Checkbox" + n, row.transform, typeof(RectTransform), typeof(Image));
		}
	}

	static CYEItemsController ItemBar(string name, Transform parent, CYE_PLAYER owner, bool right)
	{
		GameObject bar = CYEContentKit.Obj(name, parent, typeof(RectTransform), typeof(CYEItemsController));
		CYEItemsController items = bar.GetComponent<CYEItemsController>();
		items.OwnerPlayer = owner;
		items.OnRightSide = right;
		((RectTransform)bar.transform).anchoredPosition = new Vector2(right ? 400 : -400, -300);
		for (int i = 0; i < items.MaxItemsInBar; i++)
		{
			ItemSlot("ItemSlot" + i, bar.transform, new Vector2(80 * i - 80, 0));
		}
		return items;
	}

	static void ItemSlot(string name, Transform parent, Vector2 position)
	{
		GameObject slot = CYEContentKit.Obj(name, parent, typeof(RectTransform), typeof(Image), typeof(Button), typeof(CYEInventoryItemController), typeof(CYESetupPhaseButtonsController));
		((RectTransform)slot.transform).anchoredPosition = position;
		((RectTransform)slot.transform).sizeDelta = new Vector2(60, 60);
		CYEInventoryItemController inv = slot.GetComponent<CYEInventoryItemController>();
		slot.GetComponent<Button>().onClick.AddListener(inv.OnClick);
		foreach (string text in new[] { "ItemName", "ItemCount", "ItemAllCount" })
		{
			CYEContentKit.Label(text, slot.transform, string.Empty);
		}
		inv.ItemImageElement = CYEContentKit.Obj("ItemImage", slot.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
		inv.UISlotCircle = CYEContentKit.Panel("SlotCircle", slot.transform);
		inv.PadButtonImageContainer = CYEContentKit.Panel("PadButton", slot.transform, false);
		inv.PadButtonImage = CYEContentKit.Obj("PadButtonImage", inv.PadButtonImageContainer.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
	}

	static GameObject RespectPrefab()
	{
		GameObject go = CYEContentKit.Obj("RespectObject", null, typeof(RectTransform));
		((RectTransform)go.transform).sizeDelta = new Vector2(40, 40);
		CYEContentKit.Obj("StickImage", go.transform, typeof(RectTransform), typeof(Image));
		CYEContentKit.Obj("HeadImage", go.transform, typeof(RectTransform), typeof(Image));
		EngineHost.MakeAsset(go);
		return go;
	}
}
