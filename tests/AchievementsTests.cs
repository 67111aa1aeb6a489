using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Back in the main menu after battles: the menu works, the respect of the campaigns reaches its
/// achievement, and Statistics, Achievements, Leaderboard and Credits do their part.
/// </summary>
public class AchievementsTests : EngineTest
{
	// A campaign battle won, then the map's pause menu back to the main menu.
	static void WinFirstBattleAndGoToMenu(CYEConsoleHost host)
	{
		GoalTests.OpenCampaignMap(host);
		GoalTests.Fight(host, CYEStartContent.CampaignBattles[0]);
		GoalTests.RemoveSquads(CYE_PLAYER.PLAYER2);
		host.Execute("wait 300");
		host.Execute("click YeahButton");
		host.Execute("click CampaignMapButton");
		host.Execute("wait 150");
		host.Execute("click PauseButton");
		host.Execute("click MainMenuButton");
		host.Execute("wait 150");
	}

	[Fact]
	public void MenuAfterBattlesShowsStatisticsAndTheRespectAchievement()
	{
		List<string> log = new List<string>();
		Application.LogCallback listener = (message, trace, type) => log.Add(message);
		Application.logMessageReceived += listener;
		try
		{
			CYEConsoleHost host = GoalTests.StartGame();
			WinFirstBattleAndGoToMenu(host);
			WinFirstBattleAndGoToMenu(host);

			Assert.Contains("ConquerButton (button) \"Conquer\" at 240 250\n", host.Execute("show"));
			ATAchievements.Achievement respect = AchieveThat.Get().Achievements.GetAchievementSavedState(CYEGameStateController.TotalRespectAchievementID);
			Assert.Equal(ATAchievements.Achievement.STATE.UNLOCKED, respect.State);

			host.Execute("click PlayerStatisticsButton");
			string statistics = host.Execute("show");
			Assert.Contains("Battles: 2", statistics);
			Assert.Contains("Won: 2", statistics);
			host.Execute("click BackButton");

			host.Execute("click AchievementsButton");
			Assert.Contains("  " + CYEGameStateController.TotalRespectAchievementID + " UNLOCKED 3/3", log);
			Assert.Contains("  FIRST_BEER HIDDEN 0/1", log);

			// Signed out, the leaderboard asks to sign in and opens nothing.
			host.Execute("click LeaderboardButton");
			Assert.Contains("ConquerButton (button) \"Conquer\" at 240 250\n", host.Execute("show"));

			host.Execute("click CreditsButton");
			Assert.Contains("CreditsText:", host.Execute("show"));
			host.Execute("click BackButton");
			host.Execute("wait 30");
			Assert.DoesNotContain("CreditsText:", host.Execute("show"));

			// The achievement server takes the unlocked one over after a restart.
			host.Execute("quit");
			EngineHost.Reset();
			GoalTests.StartGame().Execute("wait 1");
			Assert.Equal(ATAchievements.Achievement.STATE.UNLOCKED, AchieveThat.Get().Achievements.Methods.GetAchievement(CYEGameStateController.TotalRespectAchievementID).State);
		}
		finally
		{
			Application.logMessageReceived -= listener;
		}
	}

	[Fact]
	public void ScoreCountsWinsAndTakesOffLossesAndEscapes()
	{
		CYEGameStateController state = CYEGameStateController.Get();

		Assert.Equal(5, state.CalculateScore(3, 2, 1));
		Assert.Equal(0, state.CalculateScore(0, 1, 0));
	}
}
