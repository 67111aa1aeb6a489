/*
 * Records which almanach hints were found and whether each is still fresh. It merges another saved
 * hint list into this one by NameID, so two saves combine without duplicate entries.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using System;

[Serializable]
public class CYEAlmanachHintState
{
    public string NameID;
    public bool IsFresh;
}

[Serializable]
public class CYEAlmanachState
{
    public List<CYEAlmanachHintState> DiscoveredHints = new List<CYEAlmanachHintState>();

    /// <summary>
    /// Returns true in every case. A null list changes nothing, and DiscoveredHints is recreated
    /// only once a hint is actually processed.
    /// </summary>
    public bool Merge(List<CYEAlmanachHintState> hints)
    {
        bool result = true;
        if (hints != null)
        {
            foreach (CYEAlmanachHintState hint in hints)
            {

                bool has = false;
                if (this.DiscoveredHints == null)
                {
                    this.DiscoveredHints = new List<CYEAlmanachHintState>();
                }
                foreach (CYEAlmanachHintState hasHint in this.DiscoveredHints)
                {
                    if (hint.NameID == hasHint.NameID)
                    {
                        // A hint stays fresh only if both copies are fresh, so a hint seen on
                        // either side counts as seen.
                        hasHint.IsFresh = hasHint.IsFresh && hint.IsFresh;
                        has = true;
                        break;
                    }
                }
                if (!has)
                {
                    // Unmatched hints are copied into a new object, so this state shares no hint
                    // instances with the incoming list.
                    CYEAlmanachHintState newHint = new CYEAlmanachHintState();
                    newHint.IsFresh = hint.IsFresh;
                    newHint.NameID = hint.NameID; 
                    this.DiscoveredHints.Add(newHint);
                }
            }
        }
        return result;
    }
}
