/*
 * These tests drive the start program through a console host that takes text commands (click,
 * press, release, wait, show) and returns the screen as text from "show". OpenMap opens the
 * campaign map the way a player would, and ReopenMap goes back to the main menu and opens it
 * again. Most tests first dismiss the tutorial that the map shows on its first opening. State is
 * often set through the controllers' Get accessors rather than by playing, and the result is then
 * read back from the screen text or from the controllers.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The campaign map as the start program opens it: the battle panel and "Let's fight", a won
/// village's beer tribute, the shop, the almanach, the tutorial, the premium battle.
/// </summary>
public class CampaignMapTests : EngineTest
{
	// Conquer, then the campaign; the loading screen takes its frames.
	static CYEConsoleHost OpenMap()
	{
		CYEStart.Start();
		EngineHost.Step();
		CYEConsoleHost host = new CYEConsoleHost();
		// The map's button name is the campaign map scene name with "Button" appended.
		host.Execute("click ConquerButton");
		host.Execute("click " + CYEStartContent.CampaignMapScene + "Button");
		host.Execute("wait 300");
		return host;
	}

	static CYEStoryMapBattleController Village(string name)
	{
		// If no object has that name, GameObject.Find returns null and this line throws.
		return GameObject.Find(name).GetComponent<CYEStoryMapBattleController>();
	}

	// The map again, as after a battle.
	static void ReopenMap(CYEConsoleHost host)
	{
		// Leaving for the main menu and entering again sets the map up anew, so the map shows
		// whatever state a test changed in between.
		CYEStoryMapUI.Get().OnMainMenu();
		host.Execute("wait 300");
		host.Execute("click ConquerButton");
		host.Execute("click " + CYEStartContent.CampaignMapScene + "Button");
		host.Execute("wait 300");
	}

	[Fact]
	public void SquadOnAVillageOpensItsBattlePanelAndLetsFightLoadsTheBattle()
	{
		CYEConsoleHost host = OpenMap();
		// While the tutorial is up, time is stopped (timeScale 0), so it is closed before any
		// input on the map.
		host.Execute("click TutorialOKButton");
		// The second village is not linked to the army's tile: the army can't march there.
		host.Execute("press 990 230");
		host.Execute("release 990 230");
		host.Execute("wait 30");
		Assert.Contains("ContentText: Your army can't march there.", host.Execute("show"));
		// CustomButton closes the refusal message so the next press reaches the map.
		host.Execute("click CustomButton");
		// Screen point 450 230 is the first village: the panel that opens names "The First
		// Village".
		host.Execute("press 450 230");
		host.Execute("release 450 230");
		host.Execute("wait 300");

		string panel = host.Execute("show");
		// "on Tile_2_0" shows the army has marched onto the first village's tile.
		Assert.Contains("on Tile_2_0", panel);
		Assert.Contains("BP_BattleNameText: The First Village", panel);
		host.Execute("click BP_LetsFightButton");
		host.Execute("wait 300");

		string screen = host.Execute("show");
		Assert.Contains("Scene: battle_village1", screen);
		Assert.Contains("StatementText: Chief! The first village will not pay us its beer.", screen);
		// Clicking the dialogue panel moves the dialogue on to its next statement.
		host.Execute("click DialoguePanelClick");
		host.Execute("wait 120");
		Assert.Contains("StatementText: Then we take it. Crush their soldiers!", host.Execute("show"));
	}

	[Fact]
	public void ArmyStandsOnItsVillageAfterTheBattleAndAfterAStartAgain()
	{
		CYEConsoleHost host = OpenMap();
		host.Execute("click TutorialOKButton");
		host.Execute("press 450 230");
		host.Execute("release 450 230");
		host.Execute("wait 300");
		host.Execute("click BP_LetsFightButton");
		host.Execute("wait 300");
		// The dialogue is skipped, and the pause menu leads back to the campaign map.
		host.Execute("click SkipButton");
		host.Execute("click PauseButton");
		host.Execute("click CampaignMapButton");
		host.Execute("wait 300");
		Assert.Contains("on Tile_2_0", host.Execute("show"));

		// Reset clears the running engine, but EngineTest deletes the data folder only in Dispose,
		// so the tile has to come back from what the game saved.
		EngineHost.Reset();
		Assert.Contains("on Tile_2_0", OpenMap().Execute("show"));
	}

	[Fact]
	public void WonVillagePaysItsTributeAndTheBeerIsSaved()
	{
		CYEConsoleHost host = OpenMap();
		// As the mission controller leaves a won battle.
		CYEWorldController.Get().GetBattleStateFromSave("battle_village1").SetWon();
		ReopenMap(host);

		// The map reads the battle's won state when it is set up again, which is why ReopenMap
		// comes before these checks.
		Assert.True(Village("battle_village1").IsWon());
		Assert.Equal(CYE_PLAYER.PLAYER1, Village("battle_village1").Tile.Player);
		// The next village's area opens; the one behind it stays closed.
		CYEStoryMapController map = Object.FindObjectOfType<CYEStoryMapController>();
		CYEWorldController world = CYEWorldController.Get();
		Assert.True(map.CanEnterTile(world.GetTileControllerAt(new Vector3(3, 0, 0)), world.GetTileControllerAt(new Vector3(5, 0, 0)), map.CurrentSquad));
		Assert.False(map.CanEnterTile(world.GetTileControllerAt(new Vector3(6, 0, 0)), world.GetTileControllerAt(new Vector3(7, 0, 0)), map.CurrentSquad));
		CYETributeIcon icon = Object.FindObjectOfType<CYETributeIcon>();
		// The won village offers a tribute icon holding 5 beer.
		Assert.Equal(5, icon.TributeCount);
		host.Execute("wait 120");
		// The icon's world position is turned into screen coordinates so the press lands on it.
		Vector3 point = Camera.main.WorldToScreenPoint(icon.transform.position);
		host.Execute("press " + point.x + " " + point.y);
		host.Execute("release " + point.x + " " + point.y);

		// The beer count goes from 0 to 5 when the icon is collected.
		Assert.Contains("BeerCountText: 5", host.Execute("show"));
		host.Execute("wait 200");
		// LoadState reads the save again, so the check below sees the stored beer and not only the
		// count in memory.
		CYEGameStateController.Get().LoadState();
		Assert.Equal(5, CYEGameStateController.Get().GameState.VisitedCampaigns[0].BeerCount);
	}

	[Fact]
	public void ShopSellsForBeerAndRefusesWhatTheBeerDoesNotCover()
	{
		CYEConsoleHost host = OpenMap();
		CYECampaignState campaign = CYEGameStateController.Get().CurrentCampaign;
		// The beer is set directly to 4 before the shop opens.
		campaign.BeerCount = 4;
		host.Execute("click TutorialOKButton");
		host.Execute("click ShopButton");
		host.Execute("click ShopItem_tent_item");
		host.Execute("click BuyingPanelBuyButton");

		// 4 beer minus the 1 that remains means the tent cost 3.
		Assert.Equal(1, campaign.BeerCount);
		Assert.Equal(1, campaign.MyItems.Find(i => i.NameID == "tent_item").Quantity);
		// With 1 beer left the tent can no longer be paid for, so the Buy button is disabled.
		Assert.Contains("BuyingPanelBuyButton (button) \"Buy\" at 790 300 - can't be clicked", host.Execute("show"));
		// Buy returns false when the beer does not cover the booze; neither the beer nor the 3
		// booze in stock change.
		Assert.False(CYEShopController.Get().Buy("booze_item"));
		Assert.Equal(1, campaign.BeerCount);
		Assert.Equal(3, CYEShopController.Get().GetItemState("booze_item").AvailableQuantity);
	}

	[Fact]
	public void AlmanachShowsTheDiscoveredHints()
	{
		CYEConsoleHost host = OpenMap();
		host.Execute("click TutorialOKButton");
		// Adding the enemy squad type's hint discovers only that hint, so the Barbarians entry
		// stays hidden.
		CYEMainAlmanachController.Get().AddNewHintToAlmanach(CYEBattleScene.Player2SquadType);
		host.Execute("click AlmanachButton");

		string screen = host.Execute("show");
		Assert.Contains("HintText: Generia - the enemy's soldiers.", screen);
		Assert.DoesNotContain("Barbarians", screen);
		Assert.Contains("FreshMarker: New", screen);
		host.Execute("click CloseAlmanachButton");
		// Closing the almanach clears the hint's fresh flag that the "New" marker showed.
		Assert.False(CYEMainAlmanachController.Get().GetHintState(CYEBattleScene.Player2SquadType).IsFresh);
	}

	[Fact]
	public void TutorialShowsOnceAndNotAfterItWasSeen()
	{
		CYEConsoleHost host = OpenMap();
		Assert.Contains("TutorialText: Click a village next to your army.", host.Execute("show"));
		// The tutorial stops the game's time until OK is clicked.
		Assert.Equal(0f, Time.timeScale);
		host.Execute("click TutorialOKButton");
		Assert.Equal(1f, Time.timeScale);

		ReopenMap(host);
		// After the tutorial has been seen once, it does not come back on a later opening.
		Assert.DoesNotContain("TutorialText", host.Execute("show"));
	}

	[Fact]
	public void PremiumBattleIsGreyAndOpensThePremiumMessageForAFreeAccount()
	{
		CYEConsoleHost host = OpenMap();
		host.Execute("click TutorialOKButton");
		CYEStoryMapBattleController premium = Village("battle_village3");
		// The premium village is drawn grey for a free account, while a free village stays white.
		Assert.Equal(Color.grey, premium.GetComponent<SpriteRenderer>().color);
		Assert.Equal(Color.white, Village("battle_village1").GetComponent<SpriteRenderer>().color);
		// The battle is set as current and the button handler is called directly, without going
		// through the battle panel.
		CYEStoryMapUI.Get().CurrentBattle = premium;
		CYEStoryMapUI.Get().OnLetsFightButtonClick();
		host.Execute("wait 60");

		string screen = host.Execute("show");
		// No battle scene loads; the map stays and shows the premium message instead.
		Assert.Contains("Scene: " + CYEStartContent.CampaignMapScene, screen);
		Assert.Contains("Page1: Premium: every battle", screen);
		host.Execute("click NoButton");
		Assert.DoesNotContain("Page1", host.Execute("show"));
		// Closing the message with No also leaves time running at normal speed.
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void PressOnTheSquadsTileWhileItMayBeMovedTellsItCantMove()
	{
		CYEConsoleHost host = OpenMap();
		host.Execute("click TutorialOKButton");
		// Moving is allowed by hand, so the refusal comes from the squad's own tile being chosen
		// as the target.
		CYEStoryMapUI.Get().CanMoveSquad = true;
		Vector3 point = Camera.main.WorldToScreenPoint(Object.FindObjectOfType<CYEStoryMapController>().CurrentSquad.transform.position);
		host.Execute("press " + point.x + " " + point.y);

		Assert.Contains("Your army can't march there.", host.Execute("show"));
	}

	[Fact]
	public void HintHidingOnTheMapLiftsTheGamePanelsDarkening()
	{
		CYEConsoleHost host = OpenMap();
		host.Execute("click TutorialOKButton");
		// The darkening is switched on by hand, then a forced hint box is shown for one frame and
		// hidden.
		CYEStoryMapUI.Get().GamePanelDarkeningPanel.SetActive(true);
		CYEHintBox hint = new GameObject("Hint", typeof(CYEHintBox)).GetComponent<CYEHintBox>();
		hint.ForceToShow = true;
		host.Execute("wait 1");
		hint.HideBox();
		host.Execute("wait 1");

		// Hiding the hint on the map also switches the darkening off.
		Assert.False(CYEStoryMapUI.Get().GamePanelDarkeningPanel.activeSelf);
	}
}
