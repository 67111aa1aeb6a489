using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Mission goals and the end of a campaign battle, played from the start program: the campaign
/// map's "Let's fight", the goals panel, a battle won or lost (the squads of one side removed the
/// way the game removes a squad), the summary and what is kept.
/// </summary>
public class GoalTests : EngineTest
{
	internal static CYEConsoleHost StartGame()
	{
		CYEStart.Start();
		EngineHost.Step();
		return new CYEConsoleHost();
	}

	// Conquer, the campaign, and "Let's fight" on the village's battle panel.
	internal static string OpenCampaignMap(CYEConsoleHost host)
	{
		host.Execute("click ConquerButton");
		host.Execute("click " + CYEStartContent.CampaignMapScene + "Button");
		host.Execute("wait 150");
		return host.Execute("show");
	}

	internal static void Fight(CYEConsoleHost host, string battle)
	{
		foreach (CYEStoryMapBattleController village in Object.FindObjectsOfType<CYEStoryMapBattleController>())
		{
			if (village.name == battle)
			{
				CYEStoryMapUI.Get().ShowBattlePanel(village);
			}
		}
		host.Execute("click BP_LetsFightButton");
		host.Execute("wait 150");
		host.Execute("click SkipButton");
		host.Execute("click ReadyButton");
		host.Execute("wait 10");
	}

	internal static void RemoveSquads(CYE_PLAYER player)
	{
		foreach (CYESquadController squad in new List<CYESquadController>(CYEWorldController.Get().AllSquads))
		{
			if (squad.Player == player)
			{
				squad.DestroySquad();
			}
		}
	}

	[Fact]
	public void WonBattleTicksItsGoalsPaysRespectAndUnlocksTheNext()
	{
		CYEConsoleHost host = StartGame();
		OpenCampaignMap(host);
		Fight(host, CYEStartContent.CampaignBattles[0]);

		host.Execute("click GoalsButton");
		string goals = host.Execute("show");
		Assert.Contains("MainGoalText: Crush your enemies", goals);
		Assert.Contains("AdditionalGoalText1: Without items", goals);
		Assert.Contains("AdditionalGoalText2: No squad above 8", goals);
		host.Execute("click CloseGoalsButton");
		// The overview opens again as often as it is asked for.
		host.Execute("click GoalsButton");
		Assert.Contains("Header: Mission Summary", host.Execute("show"));
		host.Execute("click CloseGoalsButton");

		// An item of the player on the board breaks "Without items", a kill by a Generia squad
		// of the player the third goal.
		CYEItemsController items = CYEIngameUI.Get().ItemsControllerForPlayer1;
		items.SpawnItem(CYEMainSetupPhaseController.Get().AvailableItems[0].ItemPrefab, CYEWorldController.Get().AllTiles[0], CYE_PLAYER.PLAYER1, Vector3.zero, 0, -1);
		CYEWorldController.Get().UpdateKillStatistics(CYE_PLAYER.PLAYER1, CYEBattleScene.Player2SquadType, 1, null);
		RemoveSquads(CYE_PLAYER.PLAYER2);
		host.Execute("wait 300");
		Assert.Contains("YeahButton (button)", host.Execute("show"));
		host.Execute("click YeahButton");
		host.Execute("wait 10");
		string summary = host.Execute("show");
		Assert.Contains("MainGoalCheckbox: [checkbox_yes]", summary);
		Assert.Contains("AdditionalGoalCheckbox1: [checkbox_no]", summary);
		Assert.Contains("AdditionalGoalCheckbox2: [checkbox_no]", summary);

		host.Execute("click CampaignMapButton");
		host.Execute("wait 150");
		string map = host.Execute("show");
		Assert.Contains("RespectPointsText: 2", map);
		Assert.Contains("battle " + CYEStartContent.CampaignBattles[0] + " (won)", map);

		host.Execute("quit");
		EngineHost.Reset();
		host = StartGame();
		map = OpenCampaignMap(host);
		Assert.Contains("RespectPointsText: 2", map);
		Assert.Contains("battle " + CYEStartContent.CampaignBattles[0] + " (won)", map);
	}

	[Fact]
	public void GoalsShowOnTheStartOfABattleTriedAgain()
	{
		CYEConsoleHost host = StartGame();
		// The config's setting that shows the goals when a battle is started or tried again.
		CYEMainConfig.Get().PrefabMainConfig.DebugSettings.ShowMissionGoalsOnStart = true;
		host.Execute("click ConquerButton");
		host.Execute("click SkirmishButton");
		host.Execute("click BattleButton");
		host.Execute("wait 150");
		host.Execute("click PauseButton");
		host.Execute("click TryAgainButton");
		host.Execute("wait 150");
		Assert.Contains("Header: Mission Summary", host.Execute("show"));

		host.Execute("click CloseGoalsButton");
		host.Execute("click ReadyButton");
		host.Execute("click PrepareSplashButton");
		host.Execute("wait 10");
		Assert.Contains("World (speed 1)", host.Execute("show"));
	}

	[Fact]
	public void LostBattleShowsFailureAndUnlocksNothing()
	{
		CYEConsoleHost host = StartGame();
		OpenCampaignMap(host);
		Fight(host, CYEStartContent.CampaignBattles[0]);
		RemoveSquads(CYE_PLAYER.PLAYER1);
		host.Execute("wait 300");

		Assert.Contains("DamnButton (button)", host.Execute("show"));
		Assert.False(CYEWorldController.Get().BattleState.WasWon);
		Assert.Equal(0, CYEGameStateController.Get().CurrentCampaign.RespectPoints);
	}

	[Fact]
	public void BattleWithoutMissionIsWonWhenTheEnemyIsGone()
	{
		CYEConsoleHost host = StartGame();
		host.Execute("click ConquerButton");
		host.Execute("click SkirmishButton");
		host.Execute("click BattleButton");
		host.Execute("wait 150");
		host.Execute("click ReadyButton");
		host.Execute("wait 10");
		Object.Destroy(CYEMissionController.Get().gameObject);
		host.Execute("wait 1");
		RemoveSquads(CYE_PLAYER.PLAYER2);
		host.Execute("wait 300");

		Assert.True(CYEWorldController.Get().FinishedGame);
		Assert.Equal(CYE_GAMERESULTTYPE.PLAYER1WINS, CYEWorldController.Get().GameResult);
		// The slow lead-in to the victory screen has begun.
		Assert.Contains("World (speed 0.25)", host.Execute("show"));
	}

	[Fact]
	public void TakeYourTimeGoalFailsWhenReachedTooEarly()
	{
		GameObject go = new GameObject("Goal");
		CYECrushYourEnemiesGoal goal = go.AddComponent<CYECrushYourEnemiesGoal>();
		goal.TakeYourTime = 30;
		EngineHost.Step();

		Assert.False(goal.SetIsCompleted());
		Assert.False(goal.PermanentlyCanBeAchieved);
	}
}
