/*
 * Drives the local versus battle through console commands and direct component calls, then checks
 * player 1's item bar, use counts and what each item does to squads. Each test opens the battle
 * with LocalBattle, has ChooseAndStart put one item into player 1's bar and ready both sides, then
 * places items with Use, which sends a mouse press and release at a tile's screen position.
 * SquadOn finds a player's squad on a tile, and EnemyOn moves the PLAYER2 squad from Tile_3_0 onto
 * a target tile. Effects that play out over time are waited for with "wait" commands or by running
 * as many seconds as the item's own timing field.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The setup phase and the six items in the start's local versus battle (player 1 on the mouse,
/// player 2 on pad 1): PLAYER1 holds the left column, PLAYER2 the right one.
/// </summary>
public class ItemTests : EngineTest
{
	// The battle as the program opens it, in player 1's setup turn.
	static CYEConsoleHost LocalBattle()
	{
		// The single Step lets the main menu exist before the host clicks its buttons.
		CYEStart.Start();
		EngineHost.Step();
		CYEConsoleHost host = new CYEConsoleHost();
		// "pads 1" gives player 2 the pad it plays on before the menu clicks; the last wait lets
		// the battle load before any setup click.
		foreach (string command in new[] { "pads 1", "click LocalMultiplayerButton", "click BattleButton", "wait 300" })
		{
			host.Execute(command);
		}
		return host;
	}

	// Player 1 puts the item into bar slot 2 unless the bar has it; both get ready. Returns its slot.
	static CYEInventoryItemController ChooseAndStart(CYEConsoleHost host, string nameID)
	{
		CYEItemsController bar = CYEIngameUI.Get().ItemsControllerForPlayer1;
		// The slot is used as a Unity bool, so the choice is made only when no slot holds the item
		// yet.
		if (!bar.GetSlotForItem(nameID))
		{
			// ChoiceItem buttons are named by position in AvailableItems, so the index comes from
			// matching each prefab's NameID.
			int choice = CYEMainSetupPhaseController.Get().AvailableItems.FindIndex(a => a.ItemPrefab.GetComponent<CYEItem>().NameID == nameID);
			host.Execute("click ItemSlot2");
			host.Execute("click ChoiceItem" + choice);
		}
		// Two ReadyButton clicks a few frames apart ready both players, and the longer wait lets
		// the battle start.
		foreach (string command in new[] { "click ReadyButton", "wait 5", "click ReadyButton", "wait 200" })
		{
			host.Execute(command);
		}
		// The slot is looked up again after the start, so the returned controller is the one
		// holding the chosen item.
		return bar.GetSlotForItem(nameID);
	}

	// Player 1 picks the slot's item (a refused item stays picked) and clicks the tile with the mouse.
	static void Use(CYEConsoleHost host, CYEInventoryItemController slot, string tile)
	{
		// A use the game refuses leaves the item picked, so the slot is clicked only when it is
		// not picked yet.
		if (!slot.IsSelected())
		{
			slot.OnClick();
		}
		// The tile's world position goes through Camera.main to pixel coordinates, and a press and
		// release at the same point make one click.
		Vector3 p = Camera.main.WorldToScreenPoint(GameObject.Find(tile).transform.position);
		host.Execute("press " + p.x + " " + p.y);
		host.Execute("release " + p.x + " " + p.y);
	}

	/// <summary>
	/// Returns the first squad of that player at the tile's position, or null when none is there.
	/// </summary>
	static CYESquadController SquadOn(string tile, CYE_PLAYER player)
	{
		foreach (CYESquadController squad in CYEWorldController.Get().GetSquadAt(GameObject.Find(tile).transform.position))
		{
			if (squad.Player == player)
			{
				return squad;
			}
		}
		return null;
	}

	// A PLAYER2 squad put on the tile, as if it had walked there.
	static CYESquadController EnemyOn(string tile)
	{
		// Position and MyTile are both set, so the squad counts as on the new tile by either one.
		CYESquadController enemy = SquadOn("Tile_3_0", CYE_PLAYER.PLAYER2);
		enemy.transform.position = GameObject.Find(tile).transform.position;
		enemy.MyTile = GameObject.Find(tile).GetComponent<CYETileController>();
		return enemy;
	}

	[Fact]
	public void SetupFillsAndEmptiesBarSlotsAndReadyStartsWithThem()
	{
		CYEConsoleHost host = LocalBattle();
		CYEInventoryItemController[] bar = CYEIngameUI.Get().ItemsControllerForPlayer1.AllInventoryItemControllers;
		host.Execute("click ItemSlot1");
		host.Execute("click ChoiceItem1");
		// Choosing ChoiceItem1 for slot 1 leaves that slot empty, which the full bar check below
		// also shows.
		Assert.Equal(string.Empty, bar[1].GetItemType());

		ChooseAndStart(host, "portal_item");

		Assert.True(CYEMainSetupPhaseController.Get().IsGameStarted);
		// Slot 0 already held booze_item, so the choice in ChooseAndStart changed only slot 2.
		Assert.Equal(new[] { "booze_item", "", "portal_item" }, System.Array.ConvertAll(bar, s => s.GetItemType()));
		Assert.Equal(3, bar[2].AvailableCount);
		Assert.Equal(new List<string> { "booze_item", "portal_item" }, CYEGameStateController.Get().GameState.LastChoosedItems);
	}

	[Fact]
	public void LandmineSetOffByAnEnemyKillsItsPeople()
	{
		CYEConsoleHost host = LocalBattle();
		CYEInventoryItemController mine = ChooseAndStart(host, "landmine_item");
		Use(host, mine, "Tile_0_1");
		// One mine placed spends one use of the three: 3 becomes 2.
		Assert.Equal(2, mine.AvailableCount);
		CYESquadController enemy = EnemyOn("Tile_0_1");
		host.Execute("wait 60");

		// The mine is gone from the world once set off, and the enemy is left with at most 1 in
		// people HP.
		Assert.Empty(CYEWorldController.Get().AllItems);
		Assert.True(enemy.PeopleHPSumValue <= 1f);
	}

	[Fact]
	public void DummyIsRefusedOnAnOwnSquadAndStandsAsOneUntilItsTimeIsUp()
	{
		CYEConsoleHost host = LocalBattle();
		CYEInventoryItemController slot = ChooseAndStart(host, "dummy_item");
		// Tile_0_0 holds player 1's own squad, so the dummy is refused: the count stays 3 and no
		// item appears.
		Use(host, slot, "Tile_0_0");
		Assert.Equal(3, slot.AvailableCount);
		Assert.Empty(CYEWorldController.Get().AllItems);

		Use(host, slot, "Tile_1_0");
		host.Execute("wait 2");
		Assert.Equal(2, slot.AvailableCount);

		CYESquadController dummy = SquadOn("Tile_1_0", CYE_PLAYER.PLAYER1);
		// The dummy stands as a PLAYER1 squad worth 5 HP that the player cannot control.
		Assert.Equal(5f, dummy.PeopleHPSumValue);
		Assert.False(dummy.CanBeControlled);
		EngineHost.RunSeconds(CYEWorldController.Get().AllItems[0].HelperDummy.OperatingTime);
		Assert.Null(SquadOn("Tile_1_0", CYE_PLAYER.PLAYER1));
	}

	[Fact]
	public void PadPicksAnItemAndPlacesItAtItsCursor()
	{
		CYEConsoleHost host = LocalBattle();
		// Player 2's pad: LB is its ready, the RS Y axis its D-pad X (right picks slot 2, the dummy),
		// A places at the cursor (it starts over Tile_2_1).
		foreach (string command in new[] { "click ReadyButton", "wait 30", "button P1_LB", "wait 200", "axis P1_RS Y Axis 1", "wait 2", "axis P1_RS Y Axis 0", "button P1_A", "wait 2" })
		{
			host.Execute(command);
		}

		// AllItems[0] is the only item placed, so its owner shows the pad placed it for PLAYER2.
		Assert.Equal(CYE_PLAYER.PLAYER2, CYEWorldController.Get().AllItems[0].OwnerPlayer);
		Assert.NotNull(SquadOn("Tile_2_1", CYE_PLAYER.PLAYER2));
		Assert.Equal(2, CYEIngameUI.Get().ItemsControllerForPlayer2.GetSlotForItem("dummy_item").AvailableCount);
	}

	[Fact]
	public void LandmineChosenOverASmokescreenIsRefusedOnAnOwnSquadOffOwnTiles()
	{
		CYEConsoleHost host = LocalBattle();
		host.Execute("click ItemSlot2");
		// The smokescreen goes into slot 2 first, and ChooseAndStart then puts the landmine into
		// that same slot.
		host.Execute("click ChoiceItem" + CYEMainSetupPhaseController.Get().AvailableItems.FindIndex(a => a.ItemPrefab.GetComponent<CYEItem>().NameID == "smokescreen_item"));
		CYEInventoryItemController mine = ChooseAndStart(host, "landmine_item");
		CYESquadController squad = SquadOn("Tile_0_0", CYE_PLAYER.PLAYER1);
		// Player 1's squad is moved onto Tile_1_0 by position and tile, so the mine is aimed at an
		// own squad off own tiles.
		squad.transform.position = GameObject.Find("Tile_1_0").transform.position;
		squad.MyTile = GameObject.Find("Tile_1_0").GetComponent<CYETileController>();
		Use(host, mine, "Tile_1_0");

		Assert.Equal(3, mine.AvailableCount);
	}

	[Fact]
	public void SmokescreenStopsAnEnemyWalkingInAndClears()
	{
		CYEConsoleHost host = LocalBattle();
		Use(host, ChooseAndStart(host, "smokescreen_item"), "Tile_0_1");
		CYESquadController enemy = EnemyOn("Tile_0_1");
		// Marking the enemy as moving stands in for walking into the smoke.
		enemy.DuringMovement = true;
		host.Execute("wait 2");

		Assert.False(enemy.IsDuringMovement);
		// After one full Duration the smokescreen is removed from the world.
		EngineHost.RunSeconds(CYEWorldController.Get().AllItems[0].HelperSmokescreen.Duration);
		Assert.Empty(CYEWorldController.Get().AllItems);
	}

	[Fact]
	public void PortalSendsAnOwnSquadStandingOnItToTheOtherPortal()
	{
		CYEConsoleHost host = LocalBattle();
		CYEInventoryItemController portal = ChooseAndStart(host, "portal_item");
		// The first portal goes on Tile_2_2; the second goes under the squad on Tile_0_0, which is
		// then sent to the first.
		Use(host, portal, "Tile_2_2");
		Use(host, portal, "Tile_0_0");
		host.Execute("wait 2");

		Assert.Equal("Tile_2_2", SquadOn("Tile_2_2", CYE_PLAYER.PLAYER1).SquadTile.name);
		Assert.Null(SquadOn("Tile_0_0", CYE_PLAYER.PLAYER1));
	}

	[Fact]
	public void BoozeOnlyGoesToAnOwnSquadAndAddsPeople()
	{
		CYEConsoleHost host = LocalBattle();
		CYEInventoryItemController booze = ChooseAndStart(host, "booze_item");
		// Tile_0_1 holds no own squad, so the booze is refused and the count stays 3.
		Use(host, booze, "Tile_0_1");
		Assert.Equal(3, booze.AvailableCount);

		Use(host, booze, "Tile_0_2");
		host.Execute("wait 2");
		Assert.Equal(7f, SquadOn("Tile_0_2", CYE_PLAYER.PLAYER1).PeopleHPSumValue);
	}

	[Fact]
	public void TentRecruitsIntoAnOwnSquadOnItsTile()
	{
		CYEConsoleHost host = LocalBattle();
		Use(host, ChooseAndStart(host, "tent_item"), "Tile_0_0");
		host.Execute("wait 2");

		// One RecruitInterval after the tent is placed, the squad on its tile reaches 7 in people
		// HP.
		EngineHost.RunSeconds(CYEWorldController.Get().AllItems[0].HelperTent.RecruitInterval);
		Assert.Equal(7f, SquadOn("Tile_0_0", CYE_PLAYER.PLAYER1).PeopleHPSumValue);
	}
}
