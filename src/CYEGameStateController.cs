using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using I2.Loc;

//////////////////////////////////////////////
//
// CYEGameStateController
//
//////////////////////////////////////////////
/// <summary>
/// Keeps the player's progress and settings (one CYEGameState) across scenes, loads it from and
/// saves it to a file under Application.persistentDataPath, and knows the current campaign.
/// </summary>
public class CYEGameStateController : MonoBehaviour
{
	public enum LocalMultiplayerStates
	{
		None,
		VersusAI,
		VersusHuman
	}

	/// <summary>
	/// The device one side plays with in local versus play.
	/// </summary>
	public class ControlSetup
	{
		public enum ControlType
		{
			Mouse,
			Gamepad,
			Touch
		}

		public ControlType _ControlType = ControlType.Mouse;
		public int _InputID = 0;
	}

	public const string SaveFileName = "GameState.xml";
	public const string NoneCampaignNameID = "none_campaign_map";
	public const string TotalRespectAchievementID = "TOTAL_RESPECT";
	public const string TotalBeerAchievementID = "TOTAL_BEER";

	public static bool ShowOtherLogs = false;
	public static LocalMultiplayerStates LocalMultiplayerState = LocalMultiplayerStates.None;

	private static CYEGameStateController m_Instance = null;

	/// <summary>
	/// The controller found in the scene, else a copy of the Resources prefab
	/// "CYEGAMESTATECONTROLLER", else a new object; the saved state is loaded on first use.
	/// </summary>
	public static CYEGameStateController Get()
	{
		if (m_Instance == null)
		{
			m_Instance = FindObjectOfType<CYEGameStateController>();
			if (m_Instance == null)
			{
				GameObject prefab = Resources.Load("CYEGAMESTATECONTROLLER") as GameObject;
				GameObject g = prefab ? Instantiate(prefab) as GameObject : new GameObject();
				g.name = "CYEGAMESTATECONTROLLER";
				m_Instance = g.GetComponent<CYEGameStateController>();
				if (m_Instance == null)
				{
					m_Instance = g.AddComponent<CYEGameStateController>();
				}
			}
			m_Instance.LoadStateOnce();
		}
		return m_Instance;
	}

	public CYECampaignsList CampaignsList;

	[HideInInspector]
	public CYEGameState GameState;
	[HideInInspector]
	public CYECampaignState CurrentCampaign;
	[HideInInspector]
	public string LastActiveCampaignMapNameID = string.Empty;

	[HideInInspector]
	public ControlSetup BarbariansControlSetup = new ControlSetup();
	[HideInInspector]
	public ControlSetup GeneriaControlSetup = new ControlSetup();

	[HideInInspector]
	public bool WasGamePadOn = false;
	[HideInInspector]
	public int LastFirstGamePadID = 0;
	[HideInInspector]
	public bool WasMainMenuShown = false;
	[HideInInspector]
	public bool WasUpdateStatisticsAfterBattle = false;

	// Cloud save state; the sign-in service is not reached, so these only keep their values.
	[HideInInspector]
	public bool WasFirstSuccessfullCloudLoad = false;
	[HideInInspector]
	public string CloudSignedUserID = string.Empty;
	[HideInInspector]
	public bool ForceSaveInCloud = false;

	private bool WasLoaded = false;
	private bool IsSavePending = false;
	private float TimeToSave = 0f;

	void Awake()
	{
		if (m_Instance != null && m_Instance != this)
		{
			Destroy(this);
			return;
		}
		m_Instance = this;
		DontDestroyOnLoad(gameObject);
		LoadStateOnce();
	}

	void OnDestroy()
	{
		if (m_Instance == this)
		{
			m_Instance = null;
		}
	}

	/// <summary>
	/// Runs a save asked for with NotifySaveState once its delay (real time) is over.
	/// </summary>
	void Update()
	{
		if (IsSavePending)
		{
			TimeToSave -= Time.unscaledDeltaTime;
			if (TimeToSave <= 0f)
			{
				SaveState();
			}
		}
	}

	public static string GetSaveFilePath()
	{
		return Path.Combine(Application.persistentDataPath, SaveFileName);
	}

	void LoadStateOnce()
	{
		if (!WasLoaded)
		{
			WasLoaded = true;
			LoadState();
		}
	}

	/// <summary>
	/// Reads the saved state; with no save file (first start) a new state is made.
	/// </summary>
	public void LoadState()
	{
		string path = GetSaveFilePath();
		if (File.Exists(path))
		{
			XmlSerializer serializer = new XmlSerializer(typeof(CYEGameState));
			using (FileStream stream = File.OpenRead(path))
			{
				GameState = (CYEGameState)serializer.Deserialize(stream);
			}
			if (ShowOtherLogs)
			{
				Debug.Log("Game state loaded from " + path);
			}
		}
		else
		{
			GameState = new CYEGameState();
		}
		CurrentCampaign = null;
	}

