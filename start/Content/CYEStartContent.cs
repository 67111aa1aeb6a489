using UnityEngine;

/// <summary>
/// The campaign map and battle scenes of the start program, built in code, and the campaigns
/// list that names them (one campaign, and the battles of the skirmish, local and online lists).
/// </summary>
public static class CYEStartContent
{
	public const string CampaignMapScene = "campaign_map";
	public static readonly string[] CampaignBattles = { "battle_village1", "battle_village2", "battle_village3" };
	public const string SkirmishBattle = "skirmish_1";
	public const string DuelBattle = "duel_1";

	/// <summary>
	/// Registers the campaign map and the battle scenes (after the main menu, which the start
	/// registers first), and the "NetController" prefab the online battle instantiates.
	/// </summary>
	public static void RegisterScenes()
	{
		EngineHost.RegisterScene(CampaignMapScene, CYECampaignMapScene.Build);
		for (int i = 0; i < CampaignBattles.Length; i++)
		{
			string name = CampaignBattles[i];
			int variant = i;
			EngineHost.RegisterScene(name, () => { CYEBattleScene.Build(name, CYEBattleScene.Kind.Campaign, variant); CYECampaignMapScene.BattleStory(name, variant); });
		}
		EngineHost.RegisterScene(SkirmishBattle, () => CYEBattleScene.Build(SkirmishBattle, CYEBattleScene.Kind.Local, 1));
		EngineHost.RegisterScene(DuelBattle, () => CYEBattleScene.Build(DuelBattle, CYEBattleScene.Kind.Online, 0));

		using (EngineHost.Loading())
		{
			GameObject net = CYEContentKit.Obj("NetController", null, typeof(PhotonView), typeof(CYENetViewController));
			EngineHost.RegisterResource("NetController", net);
		}
	}

	/// <summary>
	/// The campaign (its object named like its map scene, with its battles list) and the local and
	/// online battles. The descriptions are assets (outside the scene), each named like the scene
	/// it loads.
	/// </summary>
	public static void FillCampaignsList(CYECampaignsList list)
	{
		using (EngineHost.Loading())
		{
			GameObject root = new GameObject("CampaignsContent");
			GameObject campaign = CYEContentKit.Obj(CampaignMapScene, root.transform, typeof(CYECampaignDescription), typeof(CYEBattlesList));
			CYECampaignDescription description = campaign.GetComponent<CYECampaignDescription>();
			description.CampaignName = "Campaigns/" + CampaignMapScene;
			description.TotalRespectCount = 3 * CampaignBattles.Length;
			// The last battle is premium: not for a free account.
			for (int i = 0; i < CampaignBattles.Length; i++)
			{
				campaign.GetComponent<CYEBattlesList>().Battles.Add(Battle(CampaignBattles[i], campaign.transform, i < CampaignBattles.Length - 1));
			}
			list.Campaigns.Add(description);
			list.LocalMultiBattles.Add(Battle(SkirmishBattle, root.transform, true));
			list.OnlineMultiBattles.Add(Battle(DuelBattle, root.transform, true));
			EngineHost.MakeAsset(root);
		}
	}

	/// <summary>
	/// A battle's description: the object named like its scene, its name a localization term.
	/// </summary>
	public static CYEBattleDescription Battle(string scene, Transform parent, bool free)
	{
		CYEBattleDescription battle = CYEContentKit.Obj(scene, parent, typeof(CYEBattleDescription)).GetComponent<CYEBattleDescription>();
		battle.BattleName = "Battles/" + scene;
		battle.AvailableOnFreeAccountStatus = free;
		battle.AvailableSquadTypesInBattle.Add(CYEBattleScene.Player1SquadType);
		battle.AvailableSquadTypesInBattle.Add(CYEBattleScene.Player2SquadType);
		battle.AvailableResourceTypesInBattle.Add("Food");
		return battle;
	}
}
