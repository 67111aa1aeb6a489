/*
 * Holds the whole saved game: settings, multiplayer score and ranking, shown-once markers,
 * almanach, achievements, visited campaigns and statistics. Merge folds another saved state into
 * this one, keeping the more advanced value of each field. It passes nested parts to the Merge
 * methods of CYEAlmanachState, ATAchievements.Achievement, CYECampaignState and
 * CYEGameplayStatistics. UpdateOnlyMultiGlobalStatistics fills the multiplayer-only statistics
 * once, from the recorded statistics of the online multiplayer battles.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using System;

[Serializable]
public class CYEGameState
{
    public long ModifiedTime;

    public bool CanShowGoalsOnStart = false;
    public bool IsStartFromMap = false;
    public bool WasFirstSmoothControllByFinger = false;

    public bool ShowHints = true;

    public float SFXVolume = 1.0f;
    public float MusicVolume = 1.0f;
    public float VoiceVolume = 1.0f;

    public bool ComplexEffects = true;
    public string Language = string.Empty;
    public bool DetectGamePads = true;

    public string PlayerName = string.Empty;
    public int CurrentMultiHighScore = 0;
    public int LastMultiHighScore = 0;
    public int MultiHighScoreDiff = 0;
    public int GlobalRankingPlace = 0;
    public int LastGlobalRankingPlace = 0;

    public string CurrentLocalMultiplayerDifficultLevel = string.Empty;
    public string CurrentLocalMultiplayerDifficultLevelLocalizedName = string.Empty;

    public List<string> ShownGlobalStuff = new List<string>();

    public CYEAlmanachState AlmanachState = new CYEAlmanachState();
    /// <summary>
    /// Ачивки игрока
    /// </summary>
    public List<ATAchievements.Achievement> Achievements = new List<ATAchievements.Achievement>();
    /// <summary>
    /// Список посещенных кампаний
    /// </summary>
    public List<CYECampaignState> VisitedCampaigns = new List<CYECampaignState>();
    public CYEGameplayStatistics GlobalStatistics = new CYEGameplayStatistics();
    public CYEGameplayStatistics OnlyMultiGlobalStatistics = new CYEGameplayStatistics();

    public List<string> LastChoosedItems = new List<string>();
    public List<string> LastChoosedItemsBySecondPlayer = new List<string>();

    /// <summary>
    /// Maps the slider value through 1 - (1 - v)^2, so 0.5 gives 0.75 while 0 and 1 stay fixed. The
    /// music and voice getters use the same curve.
    /// </summary>
    public float GetSFXVolume()
    {
        return (1.0f - Mathf.Pow(1.0f - this.SFXVolume, 2));
    }

    public float GetMusicVolume()
    {
        return (1.0f - Mathf.Pow(1.0f - this.MusicVolume, 2));
    }

    public float GetVoiceVolume()
    {
        return (1.0f - Mathf.Pow(1.0f - this.VoiceVolume, 2.0f));
    }

    /// <summary>
    /// Language, PlayerName, ModifiedTime, CanShowGoalsOnStart and the chosen-item lists are not
    /// merged and keep this instance's values. Returns false on null input, or when any nested
    /// merge reports false; even then, the rest of the merge continues.
    /// </summary>
    public bool Merge(CYEGameState state)
    {
        bool result = true;
        if (state == null)
        {
            return false;
        }

        // Once either copy has hints turned on, the merged state has them on.
        this.ShowHints = this.ShowHints || state.ShowHints;

        // Volumes take the higher value, so merging 0.2 and 0.8 yields 0.8.
        this.SFXVolume = Mathf.Max(this.SFXVolume, state.SFXVolume);
        this.MusicVolume = Mathf.Max(this.MusicVolume, state.MusicVolume);
        this.VoiceVolume = Mathf.Max(this.VoiceVolume, state.VoiceVolume);
        this.WasFirstSmoothControllByFinger = this.WasFirstSmoothControllByFinger || state.WasFirstSmoothControllByFinger;

        if (this.ShownGlobalStuff == null)
        {
            this.ShownGlobalStuff = new List<string>();
        }
        if (state.ShownGlobalStuff != null)
        {
            foreach (string stuff in state.ShownGlobalStuff)
            {
                if (false == this.ShownGlobalStuff.Contains(stuff))
                {
                    this.ShownGlobalStuff.Add(stuff);
                }
            }
        }

        if (this.AlmanachState == null)
        {
            this.AlmanachState = new CYEAlmanachState();
        }
        // The almanach merge runs only when the other state has a hint list.
        if (state.AlmanachState != null)
        {
            if (state.AlmanachState.DiscoveredHints != null)
            {
                if (false == this.AlmanachState.Merge(state.AlmanachState.DiscoveredHints))
                {
                    result = false;
                }
            }
        }

        if (this.Achievements == null)
        {
            this.Achievements = new List<ATAchievements.Achievement>();
        }
        if (state.Achievements != null)
        {
            foreach (ATAchievements.Achievement ach in state.Achievements)
            {

                bool has = false;
                foreach (ATAchievements.Achievement has2Ach in this.Achievements)
                {
                    // Achievements match by a non-empty ID on this side. Unmatched ones are
                    // appended by reference.
                    if (has2Ach.ID.Length > 0 && has2Ach.ID == ach.ID)
                    {
                        if (false == has2Ach.Merge(ach))
                        {
                            result = false;
                        }
                        has = true;
                        break;
                    }
                }
                if (!has)
                {
                    this.Achievements.Add(ach);
                }
            }
        }

        if (this.VisitedCampaigns == null)
        {
            this.VisitedCampaigns = new List<CYECampaignState>();
        }
        if (state.VisitedCampaigns != null)
        {
            foreach (CYECampaignState camp in state.VisitedCampaigns)
            {

                bool has = false;
                foreach (CYECampaignState has2Camp in this.VisitedCampaigns)
                {
                    // Campaigns match by this side's non-empty NameID and are merged in place. New
                    // ones are appended by reference.
                    if (has2Camp.NameID.Length > 0 && has2Camp.NameID == camp.NameID)
                    {
                        if (false == has2Camp.Merge(camp))
                        {
                            result = false;
                        }
                        has = true;
                        break;
                    }
                }
                if (!has)
                {
                    this.VisitedCampaigns.Add(camp);
                }
            }
        }

        if (this.GlobalStatistics == null)
        {
            this.GlobalStatistics = new CYEGameplayStatistics();
        }
        if (state.GlobalStatistics != null)
        {
            if (false == this.GlobalStatistics.Merge(state.GlobalStatistics))
            {
                result = false;
            }
        }
        // Both high scores merge by maximum, while MultiHighScoreDiff is not merged.
        this.CurrentMultiHighScore = Mathf.Max(this.CurrentMultiHighScore, state.CurrentMultiHighScore);
        this.LastMultiHighScore = Mathf.Max(this.LastMultiHighScore, state.LastMultiHighScore);
        // Ranking places treat 0 as unknown and a smaller number as better. For example, 0 and 12
        // give 12, while 5 and 12 give 5.
        if (state.GlobalRankingPlace > 0)
        {
            if (this.GlobalRankingPlace == 0)
            {
                this.GlobalRankingPlace = state.GlobalRankingPlace;
            }
            else
            {
                this.GlobalRankingPlace = Mathf.Min(this.GlobalRankingPlace, state.GlobalRankingPlace);
            }
        }
        if (state.LastGlobalRankingPlace > 0)
        {
            if (this.LastGlobalRankingPlace == 0)
            {
                this.LastGlobalRankingPlace = state.LastGlobalRankingPlace;
            }
            else
            {
                this.LastGlobalRankingPlace = Mathf.Min(this.LastGlobalRankingPlace, state.LastGlobalRankingPlace);
            }
        }

        // Runs after the campaigns are merged. A first-time rebuild therefore counts battles from
        // both saves before the other save's multiplayer totals are merged by maximum.
        this.UpdateOnlyMultiGlobalStatistics();
        if (state.OnlyMultiGlobalStatistics != null)
        {
            if (false == this.OnlyMultiGlobalStatistics.Merge(state.OnlyMultiGlobalStatistics))
            {
                result = false;
            }
        }

        return result;
    }

    /// <summary>
    /// Creates the multiplayer statistics if they are missing and builds them only once; existing
    /// visits or WasInitialized skip the rebuild. If the game state controller has no campaigns
    /// list yet, nothing is marked, so a later call tries again.
    /// </summary>
    public void UpdateOnlyMultiGlobalStatistics()
    {
        if (this.OnlyMultiGlobalStatistics == null) 
        {
            this.OnlyMultiGlobalStatistics = new CYEGameplayStatistics();
        }
        if (this.OnlyMultiGlobalStatistics != null)
        {
            if (this.OnlyMultiGlobalStatistics.Visits > 0)
            {
                this.OnlyMultiGlobalStatistics.WasInitialized = true;
            }
            if (false == this.OnlyMultiGlobalStatistics.WasInitialized && CYEGameStateController.Get().CampaignsList != null)
            {
                // Names of the online multiplayer battle assets. Each visited battle's NameID is
                // compared against them.
                List<string> multiBattles = new List<string>();
                foreach (CYEBattleDescription multiBattle in CYEGameStateController.Get().CampaignsList.OnlineMultiBattles)
                {
                    if (multiBattle != null)
                    {
                        multiBattles.Add(multiBattle.name);
                    }
                }
                foreach (CYECampaignState camp in this.VisitedCampaigns)
                {
                    if (camp != null)
                    {
                        foreach (CYEBattleState battle in camp.VisitedBattles)
                        {
                            if (battle == null)
                            {
                                continue;
                            }

                            int multiIndex = 0;
                            foreach (string multiBattle in multiBattles)
                            {
                                if (multiBattle == battle.NameID)
                                {
                                    if (battle.Statistics != null)
                                    {
                                        this.OnlyMultiGlobalStatistics.Visits += battle.Statistics.Visits;
                                        this.OnlyMultiGlobalStatistics.Wins += battle.Statistics.Wins;
                                        this.OnlyMultiGlobalStatistics.Loses += battle.Statistics.Loses;
                                        this.OnlyMultiGlobalStatistics.Draws += battle.Statistics.Draws;
                                        this.OnlyMultiGlobalStatistics.Escapes += battle.Statistics.Escapes;
                                        this.OnlyMultiGlobalStatistics.TotalSingleKills += battle.Statistics.TotalSingleKills;
                                        this.OnlyMultiGlobalStatistics.TotalMultiKills += battle.Statistics.TotalMultiKills;
                                        this.OnlyMultiGlobalStatistics.EnemyKills += battle.Statistics.EnemyKills;
                                        this.OnlyMultiGlobalStatistics.MyKills += battle.Statistics.MyKills;
                                        this.OnlyMultiGlobalStatistics.SeizedTiles += battle.Statistics.SeizedTiles;
                                    }
                                    // Removing the matched name counts each multiplayer battle at
                                    // most once, even if it was visited in several campaigns. The
                                    // break right after RemoveAt stops the foreach from going on
                                    // over the changed list.
                                    multiBattles.RemoveAt(multiIndex);
                                    break;
                                }
                                multiIndex++;
                            }
                        }
                    }
                }
                // Marked even when no battle matched, so the rebuild is not repeated.
                this.OnlyMultiGlobalStatistics.WasInitialized = true;
            }
        }
    }
}
