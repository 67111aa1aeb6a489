using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The campaign map: a road of 10x2 tiles in three areas, a village with its battle in each area
/// (a won battle opens the next area), the campaign's army squad at the start, the shop, and the
/// map UI (game panel, battle panel with "Let's fight", pause and shop panels), the almanach, a
/// tutorial and the premium message. Every control has a place of its own on the 1280x720 screen
/// (x, y from its panel's centre), clear of the road's tiles.
/// </summary>
public static class CYECampaignMapScene
{
	public const int RoadLength = 10;
	static readonly int[] VillageX = { 2, 5, 8 };

	public static void Build()
	{
		CYEContentKit.CameraAndEvents(new Vector3(4.5f, 0.5f, 0), 2f);

		CYEWorldController world = CYEContentKit.World("World");
		world.gameObject.AddComponent<CYEStoryMapController>();
		world.gameObject.AddComponent<CYEHumanArmyController>().Player = CYE_PLAYER.PLAYER1;
		world.ShopPrefab = ShopPrefab();

		// Areas: up to the first village and beyond, then one behind each further village.
		Transform tilesRoot = CYEContentKit.Child(world, "Tiles");
		Transform[] areas = new Transform[VillageX.Length];
		CYETileController[] road = new CYETileController[RoadLength];
		for (int a = 0; a < areas.Length; a++)
		{
			areas[a] = CYEContentKit.Obj("Area" + (a + 1), tilesRoot).transform;
		}
		for (int x = 0; x < RoadLength; x++)
		{
			int area = x <= VillageX[0] + 1 ? 0 : x <= VillageX[1] + 1 ? 1 : 2;
			for (int y = 0; y < 2; y++)
			{
				CYETileController tile = CYEContentKit.Tile(areas[area], new Vector3(x, y, 0), "Tile_" + x + "_" + y, y == 0 ? CYE_PLAYER.PLAYER1 : CYE_PLAYER.NONE);
				tile.MovementSpeedMultiplier = y == 0 ? 1f : 0.5f;
				if (y == 0)
				{
					tile.StoryMapPathController = tile.gameObject;
					road[x] = tile;
				}
			}
		}

		for (int i = 0; i < VillageX.Length; i++)
		{
			Village(CYEStartContent.CampaignBattles[i], road[VillageX[i]], i + 1 < areas.Length ? areas[i + 1].gameObject : null, 5 * (i + 1), 2 * i);
		}

		CYEContentKit.Squad(CYEContentKit.Child(world, "Squads"), road[0], CYE_PLAYER.PLAYER1, CYEBattleScene.Player1SquadType, 1);
		CYEContentKit.Obj("PoolManager", null, typeof(CYEPoolManager));

		StoryMapUI();
		CYEContentKit.DialogueUI();
		AlmanachUI();
		TutorialUI();
		CYEContentKit.Obj("storymap_intro", null, typeof(CYETutorialSet));
	}

	/// <summary>
	/// The story added to a campaign battle's scene: the first battle opens with a dialogue of
	/// three statements (the terms "Dialogues/" + its name + 0, 1, 2).
	/// </summary>
	public static void BattleStory(string battleName, int variant)
	{
		if (variant == 0)
		{
			CYEDialogueSet dialogue = CYEContentKit.Obj(battleName + "_intro", null, typeof(CYEDialogueSet)).GetComponent<CYEDialogueSet>();
			dialogue.Category = "Dialogues";
			dialogue.ReloadContent();
		}
	}

	/// <summary>
	/// A screen-sized panel that lets the pointer through to the map.
	/// </summary>
	static void Screen(GameObject panel)
	{
		CYEContentKit.Place(panel, 0, 0, 1280, 720);
		panel.GetComponent<Image>().raycastTarget = false;
	}

