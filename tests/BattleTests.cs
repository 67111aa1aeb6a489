/*
 * Drives local versus battles through CYEConsoleHost as text commands, then reads the live squads,
 * tiles and screen dump to check what each action did. LocalBattle brings every test to a running
 * battle. Send turns tile coordinates into press, move and release commands through Point, then
 * looks up a count button in the show text. People reads one side's HP on a tile from the squads
 * listed there. Some tests act through the mouse only; others set up squads, buildings or counters
 * by calling game methods directly after LocalBattle, then advance time with wait.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// The battle played as a mouse user plays it, in the start's local versus battle: PLAYER1 holds
/// the left column (6 people on Tile_0_0, 4 on Tile_0_2), PLAYER2 the right one, the hut stands on
/// Tile_1_1 and the food on Tile_2_1. A tile x, y shows at 460 + 120x, 214 + 120y.
/// </summary>
public class BattleTests : EngineTest
{
	/// <summary>
	/// Starts the program and runs one engine step before the host exists, then clicks from the
	/// main menu into the local battle. Ready is clicked twice with short waits and
	/// PrepareSplashButton last, so tests begin past those screens.
	/// </summary>
	static CYEConsoleHost LocalBattle()
	{
		CYEStart.Start();
		EngineHost.Step();
		CYEConsoleHost host = new CYEConsoleHost();
		foreach (string command in new[] { "pads 1", "click LocalMultiplayerButton", "click BattleButton", "wait 300",
			"click ReadyButton", "wait 5", "click ReadyButton", "wait 5", "click PrepareSplashButton", "wait 5" })
		{
			host.Execute(command);
		}
		return host;
	}

	/// <summary>
	/// For example, Point(1, 0) gives "580 214" and Point(3, 2) gives "820 454".
	/// </summary>
	static string Point(int x, int y)
	{
		return (460 + 120 * x) + " " + (214 + 120 * y);
	}

	// A drag through the tiles (x, y pairs, the squad's tile first), then the count button with
	// that count is pressed (none: the drag only). Returns the screen after the drag.
	static string Send(CYEConsoleHost host, int count, params int[] tiles)
	{
		// tiles needs an even length of at least 2; with a single pair no move is sent, and press
		// and release fall on the same point.
		host.Execute("press " + Point(tiles[0], tiles[1]));
		for (int i = 2; i < tiles.Length; i += 2)
		{
			host.Execute("move " + Point(tiles[i], tiles[i + 1]));
		}
		host.Execute("wait 3");
		host.Execute("release " + Point(tiles[tiles.Length - 2], tiles[tiles.Length - 1]));
		host.Execute("wait 3");
		// The screen is read before any count button is pressed, so callers see the buttons as the
		// drag left them.
		string screen = host.Execute("show");
		// The first count button stands at the release point; the others around it.
		MatchCollection buttons = Regex.Matches(screen, "SquadSmoothCountButton \\(button\\) \"(\\d+)\" at (\\d+) (\\d+)");
		// Index 0 is skipped and a count of 0 presses nothing; the first later button labelled
		// with count is pressed once, and if none matches nothing more happens.
		for (int i = 1; i < buttons.Count && count > 0; i++)
		{
			if (buttons[i].Groups[1].Value == count.ToString())
			{
				host.Execute("press " + buttons[i].Groups[2].Value + " " + buttons[i].Groups[3].Value);
				host.Execute("release " + buttons[i].Groups[2].Value + " " + buttons[i].Groups[3].Value);
				break;
			}
		}
		return screen;
	}

	static CYETileController Tile(int x, int y)
	{
		return CYEWorldController.Get().GetTileAtIndex(x, y);
	}

	/// <summary>
	/// Sums standing and inactive HP, so a squad still walking onto the tile counts too; the result
	/// is HP, which can be fractional once people are hurt.
	/// </summary>
	static float People(int x, int y, CYE_PLAYER player)
	{
		float sum = 0;
		foreach (CYESquadController squad in Tile(x, y).SquadsList)
		{
			if (squad.Player == player)
			{
				sum += squad.PeopleHPSumValue + squad.InactivePeopleHPSumValue;
			}
		}
		return sum;
	}

	[Fact]
	public void ChosenCountWalksToTheTileAndTakesIt()
	{
		CYEConsoleHost host = LocalBattle();
		Send(host, 3, 0, 0, 1, 0);
		host.Execute("wait 5");

		// Five steps after the send the 6 already split as 3 and 3, because the moving squad is
		// listed on Tile_1_0 while it walks.
		Assert.Equal(3, People(0, 0, CYE_PLAYER.PLAYER1));
		Assert.Equal(3, People(1, 0, CYE_PLAYER.PLAYER1));
		Assert.Contains("(3 walking) on Tile_1_0", host.Execute("show"));
		host.Execute("wait 400");
		Assert.Equal(CYE_PLAYER.PLAYER1, Tile(1, 0).Player);
		Assert.DoesNotContain("walking", host.Execute("show"));
	}

	[Fact]
	public void LongPathIsWalkedTileByTileAndEndsAtAnEnemy()
	{
		CYEConsoleHost host = LocalBattle();
		// On from the enemy's tile is refused: the path ends there.
		string screen = Send(host, 6, 0, 0, 1, 0, 2, 0, 3, 0, 3, 1);
		// The release is at Point(3, 1) = "820 334", yet the count 6 shows at Point(3, 0) = "820
		// 214", the last tile the drag accepted.
		Assert.Contains("\"6\" at " + Point(3, 0), screen);

		host.Execute("wait 90");
		// The next step waits until the tile is taken.
		string walked = host.Execute("show");
		Assert.Contains("on Tile_1_0 at " + Point(1, 0), walked);
		Assert.Contains("waiting to go 2 tiles on", walked);
		// Taking Tile_1_0 is still in progress here, which is why the rest of the path waits; it
		// completes within the next 300 steps.
		Assert.Equal(CYE_PLAYER.NONE, Tile(1, 0).Player);
		host.Execute("wait 300");
		Assert.Equal(CYE_PLAYER.PLAYER1, Tile(1, 0).Player);
		// By then the squad may stand on Tile_2_0 or already on the enemy's Tile_3_0, so the two
		// are summed.
		Assert.True(People(2, 0, CYE_PLAYER.PLAYER1) + People(3, 0, CYE_PLAYER.PLAYER1) > 0);
	}

	[Fact]
	public void SendOverAForbiddenTileIsCancelled()
	{
		CYEConsoleHost host = LocalBattle();
		// Tile_1_0, the first step of the path, is forbidden before the drag; the whole send must
		// be cancelled, with all 6 still on Tile_0_0, rather than cut short.
		CYEInterruptActionConditionSet conditions = new GameObject("Conditions").AddComponent<CYEInterruptActionConditionSet>();
		conditions.ForbiddenTiles.Add(Tile(1, 0));
		Send(host, 6, 0, 0, 1, 0, 2, 0);
		host.Execute("wait 60");

		Assert.Equal(6, People(0, 0, CYE_PLAYER.PLAYER1));
		Assert.Equal(0, People(1, 0, CYE_PLAYER.PLAYER1));
	}

	[Fact]
	public void PathFoundMoveSendsTheAskedCount()
	{
		CYEConsoleHost host = LocalBattle();
		// The path is given in tile indices starting at the squad's own tile, and only 3 of its 6
		// are asked to go.
		Tile(0, 0).SquadsList[0].MoveWithPathFinding(new[] { new Vector2(0, 0), new Vector2(1, 0) }, 3);
		host.Execute("wait 5");

		Assert.Equal(3, People(1, 0, CYE_PLAYER.PLAYER1));
	}

	[Fact]
	public void DragSnapsToItsMainDirectionOrADiagonalInsideTheMap()
	{
		LocalBattle();
		CYEWorldController world = CYEWorldController.Get();
		// Going straight down the column from Tile_0_0 to Tile_0_2 needs no snapping, so the
		// target's own position comes back.
		Assert.Equal(Tile(0, 2).transform.position, world.SnapToTile(Tile(0, 0).transform.position, Tile(0, 2).transform.position));
		// The diagonal from Tile_0_1 over (2, 1) would end above the map.
		Assert.Equal(Tile(2, 1).transform.position, world.SnapToTile(Tile(0, 1).transform.position, Tile(2, 2).transform.position));
	}

	[Fact]
	public void PressAndReleaseOnTheSameTileSendsNothing()
	{
		CYEConsoleHost host = LocalBattle();
		// A single pair with count 0: press and release both land at "460 214", with no move and
		// no button pressed.
		string screen = Send(host, 0, 0, 0);
		host.Execute("wait 60");

		Assert.DoesNotContain("SquadSmoothCountButton", screen);
		Assert.Equal(6, People(0, 0, CYE_PLAYER.PLAYER1));
		Assert.Single(Tile(0, 0).SquadsList);
	}

	[Fact]
	public void SquadSentOntoAFriendlyOneMergesWithIt()
	{
		CYEConsoleHost host = LocalBattle();
		// 4 people from Tile_0_2 walk through Tile_0_1 onto the 6 on Tile_0_0; after merging, one
		// squad holds 6 + 4 = 10 and Tile_0_2 is empty.
		Send(host, 4, 0, 2, 0, 1, 0, 0);
		host.Execute("wait 300");

		Assert.Single(Tile(0, 0).SquadsList);
		Assert.Equal(10, People(0, 0, CYE_PLAYER.PLAYER1));
		Assert.Equal(0, People(0, 2, CYE_PLAYER.PLAYER1));
	}

	[Fact]
	public void ArchersThatJoinDuringTheirSeriesCountTheCooldownOfTheSquadTheyJoin()
	{
		LocalBattle();
		CYESquadController archers = Tile(3, 2).SquadsList[0];
		// NewSquadAt gives a squad with nobody in it, here on Tile_3_1, which the hut on Tile_1_1
		// then fills with 2 people.
		CYESquadController joining = archers.NewSquadAt(Tile(3, 1));
		Tile(1, 1).BuildingOnTile.SpawnPeople(joining, 2);
		// Both counters are set by hand before the join, so the expected series value follows only
		// from them and the two squads' sizes.
		joining.GetComponent<CYESquadDistantAttacks>().TickCountForDistantAttackSeries = 10;
		archers.GetComponent<CYESquadDistantAttacks>().TickCounterForDistantAttackCooldown = 3;
		joining.JoinToSquad(archers);

		// 4 people with 1 of 4 cooldown ticks left, 2 at the start of their series.
		Assert.Equal(1, archers.GetComponent<CYESquadDistantAttacks>().TickCounterForDistantAttackSeries);
	}

	[Fact]
	public void PeopleSpreadTowardADiagonalTileStandAlikeFarOff()
	{
		LocalBattle();
		CYESquadController squad = Tile(0, 0).SquadsList[0];
		// Both straight neighbours are marked as fighting, and the spawn step is rerun on a copy
		// of the people list so the squad lays its people out again.
		Tile(1, 0).DuringCombat = true;
		Tile(0, 1).DuringCombat = true;
		squad.RunAfterSpawnOrTypeChange(new List<CYESquadPersonController>(squad.People));

		foreach (CYESquadPersonController person in squad.People)
		{
			// Assert.Equal with precision 2 rounds both values, so each person's vertical offset
			// from the squad must round to 0.53.
			Assert.Equal(0.53, Mathf.Abs(person.Destination.y - squad.transform.position.y), 2);
		}
	}

	[Fact]
	public void RoundingASquadWithNobodyStandingChangesNothing()
	{
		LocalBattle();
		Assert.False(Tile(0, 0).SquadsList[0].NewSquadAt(Tile(1, 0)).RoundHP());
	}

	[Fact]
	public void NeutralPeopleJoinTheSquadThatComesToThem()
	{
		CYEConsoleHost host = LocalBattle();
		// The neutral squad is cut from PLAYER2's squad on Tile_3_0, set to no side and given 2
		// people on Tile_1_0.
		CYESquadController neutral = Tile(3, 0).SquadsList[0].NewSquadAt(Tile(1, 0));
		neutral.Player = CYE_PLAYER.NONE;
		Tile(1, 1).BuildingOnTile.SpawnPeople(neutral, 2);
		Send(host, 6, 0, 0, 1, 0);
		host.Execute("wait 200");

		// The arriving 6 plus the 2 neutral give 8 for PLAYER1 in a single squad, which must carry
		// PLAYER1's squad type.
		Assert.Equal(0, People(1, 0, CYE_PLAYER.NONE));
		Assert.Equal(8, People(1, 0, CYE_PLAYER.PLAYER1));
		Assert.Single(Tile(1, 0).SquadsList);
		Assert.Equal(CYEBattleScene.Player1SquadType, Tile(1, 0).SquadsList[0].SquadType);
	}

	[Fact]
	public void SquadsOfEnemiesFightUntilOneSideIsKilled()
	{
		CYEConsoleHost host = LocalBattle();
		float kills = CYEGameStateController.Get().GameState.GlobalStatistics.MyKills;
		Send(host, 6, 0, 0, 1, 0, 2, 0, 3, 0);
		host.Execute("wait 600");

		Assert.Equal(0, People(3, 0, CYE_PLAYER.PLAYER2));
		// InRange is inclusive: PLAYER1 must win yet lose some HP, keeping 1 to 5 of the 6 sent.
		Assert.InRange(People(3, 0, CYE_PLAYER.PLAYER1), 1, 5);
		// A local versus counts no statistics.
		Assert.Equal(kills, CYEGameStateController.Get().GameState.GlobalStatistics.MyKills);
	}

	[Fact]
	public void ArchersShootASquadNextToThemWithoutMelee()
	{
		CYEConsoleHost host = LocalBattle();
		// 4 people walk from Tile_0_2 through Tile_1_2 to Tile_2_2, next to the PLAYER2 squad on
		// Tile_3_2.
		Send(host, 4, 0, 2, 1, 2, 2, 2);
		host.Execute("wait 400");

		// No melee starts on Tile_2_2, PLAYER1 loses at least 0.5 of its 4 HP, and the 4 on
		// Tile_3_2 lose nothing.
		Assert.False(Tile(2, 2).DuringCombat);
		Assert.InRange(People(2, 2, CYE_PLAYER.PLAYER1), 0, 3.5f);
		Assert.Equal(4, People(3, 2, CYE_PLAYER.PLAYER2));
	}

	[Fact]
	public void TakenHutRecruitsForItsNewOwner()
	{
		CYEConsoleHost host = LocalBattle();
		Send(host, 6, 0, 0, 1, 0, 1, 1);
		host.Execute("wait 500");

		CYEBuildingController hut = Tile(1, 1).BuildingOnTile;
		Assert.Equal(CYE_PLAYER.PLAYER1, hut.OwnerPlayer);
		float people = People(1, 1, CYE_PLAYER.PLAYER1);
		// RecruitInterval becomes steps at 60 per unit plus 10; an interval of 2 gives wait 130,
		// and exactly one batch of RecruitCount must arrive in that span.
		host.Execute("wait " + Mathf.CeilToInt(hut.RecruitInterval * 60 + 10));
		Assert.Equal(people + hut.RecruitCount, People(1, 1, CYE_PLAYER.PLAYER1));
	}

	[Fact]
	public void HutThatMorphsTurnsItsSquadIntoArchers()
	{
		CYEConsoleHost host = LocalBattle();
		GameObject archers;
		using (EngineHost.Loading())
		{
			archers = new GameObject("Archers", typeof(CYESquadController), typeof(CYESquadDistantAttacks));
			archers.GetComponent<CYESquadController>().SquadType = "Archer";
			archers.GetComponent<CYESquadController>().PersonPrefab = new GameObject("Archer", typeof(CYESquadPersonController));
			EngineHost.MakeAsset(archers.GetComponent<CYESquadController>().PersonPrefab);
			EngineHost.MakeAsset(archers);
		}
		Tile(1, 1).BuildingOnTile.MorphSquadPrefab = archers.GetComponent<CYESquadController>();
		Send(host, 6, 0, 0, 1, 0, 1, 1);
		host.Execute("wait 500");

		CYESquadController squad = Tile(1, 1).SquadsList[0];
		Assert.Single(Tile(1, 1).SquadsList);
		Assert.Equal("Archer", squad.SquadType);
		Assert.Equal(CYE_PLAYER.PLAYER1, squad.Player);
		Assert.True(squad.HelperDistantAttacks);
		// At least the 6 sent must remain after the morph; more are allowed, since the hut can
		// recruit during the 500 steps.
		Assert.True(squad.PeopleHPSumValue + squad.InactivePeopleHPSumValue >= 6);
	}

	[Fact]
	public void SquadOnItsFoodTileGathersIt()
	{
		CYEConsoleHost host = LocalBattle();
		Send(host, 6, 0, 0, 1, 0, 2, 0, 2, 1);
		host.Execute("wait 700");

		Assert.Equal(CYE_PLAYER.PLAYER1, Tile(2, 1).Player);
		Assert.True(CYEMainResourcesController.Get().GetResourceQuantity(CYE_PLAYER.PLAYER1, "Food") > 0);
		// The pattern needs a nonzero first digit after "Food ": "Food 12" passes and "Food 0"
		// fails.
		Assert.Matches("PLAYER1 holds Food [1-9]", host.Execute("show"));
	}

	[Fact]
	public void PauseResumesRestartsAndLeaves()
	{
		CYEConsoleHost host = LocalBattle();
		host.Execute("click PauseButton");
		Assert.Contains("World (speed 0)", host.Execute("show"));
		host.Execute("click BackToBattleButton");
		Assert.Contains("World (speed 1)", host.Execute("show"));

		// A send is started before Try again, so the restart can be seen to bring all 6 back to
		// Tile_0_0 and show Ready again.
		Send(host, 3, 0, 0, 1, 0);
		host.Execute("click PauseButton");
		host.Execute("click TryAgainButton");
		host.Execute("wait 200");
		Assert.Contains("ReadyButton", host.Execute("show"));
		Assert.Equal(6, People(0, 0, CYE_PLAYER.PLAYER1));

		host.Execute("click PauseButton");
		host.Execute("click MainMenuButton");
		host.Execute("wait 200");
		Assert.Contains("Scene: " + CYEStart.MainMenuSceneName, host.Execute("show"));
	}

	[Fact]
	public void FasterButtonChangesTheSpeedOfACampaignBattle()
	{
		CYEConsoleHost host = GoalTests.StartGame();
		GoalTests.OpenCampaignMap(host);
		GoalTests.Fight(host, CYEStartContent.CampaignBattles[0]);
		host.Execute("click PrepareSplashButton");
		host.Execute("wait 5");

		host.Execute("click FasterButton");
		Assert.Contains("World (speed 2)", host.Execute("show"));
		// A second press returns to speed 1, so the button switches between 1 and 2.
		host.Execute("click FasterButton");
		Assert.Contains("World (speed 1)", host.Execute("show"));
	}

	[Fact]
	public void BlowsSpareWalkingPeopleUnlessTheyReachThemAndKillTheLastStanding()
	{
		CYEConsoleHost host = LocalBattle();
		Send(host, 3, 0, 0, 1, 0);
		CYESquadController walking = Tile(1, 0).SquadsList[0];
		// A blow of 2 leaves the walking squad's 3 inactive HP untouched.
		walking.KillPeople(2, 1, true);
		Assert.Equal(3, walking.InactivePeopleHPSumValue);

		// With the fourth argument true the blow of 1.5 lands: 3 HP falls to 1.5, and only 2 of
		// the 3 inactive people remain.
		walking.KillPeople(1.5f, 1, false, true);
		Assert.Equal(1.5f, walking.InactivePeopleHPSumValue);
		Assert.Equal(2, walking.InactivePeople.Count);

		CYESquadController standing = Tile(0, 0).SquadsList[0];
		// 10 exceeds the 6 HP standing on Tile_0_0; IsKilled is set by the call itself, while the
		// tile's list is checked only after one more step.
		standing.KillPeople(10, 1, true);
		Assert.True(standing.IsKilled);
		host.Execute("wait 1");
		Assert.Empty(Tile(0, 0).SquadsList);
	}

	[Fact]
	public void HintFingerFromASquadOnTheLastTileOfItsPathRunsWithoutErrors()
	{
		CYEConsoleHost host = LocalBattle();
		List<string> errors = new List<string>();
		// Only exceptions are kept; the listener is removed in finally because logMessageReceived
		// is static and would otherwise go on collecting in later tests.
		Application.LogCallback listener = (message, trace, type) => { if (type == LogType.Exception) errors.Add(message); };
		Application.logMessageReceived += listener;
		try
		{
			// The squad on Tile_0_0 stands on the path's last tile, so one tile is left to show.
			GameObject go = new GameObject("Finger");
			// The object stays inactive until every field is set, so the component's start-up
			// code, which runs on SetActive(true), sees them filled.
			go.SetActive(false);
			CYEFingerDrawPath finger = go.AddComponent<CYEFingerDrawPath>();
			finger.TilesList.Add(Tile(1, 0));
			finger.TilesList.Add(Tile(0, 0));
			finger.StartFromClosestSquad = true;
			finger.LineDrawerPrefab = CYEMainConfig.Get().InputSettings.LineDrawerPrefab.GetComponent<CYELineDrawer>();
			finger.FingerSpriteRender = new GameObject("FingerSprite").AddComponent<SpriteRenderer>();
			go.SetActive(true);
			host.Execute("wait 30");

			// Only one of the two tiles remains once the path starts from the squad, and no
			// exception may have been logged meanwhile.
			Assert.Single(finger.TilesList);
			Assert.Empty(errors);
		}
		finally
		{
			Application.logMessageReceived -= listener;
		}
	}

	[Fact]
	public void OnlyASquadOfTheSameTypeSharesATileWithItsSide()
	{
		LocalBattle();
		CYESquadController squad = Tile(0, 0).SquadsList[0];
		CYESquadController other = Tile(0, 2).SquadsList[0];
		CYESquadController enemy = Tile(3, 0).SquadsList[0];

		// The friendly squad on Tile_0_2 and the enemy on Tile_3_0 both pass; once the friendly
		// one becomes Archer it is refused, so type matters for the squad's own side.
		Assert.True(squad.CanStandWithOtherSquad(other));
		Assert.True(squad.CanStandWithOtherSquad(enemy));
		other.SquadType = "Archer";
		Assert.False(squad.CanStandWithOtherSquad(other));
	}
}
