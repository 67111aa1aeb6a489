using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The game's campaigns and the battles offered for local and online multiplayer.
/// </summary>
public class CYECampaignsList : MonoBehaviour
{
	public List<CYECampaignDescription> Campaigns = new List<CYECampaignDescription>();
	public List<CYEBattleDescription> LocalMultiBattles = new List<CYEBattleDescription>();
	public List<CYEBattleDescription> OnlineMultiBattles = new List<CYEBattleDescription>();

	public bool HasCampaign(string campaignName)
	{
		foreach (CYECampaignDescription campaign in Campaigns)
		{
			if (campaign && campaign.name == campaignName)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Local battles for skirmish and local versus play, online battles otherwise.
	/// </summary>
	public List<CYEBattleDescription> GetMultiBattlesForCurrentMode()
	{
		if (CYEGameStateController.IsLocalMultiplayer())
		{
			return LocalMultiBattles;
		}
		return OnlineMultiBattles;
	}

	/// <summary>
	/// The online battles this account may play: all for a premium account, only those open to
	/// free accounts otherwise.
	/// </summary>
	public List<CYEBattleDescription> GetOnlyAvailableOnlineMultiBattles()
	{
		bool free = CYEGameStateController.Get().IsFreeAccount();
		List<CYEBattleDescription> result = new List<CYEBattleDescription>();
		foreach (CYEBattleDescription battle in OnlineMultiBattles)
		{
			if (battle && (!free || battle.AvailableOnFreeAccountStatus))
			{
				result.Add(battle);
			}
		}
		return result;
	}
}