	/// <summary>
	/// A village with its battle, named like the battle's scene, on a road tile; beer tribute
	/// shown on a sign above it; the respect the campaign needs before its battle.
	/// </summary>
	static void Village(string battleName, CYETileController tile, GameObject areaToUnlock, int beer, int respect)
	{
		GameObject go = CYEContentKit.Obj(battleName, null, typeof(CYEStoryMapBattleController), typeof(CYEStoryMapVillage));
		go.transform.position = tile.transform.position;
		CYEContentKit.Look(go, "village");
		// Foreign until its battle is won (the battle then hands the tile to the campaign's side).
		tile.Player = CYE_PLAYER.NONE;
		CYEStoryMapBattleController battle = go.GetComponent<CYEStoryMapBattleController>();
		battle.StoryAreaToUnlock = areaToUnlock;
		battle.RespectToUnlock = respect;
		CYEStoryMapVillage village = go.GetComponent<CYEStoryMapVillage>();
		village.BeerTributeQuantity = beer;
		village.BeerTributeObject = CYEContentKit.Obj("BeerTribute", go.transform, new Vector3(0, 0.6f, 0));
		Canvas sign = village.BeerTributeObject.AddComponent<Canvas>();
		sign.renderMode = RenderMode.WorldSpace;
		village.BeerTributeTexts = new[] { CYEContentKit.Label("BeerTributeText", village.BeerTributeObject.transform, "0") };
	}

	static GameObject ShopPrefab()
	{
		GameObject go = CYEContentKit.Obj("Shop", null, typeof(CYEShopController));
		CYEShopController shop = go.GetComponent<CYEShopController>();
		shop.Items.Add(new CYEShopController.ShopItem { NameID = "booze_item", Price = 2, Quantity = 3 });
		shop.Items.Add(new CYEShopController.ShopItem { NameID = "tent_item", Price = 3, Quantity = 2 });
		EngineHost.MakeAsset(go);
		return go;
	}

