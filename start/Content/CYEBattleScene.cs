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
		// Its squad on the top right shoots at the squads next to it.
		CYEContentKit.Squad(squads, tiles[3, 2], CYE_PLAYER.PLAYER2, Player2SquadType, 3 + variant).gameObject.AddComponent<CYESquadDistantAttacks>().TickCountForDistantAttackCooldown = 4;
		// In the third campaign battle the hut is the player's, to be protected.
		CYEContentKit.Building(CYEContentKit.Child(world, "Buildings"), tiles[1, 1], kind == Kind.Campaign && variant == 2 ? CYE_PLAYER.PLAYER1 : CYE_PLAYER.NONE, "hut");
		CYEContentKit.Building(CYEContentKit.Child(world, "Buildings"), tiles[3, 1], CYE_PLAYER.PLAYER2, "barracks");
		CYEContentKit.Resource(CYEContentKit.Child(world, "Resources"), tiles[2, 1], "Food");

		// The battle's own description (the world controller looks it up), named like the scene.
		CYEStartContent.Battle(sceneName, null, true);

		Goals(kind, variant, tiles[1, 1]);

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
		CYEContentKit.Obj("TileSubsidenceController", null, typeof(CYETileSubsidenceController));

		CYEIngameUI ui = IngameUI(setup);
		CYEContentKit.DialogueUI(ui.DialoguePanel);
		CYEStartUI.LoadingScreen(ui.transform);
	}

	/// <summary>
	/// The mission goals, each with its reward. Skirmish, local versus and duel: crush the enemy
	/// (main goal). The campaign's battles hold every kind
	/// of goal between them: 1) crush; without items; no squad above 8 people and no kills by
	/// Generia. 2) crush; take the hut with Barbarians; take your time, recruit no one, Barbarians
	/// strike last. 3) survive; protect the hut; gather food; fall with honour.
	/// </summary>
	static void Goals(Kind kind, int variant, CYETileController hutTile)
	{
		GameObject go = CYEContentKit.Obj("MissionController", null, typeof(CYEMissionController));
		CYEMissionGoal main;
		if (kind == Kind.Campaign && variant == 2)
		{
			CYETimeSurvivalGoal survive = Goal<CYETimeSurvivalGoal>(go, "survive", 0, "Respect", 2);
			survive.InTime = 120;
			main = survive;
		}
		else
		{
			main = Goal<CYECrushYourEnemiesGoal>(go, "crush", 0, "Respect", 2);
		}
		main.IsMainGoal = true;
		go.GetComponent<CYEMissionController>().DefaultMainGoal = main;

		if (kind != Kind.Campaign)
		{
			return;
		}

		if (variant == 0)
		{
			Goal<CYECrushYourEnemiesGoal>(go, "no_items", 1, "Respect", 1).CanUseItems = false;
			CYECrushYourEnemiesGoal small = Goal<CYECrushYourEnemiesGoal>(go, "small_squads", 2, "Beer", 5);
			small.RequiredMaxPeoplePerSquad = 8;
			small.ProhibitedSquadTypes = Player2SquadType;
		}
		else if (variant == 1)
		{
			CYECaptureBuildingGoal capture = Goal<CYECaptureBuildingGoal>(go, "capture_with_barbarians", 1, "Respect", 1);
			capture.AllBuildingTileObjects.Add(hutTile);
			capture.RequairedSquadTypes = Player1SquadType;
			CYECrushYourEnemiesGoal slow = Goal<CYECrushYourEnemiesGoal>(go, "take_your_time", 2, "Beer", 5);
			slow.TakeYourTime = 30;
			slow.WithoutRecruiting = true;
			slow.RequairedFinalStrikeSquadType = Player1SquadType;
		}
		else
		{
			Goal<CYEProtectTheBuildingGoal>(go, "protect_hut", 1, "Respect", 1).AllBuildingTileObjects.Add(hutTile);
			CYEGatherResourceGoal gather = Goal<CYEGatherResourceGoal>(go, "gather_food", 2, "Beer", 5);
			gather.ResourceType = "Food";
			gather.RequiredTotalExtractedQuantity = 3;
			Goal<CYELetTheEnemiesCrushYouGoal>(go, "fall_with_honour", 3, "Beer", 1);
		}
	}

	/// <summary>
	/// A goal named by localization terms ("Goals/" + nameID, and + "_desc" for its description).
	/// </summary>
	static T Goal<T>(GameObject go, string nameID, int sortID, string reward, float quantity) where T : CYEMissionGoal
	{
		T goal = go.AddComponent<T>();
		goal.NameID = nameID;
		goal.Name = "Goals/" + nameID;
		goal.Description = "Goals/" + nameID + "_desc";
		goal.SortID = sortID;
		goal.Rewards.Add(new CYEGoalReward { Name = reward, Quantity = quantity });
		return goal;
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
		// The pads' cursors show where the pads point; they catch no clicks.
		ui.P1PadCursor.GetComponent<Image>().raycastTarget = false;
		ui.P2PadCursor.GetComponent<Image>().raycastTarget = false;
		ui.BarbarianVoiceSet = new CYEIngameUI.VoiceSet();
		ui.GeneriaVoiceSet = new CYEIngameUI.VoiceSet();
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
		CYEContentKit.Button("YeahButton", ui.SS_ButtonsForSingleFinal.transform, "Yeah", ui.OnCloseSplashButtonClick);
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
		// OK closes the summary too, so that Goals can open it again.
		CYEContentKit.Button("CloseGoalsButton", ui.MissionGoalsPanel.transform, "OK", ui.HideMissionSummary).onClick.AddListener(() => summary.SetActive(false));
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

		// The setup phase lies under the pause panel and the other panels that stop the game.
		ui.SetupPhasePanel.transform.SetSiblingIndex(ui.PausePanel.transform.GetSiblingIndex());
		Layout(ui);

		// Closed until the battle shows them.
		foreach (GameObject closed in new[] { ui.PausePanel, ui.PauseSkirmishPanel, ui.SuccessSplash, ui.FailureSplash, ui.PrepareSplash, ui.MissionGoalsPanel, ui.MultiPanel, ui.DialoguePanel, ui.SelectionRectangle, ui.P1PadCursor, ui.P2PadCursor })
		{
			closed.SetActive(false);
		}
		return ui;
	}

	/// <summary>
	/// Every control at a screen point of its own (x, y from the screen's centre): the top bar
	/// (goals, challenges, timer, exit, faster, pause), the item bars down the sides, ready at the
	/// bottom, and on each panel its buttons in rows near the bottom. Only controls and the
	/// panels that stop the game take the pointer; the rest lets it through to the board.
	/// </summary>
	static void Layout(CYEIngameUI ui)
	{
		GameObject[] modal = { ui.PausePanel, ui.PauseSkirmishPanel, ui.SuccessSplash, ui.FailureSplash, ui.MissionGoalsPanel, ui.MultiPanel, ui.PrepareSplash, ui.DialoguePanel };
		foreach (Graphic g in ui.GetComponentsInChildren<Graphic>(true))
		{
			if (!g.GetComponentInParent<Selectable>() && System.Array.IndexOf(modal, g.gameObject) < 0)
			{
				g.raycastTarget = false;
			}
		}
		foreach (GameObject screen in new[] { ui.GamePanel, ui.InGameElements, ui.SetupPhasePanel, ui.PausePanel, ui.PauseSkirmishPanel, ui.SuccessSplash, ui.FailureSplash, ui.MissionGoalsPanel, ui.MultiPanel, ui.PrepareSplash })
		{
			CYEContentKit.Place(screen, 0, 0, 1280, 720);
		}

		CYEContentKit.Place(ui.TopBar, 0, 320, 1280, 80);
		CYEContentKit.Place(ui.GamePanel.transform.FindChild("GoalsButton"), -560, 320, 140, 50);
		CYEContentKit.Place(ui.ChallengesBar, -290, 320, 400, 60);
		for (int i = 0; i < ui.ChallengesBar.transform.childCount; i++)
		{
			CYEContentKit.Place(ui.ChallengesBar.transform.GetChild(i), -135 + 135 * i, 0, 130, 50);
		}
		CYEContentKit.Place(ui.VS_Text, 0, 320, 80, 40);
		CYEContentKit.Place(ui.TimerPanelObject, 120, 320, 120, 50);
		CYEContentKit.Place(ui.ExitButton, 280, 320, 140, 50);
		CYEContentKit.Place(ui.FasterButton, 430, 320, 140, 50);
		CYEContentKit.Place(ui.PauseButton, 580, 320, 120, 50);
		CYEContentKit.Place(ui.LeftResourcesSlots, -450, 260, 200, 40);
		CYEContentKit.Place(ui.RightResourcesSlots, 450, 260, 200, 40);
		CYEContentKit.Place(ui.NotificationPanel, 0, 200, 600, 50);
		CYEContentKit.Place(ui.SingleNotifyBarObject, 0, 200, 600, 50);

		foreach (CYEItemsController bar in new[] { ui.ItemsControllerForPlayer1, ui.ItemsControllerForPlayer2 })
		{
			CYEContentKit.Place(bar, bar.OnRightSide ? 570 : -570, -20, 110, 380);
			for (int i = 0; i < bar.transform.childCount; i++)
			{
				CYEContentKit.Place(bar.transform.GetChild(i), 0, 130 - 130 * i, 100, 100);
			}
		}
		Row(ui.SetupPhasePanel.transform, -310);

		Row(ui.SimplePanelInPausePanel.transform, -200);
		CYEContentKit.Place(ui.SimplePanelInPausePanel, 0, 0, 1280, 720);
		foreach (GameObject buttons in new[] { ui.PP_PauseOnly, ui.PP_PauseAfterGoalWonOnly, ui.PP_WinOnly, ui.PP_LoseOnly, ui.SS_ButtonsForSingleFinal, ui.SS_ButtonsForSingleOneGoal, ui.SS_ButtonsForMulti, ui.FS_ButtonsForSingle, ui.FS_ButtonsForMulti })
		{
			CYEContentKit.Place(buttons, 0, 0, 1280, 720);
			Row(buttons.transform, -280);
		}
		foreach (GameObject panel in new[] { ui.PauseSkirmishPanel, ui.SuccessSplash, ui.FailureSplash, ui.MissionGoalsPanel, ui.MultiPanel, ui.PrepareSplash })
		{
			Row(panel.transform, -200);
		}
	}

	/// <summary>
	/// The buttons right under parent in a row at height y, centred.
	/// </summary>
	static void Row(Transform parent, float y)
	{
		List<Transform> buttons = new List<Transform>();
		foreach (Transform child in parent)
		{
			if (child.GetComponent<Button>())
			{
				buttons.Add(child);
			}
		}
		for (int i = 0; i < buttons.Count; i++)
		{
			CYEContentKit.Place(buttons[i], (i - (buttons.Count - 1) * 0.5f) * 260, y, 240, 50);
		}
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
