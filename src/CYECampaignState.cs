/*
 * Stores per-campaign save data, including shop stock and owned items, and merges a second copy of
 * the same campaign into it. CYECampaignState.Merge ORs the unlock and finish flags, takes maxima
 * of counters and unions the shown-stuff strings. It then walks VisitedBattles, ShopItems and
 * MyItems, passing each entry with a matching NameID to CYEBattleState.Merge,
 * CYEShopItemState.Merge or CYEMyItemState.Merge and appending the rest. The result is false when
 * the names differ or any nested merge reports false.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using System;

[Serializable]
public class CYEShopItemState
{
    public string NameID;
    public int AvailableQuantity;
    public bool IsFreshDelivery;

    /// <summary>
    /// Keeps the larger stock and treats a delivery as fresh if either copy marks it. Returns false
    /// without changes for null input or a different NameID.
    /// </summary>
    public bool Merge(CYEShopItemState item)
    {
        if (item == null)
        {
            return false;
        }
        if (item.NameID != this.NameID)
        {
            return false;
        }
        this.AvailableQuantity = Mathf.Max(this.AvailableQuantity, item.AvailableQuantity);
        this.IsFreshDelivery = this.IsFreshDelivery || item.IsFreshDelivery;

        return true;
    }
}

[Serializable]
public class CYEMyItemState
{
    public string NameID;
    public int Quantity;

    /// <summary>
    /// Keeps the larger owned quantity, so merging saves with 3 and 5 of an item yields 5, not 8.
    /// Null input or a different NameID returns false.
    /// </summary>
    public bool Merge(CYEMyItemState item)
    {
        if (item == null)
        {
            return false;
        }
        if (item.NameID != this.NameID)
        {
            return false;
        }
        this.Quantity = Mathf.Max(this.Quantity, item.Quantity);

        return true;
    }
}

[Serializable]
public class CYECampaignState
{
    public string NameID;
    public bool IsUnlocked;
    public bool IsJustUnlocked;
    public bool IsFinished;
    public bool IsJustFinished;
    public int RespectPoints = 0;
    public int LastRespectPoints = 0;
    public int BeerCount = 0;
    public int LastBeerCount = 0;
    public bool IsCurrentStoryBattle = false;
    public string CurrentBattleNameID = string.Empty;
    public List<string> ShownStuff = new List<string>();
    public List<CYEBattleState> VisitedBattles = new List<CYEBattleState>();
    public List<CYEShopItemState> ShopItems = new List<CYEShopItemState>();
    public List<CYEMyItemState> MyItems = new List<CYEMyItemState>();
    /// <summary>
    /// A z of 666 marks a position that has not been stored yet; Merge tests for it.
    /// </summary>
    public Vector3 LastWorldMapPlayerPos = new Vector3(0, 0, 666);

    /// <summary>
    /// LastRespectPoints, LastBeerCount, IsCurrentStoryBattle and CurrentBattleNameID are not
    /// merged and keep this instance's values. Flags are ORed, so a campaign unlocked or finished
    /// in either save stays so.
    /// </summary>
    public bool Merge(CYECampaignState state)
    {
        if (state == null)
        {
            return false;
        }
        bool result = true;

        if (this.NameID != state.NameID)
        {
            return false;
        }

        this.IsUnlocked = this.IsUnlocked || state.IsUnlocked;
        this.IsJustUnlocked = this.IsJustUnlocked || state.IsJustUnlocked;
        this.IsFinished = this.IsFinished || state.IsFinished;
        this.IsJustFinished = this.IsJustFinished || state.IsJustFinished;
        this.RespectPoints = Mathf.Max(this.RespectPoints, state.RespectPoints);
        this.BeerCount = Mathf.Max(this.BeerCount, state.BeerCount);

        // This position is replaced when it is unset (z is 666) or lies at x and y of zero. For
        // example, (0,0,666) merged with (4,2,0) becomes (4,2,0), while (4,2,0) stays even if the
        // other is (7,1,0).
        if (this.LastWorldMapPlayerPos.z == 666 || (this.LastWorldMapPlayerPos.x == 0 && this.LastWorldMapPlayerPos.y == 0))
        {
            this.LastWorldMapPlayerPos = state.LastWorldMapPlayerPos;
        }

        if (this.ShownStuff == null)
        {
            this.ShownStuff = new List<string>();
        }
        if (state.ShownStuff != null)
        {
            foreach (string stuff in state.ShownStuff)
            {
                // Contains compares strings by value, so an entry already here, or added earlier
                // in this loop, is not added again.
                if (!this.ShownStuff.Contains(stuff))
                {
                    this.ShownStuff.Add(stuff);
                }
            }
        }

        if (this.VisitedBattles == null)
        {
            this.VisitedBattles = new List<CYEBattleState>();
        }
        if (state.VisitedBattles != null)
        {
            foreach (CYEBattleState battle in state.VisitedBattles)
            {

                bool has = false;
                foreach (CYEBattleState has2Battle in this.VisitedBattles)
                {
                    // The match requires this side's NameID to be non-empty, so a stored battle
                    // without a name never absorbs an incoming one.
                    if (has2Battle.NameID.Length > 0 && has2Battle.NameID == battle.NameID)
                    {
                        if (false == has2Battle.Merge(battle))
                        {
                            result = false;
                        }
                        has = true;
                        break;
                    }
                }
                if (!has)
                {
                    // Unmatched battles are added by reference, not copied, so later changes show
                    // in both states.
                    this.VisitedBattles.Add(battle);
                }
            }
        }

        if (this.ShopItems == null)
        {
            this.ShopItems = new List<CYEShopItemState>();
        }
        if (state.ShopItems != null)
        {
            foreach (CYEShopItemState item in state.ShopItems)
            {

                bool has = false;
                foreach (CYEShopItemState has2Item in this.ShopItems)
                {
                    // Here the incoming item's NameID must be non-empty, so nameless items are
                    // always appended rather than merged. MyItems below follows the same rule.
                    if (item.NameID.Length > 0 && item.NameID == has2Item.NameID)
                    {
                        if (false == has2Item.Merge(item))
                        {
                            result = false;
                        }
                        has = true;
                        break;
                    }
                }
                if (!has)
                {
                    this.ShopItems.Add(item);
                }
            }
        }

        if (this.MyItems == null)
        {
            this.MyItems = new List<CYEMyItemState>();
        }
        if (state.MyItems != null)
        {
            foreach (CYEMyItemState item in state.MyItems)
            {

                bool has = false;
                foreach (CYEMyItemState has2Item in this.MyItems)
                {
                    if (item.NameID.Length > 0 && item.NameID == has2Item.NameID)
                    {
                        if (false == has2Item.Merge(item))
                        {
                            result = false;
                        }
                        has = true;
                        break;
                    }
                }
                if (!has)
                {
                    this.MyItems.Add(item);
                }
            }
        }

        return result;
    }
}
