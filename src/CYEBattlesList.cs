using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The battles of one campaign (sits beside its CYECampaignDescription).
/// </summary>
public class CYEBattlesList : MonoBehaviour
{
	public List<CYEBattleDescription> Battles = new List<CYEBattleDescription>();
}
