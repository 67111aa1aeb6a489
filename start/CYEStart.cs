using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The host's part of the start: registers what the engine's build would hold (the scenes, the
/// main menu first, and the Resources: "CYEMAINCONFIG", "CYEGAMESTATECONTROLLER" with the
/// campaigns list, "CYEMAINNET") and loads the main menu.
/// </summary>
public static class CYEStart
{
	public const string GameStateControllerResource = "CYEGAMESTATECONTROLLER";
	public const string NetControllerResource = "CYEMAINNET";

	public static string MainMenuSceneName;

	public static void Setup()
	{
		CYEMainConfig config = CYEMainConfigAsset.Register();
		MainMenuSceneName = config.MainMenuSceneName;
		RegisterGameStateController();
		// The online duel's controller (CYENetController.Get() makes it and keeps it across scenes).
		using (EngineHost.Loading())
		{
			EngineHost.RegisterResource(NetControllerResource, new GameObject(NetControllerResource, typeof(CYENetController)));
		}
		EngineHost.RegisterScene(MainMenuSceneName, CYEMainMenuScene.Build);
		CYEStartContent.RegisterScenes();
	}

	/// <summary>
	/// The game state controller's prefab: CYEGameStateController.Get() makes it when no scene
	/// holds one; it keeps itself across scenes and loads the saved state.
	/// </summary>
	static void RegisterGameStateController()
	{
		CYECampaignsList list;
		using (EngineHost.Loading())
		{
			GameObject listObject = new GameObject("CampaignsList");
			list = listObject.AddComponent<CYECampaignsList>();
			EngineHost.MakeAsset(listObject);
		}
		CYEStartContent.FillCampaignsList(list);
		using (EngineHost.Loading())
		{
			GameObject go = new GameObject(GameStateControllerResource);
			go.AddComponent<CYEGameStateController>().CampaignsList = list;
			EngineHost.RegisterResource(GameStateControllerResource, go);
		}
	}

	/// <summary>
	/// Setup and the main menu, as the engine starts with the first scene.
	/// </summary>
	public static void Start()
	{
		Setup();
		SceneManager.LoadScene(MainMenuSceneName);
	}
}