	/// <summary>
	/// Writes the state to the save file (through a temporary file, so a failed write leaves the
	/// old save whole). A missing state is made new first.
	/// </summary>
	public void SaveState()
	{
		IsSavePending = false;
		if (GameState == null)
		{
			GameState = new CYEGameState();
		}
		GameState.ModifiedTime = System.DateTime.UtcNow.Ticks;

		string path = GetSaveFilePath();
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		string tmpPath = path + ".tmp";
		XmlSerializer serializer = new XmlSerializer(typeof(CYEGameState));
		using (FileStream stream = File.Create(tmpPath))
		{
			serializer.Serialize(stream, GameState);
		}
		File.Move(tmpPath, path, true);
		if (ShowOtherLogs)
		{
			Debug.Log("Game state saved to " + path);
		}
	}

	/// <summary>
	/// Asks for a save in the given number of real-time seconds; an earlier pending save is kept.
	/// </summary>
	public void NotifySaveState(float delay)
	{
		if (!IsSavePending || delay < TimeToSave)
		{
			TimeToSave = delay;
		}
		IsSavePending = true;
	}

	/// <summary>
	/// Starts over with a new state and saves it.
	/// </summary>
	public bool ResetGame()
	{
		GameState = new CYEGameState();
		CurrentCampaign = null;
		LastActiveCampaignMapNameID = string.Empty;
		SaveState();
		return true;
	}

	/// <summary>
	/// Makes the named campaign current, adding its state when the campaign is known but not yet
	/// visited. An empty name means the campaign of the loaded story map, or the no-campaign entry
	/// for a battle started outside a campaign. Returns false (nothing changed) for an unknown name.
	/// </summary>
	public bool UpdateCurrentCampaign(string campaignName)
	{
		if (string.IsNullOrEmpty(campaignName))
		{
			campaignName = CYEWorldController.IsStoryMap ? Application.loadedLevelName : NoneCampaignNameID;
		}

		foreach (CYECampaignState state in GameState.VisitedCampaigns)
		{
			if (state != null && state.NameID == campaignName)
			{
				CurrentCampaign = state;
				return true;
			}
		}

		if (campaignName != NoneCampaignNameID && (CampaignsList == null || !CampaignsList.HasCampaign(campaignName)))
		{
			return false;
		}

		CYECampaignState newState = new CYECampaignState();
		newState.NameID = campaignName;
		// The first campaign of the list is open from the start.
		newState.IsUnlocked = CampaignsList != null && CampaignsList.Campaigns.Count > 0 && CampaignsList.Campaigns[0] && CampaignsList.Campaigns[0].name == campaignName;
		GameState.VisitedCampaigns.Add(newState);
		CurrentCampaign = newState;
		return true;
	}

	/// <summary>
	/// Makes the campaign current and loads its story map scene (named like the campaign).
	/// </summary>
	public void LoadCampaign(string storyMapScene)
	{
		if (!UpdateCurrentCampaign(storyMapScene))
		{
			Debug.LogError("Unknown campaign: " + storyMapScene);
			return;
		}
		LastActiveCampaignMapNameID = storyMapScene;

		if (CYELoadingScreenUI.Get())
		{
			CYELoadingScreenUI.Get().FateToScene(storyMapScene);
		}
		else
		{
			Application.LoadLevel(storyMapScene);
		}
	}

	/// <summary>
	/// Counts the outcome of the current battle once: a win, loss or draw from the leading player's
	/// side when the game is finished, else an escape; into the battle's, the global and (online)
	/// the multiplayer statistics. Local two-human games are not counted, like their kills.
	/// Returns true when something was counted.
	/// </summary>
	public bool UpdateStatisticsAfterBattle()
	{
		if (WasUpdateStatisticsAfterBattle)
		{
			return false;
		}
		CYEWorldController world = CYEWorldController.Get();
		if (!world || world.StoryMapController || world.BattleState == null || LocalMultiplayerState == LocalMultiplayerStates.VersusHuman)
		{
			return false;
		}

		CYEBattleState battle = world.BattleState;
		if (battle.Statistics == null)
		{
			battle.Statistics = new CYEGameplayStatistics();
		}
		List<CYEGameplayStatistics> statistics = new List<CYEGameplayStatistics>();
		statistics.Add(battle.Statistics);
		statistics.Add(GameState.GlobalStatistics);
		if (CYENetArmyController.Get())
		{
			GameState.UpdateOnlyMultiGlobalStatistics();
			statistics.Add(GameState.OnlyMultiGlobalStatistics);
		}

		CYE_PLAYER leading = world.GetLeadingPlayer();
		bool won = (world.GameResult == CYE_GAMERESULTTYPE.PLAYER1WINS && leading == CYE_PLAYER.PLAYER1)
			|| (world.GameResult == CYE_GAMERESULTTYPE.PLAYER2WINS && leading == CYE_PLAYER.PLAYER2);

		foreach (CYEGameplayStatistics stat in statistics)
		{
			if (!world.FinishedGame)
			{
				stat.Escapes++;
			}
			else if (world.GameResult == CYE_GAMERESULTTYPE.DRAW)
			{
				stat.Draws++;
			}
			else if (won)
			{
				stat.Wins++;
			}
			else
			{
				stat.Loses++;
			}
		}

		WasUpdateStatisticsAfterBattle = true;
		return true;
	}

