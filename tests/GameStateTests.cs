/*
 * These tests check how saved progress and settings merge: which side wins for each field, how
 * lists are joined, and when Merge returns false. MakeController puts a state controller on a new
 * GameObject, gives it a campaigns list whose online battles carry the given names, and returns it
 * through Get. Battle builds a battle state whose win flags and win count follow `won`, with the
 * given number of visits. The first test saves, reloads into an emptied state and then merges; the
 * others call the Merge methods of single parts directly.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Save, load and merge of the player's progress and settings.
/// </summary>
public class GameStateTests : EngineTest
{
	static CYEGameStateController MakeController(params string[] onlineBattles)
	{
		GameObject go = new GameObject("CYEGAMESTATECONTROLLER");
		CYEGameStateController controller = go.AddComponent<CYEGameStateController>();
		controller.CampaignsList = go.AddComponent<CYECampaignsList>();
		foreach (string battle in onlineBattles)
		{
			// Each name becomes a GameObject with a battle description in the online multiplayer
			// list; the totals test uses "duel".
			controller.CampaignsList.OnlineMultiBattles.Add(new GameObject(battle).AddComponent<CYEBattleDescription>());
		}
		return CYEGameStateController.Get();
	}

	static CYEBattleState Battle(string name, bool won, int visits)
	{
		// A won battle also starts with IsJustWon set, and Wins is 1 for won and 0 otherwise.
		CYEBattleState battle = new CYEBattleState { NameID = name, WasWon = won, IsJustWon = won };
		battle.Statistics.Visits = visits;
		battle.Statistics.Wins = won ? 1 : 0;
		return battle;
	}

	[Fact]
	public void SavedStateMergesWithAnotherSave()
	{
		CYEGameStateController controller = MakeController("duel");
		CYEGameState mine = controller.GameState;
		mine.SFXVolume = 0.5f;
		mine.ShownGlobalStuff.Add("intro");
		CYECampaignState campaign = new CYECampaignState { NameID = "c1", RespectPoints = 3 };
		campaign.VisitedBattles.Add(Battle("b1", false, 1));
		mine.VisitedCampaigns.Add(campaign);
		// SaveState writes into the test's own data folder made by EngineTest.
		controller.SaveState();

		CYEGameState other = new CYEGameState { SFXVolume = 0.8f, GlobalRankingPlace = 7 };
		other.ShownGlobalStuff.Add("intro");
		other.ShownGlobalStuff.Add("outro");
		CYECampaignState otherCampaign = new CYECampaignState { NameID = "c1", RespectPoints = 9, IsUnlocked = true };
		otherCampaign.VisitedBattles.Add(Battle("b1", true, 4));
		otherCampaign.VisitedBattles.Add(Battle("b2", false, 2));
		other.VisitedCampaigns.Add(otherCampaign);
		other.VisitedCampaigns.Add(new CYECampaignState { NameID = "c2" });
		other.Achievements.Add(new ATAchievements.Achievement { ID = "a1", State = ATAchievements.Achievement.STATE.UNLOCKED });
		other.AlmanachState.DiscoveredHints.Add(new CYEAlmanachHintState { NameID = "h1", IsFresh = true });

		// The state is cleared before LoadState, so a volume of 0.5 can only have come from the
		// save.
		controller.GameState = null;
		controller.LoadState();
		CYEGameState loaded = controller.GameState;
		Assert.Equal(0.5f, loaded.SFXVolume);
		// Merge returns true when the other state could be merged in.
		Assert.True(loaded.Merge(other));

		// The other side's volume, 0.8, replaces the loaded 0.5.
		Assert.Equal(0.8f, loaded.SFXVolume);
		// Shown entries are joined without a duplicate: "intro" is kept once and "outro" is added.
		Assert.Equal(new List<string> { "intro", "outro" }, loaded.ShownGlobalStuff);
		// The loaded side has no ranking place (0), so 7 is taken.
		Assert.Equal(7, loaded.GlobalRankingPlace);
		// c1 is merged with its match and c2 is added, which makes 2 campaigns.
		Assert.Equal(2, loaded.VisitedCampaigns.Count);
		CYECampaignState merged = loaded.VisitedCampaigns[0];
		Assert.True(merged.IsUnlocked);
		// The higher respect points, 9 over 3, are kept.
		Assert.Equal(9, merged.RespectPoints);
		// b1 is merged and b2 is added, which makes 2 battles.
		Assert.Equal(2, merged.VisitedBattles.Count);
		Assert.True(merged.VisitedBattles[0].WasWon);
		// The win and the 4 visits of the other side's b1 replace the lost battle with 1 visit.
		Assert.Equal(4, merged.VisitedBattles[0].Statistics.Visits);
		Assert.Single(loaded.Achievements);
		Assert.Equal("h1", loaded.AlmanachState.DiscoveredHints[0].NameID);
		// The merged hint is a new object, not the other state's instance.
		Assert.NotSame(other.AlmanachState.DiscoveredHints[0], loaded.AlmanachState.DiscoveredHints[0]);
	}

	[Fact]
	public void MergeRulesKeepTheBetterSide()
	{
		MakeController();
		// The first win brings its just-won flag; an existing win keeps its own.
		CYEBattleState won = Battle("b", true, 1);
		won.IsJustWon = false;
		// Merging a win into a win returns true, but the existing IsJustWon false stays as it is.
		Assert.True(won.Merge(Battle("b", true, 1)));
		Assert.False(won.IsJustWon);
		// A different NameID or a null input is refused with false.
		Assert.False(won.Merge(Battle("other", true, 1)));
		Assert.False(won.Merge(null));

		// A hint stays fresh only while both sides have it fresh.
		CYEAlmanachState almanach = new CYEAlmanachState();
		almanach.DiscoveredHints.Add(new CYEAlmanachHintState { NameID = "h", IsFresh = true });
		almanach.Merge(new List<CYEAlmanachHintState> { new CYEAlmanachHintState { NameID = "h", IsFresh = false } });
		// A hint that is fresh on one side and not on the other ends up not fresh.
		Assert.False(almanach.DiscoveredHints[0].IsFresh);

		// Ranking place 0 is unset; else the lower place wins.
		CYEGameState state = new CYEGameState { GlobalRankingPlace = 5 };
		state.Merge(new CYEGameState { GlobalRankingPlace = 0 });
		// Ranking place 0 from the other side is ignored, so 5 stays.
		Assert.Equal(5, state.GlobalRankingPlace);
		state.Merge(new CYEGameState { GlobalRankingPlace = 3 });
		// 3 is lower than 5, so it replaces it.
		Assert.Equal(3, state.GlobalRankingPlace);
		Assert.False(state.Merge(null));

		// The map position is taken only when this side has none.
		CYECampaignState campaign = new CYECampaignState { NameID = "c" };
		campaign.Merge(new CYECampaignState { NameID = "c", LastWorldMapPlayerPos = new Vector3(1, 2, 0) });
		// This side had no position, so (1, 2, 0) is taken; the later (5, 5, 0) is not.
		Assert.Equal(new Vector3(1, 2, 0), campaign.LastWorldMapPlayerPos);
		campaign.Merge(new CYECampaignState { NameID = "c", LastWorldMapPlayerPos = new Vector3(5, 5, 0) });
		Assert.Equal(new Vector3(1, 2, 0), campaign.LastWorldMapPlayerPos);
		// Campaigns with different NameIDs are not merged.
		Assert.False(campaign.Merge(new CYECampaignState { NameID = "d" }));
	}

	[Fact]
	public void OnlineTotalsAreBuiltOnceFromOnlineBattles()
	{
		CYEGameStateController controller = MakeController("duel");
		CYEGameState state = controller.GameState;
		// Only "duel" is in the online list; "skirmish" with its 5 visits is not.
		CYECampaignState none = new CYECampaignState { NameID = "none_campaign_map" };
		none.VisitedBattles.Add(Battle("duel", true, 3));
		none.VisitedBattles.Add(Battle("skirmish", true, 5));
		state.VisitedCampaigns.Add(none);
		CYECampaignState again = new CYECampaignState { NameID = "c1" };
		again.VisitedBattles.Add(Battle("duel", true, 3));
		state.VisitedCampaigns.Add(again);

		state.UpdateOnlyMultiGlobalStatistics();
		// 3 is one duel's visits: the skirmish's 5 are left out, and the duel is not counted twice
		// (which would give 6).
		Assert.Equal(3, state.OnlyMultiGlobalStatistics.Visits);
		Assert.True(state.OnlyMultiGlobalStatistics.WasInitialized);
		// With WasInitialized set, a second call does not add to the totals again.
		state.UpdateOnlyMultiGlobalStatistics();
		Assert.Equal(3, state.OnlyMultiGlobalStatistics.Visits);
	}

	[Fact]
	public void VolumeSettingCurve()
	{
		CYEGameState state = new CYEGameState { SFXVolume = 0.5f, MusicVolume = 0f, VoiceVolume = 1f };
		// On this curve a setting of 0.5 gives 0.75, 0 gives 0 and 1 gives 1, compared to 3
		// decimals.
		Assert.Equal(0.75f, state.GetSFXVolume(), 3);
		Assert.Equal(0f, state.GetMusicVolume(), 3);
		Assert.Equal(1f, state.GetVoiceVolume(), 3);
	}
}