	static void StoryMapUI()
	{
		GameObject root = CYEContentKit.Canvas("StoryMapUI", typeof(CYEStoryMapUI), typeof(CYEForGamePadObjectsActivator));
		CYEStoryMapUI ui = root.GetComponent<CYEStoryMapUI>();
		CYEContentKit.FillUI(ui, root.transform, new System.Collections.Generic.Dictionary<string, string> { { "BP_", "BattlePanel" } });
		ui.BattlePanel_SimplePanel.transform.SetParent(ui.BattlePanel.transform, false);
		ui.NotEnoughRespect.transform.SetParent(ui.BattlePanel.transform, false);
		ui.BeerCountText.transform.SetParent(ui.GamePanel.transform, false);
		ui.RespectPointsText.transform.SetParent(ui.GamePanel.transform, false);
		ui.GamePanelDarkeningPanel.transform.SetParent(ui.GamePanel.transform, false);
		ui.GamePanelDarkeningPanel.SetActive(false);
		CYEContentKit.Label("NotEnoughRespectText", ui.NotEnoughRespect.transform, "Not enough respect");

		// The game panel: beer and respect on the left of the top bar, its buttons on the right.
		Screen(ui.GamePanel);
		Screen(ui.GamePanelDarkeningPanel);
		CYEContentKit.Place(ui.BeerCountText, -560, 320, 120, 40);
		CYEContentKit.Place(ui.RespectPointsText, -420, 320, 120, 40);

		// The battle panel above the road: the battle's name, "Let's fight" (or not enough
		// respect) and close.
		CYEContentKit.Place(ui.BattlePanel, 0, 230, 700, 180);
		CYEContentKit.Place(ui.BattlePanel_SimplePanel, 0, 0, 700, 180);
		CYEContentKit.Place(ui.BP_BattleNameText, 0, 50, 600, 40);
		CYEContentKit.Place(ui.BP_LetsFightButton, 150, -40, 240, 50);
		CYEContentKit.Place(ui.NotEnoughRespect, 150, -40, 240, 50);

		CYEContentKit.Wire(ui, "BP_LetsFightButton", ui.OnLetsFightButtonClick);
		CYEContentKit.Place(CYEContentKit.Button("CloseBattlePanelButton", ui.BattlePanel.transform, "Close", () => { ui.HideBattlePanel(); ui.SetGamePanelActive(true); }), -150, -40, 240, 50);

		CYEContentKit.Place(CYEContentKit.Button("PauseButton", ui.GamePanel.transform, "Pause", () => { ui.SetGamePanelActive(false); ui.OnInStoryMapMenuShow(); ui.SetPausePanelActive(true); }), 540, 320, 180, 50);
		CYEContentKit.Place(CYEContentKit.Button("ShopButton", ui.GamePanel.transform, "Shop", ui.OnShopButtonClick), 340, 320, 180, 50);
		Screen(ui.PausePanel);
		CYEContentKit.Place(CYEContentKit.Button("ResumeButton", ui.PausePanel.transform, "Resume", () => { ui.SetPausePanelActive(false); ui.OnInStoryMapMenuHide(); ui.SetGamePanelActive(true); }), 0, 50, 240, 50);
		CYEContentKit.Place(CYEContentKit.Button("MainMenuButton", ui.PausePanel.transform, "Main menu", ui.OnMainMenu), 0, -50, 240, 50);

		// The shop panel: an item button per item, the buying panel and the close button.
		CYEShopUI shop = ui.ShopPanel.AddComponent<CYEShopUI>();
		CYEContentKit.FillUI(shop, ui.ShopPanel.transform, null);
		CYEContentKit.Place(ui.ShopPanel, 0, 0, 1280, 720);
		shop.BuyingPanelPriceText.transform.SetParent(shop.BuyingPanel.transform, false);
		shop.BuyingPanelBuyButton.transform.SetParent(shop.BuyingPanel.transform, false);
		shop.BuyingPanelBuyButton.onClick.AddListener(shop.OnBuyButtonClick);
		shop.BuyingPanelBuyButton.GetComponentInChildren<Text>().text = "Buy";
		CYEContentKit.Place(shop.BuyingPanel, 0, -60, 600, 120);
		CYEContentKit.Place(shop.BuyingPanelPriceText, -150, 0, 200, 40);
		CYEContentKit.Place(shop.BuyingPanelBuyButton, 150, 0, 200, 50);
		shop.BuyingPanel.SetActive(false);
		string[] items = { "booze_item", "tent_item" };
		for (int i = 0; i < items.Length; i++)
		{
			string nameID = items[i];
			CYEContentKit.Place(CYEContentKit.Button("ShopItem_" + nameID, ui.ShopPanel.transform, nameID, () => shop.OnItemClick(nameID)), -150 + 300 * i, 120, 240, 50);
		}
		CYEContentKit.Place(CYEContentKit.Button("CloseShopButton", ui.ShopPanel.transform, "Close", ui.OnCloseShopButtonClick), 0, -250, 240, 50);

		PremiumSummaryMessage(root.transform);

		ui.UILockingObjects.Add(ui.PausePanel);
		ui.UILockingObjects.Add(ui.ShopPanel);
		ui.UILockingObjects.Add(ui.BattlePanel_SimplePanel);
		foreach (GameObject closed in new[] { ui.PausePanel, ui.ShopPanel, ui.BattlePanel, ui.NewCampaignPanel, ui.EpilogueScreen, ui.CredtitsScreen, ui.PadCursor })
		{
			closed.SetActive(false);
		}
	}

	/// <summary>
	/// The free account's message about the premium account, on the map's canvas (it hides itself
	/// when it wakes).
	/// </summary>
	static void PremiumSummaryMessage(Transform root)
	{
		GameObject go = CYEContentKit.Panel("PremiumSummaryMessage", root);
		CYEContentKit.Place(go, 0, 0, 1280, 720);
		CYEPremiumSummaryMessage message = go.AddComponent<CYEPremiumSummaryMessage>();
		message.Pages.Add(CYEContentKit.Label("Page1", go.transform, "Premium: every battle, online duels with friends.").gameObject);
		message.Pages.Add(CYEContentKit.Label("Page2", go.transform, "Premium: no ads.").gameObject);
		foreach (GameObject page in message.Pages)
		{
			CYEContentKit.Place(page, 0, 100, 1000, 80);
		}
		message.NextPageButton = CYEContentKit.Button("NextPageButton", go.transform, "Next", message.ShowNextPage);
		CYEContentKit.Place(message.NextPageButton, 250, -100, 240, 50);
		message.NoButton = CYEContentKit.Button("NoButton", go.transform, "No, thanks", message.Hide);
		CYEContentKit.Place(message.NoButton, -250, -100, 240, 50);
	}

