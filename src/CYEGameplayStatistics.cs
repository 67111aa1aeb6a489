/*
 * Gameplay counters for visits, results, kills and seized tiles, used per battle by CYEBattleState
 * and globally by CYEGameState. Merge combines two copies by taking the maximum of each counter.
 */
using UnityEngine;
using System.Xml.Serialization;
using System;

[Serializable]
public class CYEGameplayStatistics
{
    /// <summary>
    /// Set by CYEGameState once its multiplayer totals are built; Merge leaves it unchanged.
    /// </summary>
    public bool WasInitialized = false;

    public int Visits = 0;
    public int Wins = 0;
    public int Loses = 0;
    public int Draws = 0;
    public int Escapes = 0;
    public float TotalSingleKills = 0;
    public float TotalMultiKills = 0;
    public float EnemyKills = 0;
    public float MyKills = 0;
    public int SeizedTiles = 0;

    /// <summary>
    /// Takes maxima rather than sums, so merging two saves of the same progress does not double it:
    /// 3 wins and 5 wins give 5. Returns false only for null input.
    /// </summary>
    public bool Merge(CYEGameplayStatistics stat)
    {
        if (stat == null) 
        {
            return false;
        }

        this.Visits = Mathf.Max(this.Visits, stat.Visits);
        this.Wins = Mathf.Max(this.Wins, stat.Wins);
        this.Loses = Mathf.Max(this.Loses, stat.Loses);
        this.Draws = Mathf.Max(this.Draws, stat.Draws);
        this.Escapes = Mathf.Max(this.Escapes, stat.Escapes);
        this.TotalSingleKills = Mathf.Max(this.TotalSingleKills, stat.TotalSingleKills);
        this.TotalMultiKills = Mathf.Max(this.TotalMultiKills, stat.TotalMultiKills);
        this.EnemyKills = Mathf.Max(this.EnemyKills, stat.EnemyKills);
        this.MyKills = Mathf.Max(this.MyKills, stat.MyKills);
        this.SeizedTiles = Mathf.Max(this.SeizedTiles, stat.SeizedTiles);

        return true;
    }
}