	/// <summary>
	/// Sets the steps of the achievement that follows the respect of all campaigns together.
	/// With value off the platform is told only when the total has grown past the saved steps.
	/// </summary>
	public void UpdateTotalRespectPointsForAchievementSteps(bool value = true)
	{
		int total = 0;
		foreach (CYECampaignState campaign in GameState.VisitedCampaigns)
		{
			if (campaign != null)
			{
				total += Mathf.Max(campaign.RespectPoints, 0);
			}
		}
		SetAchievementSteps(TotalRespectAchievementID, total, value);
	}

	/// <summary>
	/// Sets the steps of the achievement that follows the beer of all campaigns together, the
	/// way the respect one is set.
	/// </summary>
	public void UpdateTotalBeerForAchievementSteps(bool value = true)
	{
		int total = 0;
		foreach (CYECampaignState campaign in GameState.VisitedCampaigns)
		{
			if (campaign != null)
			{
				total += Mathf.Max(campaign.BeerCount, 0);
			}
		}
		SetAchievementSteps(TotalBeerAchievementID, total, value);
	}

	void SetAchievementSteps(string id, int steps, bool always)
	{
		if (!AchieveThat.Get() || !AchieveThat.Get().Achievements || !AchieveThat.Get().Achievements.Methods || steps <= 0)
		{
			return;
		}

		ATAchievements.Achievement saved = AchieveThat.Get().Achievements.GetAchievementSavedState(id);
		if (always || saved == null || saved.CurrentSteps < steps)
		{
			AchieveThat.Get().Achievements.Methods.SetStepsAchievement(id, steps);
			// The saved state is what the achievement server takes over on the next start.
			if (AchieveThat.Get().Achievements.UpdateSavedState(id))
			{
				NotifySaveState(1f);
			}
		}
	}

	/// <summary>
	/// Follows the saved language, or with none saved the system's language when it is offered
	/// (else the first one offered).
	/// </summary>
	public void UpdateDefaultLanguage()
	{
		if (GameState.Language != string.Empty)
		{
			LocalizationManager.CurrentLanguage = GameState.Language;
			return;
		}

		List<string> languages = LocalizationManager.GetAllLanguages();
		string systemLanguage = Application.systemLanguage.ToString();
		if (languages.Contains(systemLanguage))
		{
			LocalizationManager.CurrentLanguage = systemLanguage;
		}
		else if (languages.Count > 0)
		{
			LocalizationManager.CurrentLanguage = languages[0];
		}
	}

	public void SetPlayerName(string playerName)
	{
		GameState.PlayerName = playerName;
		SaveState();
	}

	/// <summary>
	/// The multiplayer score from the multiplayer-only statistics, kept as the current high score.
	/// </summary>
	public int UpdateCurrentMultiHighScore()
	{
		CYEGameplayStatistics stat = GameState.OnlyMultiGlobalStatistics;
		GameState.CurrentMultiHighScore = CalculateScore(stat.Wins, stat.Loses, stat.Escapes);
		return GameState.CurrentMultiHighScore;
	}

	/// <summary>
	/// Three points a won duel, one off a lost one and two off an abandoned one; never below 0.
	/// </summary>
	public int CalculateScore(int wonCount, int loseCount, int abandonedCount)
	{
		return Mathf.Max(0, wonCount * 3 - loseCount - abandonedCount * 2);
	}

	/// <summary>
	/// Premium only when the store reports the premium item bought.
	/// </summary>
	public bool IsPremiumAccount()
	{
		return Soomla.Store.CYEStore.IsPremiumBought();
	}

	public bool IsFreeAccount()
	{
		return !IsPremiumAccount();
	}

	public static bool IsLocalMultiplayer()
	{
		return LocalMultiplayerState != LocalMultiplayerStates.None;
	}

	/// <summary>
	/// Pads are always looked for where they are the way to play (consoles, Android TV).
	/// </summary>
	public static bool HaveToDetectGamepad()
	{
		return Application.isConsolePlatform || CheckIsAndroidTV();
	}

	/// <summary>
	/// The gamepad detection setting is offered only where pads need not be detected.
	/// </summary>
	public static bool CanDisableGamepad()
	{
		return !HaveToDetectGamepad();
	}

	/// <summary>
	/// An Android device without a touch screen is a TV (played with a pad).
	/// </summary>
	public static bool CheckIsAndroidTV()
	{
		return Application.platform == RuntimePlatform.Android && !Input.touchSupported;
	}
}