	/// <summary>
	/// The almanach: a button on the map's game panel and, on a canvas of its own, its panel with
	/// a hint per squad kind of the campaign (its text shown once discovered, "New" while fresh).
	/// </summary>
	static void AlmanachUI()
	{
		CYEAlmanachUI almanach = CYEContentKit.Canvas("AlmanachUI", typeof(CYEAlmanachUI)).GetComponent<CYEAlmanachUI>();
		almanach.AlmanachPanel = CYEContentKit.Panel("AlmanachPanel", almanach.transform, false);
		CYEContentKit.Place(almanach.AlmanachPanel, 0, 0, 1280, 720);
		almanach.ContentScrollView = CYEContentKit.Obj("ContentScrollView", almanach.AlmanachPanel.transform, typeof(RectTransform), typeof(ScrollRect)).GetComponent<ScrollRect>();
		CYEContentKit.Place(almanach.ContentScrollView, 0, 40, 1000, 500);
		string[] hints = { CYEBattleScene.Player1SquadType, CYEBattleScene.Player2SquadType };
		for (int i = 0; i < hints.Length; i++)
		{
			GameObject row = CYEContentKit.Obj("Hint_" + hints[i], almanach.ContentScrollView.transform, typeof(RectTransform), typeof(CYEAlmanachHint));
			CYEContentKit.Place(row, 0, 150 - 120 * i, 900, 100);
			CYEAlmanachHint hint = row.GetComponent<CYEAlmanachHint>();
			hint.NameID = hints[i];
			hint.Content = CYEContentKit.Label("HintText", row.transform, I2.Loc.ScriptLocalization.Get("Almanach/" + hints[i], false)).gameObject;
			CYEContentKit.Place(hint.Content, 0, 0, 700, 40);
			hint.FreshMarker = CYEContentKit.Label("FreshMarker", row.transform, "New").gameObject;
			CYEContentKit.Place(hint.FreshMarker, 420, 0, 60, 40);
		}
		CYEContentKit.Place(CYEContentKit.Button("CloseAlmanachButton", almanach.AlmanachPanel.transform, "Close", almanach.OnCloseClick), 0, -280, 240, 50);

		CYEStoryMapUI ui = Object.FindObjectOfType<CYEStoryMapUI>();
		CYEContentKit.Place(CYEContentKit.Button("AlmanachButton", ui.GamePanel.transform, "Almanach", () => almanach.ShowAlmanach(string.Empty)), 140, 320, 180, 50);
	}

	/// <summary>
	/// The tutorial panel (its text and OK), locking the map while shown.
	/// </summary>
	static void TutorialUI()
	{
		CYETutorialUI tutorial = CYEContentKit.Canvas("TutorialUI", typeof(CYETutorialUI)).GetComponent<CYETutorialUI>();
		tutorial.TutorialPanel = CYEContentKit.Panel("TutorialPanel", tutorial.transform, false);
		CYEContentKit.Place(tutorial.TutorialPanel, 0, 0, 1280, 720);
		tutorial.TutorialText = CYEContentKit.Label("TutorialText", tutorial.TutorialPanel.transform, string.Empty);
		CYEContentKit.Place(tutorial.TutorialText, 0, 100, 1000, 80);
		CYEContentKit.Place(CYEContentKit.Button("TutorialOKButton", tutorial.TutorialPanel.transform, "OK", tutorial.OnCloseClick), 0, -100, 240, 50);
		Object.FindObjectOfType<CYEStoryMapUI>().UILockingObjects.Add(tutorial.TutorialPanel);
	}
}
