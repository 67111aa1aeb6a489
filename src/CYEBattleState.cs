/*
 * Holds the saved progress of one battle: win flags, respect points, beer counts, achieved goals
 * and statistics. Merge folds in a second copy of the same battle, combining scalars by maximum,
 * unioning goals by NameID and passing statistics to CYEGameplayStatistics.Merge. SetWon records
 * the first victory and notifies the mission controller.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using System;

[Serializable]
public class CYEBattleState
{
    public string NameID;
    public bool WasWon;
    public bool IsJustWon;
    public int PrevRespectPoints;
    public int ObtainedRespectPoints;
    /// <summary>
    /// Сохранение уже выигранных целей в бою
    /// </summary>
    public List<CYEMissionGoalState> AchievedGoals = new List<CYEMissionGoalState>();
    public CYEGameplayStatistics Statistics = new CYEGameplayStatistics();
    public int TotalEarnedBeers = 0;
    public int BeersToEarn = 0;

    /// <summary>
    /// Returns false for a null battle or a different NameID and leaves this state untouched.
    /// Otherwise it returns false only when the statistics merge fails. PrevRespectPoints is not
    /// merged.
    /// </summary>
    public bool Merge(CYEBattleState battle)
    {
        if (battle == null)
        {
            return false;
        }
        if (this.NameID != battle.NameID)
        {
            return false;
        }

        bool result = true;

        // Win flags are taken from the other copy only when it has won and this one has not, so an
        // existing IsJustWon here stays as it is.
        if (this.WasWon == false && battle.WasWon == true)
        {
            this.WasWon = this.WasWon || battle.WasWon;
            this.IsJustWon = this.IsJustWon || battle.IsJustWon;
        }
        this.ObtainedRespectPoints = Mathf.Max(this.ObtainedRespectPoints, battle.ObtainedRespectPoints);
        this.TotalEarnedBeers = Mathf.Max(this.TotalEarnedBeers, battle.TotalEarnedBeers);
        this.BeersToEarn = Mathf.Max(this.BeersToEarn, battle.BeersToEarn);


        if (this.AchievedGoals == null)
        {
            this.AchievedGoals = new List<CYEMissionGoalState>();
        }

        if (battle.AchievedGoals != null)
        {
            foreach (CYEMissionGoalState goal in battle.AchievedGoals)
            {
                bool has = false;
                foreach (CYEMissionGoalState has2Goal in this.AchievedGoals)
                {
                    // A goal with an empty NameID never matches, so it is always appended.
                    if (goal.NameID.Length > 0 && goal.NameID == has2Goal.NameID)
                    {
                        has = true;
                        break;
                    }
                }
                if (!has)
                {
                    // The incoming goal object itself is added, not a copy, so both states share
                    // it.
                    this.AchievedGoals.Add(goal);
                }
            }
        }

        if (this.Statistics == null)
        {
            this.Statistics = new CYEGameplayStatistics();
        }
        if (battle.Statistics != null)
        {
            if (!this.Statistics.Merge(battle.Statistics))
            {
                result = false;
            }
        }
        return result;
    }

    /// <summary>
    /// Acts only on the first win, so IsJustWon and the controller flag are raised once. Later
    /// calls change nothing.
    /// </summary>
    public void SetWon()
    {
        if (this.WasWon == false)
        {
            this.WasWon = true;
            this.IsJustWon = true;
            if (CYEMissionController.Get())
            {
                CYEMissionController.Get().BattleIsJustWon = true;
            }
        }
    }
}
