/*
 * Plays a skirmish against the computer through the console host. The main menu is clicked through
 * with the difficulty raised twice, and a CYEAIArmyController must then exist. The tiles PLAYER2
 * holds are recorded before Ready. After a long wait, both a PLAYER2 squad and a PLAYER2 tile must
 * lie outside that record.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The computer opponent of a skirmish, started from the main menu as the program starts it.
/// </summary>
public class AIArmyTests : EngineTest
{
	[Fact]
	public void ComputerSideMovesAndTakesATile()
	{
		CYEConsoleHost host = GoalTests.StartGame();
		host.Execute("click ConquerButton");
		host.Execute("click SkirmishButton");
		host.Execute("click NextDifficultLevelButton");
		host.Execute("click NextDifficultLevelButton");
		host.Execute("click BattleButton");
		host.Execute("wait 150");
		Assert.NotNull(Object.FindObjectOfType<CYEAIArmyController>());

		// Taken before Ready, so anything PLAYER2 holds later but not here counts as a gain.
		List<CYETileController> heldBefore = new List<CYETileController>();
		foreach (CYETileController tile in CYEWorldController.Get().AllTiles)
		{
			if (tile.Player == CYE_PLAYER.PLAYER2)
			{
				heldBefore.Add(tile);
			}
		}
		host.Execute("click ReadyButton");
		host.Execute("wait 900");

		bool moved = false, taken = false;
		foreach (CYESquadController squad in CYEWorldController.Get().AllSquads)
		{
			moved |= squad.Player == CYE_PLAYER.PLAYER2 && !heldBefore.Contains(squad.MyTile);
		}
		foreach (CYETileController tile in CYEWorldController.Get().AllTiles)
		{
			taken |= tile.Player == CYE_PLAYER.PLAYER2 && !heldBefore.Contains(tile);
		}
		Assert.True(moved, "no squad of PLAYER2 left its side's tiles");
		Assert.True(taken, "PLAYER2 took no tile");
	}
}
