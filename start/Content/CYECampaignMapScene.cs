using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The campaign map: a road of 10x2 tiles in three areas, a village with its battle in each area
/// (a won battle opens the next area), the campaign's army squad at the start, the shop, and the
/// map UI (game panel, battle panel with "Let's fight", pause and shop panels).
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

		CYEContentKit.Wire(ui, "BP_LetsFightButton", ui.OnLetsFightButtonClick);
		CYEContentKit.Button("CloseBattlePanelButton", ui.BattlePanel.transform, "Close", () => { ui.HideBattlePanel(); ui.SetGamePanelActive(true); });

		CYEContentKit.Button("PauseButton", ui.GamePanel.transform, "Pause", () => { ui.SetGamePanelActive(false); ui.OnInStoryMapMenuShow(); ui.SetPausePanelActive(true); });
		CYEContentKit.Button("ShopButton", ui.GamePanel.transform, "Shop", ui.OnShopButtonClick);
		CYEContentKit.Button("ResumeButton", ui.PausePanel.transform, "Resume", () => { ui.SetPausePanelActive(false); ui.OnInStoryMapMenuHide(); ui.SetGamePanelActive(true); });
		CYEContentKit.Button("MainMenuButton", ui.PausePanel.transform, "Main menu", ui.OnMainMenu);

		// The shop panel: an item button per item, the buying panel and the close button.
		CYEShopUI shop = ui.ShopPanel.AddComponent<CYEShopUI>();
		CYEContentKit.FillUI(shop, ui.ShopPanel.transform, null);
		shop.BuyingPanelPriceText.transform.SetParent(shop.BuyingPanel.transform, false);
		shop.BuyingPanelBuyButton.transform.SetParent(shop.BuyingPanel.transform, false);
		shop.BuyingPanelBuyButton.onClick.AddListener(shop.OnBuyButtonClick);
		shop.BuyingPanel.SetActive(false);
		foreach (string item in new[] { "booze_item", "tent_item" })
		{
			string nameID = item;
			CYEContentKit.Button("ShopItem_" + item, ui.ShopPanel.transform, item, () => shop.OnItemClick(nameID));
		}
		CYEContentKit.Button("CloseShopButton", ui.ShopPanel.transform, "Close", ui.OnCloseShopButtonClick);

		ui.UILockingObjects.Add(ui.PausePanel);
		ui.UILockingObjects.Add(ui.ShopPanel);
		ui.UILockingObjects.Add(ui.BattlePanel_SimplePanel);
		foreach (GameObject closed in new[] { ui.PausePanel, ui.ShopPanel, ui.BattlePanel, ui.NewCampaignPanel, ui.EpilogueScreen, ui.CredtitsScreen, ui.PadCursor })
		{
			closed.SetActive(false);
		}
	}
}
