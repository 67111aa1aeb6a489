/*
 * Runs the main menu scene. Start builds battle, campaign and multiplayer battle buttons from list
 * assets, and the button callbacks then switch between the campaign, multiplayer mode, battle
 * choice, secret word, settings, statistics and credits panels, tracked in CurrentPanel. Get
 * returns a lazily found instance, but it refuses to search while a world controller exists. Each
 * frame, Update matches button interactivity, premium sprites, the fade, music and the
 * gamepad-dependent control dropdowns to the state held on CYEGameStateController, and LateUpdate
 * keeps the selected element scrolled into view. The chosen battle and its list index are stored
 * separately per LocalMultiplayerState and reached through two properties that switch on that
 * shared static, so callers set the state before opening the battle panel. Settings toggles write
 * to the sound manager, screen or saved game state and then refresh their ON/OFF button.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using Trollpants.CloudOnce;
using Trollpants.CloudOnce.QuickStart;
using I2.Loc;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class CYEMainMenuUI : MonoBehaviour
{
	/// <summary>
	/// Cached instance returned by Get. Awake sets it and ResetInstance clears it.
	/// </summary>
	private static CYEMainMenuUI m_Instance;

	/// <summary>
	/// The "Content" child of BattlesPanelObject, found in Start. Its first child serves as the
	/// template for the generated battle buttons.
	/// </summary>
	GameObject ContentObject;

	/// <summary>
	/// Gates the scene search in Get. It becomes false when a world controller is present, and
	/// Awake, Start, the first Update, OnDestroy, OnApplicationQuit and ResetInstance set it back
	/// to true.
	/// </summary>
	public static bool CanFindInstance = true;
	/// <summary>
	/// Returns the cached instance when one is held. On a miss it searches only while
	/// CanFindInstance is true. If a CYEWorldController exists it blocks further searches and
	/// returns null, so code shared with gameplay scenes gets no menu there.
	/// </summary>
	public static CYEMainMenuUI Get()
	{
		if (CYEMainMenuUI.CanFindInstance && CYEMainMenuUI.m_Instance == null)
		{
			if (CYEWorldController.Get())
			{
				// Searching stays blocked until one of the resets listed on CanFindInstance, so
				// repeated calls in a world scene cost only a flag check.
				CYEMainMenuUI.CanFindInstance = false;
			}
			else
			{
				// FindObjectOfType scans the loaded objects, which is why it runs only on a cache
				// miss. Finding a menu means the scene is not a story map, so IsStoryMap is
				// cleared.
				CYEMainMenuUI.m_Instance = (CYEMainMenuUI)UnityEngine.Object.FindObjectOfType(typeof(CYEMainMenuUI));
				if (CYEMainMenuUI.m_Instance)
				{
					CYEWorldController.IsStoryMap = false;
				}
			}
		}
		return CYEMainMenuUI.m_Instance;
	}

	/// <summary>
	/// Forces the next Get to search again, for example after the scene changes.
	/// </summary>
	public static void ResetInstance()
	{
		CYEMainMenuUI.m_Instance = null;
		CYEMainMenuUI.CanFindInstance = true;
	}

	/// <summary>
	/// The cached reference is left as is. Unity's overloaded null comparison treats a destroyed
	/// component as null, so the next Get will still take the search path once the flag is true.
	/// </summary>
	void OnDestroy()
	{
		CYEMainMenuUI.CanFindInstance = true;
	}

	void OnApplicationQuit()
	{
		CYEMainMenuUI.CanFindInstance = true;
	}

	/// <summary>
	/// Battle selection used when LocalMultiplayerState is neither VersusAI nor VersusHuman. It is
	/// read and written through CurrentSellectedBattle.
	/// </summary>
	protected CYEBattleDescription OnlineMultiCurrentSellectedBattle = null;

	/// <summary>
	/// Index into the controller's OnlineMultiBattles chosen by the quick match button. It is
	/// passed straight to UpdateCurrentSellectionOfBattle.
	/// </summary>
	protected int OnlineCurrentSellectedRandomBattleFromListID = 0;

	protected int OnlineCurrentSellectedBattleFromListID = 0;


	/// <summary>
	/// Battle selection and list index for the VersusAI (skirmish) flow. They are kept apart from
	/// the other modes so that switching modes restores each one's last pick.
	/// </summary>
	protected CYEBattleDescription SkirmishCurrentSellectedBattle = null;

	protected int SkirmishCurrentSellectedBattleFromListID = 0;


	/// <summary>
	/// Battle selection and list index for the VersusHuman (local two-player) flow.
	/// </summary>
	protected CYEBattleDescription LocalMultiCurrentSellectedBattle = null;

	protected int LocalCurrentSellectedBattleFromListID = 0;

	/// <summary>
	/// Panel last enabled through SetPanelState. Null means the bottom bar is showing. Update,
	/// GetDefaultElement and TryBackInMenu all branch on it, and it is cleared only by
	/// TryBackInMenu and HideCurrentPanel.
	/// </summary>
	[HideInInspector]
	public GameObject CurrentPanel = null;

	/// <summary>
	/// True in the friend flows. It makes the fight button create a private room with the secret
	/// word instead of a public one, and it decides where Back returns from the battle panel.
	/// </summary>
	bool IsFriendMode = false;

	public GameObject CampaignButton;

	public GameObject BattlesPanelObject;

	public CYECampaignsList CampaignsListPrefab;

	public CYEBattlesList BattlesListPrefab;

	public GameObject TopPanel;

	public GameObject LowerPanel;

	public GameObject FadeScreenObject;

	public GameObject ConquerButton;

	public GameObject BarbaricDuelButton;

	public GameObject LocalMultiplayerButton;

	public GameObject SkirmishButton;

	public GameObject MainMenuButtonsPanel;

	public GameObject SingleChooseCampaignPanel;

	public GameObject MultiChooseModePanel;

	public ScrollRect MultiChooseModeContentScrollView;

	public Button MCMP_CrushAFriendButton;

	public GameObject SecretWordInMultiChooseModePanel;

	public InputField NickNameInputField;

	public GameObject PlayerDescriptionContainer;

	public Text PlayerDescNameText;

	public Text PlayerDescStatisticsText;

	public Text PlayerDescScoreText;

	public GameObject PlayerRankingPlaceContainer;

	public Text PlayerRankingPlaceText;

	public GameObject PlayerRankingIconContainer;

	public Image PlayerRankingIconImage;

	/// <summary>
	/// Indexed by UpdatePlayerDescScoreText: 0 when the place improved, 1 when it worsened, 2 to 4
	/// for places 1 to 3. Fewer than five entries hide the icon for the missing cases.
	/// </summary>
	public List<Sprite> PlayerRankingIconSprites;

	public GameObject MultiFriendsModePanel;

	public GameObject MultiSecretWordModePanel;

	/// <summary>
	/// Battle choice panel shared by the skirmish, local and online flows. SetPanelState shows its
	/// difficulty container or controls container depending on the mode.
	/// </summary>
	public GameObject MultiChooseBattlePanel;
	public GameObject MCBP_DifficultLevelContainer;
	public Text MCBP_DifficultLevelText;
	public Button MCBP_PrevDifficultLevelButton;
	public Button MCBP_NextDifficultLevelButton;

	public GameObject MCBP_LocalControlsContainer;
	public Button MCBP_BattleButton;
	public GameObject MCBP_BattleButton_GuiPremiumIcon;
	public Button MCBP_PrevBattleButton;
	public Button MCBP_NextBattleButton;
	public GameObject MCBP_AvailableSquadTypeIcon;
	/// <summary>
	/// The Barbarians dropdown edits BarbariansControlSetup (PLAYER1) and the Generia dropdown
	/// edits GeneriaControlSetup (PLAYER2). The Generia dropdown is disabled when both sides would
	/// share a device that cannot be shared.
	/// </summary>
	public Dropdown MCBP_ControlsBarbariansDropDown;
	public Dropdown MCBP_ControlsGeneriaDropDown;
	public GameObject MCBP_AvailableResourcesTypeIcon;

	/// <summary>
	/// Pairs a squad type string with an icon sprite. Entries with an empty type or no sprite are
	/// skipped when icons are built.
	/// </summary>
	[System.Serializable]
	public class SquadTypeIconSet
	{
		public Sprite _Sprite;
		public string SquadType = string.Empty;
	}

	/// <summary>
	/// Pairs a resource type string with an icon sprite, matched only against the first resource
	/// type of the selected battle.
	/// </summary>
	[System.Serializable]
	public class ResourceTypeIconSet
	{
		public Sprite _Sprite;
		public string ResourceType = string.Empty;
	}


	/// <summary>
	/// One icon clone is made for every match between these entries and the battle's
	/// AvailableSquadTypesInBattle. They appear in the order of this list.
	/// </summary>
	public List<SquadTypeIconSet> MCBP_SquadTypeIcons = new List<SquadTypeIconSet>();

	public List<ResourceTypeIconSet> MCBP_ResourceTypeIcons = new List<ResourceTypeIconSet>();

	/// <summary>
	/// Snapshot of Input.GetJoystickNames taken in Start and refreshed by Update when the names
	/// change. Its count also decides whether one gamepad can be shared.
	/// </summary>
	List<string> PrevJoystickNamesList = new List<string>();

	/// <summary>
	/// Parallel to the options of the matching dropdown: entry i is the control type of option i.
	/// Each side's list is rebuilt whenever its dropdown is.
	/// </summary>
	List<CYEGameStateController.ControlSetup.ControlType> AvailableBarbariansControls = new List<CYEGameStateController.ControlSetup.ControlType>();
	List<CYEGameStateController.ControlSetup.ControlType> AvailableGeneriaControls = new List<CYEGameStateController.ControlSetup.ControlType>();
	/// <summary>
	/// Scratch list rebuilt on every dropdown update, in the order mouse, up to two gamepads, then
	/// touch. That order fixes the option indices.
	/// </summary>
	List<CYEGameStateController.ControlSetup.ControlType> TotalAvailableControls = new List<CYEGameStateController.ControlSetup.ControlType>();

	string DefaultPlayerDescNameString = string.Empty;
	string DefaultPlayerDescStatisticsString = string.Empty;
	string DefaultPlayerDescScoreString = string.Empty;

	public GameObject LocalMultiBattleList;

	public GameObject OnlineMultiBattleList;

	public CYEUISwapper UISwapper;

	public Text InfoText;
	public Text BuildInfoTextPrefab;

	/// <summary>
	/// Secret word used to join a private room. Update disables the join button while it is empty.
	/// </summary>
	public InputField JoinPrivateGameInputField;
	/// <summary>
	/// Secret word used when creating a private room. It gates the create and battle buttons only
	/// while the field is visible.
	/// </summary>
	public InputField CreatePrivateGameInputField;
	public Button JoinPrivateGameButton;
	public Button CreatePrivateGameButton;

	/// <summary>
	/// Message panel shown by ShowMultiMessage. Cancelling it also disconnects from the network.
	/// </summary>
	public GameObject MultiMessage;
	public Text MultiMessageText;

	/// <summary>
	/// Debug buttons shown only when the config's debug settings enable them and no panel is open.
	/// </summary>
	public GameObject ResetGameButton;
	public GameObject UnlockAllButton;

	public GameObject SettingsPanel;
	public ScrollRect SettingsContentScrollView;
	public Slider SettingsSFXSlider;
	public Slider SettingsMusicSlider;
	public Button SoundEffectsButton;
	public Button MusicButton;
	public Button HintsButton;

	public GameObject ControlsButtonContainer;

	public GameObject GamePadControlsPanel;
	public GameObject GamePadControlsAndroidPanel;
	public GameObject KeyboardControlsPanel;
	public Button FullScreenButton;
	public GameObject FullScreenButtonContainer;
	public Button ComplexEffectsButton;
	public GameObject ComplexEffectsButtonContainer;
	public Text LanguageText;
	public Button GamePadsButton;
	public GameObject GamePadsContainer;
	public GameObject PlayerStatisticsPanel;

	public GameObject ExitButton;

	public GameObject AchievementsButton;
	public GameObject AchievementsButtonNormalVersion;
	public GameObject AchievementsButtonAndroidVersion;

	public GameObject CreditScreen;

	/// <summary>
	/// Filled in Awake from the army controller components on this object. Update and
	/// OnControlsButtonClick check whether either uses a CYEPadController.
	/// </summary>
	[HideInInspector]
	public CYEHumanArmyController HumanArmyControllerPlayer1;
	[HideInInspector]
	public CYEHumanArmyController HumanArmyControllerPlayer2;

	[HideInInspector]
	public CYECameraController MainCamera;

	/// <summary>
	/// Copied from the camera controller's Multiplier in Awake and every Update. It stays 1 when no
	/// camera controller is found.
	/// </summary>
	[HideInInspector]
	public float UIScaleFactor = 1.0f;

	/// <summary>
	/// Frame drawn around the current selection by the main config, only after non-pointer
	/// navigation.
	/// </summary>
	public GameObject SelectionRectangle;

	public GameObject PadCursor;
	
	/// <summary>
	/// Selection seen in the previous LateUpdate, so the scroll adjustment runs once per selection
	/// change rather than every frame.
	/// </summary>
	GameObject LastSelection = null;

    /// <summary>
    /// Set by UpdateMultiChooseModePanel. LateUpdate then forces one canvas rebuild after the texts
    /// change and clears the flag.
    /// </summary>
    bool DoForceUpdateCanvases = false;

	Animator MyAnimator;
	/// <summary>
	/// Claims the singleton, resets the local multiplayer state and last campaign map, reads the
	/// camera scale, and binds the two human army controllers. It also sets button visibility per
	/// platform and plays the splash on the first menu entry.
	/// </summary>
	void Awake()
	{
		m_Instance = this;
		CYEMainMenuUI.CanFindInstance = true;
		
		if (CYEMainConfig.Get())
		{
		}
		
		if (CYEGameStateController.Get())
		{
			// Entering the menu always starts outside any local multiplayer mode, so the selection
			// properties point at the online slots until a mode button sets otherwise.
			CYEGameStateController.LocalMultiplayerState = CYEGameStateController.LocalMultiplayerStates.None;
			CYEGameStateController.Get().LastActiveCampaignMapNameID = string.Empty;
		}

		MainCamera = FindObjectOfType<CYECameraController>();
		if (MainCamera)
		{
			UIScaleFactor = MainCamera.Multiplier;
		}

		// Only components on this GameObject are considered. If two share a Player value, the
		// later one in the array wins.
		CYEHumanArmyController[] allArmyControllersList = GetComponents<CYEHumanArmyController>();

		foreach (CYEHumanArmyController tmpArmyController in allArmyControllersList)
		{
			if (tmpArmyController.Player == CYE_PLAYER.PLAYER1)
			{
				HumanArmyControllerPlayer1 = tmpArmyController;
			}
			else
				if (tmpArmyController.Player == CYE_PLAYER.PLAYER2)
				{
					HumanArmyControllerPlayer2 = tmpArmyController;
				}
		}

		// Mobile builds hide the exit button. SetButtonState later reads its active state to
		// choose the "DisabledWithoutExit" trigger.
		if (Application.isMobilePlatform)
		{
			ExitButton.SetActive(false);
		}


		
		if (AchieveThat.Get().ShowAchievementsButton)
		{
			AchievementsButton.SetActive(true);
		}
		else
		{
			AchievementsButton.SetActive(false);
		}

		// On Android the Android achievements variant is shown and the normal one hidden;
		// elsewhere the reverse. Either object may be missing.
		if (Application.platform == RuntimePlatform.Android)
		{
			if (AchievementsButtonNormalVersion)
			{
				AchievementsButtonNormalVersion.SetActive(false);
			}
			
			if (AchievementsButtonAndroidVersion)
			{
				AchievementsButtonAndroidVersion.SetActive(true);
			}
		}
		else
		{
			if (AchievementsButtonNormalVersion)
			{
				AchievementsButtonNormalVersion.SetActive(true);
			}
			
			if (AchievementsButtonAndroidVersion)
			{
				AchievementsButtonAndroidVersion.SetActive(false);
			}
		}

		// WasMainMenuShown lives on the game state controller. The splash therefore plays only the
		// first time the menu opens while that controller exists, and later returns refresh the
		// respect and beer achievement steps instead.
		if (CYEGameStateController.Get().WasMainMenuShown == false)
		{
			GetComponent<Animator>().SetTrigger("Splash");
			
			CYEGameStateController.Get().WasMainMenuShown = true;
		}
		else
		{
			CYEGameStateController.Get().UpdateTotalRespectPointsForAchievementSteps(false);
			CYEGameStateController.Get().UpdateTotalBeerForAchievementSteps(false);
		}

		MyAnimator = GetComponent<Animator>();
	}

	/// <summary>
	/// Snapshots joysticks and initialises the toggle buttons. It then disconnects any network
	/// session and replaces the battle panel's template buttons with generated ones. After that it
	/// fills the build info, builds campaign and multiplayer battle lists, and sets WasStart last.
	/// </summary>
	void Start ()
	{
		PrevJoystickNamesList.Clear();
		PrevJoystickNamesList.AddRange(Input.GetJoystickNames());

		if (FullScreenButtonContainer)
		{
			FullScreenButtonContainer.SetActive(!Application.isMobilePlatform);
			UpdateFullscreenButton();
		}

		if (ComplexEffectsButtonContainer)
		{
			ComplexEffectsButtonContainer.SetActive(CYEMainConfig.Get().DebugSettings.ShowComplexEffectsButton);
			UpdateComplexEffectsButton();
		}

		if (GamePadsContainer)
		{
			GamePadsContainer.SetActive(CYEGameStateController.CanDisableGamepad());
			UpdateGamePadsButton();
		}

		CYEMainMenuUI.CanFindInstance = true;

		// Returning to the menu leaves any open network session.
		if (PhotonNetwork.connected)
		{
			PhotonNetwork.Disconnect();
		}

		// The panel is activated only for the lookup and then put back to its previous active
		// state.
		if (BattlesPanelObject)
		{
			bool wasActive = BattlesPanelObject.GetActive();
			BattlesPanelObject.SetActive(true);

			ContentObject = BattlesPanelObject.transform.FindChild("Content").gameObject;

			BattlesPanelObject.SetActive(wasActive);
		}

		if (ContentObject)
		{
			// The first existing child is the template. Content must have at least one child, or
			// GetChild(0) throws.
			GameObject ButtonObject = ContentObject.transform.GetChild(0).transform.gameObject;

			// The original children, template included, are collected before any clone is
			// appended, so only they are destroyed at the end. Destroy is deferred to the end of
			// the frame, so the template stays usable while cloning.
			List<GameObject> ParentButtonsObjects = new List<GameObject>();
			for (int i = 0; i < ContentObject.transform.childCount; i++)
			{
				ParentButtonsObjects.Add(ContentObject.transform.GetChild(i).gameObject);
			}

			// With a non-empty BattlesListPrefab, one button per battle loads its scene by asset
			// name. Otherwise one button per build scene loads by build index.
			if (BattlesListPrefab && BattlesListPrefab.Battles.Count > 0)
			{
				for (int i = 0; i < BattlesListPrefab.Battles.Count; i++)
				{
					GameObject tmpObj = GameObject.Instantiate(ButtonObject);

					tmpObj.transform.SetParent(ContentObject.transform, false);

					Button button = tmpObj.GetComponent<Button>();
					if (button)
					{
						string battlename = BattlesListPrefab.Battles[i].name;
						// The name is copied into a loop-local variable so each listener captures
						// its own battle. Capturing i would make every button see the final loop
						// value.
						button.onClick.AddListener(() => { this.OnButtonClick(battlename); });
					}

					Text[] texts = tmpObj.GetComponentsInChildren<Text>(true);
					
					foreach (Text text in texts)
					{
						text.text = BattlesListPrefab.Battles[i].BattleName;
                        // Each clone comes from the unchanged template, so the 75 percent
                        // reduction does not accumulate. A template size of 40 gives 30 on every
                        // clone.
                        text.fontSize = (int)(text.fontSize * 0.75f);
                    }

				}
			}
			else
			{
				// Fallback labels read "BATTLE 0", "BATTLE 1" and so on, in the same order as the
				// build settings.
				for (int i = 0; i < Application.levelCount; i++)
				{
					GameObject tmpObj = GameObject.Instantiate(ButtonObject);

					tmpObj.transform.SetParent(ContentObject.transform, false);

					Button button = tmpObj.GetComponent<Button>();
					// Per-iteration copy for the closure, for the same reason as battlename.
					int sceneNumber = i;
					button.onClick.AddListener(() => { this.OnButtonClick(sceneNumber); });

					Text[] texts = tmpObj.GetComponentsInChildren<Text>(true);

					foreach (Text text in texts)
					{
						text.text = "BATTLE " + i.ToString();
					}
					
				}
			}

			foreach (GameObject ParentButtonsObject in ParentButtonsObjects)
			{
				Destroy(ParentButtonsObject);
			}
		}

		if (InfoText && BuildInfoTextPrefab)
		{
			InfoText.text = BuildInfoTextPrefab.text;
		}

		RebuildCampaignButtons();

		// The template is the first child and may be inactive, so clones are activated explicitly.
		// The template itself is kept. The captured battleIndex is the position in
		// LocalMultiBattles.
		if (LocalMultiBattleList)
		{
			int i = 0;
			GameObject ButtonObject = LocalMultiBattleList.transform.GetChild(0).gameObject;
			foreach (CYEBattleDescription tmpBattle in CampaignsListPrefab.LocalMultiBattles)
			{
				GameObject tmpObj = GameObject.Instantiate(ButtonObject);

				tmpObj.transform.parent = LocalMultiBattleList.transform;
				tmpObj.SetActive(true);

				Text[] texts = tmpObj.GetComponentsInChildren<Text>(true);
				
				foreach (Text text in texts)
				{
					text.text = tmpBattle.GetBattleName();
				}

				int battleIndex = i;
				tmpObj.GetComponent<Button>().onClick.AddListener(() => { this.OnLocalMultiBattleClick(battleIndex); });

				i++;
			}
		}

		// Same construction for online battles. A click stores the battle's asset name and moves
		// UISwapper to the online type panel instead of loading a scene.
		if (OnlineMultiBattleList)
		{
			int i = 0;
			GameObject ButtonObject = OnlineMultiBattleList.transform.GetChild(0).gameObject;
			foreach (CYEBattleDescription tmpBattle in CampaignsListPrefab.OnlineMultiBattles)
			{
				GameObject tmpObj = GameObject.Instantiate(ButtonObject);
				
				tmpObj.transform.parent = OnlineMultiBattleList.transform;
				tmpObj.SetActive(true);

				Text[] texts = tmpObj.GetComponentsInChildren<Text>(true);

				foreach (Text text in texts)
				{
					text.text = tmpBattle.GetBattleName();
				}

				int battleIndex = i;
				tmpObj.GetComponent<Button>().onClick.AddListener(() => { this.OnOnlineMultiBattleClick(battleIndex); });
				
				i++;
			}
		}

		UpdateLanguageText();

		WasStart = true;
	}

	/// <summary>
	/// True once Start has finished building the lists.
	/// </summary>
	[HideInInspector]
	public bool WasStart = false;

	/// <summary>
	/// These counters stagger the intro. Music starts on the second Update, the fade begins on the
	/// fourth (UpdateCount 3), and "WasEnter" is set from the seventh onward.
	/// </summary>
	bool WasFirstUpdate = false;
	int UpdateCount = 0;

	bool WasStartMusic = false;

	/// <summary>
	/// Runs the per-frame upkeep: gamepad change detection, debug buttons, the intro fade and
	/// music, button interactivity, free-account sprites, controls button visibility and fullscreen
	/// state.
	/// </summary>
	void Update()
	{
		// Joysticks are polled only while the battle panel is open in VersusHuman mode, so the
		// control dropdowns follow pads being plugged or unplugged.
		if (CurrentPanel == MultiChooseBattlePanel && CYEGameStateController.LocalMultiplayerState == CYEGameStateController.LocalMultiplayerStates.VersusHuman)
		{
			bool isEqual = true;
			string[] joystickNames = Input.GetJoystickNames();

			// Names are compared position by position. A different count or a reordering both
			// count as a change.
			if (joystickNames.Length != PrevJoystickNamesList.Count)
			{
				isEqual = false;
			}
			else
			{
				int i = 0;
				foreach (string CurrentJoystickNameString in PrevJoystickNamesList)
				{
					if (CurrentJoystickNameString != joystickNames[i])
					{
						isEqual = false;
						break;
					}

					i++;
				}
			}

			if (isEqual == false)
			{
				PrevJoystickNamesList.Clear();
				PrevJoystickNamesList.AddRange(joystickNames);

				int i = 0;
				// Logs each joystick index with its name so device changes can be traced.
				Debug.LogError("Update GamePads List");
				foreach (string CurrentJoystickNameString in PrevJoystickNamesList)
				{
					Debug.LogError(i + " " + CurrentJoystickNameString);
					i++;
				}

				// The dropdowns are rebuilt from the saved setups with wasSomeNewGamepad set. That
				// lets a side switch to a gamepad even when the other side is not on mouse.
				UpdateLocalMultiplayerControlDropdowns(true, true);

				if (CYEForGamePadObjectsActivator.Get())
				{
					CYEForGamePadObjectsActivator.Get().DoForceUpdate();
				}
			}
		}

		if (ResetGameButton)
		{
			// Debug buttons appear only on the bottom bar, where CurrentPanel is null.
			ResetGameButton.SetActive(CYEMainConfig.Get().DebugSettings.ShowResetGameButton && CurrentPanel == null);
		}

		if (UnlockAllButton)
		{
			UnlockAllButton.SetActive(CYEMainConfig.Get().DebugSettings.ShowUnlockAllButton && CurrentPanel == null);
		}

		if (MainCamera)
		{
			UIScaleFactor = MainCamera.Multiplier;
		}

		if (FadeScreenObject)
		{
			if (WasFirstUpdate && UpdateCount > 2)
			{
				// Time.unscaledDeltaTime keeps the fade running when timeScale is 0. At 60 fps the
				// lerp factor is about 0.033, so alpha roughly halves every 21 frames (about 0.35
				// s).
				FadeScreenObject.GetComponent<Image>().color = Color.Lerp(FadeScreenObject.GetComponent<Image>().color, new Color(0,0,0,0), Time.unscaledDeltaTime * 2.0f);
			}

			// The overlay is deactivated once alpha drops to 0.01 or below, so it stops blocking
			// the menu.
			FadeScreenObject.SetActive(FadeScreenObject.GetComponent<Image>().color.a > 0.01f);
		}


		// Music starts exactly once, on the second Update.
		if (WasFirstUpdate && !WasStartMusic)
		{
			AudioSource CurrentAS = GetComponent<AudioSource>();
			if (CurrentAS)
			{
				CurrentAS.Play();
			}
			
			WasStartMusic = true;
		}

		
		// The isInitialized check keeps the bool from being set before the animator can accept
		// parameters. It is then set again on every later frame.
		if (WasFirstUpdate && UpdateCount > 5 && MyAnimator && MyAnimator.isInitialized)
		{
			MyAnimator.SetBool("WasEnter", true);
		}

		// Reopens the singleton search after the first frame, in case a Get during scene setup
		// blocked it.
		if (!WasFirstUpdate)
		{
			CYEMainMenuUI.CanFindInstance = true;

			WasFirstUpdate = true;
		}

		UpdateCount++;

		if (JoinPrivateGameInputField.text.Length == 0)
		{
			JoinPrivateGameButton.interactable = false;
		}
		else
		{
			JoinPrivateGameButton.interactable = true;
		}

		// False only for a free account whose selected battle is not available on free accounts.
		// It drives the grey battle button and the premium icon.
		bool CurrentSellectedBattlIsAvailableOnFreeAccount = true;
		if (CurrentSellectedBattle != null
		    && CYEGameStateController.Get() != null && CYEGameStateController.Get().IsFreeAccount() && CurrentSellectedBattle.AvailableOnFreeAccountStatus == false)
		{
			CurrentSellectedBattlIsAvailableOnFreeAccount = false;
		}

		// While the visible secret-word field is empty, the create button is disabled and the
		// battle button's state and sprite are left as they are this frame; else it is enabled.
		if (CreatePrivateGameInputField.gameObject.GetActive() && CreatePrivateGameInputField.text.Length <= 0)
		{
			CreatePrivateGameButton.interactable = false;
		}
		else
		{
			CreatePrivateGameButton.interactable = true;

			// In VersusHuman the battle button copies the Generia dropdown's interactability.
			// UpdateLocalMultiplayerControlDropdowns clears that when both sides would share one
			// device that cannot be shared.
			if (CYEGameStateController.LocalMultiplayerState == CYEGameStateController.LocalMultiplayerStates.VersusHuman)
			{
				MCBP_BattleButton.interactable = MCBP_ControlsGeneriaDropDown.interactable;
			}
			else
			{
				MCBP_BattleButton.interactable = true;
			}

			// Premium-only battles get the grey sprite set. The yellow set is restored only when
			// the highlighted sprite still equals the grey one, so a button never greyed here
			// keeps its own sprites.
			if (CurrentSellectedBattlIsAvailableOnFreeAccount == false)
			{
				MCBP_BattleButton.image.sprite = CYEMainConfig.Get().InputSettings.GreyButtonSpriteState.NormalSprite;
				MCBP_BattleButton.spriteState = CYEMainConfig.Get().InputSettings.GreyButtonSpriteState.Set;
			}
			else
			{
				if (MCBP_BattleButton.spriteState.highlightedSprite == CYEMainConfig.Get().InputSettings.GreyButtonSpriteState.Set.highlightedSprite)
				{
					MCBP_BattleButton.image.sprite = CYEMainConfig.Get().InputSettings.YellowButtonSpriteState.NormalSprite;
					MCBP_BattleButton.spriteState = CYEMainConfig.Get().InputSettings.YellowButtonSpriteState.Set;
				}
			}
		}

		// SetActive is called only when the icon's state disagrees with the flag, not on every
		// frame.
		if (MCBP_BattleButton_GuiPremiumIcon && MCBP_BattleButton_GuiPremiumIcon.GetActive() != (!CurrentSellectedBattlIsAvailableOnFreeAccount))
		{
			MCBP_BattleButton_GuiPremiumIcon.SetActive(!CurrentSellectedBattlIsAvailableOnFreeAccount);
		}

		// The crush-a-friend button is greyed for free accounts while it is visible, and switched
		// back to yellow with the same highlighted-sprite test as the battle button.
		bool AchievementButtonIsAvailableOnFreeAccount = true;
        if (MCMP_CrushAFriendButton && MCMP_CrushAFriendButton.gameObject.activeInHierarchy
               && CYEGameStateController.Get() != null && CYEGameStateController.Get().IsFreeAccount())
        {
            AchievementButtonIsAvailableOnFreeAccount = false;
        }

        if (AchievementButtonIsAvailableOnFreeAccount == false)
        {
            MCMP_CrushAFriendButton.image.sprite = CYEMainConfig.Get().InputSettings.GreyButtonSpriteState.NormalSprite;
            MCMP_CrushAFriendButton.spriteState = CYEMainConfig.Get().InputSettings.GreyButtonSpriteState.Set;
        }
        else
        {
            if (MCMP_CrushAFriendButton.spriteState.highlightedSprite == CYEMainConfig.Get().InputSettings.GreyButtonSpriteState.Set.highlightedSprite)
            {
                MCMP_CrushAFriendButton.image.sprite = CYEMainConfig.Get().InputSettings.YellowButtonSpriteState.NormalSprite;
                MCMP_CrushAFriendButton.spriteState = CYEMainConfig.Get().InputSettings.YellowButtonSpriteState.Set;
            }
        }

		// The controls button shows when a mouse is present, when touch is unsupported, or when
		// either player's input controller is exactly CYEPadController. The GetType equality means
		// subclasses do not count.
		if (ControlsButtonContainer)
		{
			bool isActive = false;

			if (Input.mousePresent == true ||
			    Input.touchSupported == false ||
			    (HumanArmyControllerPlayer1 != null && HumanArmyControllerPlayer1.InputController != null && HumanArmyControllerPlayer1.InputController.GetType() == typeof(CYEPadController))
			    || (HumanArmyControllerPlayer2 != null && HumanArmyControllerPlayer2.InputController != null && HumanArmyControllerPlayer2.InputController.GetType() == typeof(CYEPadController))
			    )
			{
				isActive = true;
			}
		
			if (isActive != ControlsButtonContainer.GetActive())
			{
				ControlsButtonContainer.SetActive(isActive);
			}
		}

		// Refreshed every frame so fullscreen changes made outside the menu button are also shown.
		UpdateFullscreenButton();

		// Resets the score colour to white whenever the score text is hidden.
		if (PlayerDescScoreText && !PlayerDescScoreText.gameObject.activeInHierarchy)
		{
			PlayerDescScoreText.color = Color.white;
		}
	}

	/// <summary>
	/// Meant for clicks on a disabled button. It opens the premium message only when the button is
	/// not interactable and the account is free.
	/// </summary>
	public void TryShowPremiumSummaryMessageIfNotInteractable(Button button)
	{
		if (button)
		{
			if (button.interactable == false
			    && CYEGameStateController.Get().IsFreeAccount())
			{
				ShowPremiumSummaryMessage();
			}
		}
	}

	/// <summary>
	/// Opens the premium summary only if one exists and is not already shown.
	/// </summary>
	public void ShowPremiumSummaryMessage()
	{
		if (CYEPremiumSummaryMessage.Get() && CYEPremiumSummaryMessage.Get().gameObject.GetActive() == false)
		{
			CYEPremiumSummaryMessage.Get().gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Opens the gamepad help (its Android variant on Android) when either player uses a pad
	/// controller, and the keyboard help otherwise. It only opens a panel and never closes one.
	/// </summary>
	public void OnControlsButtonClick()
	{
		if ((HumanArmyControllerPlayer1 != null && HumanArmyControllerPlayer1.InputController != null && HumanArmyControllerPlayer1.InputController.GetType() == typeof(CYEPadController))
		    || (HumanArmyControllerPlayer2 != null && HumanArmyControllerPlayer2.InputController != null && HumanArmyControllerPlayer2.InputController.GetType() == typeof(CYEPadController))
		    )
		{
			if (Application.platform == RuntimePlatform.Android)
			{
				if (GamePadControlsAndroidPanel && GamePadControlsAndroidPanel.GetActive() == false)
				{
					GamePadControlsAndroidPanel.SetActive(true);
				}
			}
			else
			{
				if (GamePadControlsPanel && GamePadControlsPanel.GetActive() == false)
				{
					GamePadControlsPanel.SetActive(true);
				}
			}
		}
		else
		{
			if (KeyboardControlsPanel && KeyboardControlsPanel.GetActive() == false)
			{
				KeyboardControlsPanel.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Settings takes precedence over the multiplayer mode panel. Null means LateUpdate does no
	/// scrolling and SwitchToPanel does no scroll reset.
	/// </summary>
	private ScrollRect GetCurrentContentScrollView()
	{
		if (IsSettingsPanelActive())
		{
			return SettingsContentScrollView;
		}

		if (IsMultiChooseModePanelActive())
		{
			return MultiChooseModeContentScrollView;
		}

		return null;
	}

	/// <summary>
	/// After all Updates, scrolls the active scroll view so a newly selected element is visible,
	/// then shows or hides the selection rectangle. It also performs any canvas rebuild that was
	/// requested.
	/// </summary>
	void LateUpdate()
	{
		ScrollRect CurrentScrollView = GetCurrentContentScrollView();
		
		if (EventSystem.current)
		{
			GameObject CurrentSelectionObject = EventSystem.current.currentSelectedGameObject;

			if (CurrentScrollView && CurrentSelectionObject && CurrentScrollView.content && CurrentScrollView.viewport && LastSelection != CurrentSelectionObject)
			{
				// Forces a layout pass first so the item positions read below are current.
				Canvas.ForceUpdateCanvases();

				Transform obj = CurrentSelectionObject.transform;
				bool found = false;

				// Walks up from the selection to the content's direct child. The counter allows
				// nine steps, so a selection nested deeper than that is not scrolled to.
				int deadcount = 10;
				while (true)
				{
					found = false;
					deadcount--;
					if (deadcount <= 0)
					{
						break;
					}

					if (obj.transform.parent == null)
					{
						break;
					}

					if (obj.transform.parent == CurrentScrollView.content.transform)
					{
						found = true;
						break;
					}
					
					obj = obj.transform.parent;
				}

				if (obj)
				{
					if (found)
					{
						// tmppos is the scroll offset that puts the item's top edge at the
						// viewport top. An item at y = -300 with height 100 gives 250, so content
						// scrolled to 400 is pulled back to 250.
						float tmppos = Mathf.Abs(obj.transform.localPosition.y + ((RectTransform)obj).sizeDelta.y * 0.5f);
						
						found = false;
						if (CurrentScrollView.content.anchoredPosition.y > tmppos)
						{
							CurrentScrollView.content.anchoredPosition = new Vector2(CurrentScrollView.content.anchoredPosition.x, tmppos);
							found = true;
						}
						else
						{
							// Otherwise it tests the bottom edge. An item at y = -900 with height
							// 100 in a 500-high viewport gives 950 - 500 = 450, so content at 200
							// moves to 450 to bring the item's bottom into view.
							tmppos = Mathf.Abs(obj.transform.localPosition.y - ((RectTransform)obj).sizeDelta.y * 0.5f) - CurrentScrollView.viewport.sizeDelta.y;
							if (CurrentScrollView.content.anchoredPosition.y < tmppos)
							{
								CurrentScrollView.content.anchoredPosition = new Vector2(CurrentScrollView.content.anchoredPosition.x, tmppos);
								found = true;
							}
						}
						
						
						if (found)
						{
							// Inertia is cancelled so the scroll view does not drift away from the
							// position just set.
							CurrentScrollView.velocity = new Vector2(0,0);
						}
					}
				}
			}
			
			// Recorded even when nothing was scrolled, so the adjustment runs once per selection
			// change.
			LastSelection = CurrentSelectionObject;

			if (SelectionRectangle)
			{
				// The rectangle is shown only when an active object is selected and the config
				// reports non-pointer navigation. Drawing it is left to the config.
				if (CurrentSelectionObject == null || !CurrentSelectionObject.activeInHierarchy
				    || !CYEMainConfig.Get().WasSomeAlternativeUiNavigation
				    )
				{
					if (SelectionRectangle.GetActive())
						SelectionRectangle.SetActive(false);
				}
				else
				{
					CYEMainConfig.Get().UpdateSelectionRectangle(SelectionRectangle, CurrentSelectionObject);
				}
			}
		}

        if (DoForceUpdateCanvases)
        {
            Canvas.ForceUpdateCanvases();
            DoForceUpdateCanvases = false;
        }
	}

	/// <summary>
	/// Rebuilds the campaign column under CampaignButton's parent, with one button per campaign
	/// except the none ID. It runs from Start, the conquer button and OnStateUpdate, so respect
	/// counts and locks follow the saved state.
	/// </summary>
	private void RebuildCampaignButtons()
	{
		if (CampaignButton && CampaignsListPrefab)
		{
			if (CYEGameStateController.ShowOtherLogs)
			{
				Debug.Log("RebuildCampaignButtons");
			}
			
			// GetComponentsInChildren also returns the parent and deeper descendants. The filter
			// destroys only direct children, keeping the template and the Skirmish button.
			Transform[] tmpButtons = CampaignButton.transform.parent.GetComponentsInChildren<Transform>(true);
			for (int i = tmpButtons.Length - 1; i >= 0; i--)
			{
				Transform tmpButton = tmpButtons[i];
				
				if (tmpButton != CampaignButton.transform.parent.transform && tmpButton != CampaignButton.transform && tmpButton.parent == CampaignButton.transform.parent && tmpButton != SkirmishButton.transform)
				{
					Destroy(tmpButton.gameObject);
				}
			}
			
			int buttonIndex = 0;
			
			// Vertical step between clones: 1.5 button heights scaled by the camera multiplier. A
			// 80-high button with multiplier 1 gives 120, so the third campaign (buttonIndex = 2) sits 240
			// below the first.
			float ofset = (CampaignButton.transform as RectTransform).sizeDelta.y * 1.5f * Camera.main.GetComponent<CYECameraController>().Multiplier;
			foreach (CYECampaignDescription tmpCampaign in CampaignsListPrefab.Campaigns)
			{
				if (tmpCampaign && tmpCampaign.name != CYEGameStateController.NoneCampaignNameID)
				{
					GameObject ButtonObject = CampaignButton;
					
					// The first campaign reuses the template in place, so the template always
					// holds a real campaign. Later campaigns are clones stepped down from it.
					if (buttonIndex > 0)
					{
						ButtonObject = GameObject.Instantiate(CampaignButton);
						
						// The clone keeps its world position when reparented and then receives the
						// template's scale and position. Its y is lowered by ofset times its
						// index.
						ButtonObject.transform.SetParent(CampaignButton.transform.parent, true);
						ButtonObject.transform.localScale = CampaignButton.transform.localScale;
						
						ButtonObject.transform.position = CampaignButton.transform.position;
						(ButtonObject.transform as RectTransform).position = new Vector3((ButtonObject.transform as RectTransform).position.x, (ButtonObject.transform as RectTransform).position.y - ofset * buttonIndex, (ButtonObject.transform as RectTransform).position.z);
					}
					
					// The first CYECampaignButton anywhere in the button's hierarchy is used. One
					// is added to the root when none exists.
					CYECampaignButton[] CampaignButtons = ButtonObject.GetComponentsInChildren<CYECampaignButton>(true);

					CYECampaignButton cmpCampaignBtn = null;

					if (CampaignButtons != null && CampaignButtons.Length > 0)
					{
						cmpCampaignBtn = CampaignButtons[0];
					}

					if (cmpCampaignBtn == null)
					{
						cmpCampaignBtn = ButtonObject.AddComponent<CYECampaignButton>();
					}
					
					ButtonObject.name = tmpCampaign.name + "Button";
					cmpCampaignBtn.CampaignMapName = tmpCampaign.name;
					
					// The first Text gets the campaign name. Every later Text gets "earned /
					// total", for example "7 / 20", with negative respect shown as 0 and "0 / 20"
					// for a campaign never visited.
					Text[] texts = ButtonObject.GetComponentsInChildren<Text>(true);

					int textIndex = 0;
					foreach (Text tmpText in texts)
					{
						if (textIndex == 0)
						{
							tmpText.text = tmpCampaign.GetCampaignName();
						}
						else
						{
							tmpText.text = "0";
							foreach (CYECampaignState tmpState in CYEGameStateController.Get().GameState.VisitedCampaigns)
							{
								if (tmpState != null)
								{
									if (tmpState.NameID == tmpCampaign.name)
									{
										tmpText.text = Mathf.Max(tmpState.RespectPoints, 0).ToString();
										break;
									}
								}
							}
							tmpText.text = tmpText.text + " / " + tmpCampaign.TotalRespectCount;
						}
						
						textIndex++;
					}

					// FindChild looks only at direct children. If either child is missing, the
					// whole hierarchy is scanned by name and the last match wins.
					Transform respectTransform = ButtonObject.transform.FindChild("Respect");
					Transform lockerTransform = ButtonObject.transform.FindChild("Locker");
					if (!respectTransform || !lockerTransform)
					{
						Transform[] childTransforms = ButtonObject.GetComponentsInChildren<Transform>(true);

						foreach (Transform component in childTransforms)
						{
							if (component.name == "Respect")
							{
								respectTransform = component;
							}
							else
							{
								if (component.name == "Locker")
								{
									lockerTransform = component;
								}
							}
						}
					}

					bool isLocked = false;

					// The lock state depends on this call's result and on the controller's
					// CurrentCampaign read right after it.
					bool FoundCampaignName = CYEGameStateController.Get().UpdateCurrentCampaign(tmpCampaign.name);

					// Campaigns whose asset name contains "demo" are never locked here. A locked
					// campaign makes its button non-interactable and shows the locker instead of
					// the respect counter.
					if (!tmpCampaign.name.Contains("demo"))
					{
						if (FoundCampaignName == false || CYEGameStateController.Get().CurrentCampaign == null || !CYEGameStateController.Get().CurrentCampaign.IsUnlocked)
						{
							if (cmpCampaignBtn)
							{
								Selectable cmpSelectable = cmpCampaignBtn.GetComponent<Selectable>();
								if (cmpSelectable)
								{
									cmpSelectable.interactable = false;
									isLocked = true;
								}
							}
						}
					}

					if (respectTransform)
					{
						respectTransform.gameObject.SetActive(!isLocked);
					}

					if (lockerTransform)
					{
						lockerTransform.gameObject.SetActive(isLocked);
					}
					
					
					buttonIndex++;
				}
			}

			// Keeps the Skirmish button after every campaign button in sibling order.
			SkirmishButton.transform.SetAsLastSibling();
		}
	}

	/// <summary>
	/// Loads the scene named after the local battle asset, through the loading screen's fade when
	/// one exists. The index must be valid for LocalMultiBattles.
	/// </summary>
	public void OnLocalMultiBattleClick(int index)
	{
		string path = CampaignsListPrefab.LocalMultiBattles[index].name;

		if (CYELoadingScreenUI.Get())
		{
			CYELoadingScreenUI.Get().FateToScene(path);
		}
		else
		{
			Application.LoadLevel(path);
		}
	}


	/// <summary>
	/// Rebuilds one side's control dropdown from the devices present. With fromSave it resolves the
	/// saved ControlSetup into an option index, repairing setups whose device is gone. Otherwise it
	/// writes the chosen option into the setup and may move the other side off a device that cannot
	/// be shared. A player other than PLAYER1 or PLAYER2 returns at once.
	/// </summary>
	void UpdateLocalMultiplayerControlDropdownsForSide(CYE_PLAYER player = CYE_PLAYER.PLAYER1, bool fromSave = true, bool wasSomeNewGamepad = false)
	{
		Dropdown chooseControlForSideDropDown = null;

		int prevDropDownIndex = 0;

		List<CYEGameStateController.ControlSetup.ControlType> AvailableControlsBySide = null;
		CYEGameStateController.ControlSetup CurrentControlSetup = null;
		CYEGameStateController.ControlSetup AnotherControlSetup = null;

		if (player == CYE_PLAYER.PLAYER1)
		{
			chooseControlForSideDropDown = MCBP_ControlsBarbariansDropDown;
			AvailableControlsBySide = AvailableBarbariansControls;

			CurrentControlSetup = CYEGameStateController.Get().BarbariansControlSetup;
			AnotherControlSetup = CYEGameStateController.Get().GeneriaControlSetup;
		}
		else
		{
			if (player == CYE_PLAYER.PLAYER2)
			{
				chooseControlForSideDropDown = MCBP_ControlsGeneriaDropDown;
				AvailableControlsBySide = AvailableGeneriaControls;

				CurrentControlSetup = CYEGameStateController.Get().GeneriaControlSetup;
				AnotherControlSetup = CYEGameStateController.Get().BarbariansControlSetup;
			}
			else
			{
				return;
			}
		}

		// Read before the options are cleared. When fromSave is false it is the user's pick to
		// keep.
		prevDropDownIndex = chooseControlForSideDropDown.value;

		chooseControlForSideDropDown.options.Clear();
		AvailableControlsBySide.Clear();

		TotalAvailableControls.Clear();
		

		if (Input.mousePresent == true)
		{
			TotalAvailableControls.Add(CYEGameStateController.ControlSetup.ControlType.Mouse);
		}

		List<int> availableGamePads = new List<int>();
		List<int> availableGamePads_toDrop = new List<int>();

		if (CYEGameStateController.Get().GameState.DetectGamePads)
		{
			// Only non-empty joystick names count, and at most two are collected. Later code uses
			// only the count of this list.
			for (int i = 0; i < Input.GetJoystickNames().Length; ++i)
			{
				if (Input.GetJoystickNames()[i].Length > 0)
				{
					availableGamePads.Add(i);
				}

				if (availableGamePads.Count >= 2)
				{
					break;
				}
			}
		}

		foreach (int i in availableGamePads)
		{
			TotalAvailableControls.Add(CYEGameStateController.ControlSetup.ControlType.Gamepad);
		}

		// Touch adds a single option whether or not multitouch is available. Multitouch only
		// matters when deciding whether two sides may share touch.
		bool IsTouchAvailable = Input.touchSupported;
		bool IsMultiTouchAvailable = false;
		if (IsTouchAvailable == true)
		{
			TotalAvailableControls.Add(CYEGameStateController.ControlSetup.ControlType.Touch);

			if (Input.multiTouchEnabled == true)
			{
				IsMultiTouchAvailable = true;
			}
		}

		// Options follow TotalAvailableControls, with pads numbered from 1 in the labels. A mouse,
		// two pads and touch give Mouse, Pad 1, Pad 2, Touch at indices 0 to 3.
		if (TotalAvailableControls.Count > 0)
		{
			int index = 0;
			int curDrop = 1;
			int touchDrop = 1;
			foreach (CYEGameStateController.ControlSetup.ControlType tmpState in TotalAvailableControls)
			{
				Dropdown.OptionData opt = new Dropdown.OptionData();

				switch (tmpState)
				{
					case CYEGameStateController.ControlSetup.ControlType.Mouse:
					{
						opt.text = ScriptLocalization.Get("GUI/controls_mouse");

						break;
					}
					case CYEGameStateController.ControlSetup.ControlType.Gamepad:
					{
						opt.text = ScriptLocalization.Get("GUI/controls_pad") + " " + curDrop;
						availableGamePads_toDrop.Add(index);
						curDrop++;
						
						break;
					}
					case CYEGameStateController.ControlSetup.ControlType.Touch:
					{
						opt.text = ScriptLocalization.Get("GUI/controls_touch");
						touchDrop++;
						break;
					}

				}
				
				chooseControlForSideDropDown.options.Add(opt);
				AvailableControlsBySide.Add(tmpState);
				index++;
			}
		}
		
		// The setup is resolved from save when asked, when the old index is out of range after
		// options vanished, or when there are no options at all.
		if (fromSave || prevDropDownIndex >= chooseControlForSideDropDown.options.Count || chooseControlForSideDropDown.options.Count <= 0)
		{
			prevDropDownIndex = 0;

			int index = 0;
			int curDrop = 0;
			int touchDrop = 0;
			
			if (fromSave)
			{
				// A saved gamepad with no pads present falls back to touch. If the other side is
				// on touch with the same input id, 1 - id flips this side from 0 to 1 or from 1 to
				// 0.
				if (CurrentControlSetup._ControlType == CYEGameStateController.ControlSetup.ControlType.Gamepad
				    && availableGamePads.Count == 0)
				{
					CurrentControlSetup._ControlType = CYEGameStateController.ControlSetup.ControlType.Touch;

					if (AnotherControlSetup._ControlType == CYEGameStateController.ControlSetup.ControlType.Touch
				    && AnotherControlSetup._InputID == CurrentControlSetup._InputID)
					{
						CurrentControlSetup._InputID = 1 - AnotherControlSetup._InputID;
					}
				}

				// A saved mouse with no mouse present also falls back to touch, with the same id
				// flip.
				if (CurrentControlSetup._ControlType == CYEGameStateController.ControlSetup.ControlType.Mouse && Input.mousePresent == false)
				{
					CurrentControlSetup._ControlType = CYEGameStateController.ControlSetup.ControlType.Touch;

					if (AnotherControlSetup._ControlType == CYEGameStateController.ControlSetup.ControlType.Touch
				    && AnotherControlSetup._InputID == CurrentControlSetup._InputID)
					{
						CurrentControlSetup._InputID = 1 - AnotherControlSetup._InputID;
					}
				}

				bool TryAutoChooseGamePad = false;
				// When touch is unsupported, the setup is pointed at a gamepad if any exists, and
				// at the mouse otherwise.
				if (CurrentControlSetup._ControlType == CYEGameStateController.ControlSetup.ControlType.Touch && IsTouchAvailable == false)
				{
					if (availableGamePads.Count > 0)
					{
						TryAutoChooseGamePad = true;
					}
					else
					{
						CurrentControlSetup._ControlType = CYEGameStateController.ControlSetup.ControlType.Mouse;
					}
				}

				// A side not on a pad moves to one only when a new pad was reported or the other
				// side uses the mouse.
				if (CurrentControlSetup._ControlType != CYEGameStateController.ControlSetup.ControlType.Gamepad && availableGamePads.Count > 0)
				{
					if (wasSomeNewGamepad || AnotherControlSetup._ControlType == CYEGameStateController.ControlSetup.ControlType.Mouse)
					{
						TryAutoChooseGamePad = true;
					}
				}

				if (TryAutoChooseGamePad)
				{
					// A pad is assigned when two are present, or when one is present and this is
					// PLAYER2 while the other side is off pads. The wrapper updates PLAYER2 first,
					// so a single pad goes to player 2, with input id 0.
					bool AssignGamePad = availableGamePads.Count == 2
						|| (availableGamePads.Count == 1 && player == CYE_PLAYER.PLAYER2 && AnotherControlSetup._ControlType != CYEGameStateController.ControlSetup.ControlType.Gamepad);

					if (AssignGamePad)
					{
						CurrentControlSetup._ControlType = CYEGameStateController.ControlSetup.ControlType.Gamepad;
						
						if (AssignGamePad && availableGamePads.Count == 1)
						{
							CurrentControlSetup._InputID = 0;
						}
					}
				}

				// A final check for player 2: if both setups now match in type and id, player 2
				// takes the other id.
				if (player == CYE_PLAYER.PLAYER2)
				{
					if (AnotherControlSetup._ControlType == CurrentControlSetup._ControlType
					    && AnotherControlSetup._InputID == CurrentControlSetup._InputID)
					{
						CurrentControlSetup._InputID = 1 - AnotherControlSetup._InputID;
					}
				}
			}

			// Finds the option index for the setup: the first option of its type, or for gamepads
			// the pad whose position among pads equals _InputID. Gamepad id 1 with options Mouse,
			// Pad 1, Pad 2 gives index 2, and no match leaves index 0.
			foreach (CYEGameStateController.ControlSetup.ControlType tmpState in AvailableControlsBySide)
			{
				if (tmpState == CurrentControlSetup._ControlType)
				{
					if (tmpState != CYEGameStateController.ControlSetup.ControlType.Gamepad
					    || curDrop == CurrentControlSetup._InputID)
					{
						prevDropDownIndex = index;
						break;
					}
				}

				index++;

				if (tmpState == CYEGameStateController.ControlSetup.ControlType.Gamepad)
				{
					curDrop++;
				}
				else
				{
					if (tmpState == CYEGameStateController.ControlSetup.ControlType.Touch)
					{
						touchDrop++;
					}
				}
			}
			
			chooseControlForSideDropDown.value = prevDropDownIndex;
		}

		// Applies the selected option to this side's setup.
		if (!fromSave)
		{
			int index = 0;
			int curDrop = 0;
			int touchDrop = 0;
			foreach (CYEGameStateController.ControlSetup.ControlType tmpState in AvailableControlsBySide)
			{
				if (index == prevDropDownIndex)
				{
					CYEGameStateController.ControlSetup.ControlType PrevControlType = CurrentControlSetup._ControlType;

					CurrentControlSetup._ControlType = tmpState;

					// If the other side now has the same type and the device cannot be shared, the
					// other side takes this side's previous type and id, so the two swap. A mouse
					// always swaps; a pad swaps only when one pad exists, and touch only without
					// multitouch.
					if (CurrentControlSetup._ControlType == AnotherControlSetup._ControlType)
					{
						if (tmpState != CYEGameStateController.ControlSetup.ControlType.Gamepad
						    || availableGamePads.Count == 1)
						{
							if (tmpState != CYEGameStateController.ControlSetup.ControlType.Touch || IsMultiTouchAvailable == false)
							{
								AnotherControlSetup._ControlType = PrevControlType;
								AnotherControlSetup._InputID = CurrentControlSetup._InputID;
							}
						}
					}
					
					// A pad's id is its position among pad options. The other side, if also on a
					// pad, gets the other one, so choosing Pad 2 gives ids 1 and 0.
					if (tmpState == CYEGameStateController.ControlSetup.ControlType.Gamepad)
					{
						CurrentControlSetup._InputID = curDrop;

						if (AnotherControlSetup._ControlType == tmpState)
						{
							AnotherControlSetup._InputID = 1 - curDrop;
						}
					}
					else
					{
						// Touch ids work the same way. With a single touch option this side gets 0
						// and a touch-using other side gets 1.
						if (tmpState == CYEGameStateController.ControlSetup.ControlType.Touch)
						{
							CurrentControlSetup._InputID = touchDrop;

							if (AnotherControlSetup._ControlType == tmpState)
							{
								AnotherControlSetup._InputID = 1 - touchDrop;
							}
						}
					}
					
					break;
				}
				
				index++;
				
				if (tmpState == CYEGameStateController.ControlSetup.ControlType.Gamepad)
				{
					curDrop++;
				}
				else
				{
					if (tmpState == CYEGameStateController.ControlSetup.ControlType.Touch)
					{
						touchDrop++;
					}
				}
			}
		}

		// The caption is written from the option text directly. With no options it shows the
		// localized default label.
		if (chooseControlForSideDropDown.options.Count > 0)
		{
			chooseControlForSideDropDown.value = prevDropDownIndex;
			chooseControlForSideDropDown.captionText.text = chooseControlForSideDropDown.options[prevDropDownIndex].text;
		}
		else
		{
			chooseControlForSideDropDown.captionText.text = ScriptLocalization.Get("GUI/default");
		}
	}


	/// <summary>
	/// Rebuilds both dropdowns, PLAYER2 first so it claims a lone pad. It then disables the Generia
	/// dropdown when both sides use the same device that cannot be shared: the mouse, touch without
	/// multitouch, or a gamepad while at most one joystick name is known.
	/// </summary>
	void UpdateLocalMultiplayerControlDropdowns(bool fromSave = true, bool wasSomeNewGamepad = false)
	{
		UpdateLocalMultiplayerControlDropdownsForSide(CYE_PLAYER.PLAYER2, fromSave, wasSomeNewGamepad);
		UpdateLocalMultiplayerControlDropdownsForSide(CYE_PLAYER.PLAYER1, fromSave, wasSomeNewGamepad);
		
		bool IsUnsharableDeviceShared = false;
		
		if (CYEGameStateController.Get().BarbariansControlSetup._ControlType == CYEGameStateController.Get().GeneriaControlSetup._ControlType)
		{
			if (CYEGameStateController.Get().BarbariansControlSetup._ControlType == CYEGameStateController.ControlSetup.ControlType.Mouse)
			{
				IsUnsharableDeviceShared = true;
			}
			else
			{
				if (CYEGameStateController.Get().BarbariansControlSetup._ControlType == CYEGameStateController.ControlSetup.ControlType.Touch
				    && Input.multiTouchEnabled == false)
				{
					IsUnsharableDeviceShared = true;
				}
				else
				{
					if (CYEGameStateController.Get().BarbariansControlSetup._ControlType == CYEGameStateController.ControlSetup.ControlType.Gamepad
					    && PrevJoystickNamesList.Count <= 1)
					{
						IsUnsharableDeviceShared = true;
					}
				}
			}
		}

		MCBP_ControlsGeneriaDropDown.interactable = !IsUnsharableDeviceShared;
	}

	/// <summary>
	/// Applies the Barbarians choice, then re-resolves PLAYER2 from its setup, which the first call
	/// may have swapped.
	/// </summary>
	public void OnChangeBarbariansLocalMultiplayerControl(int value)
	{
		UpdateLocalMultiplayerControlDropdownsForSide(CYE_PLAYER.PLAYER1, false);
		UpdateLocalMultiplayerControlDropdownsForSide(CYE_PLAYER.PLAYER2, true);
	}

	/// <summary>
	/// The mirror case: applies the Generia choice, then re-resolves PLAYER1 from its setup.
	/// </summary>
	public void OnChangeGeneriaLocalMultiplayerControl(int value)
	{
		UpdateLocalMultiplayerControlDropdownsForSide(CYE_PLAYER.PLAYER2, false);
		UpdateLocalMultiplayerControlDropdownsForSide(CYE_PLAYER.PLAYER1, true);
	}

	/// <summary>
	/// Asset name of the battle picked in the online list. It stays empty until a battle is clicked
	/// and is used when creating a private or public room.
	/// </summary>
	protected string OnlineMultiBattleName = string.Empty;

	public void OnOnlineMultiBattleClick(int index)
	{
		OnlineMultiBattleName = CampaignsListPrefab.OnlineMultiBattles[index].name;

		UISwapper.SetActivePanel("OnlineMultiTypePanel");
	}

	/// <summary>
	/// Marks the battle as not started from the map and allows goals to show on start, then loads
	/// by build index through the loading screen when present.
	/// </summary>
	public void OnButtonClick(int sceneNumber)
	{
		CYEGameStateController.Get().GameState.IsStartFromMap = false;
		CYEGameStateController.Get().GameState.CanShowGoalsOnStart = true;

		if (CYELoadingScreenUI.Get())
		{
			CYELoadingScreenUI.Get().FateToScene(sceneNumber);
		}
		else
		{
			Application.LoadLevel(sceneNumber);
		}
	}
	
	public void OnButtonClick(string sceneName)
	{
		CYEGameStateController.Get().GameState.IsStartFromMap = false;
		CYEGameStateController.Get().GameState.CanShowGoalsOnStart = true;
		
		if (CYELoadingScreenUI.Get())
		{
			CYELoadingScreenUI.Get().FateToScene(sceneName);
		}
		else
		{
			Application.LoadLevel(sceneName);
		}
	}

	/// <summary>
	/// Reloads the current scene only when ResetGame reports success, so the menu rebuilds from the
	/// cleared state.
	/// </summary>
	public void OnResetClick()
	{
		if (CYEGameStateController.Get().ResetGame())
		{
			Application.LoadLevel(Application.loadedLevelName);
		}
	}

	/// <summary>
	/// Debug unlock. For every campaign it ensures a state, unlocks it, seeds three items when it
	/// has none, adds 99 beer, and fills in every battle not yet won. It then adds the scene's
	/// almanach hints, saves and reloads the scene.
	/// </summary>
	public void OnUnlockAllClick()
	{
		// SaveState is called when there is no GameState, and GameState is checked again below
		// before use.
		if (CYEGameStateController.Get().GameState == null)
		{
			CYEGameStateController.Get().SaveState();
		}

		if (CYEGameStateController.Get().GameState != null
		    && CampaignsListPrefab)
		{
			foreach (CYECampaignDescription tmpCampaign in CampaignsListPrefab.Campaigns)
			{
				if (tmpCampaign)
				{
					CYECampaignState cmpCampaignState = null;
					foreach (CYECampaignState tmpState in CYEGameStateController.Get().GameState.VisitedCampaigns)
					{
						if (tmpState != null)
						{
							if (tmpState.NameID == tmpCampaign.name)
							{
								cmpCampaignState = tmpState;
								break;
							}
						}
					}
					
					if (cmpCampaignState == null)
					{
						cmpCampaignState = new CYECampaignState();
						cmpCampaignState.NameID = tmpCampaign.name;
						CYEGameStateController.Get().GameState.VisitedCampaigns.Add(cmpCampaignState);
					}
					
					if (cmpCampaignState != null)
					{
						cmpCampaignState.IsUnlocked = true;

						// Items are seeded only into a campaign with no items, so repeated clicks
						// do not stack them. The 99 beer is added on every click.
						if (cmpCampaignState.MyItems.Count <= 0)
						{
							CYEMyItemState cmpMyItemState = new CYEMyItemState();
							cmpMyItemState.Quantity = 1;
							cmpMyItemState.NameID = "dirty_laundry_item";
							cmpCampaignState.MyItems.Add(cmpMyItemState);
							
							cmpMyItemState = new CYEMyItemState();
							cmpMyItemState.Quantity = 1;
							cmpMyItemState.NameID = "booze_item";
							cmpCampaignState.MyItems.Add(cmpMyItemState);
							
							cmpMyItemState = new CYEMyItemState();
							cmpMyItemState.Quantity = 1;
							cmpMyItemState.NameID = "tent_item";
							cmpCampaignState.MyItems.Add(cmpMyItemState);
						}

						cmpCampaignState.BeerCount += 99;
						
						CYEBattlesList cmpBattlesList = tmpCampaign.GetComponent<CYEBattlesList>();
						if (cmpBattlesList)
						{
							foreach (CYEBattleDescription tmpBattle in cmpBattlesList.Battles)
							{
								if (!tmpBattle)
								{
									continue;
								}

								CYEBattleState cmpBattleState = null;
								foreach (CYEBattleState tmpState in cmpCampaignState.VisitedBattles)
								{
									if (tmpState != null)
									{
										if (tmpState.NameID == tmpBattle.name)
										{
											cmpBattleState = tmpState;
											break;
										}
									}
								}
								
								if (cmpBattleState == null)
								{
									cmpBattleState = new CYEBattleState();
									cmpBattleState.NameID = tmpBattle.name;
									cmpCampaignState.VisitedBattles.Add(cmpBattleState);
								}
								
								// Battles already won are skipped, so counters and rewards are not
								// granted twice.
								if (cmpBattleState != null && cmpBattleState.WasWon == false)
								{
									cmpBattleState.WasWon = true;

									if (cmpBattleState.Statistics != null)
									{
										cmpBattleState.Statistics.Visits++;
										CYEGameStateController.Get().GameState.GlobalStatistics.Visits++;

										cmpBattleState.Statistics.Wins++;
										CYEGameStateController.Get().GameState.GlobalStatistics.Wins++;
									}

									// Goal rewards are granted only to a battle with no respect
									// yet. Each goal state is added once per NameID.
									if (cmpBattleState.ObtainedRespectPoints <= 0)
									{
										if (tmpBattle)
										{
											if (cmpBattleState.AchievedGoals == null)
											{
												cmpBattleState.AchievedGoals = new List<CYEMissionGoalState>();
											}
											
											CYEMissionGoal[] missionGoals = tmpBattle.GetComponents<CYEMissionGoal>();
											
											foreach (CYEMissionGoal goal in missionGoals)
											{
												bool wasFoundGoal = false;
												foreach (CYEMissionGoalState state in cmpBattleState.AchievedGoals)
												{
													if (state.NameID == goal.NameID)
													{
														wasFoundGoal = true;
														break;
													}
												}
												
												if (wasFoundGoal == false)
												{
													CYEMissionGoalState state = new CYEMissionGoalState();
													state.NameID = goal.NameID;
													cmpBattleState.AchievedGoals.Add(state);
												}

												bool ChangedReward = false;

												// Only rewards named exactly "Respect" or "Beer"
												// count. A goal with Respect 3 and Beer 2 adds 3
												// respect, 2 BeersToEarn, 3 campaign beer and 1
												// TotalEarnedBeers, and a goal without a respect
												// reward gives 1 respect.
												foreach (CYEGoalReward reward in goal.Rewards)
												{
													if ( reward.Name.Equals("Respect") )
													{
														cmpBattleState.ObtainedRespectPoints += (int)reward.Quantity;
														cmpCampaignState.RespectPoints += (int)reward.Quantity;
														ChangedReward = true;
													}
													else if ( reward.Name.Equals("Beer") )
													{
														cmpBattleState.BeersToEarn += (int)reward.Quantity;
														cmpCampaignState.BeerCount += (int)reward.Quantity;
													}
												}
												cmpBattleState.TotalEarnedBeers += 1;
												cmpCampaignState.BeerCount += 1;

												if (!ChangedReward)
												{
													cmpBattleState.ObtainedRespectPoints += 1;
													cmpCampaignState.RespectPoints += 1;
												}
											}
										}
										else
										{
											if (cmpBattleState.ObtainedRespectPoints <= 0)
											{
												cmpBattleState.ObtainedRespectPoints ++;
												cmpCampaignState.RespectPoints ++;
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}




		// FindObjectsOfType returns only active hint objects in the loaded scenes.
		CYEAlmanachHint[] AllHintObjectsList = FindObjectsOfType<CYEAlmanachHint>();
		foreach (CYEAlmanachHint tmpHintObject in AllHintObjectsList)
		{
			CYEMainAlmanachController.Get().AddNewHintToAlmanach(tmpHintObject.NameID);
		}




		CYEGameStateController.Get().SaveState();
		
		Application.LoadLevel(Application.loadedLevelName);
	}

	public void OnCampaignClick(string storyMapScene)
	{
		CYEGameStateController.Get().LoadCampaign(storyMapScene);
	}

	void OnExitYes()
	{
		Debug.Log("Exiting");
		Application.Quit();
	}

	void OnExitNo()
	{
		Debug.Log("I'm back");
	}

	/// <summary>
	/// Asks for confirmation with a yes/no box. Yes quits the application and No only logs.
	/// </summary>
	public void OnExit()
	{
		Debug.Log("OnExit");
		CYEGenericMessageBox.Show(string.Empty, ScriptLocalization.Get("GUI/menu_exit_question"), CYEGenericMessageBox.ButtonsConfigEnum.YES_NO, string.Empty, null, this.OnExitYes, this.OnExitNo, false, true, true);
	}

	public void OnShowAchievements()
	{
		AchieveThat.Get().Achievements.Display();
	}

	public void OnJoinRandomOnlineMultiGame()
	{
        CYENetController.Get().JoinRandomRoom();
	}

	public void OnJoinPrivateGame()
	{
		CYENetController.Get().JoinPrivateRoom(JoinPrivateGameInputField.text);
	}

	/// <summary>
	/// Uses the battle stored by OnOnlineMultiBattleClick and the secret word typed into the create
	/// field.
	/// </summary>
	public void OnCreatePrivateGame()
	{
		CYENetController.Get().CreatePrivateRoom(OnlineMultiBattleName, CreatePrivateGameInputField.text);
	}

	public void OnCreatePublicGame()
	{
		CYENetController.Get().CreatePublicRoom(OnlineMultiBattleName);
	}

	/// <summary>
	/// Hides the message and drops the network connection, abandoning whatever the message was
	/// waiting on.
	/// </summary>
	public void OnMultiMessageCancel()
	{
		MultiMessage.SetActive(false);

		CYENetController.Get().Disconnect();
	}

	public void ShowMultiMessage(string msg)
	{
		MultiMessageText.text = msg;
		MultiMessage.SetActive(true);
	}

	/// <summary>
	/// Enabling activates the object; disabling leaves it active but plays "Disabled". On the main
	/// menu panel it plays "DisabledWithoutExit" when both the exit and achievements buttons are
	/// hidden. Every child Button's interactable follows is_enabled.
	/// </summary>
	void SetButtonState(GameObject buttonObject, bool is_enabled)
	{
		if (!buttonObject)
		{
			return;
		}

		if (is_enabled)
		{
			buttonObject.SetActive(true);
		}

		Animator cmpAnimator = buttonObject.GetComponent<Animator>();
		if (cmpAnimator)
		{
			if (is_enabled)
			{
				cmpAnimator.SetTrigger("Normal");
			}
			else
			{
				if (buttonObject == MainMenuButtonsPanel && ExitButton.GetActive() == false && AchievementsButton.GetActive() == false)
				{
					cmpAnimator.SetTrigger("DisabledWithoutExit");
				}
				else
				{
					cmpAnimator.SetTrigger("Disabled");
				}
			}
		}

		Button[] buttonComponents = buttonObject.GetComponentsInChildren<Button>(true);
		foreach (Button tmpBtn in buttonComponents)
		{
			if (tmpBtn)
			{
                tmpBtn.interactable = is_enabled;
			}
		}
	}
	
	/// <summary>
	/// Ensures a CYETimedDeactivate exists. Enabling activates the panel, makes it CurrentPanel and
	/// cancels any pending deactivation. Disabling arms a 0.5 s fixed-time deactivation so the
	/// "Disabled" animation can play first. CurrentPanel is not cleared here.
	/// </summary>
	public void SetPanelState(GameObject panelObject, bool is_enabled)
	{
		if (!panelObject)
		{
			return;
		}

		CYETimedDeactivate cmpTimedDeactivate = panelObject.GetComponent<CYETimedDeactivate>();
		if (cmpTimedDeactivate == null)
		{
			cmpTimedDeactivate = panelObject.AddComponent<CYETimedDeactivate>();
		}

		if (is_enabled)
		{
			panelObject.SetActive(true);

			CurrentPanel = panelObject;

			if (cmpTimedDeactivate)
			{
				cmpTimedDeactivate.enabled = false;
				cmpTimedDeactivate.ResetDeactivateCounter();
			}

			// VersusAI shows the difficulty picker and VersusHuman the control dropdowns, while
			// also refreshing the difficulty text. The online flow shows neither. The battle
			// selection is refreshed afterwards for the current mode.
			if (panelObject == MultiChooseBattlePanel)
			{
				if (CYEGameStateController.LocalMultiplayerState == CYEGameStateController.LocalMultiplayerStates.VersusAI)
				{
					MCBP_DifficultLevelContainer.SetActive(true);
					MCBP_LocalControlsContainer.SetActive(false);

					UpdateDifficultLevel();
				}
				else
				{
					if (CYEGameStateController.LocalMultiplayerState == CYEGameStateController.LocalMultiplayerStates.VersusHuman)
					{
						MCBP_DifficultLevelContainer.SetActive(false);
						MCBP_LocalControlsContainer.SetActive(true);
						UpdateLocalMultiplayerControlDropdowns();
						UpdateDifficultLevel();
					}
					else
					{
						MCBP_DifficultLevelContainer.SetActive(false);
						MCBP_LocalControlsContainer.SetActive(false);
					}
				}

				UpdateCurrentSellectionOfBattle();
			}
		}
		else
		{
			if (cmpTimedDeactivate)
			{
				cmpTimedDeactivate.enabled = true;
				cmpTimedDeactivate.TimeToDeactivate = 0.5f;
				cmpTimedDeactivate.FixedTime = true;
				cmpTimedDeactivate.ResetDeactivateCounter();
			}
		}

		Animator cmpAnimator = panelObject.GetComponent<Animator>();
		if (cmpAnimator)
		{
			if (is_enabled)
			{
				cmpAnimator.SetTrigger("Normal");
			}
			else
			{
				cmpAnimator.SetTrigger("Disabled");
			}
		}
	}

	/// <summary>
	/// Closes the current panel, opens the new one and clears the selection so no hidden button
	/// stays selected. It then scrolls the settings or mode panel's content back to the top.
	/// </summary>
	void SwitchToPanel(GameObject panelObject)
	{
		if (panelObject)
		{
			if (CurrentPanel)
			{
				SetPanelState(CurrentPanel, false);
			}

			SetPanelState(panelObject, true);

			EventSystem.current.SetSelectedGameObject(null);

			ScrollRect CurrentScrollView = GetCurrentContentScrollView();
			if (CurrentPanel != null)
			{
				if (CurrentScrollView && CurrentScrollView.content)
				{
					CurrentScrollView.content.anchoredPosition = new Vector2(CurrentScrollView.content.anchoredPosition.x, 0.0f);
				}
			}
		}
	}

	public void DisableBottomBarButtons()
	{
		SetButtonState(ConquerButton, false);
		SetButtonState(BarbaricDuelButton, false);
		SetButtonState(LocalMultiplayerButton, false);
		SetButtonState(MainMenuButtonsPanel, false);
	}

	/// <summary>
	/// Besides re-enabling the bottom bar, it leaves friend mode.
	/// </summary>
	public void ShowBottomBarButtons()
	{
		IsFriendMode = false;

		SetButtonState(ConquerButton, true);
		SetButtonState(BarbaricDuelButton, true);
		SetButtonState(LocalMultiplayerButton, true);
		SetButtonState(MainMenuButtonsPanel, true);
	}

	/// <summary>
	/// Rebuilding after the switch means locks and respect counts reflect the current save each
	/// time the campaign list opens.
	/// </summary>
	public void OnConquerButtonClick()
	{
		CYEGameStateController.LocalMultiplayerState = CYEGameStateController.LocalMultiplayerStates.None;

		DisableBottomBarButtons();
		
		SwitchToPanel(SingleChooseCampaignPanel);

		RebuildCampaignButtons();
	}

	/// <summary>
	/// UpdateMultiChooseModePanel acts only when that panel is CurrentPanel, so it must run after
	/// SwitchToPanel.
	/// </summary>
	public void OnBarbaricDuelClick()
	{
		CYEGameStateController.LocalMultiplayerState = CYEGameStateController.LocalMultiplayerStates.None;

		DisableBottomBarButtons();

		SwitchToPanel(MultiChooseModePanel);
		UpdateMultiChooseModePanel();
	}

	/// <summary>
	/// VersusAI must be set before SwitchToPanel, because SetPanelState reads it to set up the
	/// battle panel.
	/// </summary>
	public void OnSkirmishClick()
	{
		CYEGameStateController.LocalMultiplayerState = CYEGameStateController.LocalMultiplayerStates.VersusAI;
		
		DisableBottomBarButtons();
		
		SecretWordInMultiChooseModePanel.SetActive(false);
		
		SwitchToPanel(MultiChooseBattlePanel);
	}

	public void OnLocalMultiplayerClick()
	{
		CYEGameStateController.LocalMultiplayerState = CYEGameStateController.LocalMultiplayerStates.VersusHuman;
		
		DisableBottomBarButtons();
		
		SecretWordInMultiChooseModePanel.SetActive(false);
		
		SwitchToPanel(MultiChooseBattlePanel);
	}

	/// <summary>
	/// Moves to the next named difficulty set after the current one, wrapping to the first named
	/// set at the end. With named sets A, unnamed, C and current A it picks C. If the current name
	/// is not found, nothing changes here and UpdateDifficultLevel falls back to the first named
	/// set.
	/// </summary>
	public void OnNextDifficultLevelButtonClick()
	{
		bool found_current_set = false;
		bool found_next_set = false;

		string first_match = string.Empty;
		string first_match_localized_name = string.Empty;
		
		for (int i = 0; i < CYEMainConfig.Get().GameplaySettings.AIArmyControllerByDifficultSets.Count; i++)
		{
			CYEGameplaySettings.AIArmyControllerByDifficultSet difficultSet = CYEMainConfig.Get().GameplaySettings.AIArmyControllerByDifficultSets[i];

			if (difficultSet != null && difficultSet.DifficultLevelName != string.Empty)
			{
				if (first_match == string.Empty)
				{
					first_match = difficultSet.DifficultLevelName;
					first_match_localized_name = difficultSet.LocalizedName;
				}

				if (found_current_set == false && difficultSet.DifficultLevelName == CYEGameStateController.Get().GameState.CurrentLocalMultiplayerDifficultLevel)
				{
					found_current_set = true;
				}
				else
				{
					if (found_current_set == true)
					{
						found_next_set = true;

						CYEGameStateController.Get().GameState.CurrentLocalMultiplayerDifficultLevel = difficultSet.DifficultLevelName;
						CYEGameStateController.Get().GameState.CurrentLocalMultiplayerDifficultLevelLocalizedName = difficultSet.LocalizedName;

						break;
					}
				}
			}
		}
		
		if (found_current_set == true && found_next_set == false)
		{
			CYEGameStateController.Get().GameState.CurrentLocalMultiplayerDifficultLevel = first_match;
			CYEGameStateController.Get().GameState.CurrentLocalMultiplayerDifficultLevelLocalizedName = first_match_localized_name;
		}

		UpdateDifficultLevel();
	}

	/// <summary>
	/// Mirror of the next button, scanning backwards. Here first_match is the last named set, so
	/// stepping back from the first wraps to the last.
	/// </summary>
	public void OnPrevDifficultLevelButtonClick()
	{
		bool found_current_set = false;
		bool found_prev_set = false;

		string first_match = string.Empty;
		string first_match_localized_name = string.Empty;

		for (int i = CYEMainConfig.Get().GameplaySettings.AIArmyControllerByDifficultSets.Count - 1; i >= 0; i--)
		{
			CYEGameplaySettings.AIArmyControllerByDifficultSet difficultSet = CYEMainConfig.Get().GameplaySettings.AIArmyControllerByDifficultSets[i];
			
			if (difficultSet != null && difficultSet.DifficultLevelName != string.Empty)
			{
				if (first_match == string.Empty)
				{
					first_match = difficultSet.DifficultLevelName;
					first_match_localized_name = difficultSet.LocalizedName;
				}

				if (found_current_set == false && difficultSet.DifficultLevelName == CYEGameStateController.Get().GameState.CurrentLocalMultiplayerDifficultLevel)
				{
					found_current_set = true;
				}
				else
				{
					if (found_current_set == true)
					{
						found_prev_set = true;

						CYEGameStateController.Get().GameState.CurrentLocalMultiplayerDifficultLevel = difficultSet.DifficultLevelName;
						CYEGameStateController.Get().GameState.CurrentLocalMultiplayerDifficultLevelLocalizedName = difficultSet.LocalizedName;

						break;
					}
				}
			}
		}
		
		if (found_current_set == true && found_prev_set == false)
		{
			CYEGameStateController.Get().GameState.CurrentLocalMultiplayerDifficultLevel = first_match;
			CYEGameStateController.Get().GameState.CurrentLocalMultiplayerDifficultLevelLocalizedName = first_match_localized_name;
		}

		UpdateDifficultLevel();
	}

	/// <summary>
	/// Finds the first, last and current named difficulty sets and disables Prev or Next at the
	/// ends. An unknown current level falls back to the first named set, leaving button states
	/// untouched. The label is then written from the stored localized name.
	/// </summary>
	void UpdateDifficultLevel()
	{
		int first_difficult_set = -1;
		// Starts at Count and is overwritten by every named set, so it ends on the last one.
		int last_difficult_set = CYEMainConfig.Get().GameplaySettings.AIArmyControllerByDifficultSets.Count;

		int current_difficult_set = -1;

		for (int i = 0; i < CYEMainConfig.Get().GameplaySettings.AIArmyControllerByDifficultSets.Count; i++)
		{
			CYEGameplaySettings.AIArmyControllerByDifficultSet difficultSet = CYEMainConfig.Get().GameplaySettings.AIArmyControllerByDifficultSets[i];
			
			if (difficultSet != null && difficultSet.DifficultLevelName != string.Empty)
			{
				if (first_difficult_set == -1)
				{
					first_difficult_set = i;
				}

				last_difficult_set = i;

				if (difficultSet.DifficultLevelName == CYEGameStateController.Get().GameState.CurrentLocalMultiplayerDifficultLevel)
				{
					current_difficult_set = i;
					CYEGameStateController.Get().GameState.CurrentLocalMultiplayerDifficultLevelLocalizedName = difficultSet.LocalizedName;
				}
			}
		}

		if (current_difficult_set >= 0)
		{
			MCBP_PrevDifficultLevelButton.interactable = true;
			MCBP_NextDifficultLevelButton.interactable = true;

			if (current_difficult_set <= first_difficult_set)
			{
				MCBP_PrevDifficultLevelButton.interactable = false;
			}
			
			if (current_difficult_set >= last_difficult_set)
			{
				MCBP_NextDifficultLevelButton.interactable = false;
			}
		}
		else
		{
			if (first_difficult_set != -1)
			{
				CYEGameStateController.Get().GameState.CurrentLocalMultiplayerDifficultLevel = CYEMainConfig.Get().GameplaySettings.AIArmyControllerByDifficultSets[first_difficult_set].DifficultLevelName;
				CYEGameStateController.Get().GameState.CurrentLocalMultiplayerDifficultLevelLocalizedName = CYEMainConfig.Get().GameplaySettings.AIArmyControllerByDifficultSets[first_difficult_set].LocalizedName;
			}
		}

		MCBP_DifficultLevelText.text = ScriptLocalization.Get(CYEGameStateController.Get().GameState.CurrentLocalMultiplayerDifficultLevelLocalizedName);
	}

	public void OnPlayerStatisticsButtonClick()
	{
		DisableBottomBarButtons();
		
		SwitchToPanel(PlayerStatisticsPanel);
	}

	/// <summary>
	/// Works only while the mode panel is current. If signed in to the cloud and loaded, it fetches
	/// leaderboard scores in the background and updates the stored rank when the user's entry
	/// differs. It then fills nickname, name, win/loss/abandon statistics and score, and asks
	/// LateUpdate for a canvas rebuild.
	/// </summary>
	public void UpdateMultiChooseModePanel()
	{
		if (CurrentPanel == MultiChooseModePanel)
		{
			if (Cloud.IsSignedIn && CYEGameStateController.Get().WasFirstSuccessfullCloudLoad)
			{
				// The callback runs later and reaches the menu through Get rather than this
				// instance.
				Leaderboards.MultiplayerScores.LoadScores((scores) => {
					if (scores.Length > 0)
					{
						Debug.Log("Got " + scores.Length + " scores");
						foreach (IScore score in scores)
						{
							if (score.userID == CYEGameStateController.Get().CloudSignedUserID)
							{
								if (score.rank <= 100)
								{
									Debug.Log("User " + score.userID + " is in first 100");
								}

								if (CYEGameStateController.Get().GameState.GlobalRankingPlace != score.rank)
								{
									CYEGameStateController.Get().GameState.GlobalRankingPlace = score.rank;
									CYEMainMenuUI.Get().UpdatePlayerDescScoreText();
								}

								break;
							}
						}
					}
					else
					{
						Debug.Log("No scores loaded");
					}
				});
			}

			string nicknameString = CYEGameStateController.Get().GameState.PlayerName;

			SetNickNameInputFieldText(nicknameString);

			if (PlayerDescNameText.gameObject.activeInHierarchy)
			{
				if (nicknameString.Length <= 0)
				{
					// "Player" is only a display fallback; the saved name stays empty.
					nicknameString = "Player";
				}

				PlayerDescNameText.text = ScriptLocalization.Get("GUI/multi_username") + ": " + nicknameString;
			}

			PlayerDescStatisticsText.text = ScriptLocalization.Get("GUI/multi_won") + ": " + CYEGameStateController.Get().GameState.OnlyMultiGlobalStatistics.Wins.ToString();
			PlayerDescStatisticsText.text += "\n";
			PlayerDescStatisticsText.text += ScriptLocalization.Get("GUI/multi_lost") + ": " + CYEGameStateController.Get().GameState.OnlyMultiGlobalStatistics.Loses.ToString();
			PlayerDescStatisticsText.text += "\n";
			PlayerDescStatisticsText.text += ScriptLocalization.Get("GUI/multi_abandoned") + ": " + CYEGameStateController.Get().GameState.OnlyMultiGlobalStatistics.Escapes.ToString();

			UpdatePlayerDescScoreText();
            DoForceUpdateCanvases = true;
		}
	}

	/// <summary>
	/// Writes the score, then shows the place and rank icon when the place is above 0. Places 1 to
	/// 3 use sprites 2 to 4; other places use 0 when better than last time and 1 when worse.
	/// </summary>
	public void UpdatePlayerDescScoreText()
	{
		string scoreString = ScriptLocalization.Get("GUI/multi_score") + ": " + CYEGameStateController.Get().UpdateCurrentMultiHighScore().ToString();
		PlayerDescScoreText.text = scoreString;
		
		if (CYEGameStateController.Get().GameState.GlobalRankingPlace > 0)
		{
			if (PlayerRankingPlaceContainer.GetActive() == false)
			{
				PlayerRankingPlaceContainer.SetActive(true);
			}

			string placeString = ScriptLocalization.Get("GUI/multi_place") + ": " + CYEGameStateController.Get().GameState.GlobalRankingPlace;

			int indexOfRankSprite = -1;

			if (CYEGameStateController.Get().GameState.GlobalRankingPlace >= 1 && CYEGameStateController.Get().GameState.GlobalRankingPlace <= 3)
			{
				// Place 1 maps to sprite 2 and place 3 to sprite 4.
				indexOfRankSprite = CYEGameStateController.Get().GameState.GlobalRankingPlace + 1;
			}
			else
			{
				if (CYEGameStateController.Get().GameState.GlobalRankingPlace < CYEGameStateController.Get().GameState.LastGlobalRankingPlace)
				{
					indexOfRankSprite = 0;
				}
				else
				{
					if (CYEGameStateController.Get().GameState.GlobalRankingPlace > CYEGameStateController.Get().GameState.LastGlobalRankingPlace)
					{
						indexOfRankSprite = 1;
					}
					else
					{
						//If equal - skip, so sprite won't change or will remain the same as previous update
					}
				}
			}

			if (indexOfRankSprite >= 0 && indexOfRankSprite < PlayerRankingIconSprites.Count)
			{
				if (PlayerRankingIconContainer.GetActive() == false)
				{
					PlayerRankingIconContainer.SetActive(true);
				}

				PlayerRankingIconImage.sprite = PlayerRankingIconSprites[indexOfRankSprite];
			}
			else
			{
				if (PlayerRankingIconContainer.GetActive() == true)
				{
					PlayerRankingIconContainer.SetActive(false);
				}
			}
			
			// Stored so the next call compares against this place. Moving from 20 to 15 gives
			// sprite 0.
			CYEGameStateController.Get().GameState.LastGlobalRankingPlace = CYEGameStateController.Get().GameState.GlobalRankingPlace;
			
            PlayerRankingPlaceText.text = placeString;
        }
		else
		{
			if (PlayerRankingPlaceContainer.GetActive() == true)
			{
				PlayerRankingPlaceContainer.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Quick match. It picks a random available online battle and looks up its index by name in the
	/// controller's full OnlineMultiBattles. It passes that index to
	/// UpdateCurrentSellectionOfBattle, then joins or creates a public room for
	/// OnlineMultiCurrentSellectedBattle.
	/// </summary>
	public void OnQuickOneWithAStrangerButtonClick()
	{
		List<CYEBattleDescription> OnlyAvailableBattles = CYEGameStateController.Get().CampaignsList.GetOnlyAvailableOnlineMultiBattles();
		if (OnlyAvailableBattles.Count > 0)
		{
			// The integer Random.Range excludes its upper bound, so the index is 0 to Count - 1.
			int randomIndex = Random.Range(0, OnlyAvailableBattles.Count);
			
			if (randomIndex >= 0 && randomIndex < OnlyAvailableBattles.Count && OnlyAvailableBattles[randomIndex])
			{
				for (int i = 0; i < CYEGameStateController.Get().CampaignsList.OnlineMultiBattles.Count; i++)
				{
					if (CYEGameStateController.Get().CampaignsList.OnlineMultiBattles[i] && CYEGameStateController.Get().CampaignsList.OnlineMultiBattles[i].name == OnlyAvailableBattles[randomIndex].name)
					{
						OnlineCurrentSellectedRandomBattleFromListID = i;
						UpdateCurrentSellectionOfBattle(OnlineCurrentSellectedRandomBattleFromListID);

						// The selection setter writes the online slot only while
						// LocalMultiplayerState is None, so that is the state in which this room
						// name reflects the pick.
						if (OnlineMultiCurrentSellectedBattle != null)
						{
                            CYENetController.Get().JoinOrCreateRandomPublicRoom(OnlineMultiCurrentSellectedBattle.name);
						}
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Opens the battle panel in public mode, with the secret word field hidden.
	/// </summary>
	public void OnCrushAnyoneButtonClick()
	{
		SecretWordInMultiChooseModePanel.SetActive(false);
		
		SwitchToPanel(MultiChooseBattlePanel);
		
		IsFriendMode = false;
	}

	/// <summary>
	/// A -1 argument means the stored index for the current mode, and the index is clamped to the
	/// list. For example, index 5 in a list of 4 shows battle 3 with Next disabled. It then labels
	/// the battle button ("No Battle" when nothing is selected), sets Prev and Next, and rebuilds
	/// the squad and resource icons.
	/// </summary>
	void UpdateCurrentSellectionOfBattle(int battle_id = -1)
	{
		if (battle_id == -1)
		{
			battle_id = CurrentSellectedBattleFromListID;
		}

		if (battle_id < 0)
		{
			battle_id = 0;
		}

		if (battle_id >= CampaignsListPrefab.GetMultiBattlesForCurrentMode().Count)
		{
			battle_id = CampaignsListPrefab.GetMultiBattlesForCurrentMode().Count - 1;
		}

		// With an empty list the clamped index is -1, so no assignment happens and the previous
		// selection stays.
		if (battle_id >= 0 && battle_id < CampaignsListPrefab.GetMultiBattlesForCurrentMode().Count && CampaignsListPrefab.GetMultiBattlesForCurrentMode().Count > 0)
		{
			CurrentSellectedBattle = CampaignsListPrefab.GetMultiBattlesForCurrentMode()[battle_id];
		}


		Text[] btnTexts = MCBP_BattleButton.GetComponentsInChildren<Text>(true);
		foreach (Text tmpText in btnTexts)
		{
			if (tmpText)
			{
				if (CurrentSellectedBattle != null)
				{
					tmpText.text = CurrentSellectedBattle.GetBattleName();
				}
				else
				{
					tmpText.text = "No Battle";
				}
			}
		}


		if (battle_id >= (CampaignsListPrefab.GetMultiBattlesForCurrentMode().Count - 1))
		{
			MCBP_NextBattleButton.interactable = false;
		}
		else
		{
			MCBP_NextBattleButton.interactable = true;
		}

		if (battle_id <= 0)
		{
			MCBP_PrevBattleButton.interactable = false;
		}
		else
		{
			MCBP_PrevBattleButton.interactable = true;
		}


		// The template icon is hidden. Only active direct children of its container other than the
		// template are destroyed, so inactive siblings survive. One clone is made per matching
		// squad entry, in MCBP_SquadTypeIcons order.
		if (MCBP_AvailableSquadTypeIcon)
		{
			MCBP_AvailableSquadTypeIcon.SetActive(false);
			
			Transform mainContainer = MCBP_AvailableSquadTypeIcon.transform.parent; //should be container
			if (mainContainer)
			{
				Transform[] ChildTransforms = mainContainer.GetComponentsInChildren<Transform>(true);
				for (int i = ChildTransforms.Length - 1; i >= 0; i--)
				{
					if (ChildTransforms[i].gameObject.GetActive() && ChildTransforms[i].parent == mainContainer &&
					    ChildTransforms[i].gameObject != MCBP_AvailableSquadTypeIcon)
					{
						Destroy(ChildTransforms[i].gameObject);
					}
				}
			}

			if (CurrentSellectedBattle != null)
			{
				foreach (SquadTypeIconSet tmpIconSet in MCBP_SquadTypeIcons)
				{
					if (tmpIconSet.SquadType == string.Empty)
					{
						continue;
					}

					if (tmpIconSet._Sprite == null)
					{
						continue;
					}

					foreach (string squadStr in CurrentSellectedBattle.AvailableSquadTypesInBattle)
					{
						if (squadStr == string.Empty)
						{
							continue;
						}

						if (squadStr == tmpIconSet.SquadType)
						{
							GameObject iconObject = GameObject.Instantiate(MCBP_AvailableSquadTypeIcon);

							iconObject.SetActive(true);

							iconObject.transform.SetParent(mainContainer);
							iconObject.transform.localScale = MCBP_AvailableSquadTypeIcon.transform.localScale;

							Image[] allImages = iconObject.GetComponentsInChildren<Image>();

							if (allImages != null)
							{
								foreach (Image tmpImage in allImages)
								{
									if (tmpImage.name == "Icon")
									{
										tmpImage.sprite = tmpIconSet._Sprite;
									}
								}
							}
						}
					}
				}
			}
		}

		if (MCBP_AvailableResourcesTypeIcon)
		{
			MCBP_AvailableResourcesTypeIcon.SetActive(false);
			
			Transform mainContainer = MCBP_AvailableResourcesTypeIcon.transform.parent; //should be container
			if (mainContainer)
			{
				Transform[] ChildTransforms = mainContainer.GetComponentsInChildren<Transform>(true);
				for (int i = ChildTransforms.Length - 1; i >= 0; i--)
				{
					if (ChildTransforms[i].gameObject.GetActive() && ChildTransforms[i].parent == mainContainer &&
					    ChildTransforms[i].gameObject != MCBP_AvailableResourcesTypeIcon)
					{
						Destroy(ChildTransforms[i].gameObject);
					}
				}
			}

			if (CurrentSellectedBattle != null)
			{
				foreach (ResourceTypeIconSet tmpIconSet in MCBP_ResourceTypeIcons)
				{
					if (tmpIconSet.ResourceType == string.Empty)
					{
						continue;
					}

					if (tmpIconSet._Sprite == null)
					{
						continue;
					}

					// Only the first resource type of the battle is checked, and the loop stops
					// after the first matching icon set, so at most one resource icon appears.
					if (CurrentSellectedBattle.AvailableResourceTypesInBattle.Count > 0)
					{
						string resourceStr = CurrentSellectedBattle.AvailableResourceTypesInBattle[0];

						if (resourceStr != tmpIconSet.ResourceType)
						{
							continue;
						}
						
						GameObject iconObject = GameObject.Instantiate(MCBP_AvailableResourcesTypeIcon);
						
						iconObject.SetActive(true);
						
						iconObject.transform.SetParent(mainContainer);
						iconObject.transform.localScale = MCBP_AvailableResourcesTypeIcon.transform.localScale;
						
						Image[] allImages = iconObject.GetComponentsInChildren<Image>();

						if (allImages != null)
						{
							foreach (Image tmpImage in allImages)
							{
								if (tmpImage.name == "Icon")
								{
									tmpImage.sprite = tmpIconSet._Sprite;
								}
							}
						}

						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Changes the stored index for the current mode; UpdateCurrentSellectionOfBattle clamps it.
	/// </summary>
	public void OnNextBattleButtonClick()
	{
		CurrentSellectedBattleFromListID++;
		UpdateCurrentSellectionOfBattle();
	}

	public void OnPrevBattleButtonClick()
	{
		CurrentSellectedBattleFromListID--;
		UpdateCurrentSellectionOfBattle();
	}

	/// <summary>
	/// Acts only when the platform controller has an enabled InitializeCloudOnce component. It
	/// tries to sign in when needed and shows the leaderboard overlay if signed in afterwards. The
	/// leaderboard id differs between Android and other platforms.
	/// </summary>
	public void OnLeaderboardButtonClick() 
	{
		if (CYEPlatformController.Get())
		{
			InitializeCloudOnce cmpInitializeCloudOnce = CYEPlatformController.Get().GetComponent<InitializeCloudOnce>();
			if(cmpInitializeCloudOnce && cmpInitializeCloudOnce.enabled)
			{
				if (Cloud.IsSignedIn == false)
				{
					Cloud.SignIn(true);
				}

				if(Cloud.IsSignedIn)
				{
					if (Application.platform == RuntimePlatform.Android)
					{
						Cloud.Leaderboards.ShowOverlay("LEADERBOARD_ID_PLACEHOLDER");
					}
					else
					{
						Cloud.Leaderboards.ShowOverlay("MultiplayerScores");
					}
				}
			}
		}
	}

	/// <summary>
	/// Free accounts get the premium summary and return at once; other accounts open the friends
	/// panel in friend mode.
	/// </summary>
	public void OnCrushAFriendButtonClick()
	{
		if (CYEGameStateController.Get() && CYEGameStateController.Get().IsFreeAccount())
		{
			ShowPremiumSummaryMessage();

			return;
		}

		if (CYEGameStateController.Get() && CYEGameStateController.Get().IsFreeAccount())
		{
			if (CYEPremiumSummaryMessage.Get())
			{
				CYEPremiumSummaryMessage.Get().gameObject.SetActive(true);
			}
		}
		else
		{
			SwitchToPanel(MultiFriendsModePanel);
			IsFriendMode = true;
		}
	}

	/// <summary>
	/// Shows the secret word field on the battle panel and enters friend mode, so the fight button
	/// creates a private room with that word.
	/// </summary>
	public void OnInviteAFriendButtonClick()
	{
		SecretWordInMultiChooseModePanel.SetActive(true);
		
		SwitchToPanel(MultiChooseBattlePanel);
		
		IsFriendMode = true;
	}

	/// <summary>
	/// Opens the panel for joining a friend's private room by its secret word.
	/// </summary>
	public void OnCrushAnyFriendButtonClick()
	{
		SwitchToPanel(MultiSecretWordModePanel);
		IsFriendMode = true;
	}

	/// <summary>
	/// On the battle panel, a premium-only battle on a free account opens the premium message
	/// instead. Otherwise local modes load the battle scene, friend mode creates a private room,
	/// and other modes join or create a public room. On the secret word panel in friend mode it
	/// joins by word.
	/// </summary>
	public void OnLetsFightButtonClick()
	{
		if (CurrentPanel == MultiChooseBattlePanel)
		{
			if (CurrentSellectedBattle != null)
			{
				if (CYEGameStateController.Get() != null
				    && CYEGameStateController.Get().IsFreeAccount()
				    && CurrentSellectedBattle.AvailableOnFreeAccountStatus == false)
				{
					CYEPremiumSummaryMessage tmpMessage = CYEPremiumSummaryMessage.Get();
					if (tmpMessage)
					{
						if (tmpMessage.gameObject.GetActive() == false)
						{
							tmpMessage.gameObject.SetActive(true);
						}

						// The return happens only when a premium message object exists; without
						// one the click goes on to start the battle.
						return;
					}
				}
				
				if (CYEGameStateController.IsLocalMultiplayer())
				{
					if (CYELoadingScreenUI.Get())
					{
						CYELoadingScreenUI.Get().FateToScene(CurrentSellectedBattle.name);
					}
					else
					{
						Application.LoadLevel(CurrentSellectedBattle.name);
					}
				}
				else
				{
					if (IsFriendMode)
					{
						CYENetController.Get().CreatePrivateRoom(CurrentSellectedBattle.name, CreatePrivateGameInputField.text);
					}
					else
					{
						CYENetController.Get().JoinOrCreateCustomPublicRoom(CurrentSellectedBattle.name);
					}
				}
			}
		}
		else
		{
			if (IsFriendMode && CurrentPanel == MultiSecretWordModePanel)
			{
				CYENetController.Get().JoinPrivateRoom(JoinPrivateGameInputField.text);
			}
			else
			{
				if (CurrentSellectedBattle != null)
				{
					CYENetController.Get().JoinOrCreateCustomPublicRoom(CurrentSellectedBattle.name);
				}
			}
		}
	}

	/// <summary>
	/// Refreshes every toggle and slider after switching, so they show current values each time
	/// settings open.
	/// </summary>
	public void OnSettingsButtonClick()
	{
		DisableBottomBarButtons();
		
		SwitchToPanel(SettingsPanel);

		UpdateSettingsButtons();
		UpdateLanguageText();
	}

	void UpdateSettingsButtons()
	{
		UpdateSoundEffectsButtonText();
		UpdateMusicButtonText();
		UpdateHintsButtonText();
		
		UpdateSFXVolumeSlider();
		UpdateMusicVolumeSlider();
	}
	
	/// <summary>
	/// The slider is normalised by maxValue, so value 6 of 10 sets volume 0.6, and a maxValue of 0
	/// sets full volume. The click sound plays only while the slider itself is selected.
	/// </summary>
	public void OnSFXVolumeChange()
	{
		if (SettingsSFXSlider.maxValue > 0)
		{
			CYESoundManager.Get().SetSFXVolume(SettingsSFXSlider.value / SettingsSFXSlider.maxValue);
		}
		else
		{
			CYESoundManager.Get().SetSFXVolume(1);
		}



		if (EventSystem.current && EventSystem.current.currentSelectedGameObject && EventSystem.current.currentSelectedGameObject == SettingsSFXSlider.gameObject)
		{
			CYESoundManager.Get().PlaySoundType("button_click");
			Debug.Log("button_click");
		}
	}

	/// <summary>
	/// The inverse of OnSFXVolumeChange: volume 0.6 with maxValue 10 puts the slider at 6.
	/// </summary>
	public void UpdateSFXVolumeSlider()
	{
		SettingsSFXSlider.value = CYESoundManager.Get().GetSFXVolume() * SettingsSFXSlider.maxValue;
	}

	public void OnMusicVolumeChange()
	{
		if (SettingsMusicSlider.maxValue > 0)
		{
			CYESoundManager.Get().SetMusicVolume(SettingsMusicSlider.value / SettingsMusicSlider.maxValue);
		}
		else
		{
			CYESoundManager.Get().SetMusicVolume(1);
		}
	}

	public void UpdateMusicVolumeSlider()
	{
		SettingsMusicSlider.value = CYESoundManager.Get().GetMusicVolume() * SettingsMusicSlider.maxValue;
	}

	/// <summary>
	/// Any positive volume goes to 0, and 0 goes to 1, so 0.4 becomes 0 and then 1. Voice volume
	/// follows the SFX value.
	/// </summary>
	public void OnToggleSoundsClick()
	{
		int newVal;
		if (CYESoundManager.Get().GetSFXVolume() <= 0)
		{
			newVal = 1;
		}
		else
		{
			newVal = 0;
		}
		
		CYESoundManager.Get().SetSFXVolume(newVal);
		CYESoundManager.Get().SetVoiceVolume(newVal);
		
		UpdateSoundEffectsButtonText();
	}

	/// <summary>
	/// Shows ON or OFF in the first child Text, then toggles the direct child images whose names
	/// contain "ImageYes" or "ImageNo". The other toggle buttons below repeat this pattern.
	/// </summary>
	void UpdateSoundEffectsButtonText()
	{
		bool isOn = CYESoundManager.Get().GetSFXVolume() > 0;
		
		Text TextComponent = SoundEffectsButton.GetComponentInChildren<Text>();
		
		if (TextComponent)
		{
			if (isOn)
			{
				TextComponent.text = "ON";
			}
			else
			{
				TextComponent.text = "OFF";
			}
		}
		
		Image[] ImageComponents = SoundEffectsButton.GetComponentsInChildren<Image>(true);
		
		foreach (Image tmpImage in ImageComponents)
		{
			if (tmpImage && tmpImage.transform.parent == SoundEffectsButton.transform)
			{
				if (tmpImage.name.Contains("ImageYes"))
				{
					tmpImage.gameObject.SetActive(isOn);
				}
				
				if (tmpImage.name.Contains("ImageNo"))
				{
					tmpImage.gameObject.SetActive(!isOn);
				}
			}
		}
	}

	/// <summary>
	/// Same 0 or 1 toggle as the sounds, applied to music only.
	/// </summary>
	public void OnToggleMusicClick()
	{
		int newVal;
		if (CYESoundManager.Get().GetMusicVolume() <= 0)
		{
			newVal = 1;
		}
		else
		{
			newVal = 0;
		}
		
		CYESoundManager.Get().SetMusicVolume(newVal);
		
		UpdateMusicButtonText();
	}
	
	void UpdateMusicButtonText()
	{
		bool isOn = CYESoundManager.Get().GetMusicVolume() > 0;
		
		Text TextComponent = MusicButton.GetComponentInChildren<Text>();
		
		if (TextComponent)
		{
			if (isOn)
			{
				TextComponent.text = "ON";
			}
			else
			{
				TextComponent.text = "OFF";
			}
		}
		
		Image[] ImageComponents = MusicButton.GetComponentsInChildren<Image>(true);
		
		foreach (Image tmpImage in ImageComponents)
		{
			if (tmpImage && tmpImage.transform.parent == MusicButton.transform)
			{
				if (tmpImage.name.Contains("ImageYes"))
				{
					tmpImage.gameObject.SetActive(isOn);
				}
				
				if (tmpImage.name.Contains("ImageNo"))
				{
					tmpImage.gameObject.SetActive(!isOn);
				}
			}
		}
	}

	/// <summary>
	/// Flips the hint setting in the game state. It is saved when leaving settings through
	/// TryBackInMenu.
	/// </summary>
	public void OnToggleHintsClick()
	{
		CYEGameStateController.Get().GameState.ShowHints = !CYEGameStateController.Get().GameState.ShowHints;

		UpdateHintsButtonText();
	}
	
	void UpdateHintsButtonText()
	{
		bool isOn = CYEGameStateController.Get().GameState.ShowHints;
		
		Text TextComponent = HintsButton.GetComponentInChildren<Text>();
		
		if (TextComponent)
		{
			if (isOn)
			{
				TextComponent.text = "ON";
			}
			else
			{
				TextComponent.text = "OFF";
			}
		}
		
		Image[] ImageComponents = HintsButton.GetComponentsInChildren<Image>(true);
		
		foreach (Image tmpImage in ImageComponents)
		{
			if (tmpImage && tmpImage.transform.parent == HintsButton.transform)
			{
				if (tmpImage.name.Contains("ImageYes"))
				{
					tmpImage.gameObject.SetActive(isOn);
				}
				
				if (tmpImage.name.Contains("ImageNo"))
				{
					tmpImage.gameObject.SetActive(!isOn);
				}
			}
		}
	}

	/// <summary>
	/// Going fullscreen uses the last entry of Screen.resolutions. Going windowed uses the middle
	/// entry when at least two exist: 7 entries give index 3.
	/// </summary>
	public void OnToggleFullscreenButton()
	{
        if (!Screen.fullScreen)
        {
        	Resolution[] tmpResolutions = Screen.resolutions;
			if (tmpResolutions.Length > 0)
			{
				Screen.SetResolution(tmpResolutions[tmpResolutions.Length - 1].width, tmpResolutions[tmpResolutions.Length - 1].height, true);
			}
			
			Screen.fullScreen = true;
        }
        else
        {
			Resolution[] tmpResolutions = Screen.resolutions;
			if (tmpResolutions.Length > 1)
			{
				Screen.SetResolution(tmpResolutions[(int)(tmpResolutions.Length * 0.5f)].width, tmpResolutions[(int)(tmpResolutions.Length * 0.5f)].height, false);
			}

            Screen.fullScreen = false;
        }

		UpdateFullscreenButton();
	}
	
	void UpdateFullscreenButton()
	{
		bool isOn = Screen.fullScreen;
		
		Text TextComponent = FullScreenButton.GetComponentInChildren<Text>();
		
		if (TextComponent)
		{
			if (isOn)
			{
				TextComponent.text = "ON";
			}
			else
			{
				TextComponent.text = "OFF";
			}
		}
		
		Image[] ImageComponents = FullScreenButton.GetComponentsInChildren<Image>(true);
		
		foreach (Image tmpImage in ImageComponents)
		{
			if (tmpImage && tmpImage.transform.parent == FullScreenButton.transform)
			{
				if (tmpImage.name.Contains("ImageYes"))
				{
					tmpImage.gameObject.SetActive(isOn);
				}
				
				if (tmpImage.name.Contains("ImageNo"))
				{
					tmpImage.gameObject.SetActive(!isOn);
				}
			}
		}
	}

	/// <summary>
	/// One setting drives both rain and complex swamp in the graphics config.
	/// </summary>
	public void OnToggleComplexEffectsClick()
	{
		CYEGameStateController.Get().GameState.ComplexEffects = !CYEGameStateController.Get().GameState.ComplexEffects;

		CYEMainConfig.Get().GraphicsSettings.RainEnabled = CYEGameStateController.Get().GameState.ComplexEffects;
		CYEMainConfig.Get().GraphicsSettings.ComplexSwampEnabled = CYEGameStateController.Get().GameState.ComplexEffects;

		UpdateComplexEffectsButton();
	}

	void UpdateComplexEffectsButton()
	{
		if (ComplexEffectsButton)
		{
			bool isOn = CYEGameStateController.Get().GameState.ComplexEffects;
			
			Text TextComponent = ComplexEffectsButton.GetComponentInChildren<Text>();
			
			if (TextComponent)
			{
				if (isOn)
				{
					TextComponent.text = "ON";
				}
				else
				{
					TextComponent.text = "OFF";
				}
			}
			
			Image[] ImageComponents = ComplexEffectsButton.GetComponentsInChildren<Image>(true);
			
			foreach (Image tmpImage in ImageComponents)
			{
				if (tmpImage && tmpImage.transform.parent == ComplexEffectsButton.transform)
				{
					if (tmpImage.name.Contains("ImageYes"))
					{
						tmpImage.gameObject.SetActive(isOn);
					}
					
					if (tmpImage.name.Contains("ImageNo"))
					{
						tmpImage.gameObject.SetActive(!isOn);
					}
				}
			}
		}
	}

	/// <summary>
	/// Cycles languages backwards, with a Default slot meaning an empty saved language that
	/// UpdateDefaultLanguage resolves. The first language goes to Default, Default goes to index 5,
	/// and any other language goes to the one before it. The list needs at least six entries.
	/// </summary>
	public void OnPrevLanguageClick()
	{
		List<string> CurrentLanguages = LocalizationManager.GetAllLanguages();

		if (LocalizationManager.CurrentLanguage == CurrentLanguages[0] && CYEGameStateController.Get().GameState.Language != string.Empty)
		{
			CYEGameStateController.Get().GameState.Language = string.Empty;
			CYEGameStateController.Get().UpdateDefaultLanguage();
		}
		else
		{
			if (CYEGameStateController.Get().GameState.Language == string.Empty)
			{
				LocalizationManager.CurrentLanguage = CYEGameStateController.Get().GameState.Language = CurrentLanguages[5];
			}
			else
			{
				bool foundLang = false;

				for (int i = CurrentLanguages.Count - 1; i >= 0; i--)
				{
					string tmpLang = CurrentLanguages[i];
					
					if (foundLang)
					{
						LocalizationManager.CurrentLanguage = CYEGameStateController.Get().GameState.Language = tmpLang;
						break;
					}
					
					if (tmpLang == LocalizationManager.CurrentLanguage)
					{
						foundLang = true;
					}
				}
			}
		}

		UpdateLanguageText();
	}

	/// <summary>
	/// Forward cycle: index 5 goes to Default, Default goes to the first language, and any other
	/// language goes to the next one. A current language not found in the list leaves the setting
	/// unchanged.
	/// </summary>
	public void OnNextLanguageClick()
	{
		List<string> CurrentLanguages = LocalizationManager.GetAllLanguages();

		if (LocalizationManager.CurrentLanguage == CurrentLanguages[5] && CYEGameStateController.Get().GameState.Language != string.Empty)
		{
			CYEGameStateController.Get().GameState.Language = string.Empty;
			CYEGameStateController.Get().UpdateDefaultLanguage();
		}
		else
		{
			if (CYEGameStateController.Get().GameState.Language == string.Empty)
			{
				LocalizationManager.CurrentLanguage = CYEGameStateController.Get().GameState.Language = CurrentLanguages[0];
			}
			else
			{
				bool foundLang = false;

				foreach (string tmpLang in CurrentLanguages)
				{
					if (foundLang)
					{
						LocalizationManager.CurrentLanguage = CYEGameStateController.Get().GameState.Language = tmpLang;
						break;
					}

					if (tmpLang == LocalizationManager.CurrentLanguage)
					{
						foundLang = true;
					}
				}
			}
		}

		UpdateLanguageText();
	}

	/// <summary>
	/// Strips the " (United States)" suffix, so "English (United States)" shows as "English". An
	/// empty saved language shows as Default.
	/// </summary>
	void UpdateLanguageText()
	{
		if (LanguageText)
		{
			string ResultLanguage = LocalizationManager.CurrentLanguage;
			ResultLanguage = ResultLanguage.Replace(" (United States)", string.Empty);

			if (CYEGameStateController.Get().GameState.Language == string.Empty)
			{
				LanguageText.text = "Language: Default";
			}
			else
			{
				LanguageText.text = "Language: " + ResultLanguage;
			}

		}
	}

	/// <summary>
	/// Flips gamepad detection. The dropdown rebuild reads this setting and offers no pads while it
	/// is off.
	/// </summary>
	public void OnToggleGamePadsButton()
	{
		CYEGameStateController.Get().GameState.DetectGamePads = !CYEGameStateController.Get().GameState.DetectGamePads;
		
		UpdateGamePadsButton();
	}


	void UpdateGamePadsButton()
	{
		bool isOn = CYEGameStateController.Get().GameState.DetectGamePads;
		
		Text TextComponent = GamePadsButton.GetComponentInChildren<Text>();
		
		if (TextComponent)
		{
			if (isOn)
			{
				TextComponent.text = "ON";
			}
			else
			{
				TextComponent.text = "OFF";
			}
		}
		
		Image[] ImageComponents = GamePadsButton.GetComponentsInChildren<Image>(true);
		
		foreach (Image tmpImage in ImageComponents)
		{
			if (tmpImage && tmpImage.transform.parent == GamePadsButton.transform)
			{
				if (tmpImage.name.Contains("ImageYes"))
				{
					tmpImage.gameObject.SetActive(isOn);
				}
				
				if (tmpImage.name.Contains("ImageNo"))
				{
					tmpImage.gameObject.SetActive(!isOn);
				}
			}
		}
	}

	/// <summary>
	/// Restores normal time and closes the credits, then steps back one level from CurrentPanel. It
	/// returns false only when no panel is open, and returns true after refreshing the mode panel
	/// even when CurrentPanel matched no case.
	/// </summary>
	public bool TryBackInMenu()
	{
		Time.timeScale = 1.0f;

		if (IsCreditsPanelActive())
		{
			SetCreditsPanelActive(false);
		}

		if (CurrentPanel)
		{
			bool go_back = false;

			if (CurrentPanel == MultiSecretWordModePanel)
			{
				SwitchToPanel(MultiFriendsModePanel);
			}
			else
				if (CurrentPanel == MultiChooseBattlePanel)
				{
					// VersusHuman returns to the bottom bar and VersusAI to the campaign list. The
					// online flow returns to the friends panel or the mode panel, depending on
					// friend mode.
					if (CYEGameStateController.LocalMultiplayerState == CYEGameStateController.LocalMultiplayerStates.VersusHuman)
					{
						go_back = true;
					}
					else
						if (CYEGameStateController.LocalMultiplayerState == CYEGameStateController.LocalMultiplayerStates.VersusAI)
						{
							// OnConquerButtonClick also resets the state to None and rebuilds the
							// campaign buttons.
							OnConquerButtonClick();
						}
						else
						{
							if (IsFriendMode)
							{
								SwitchToPanel(MultiFriendsModePanel);
							}
							else
							{
								SwitchToPanel(MultiChooseModePanel);
							}
						}
				}
				else
					if (CurrentPanel == MultiFriendsModePanel)
					{
						SwitchToPanel(MultiChooseModePanel);
						IsFriendMode = false;
					}
					else
						if (CurrentPanel == SingleChooseCampaignPanel || CurrentPanel == MultiChooseModePanel || CurrentPanel == SettingsPanel || CurrentPanel == PlayerStatisticsPanel)
						{
							// Settings are saved only when leaving the settings panel through
							// Back.
							if (CurrentPanel == SettingsPanel)
							{
								CYEGameStateController.Get().SaveState();
							}

							go_back = true;
						}

			// Top-level panels close to the bottom bar, with the selection cleared and the bottom
			// bar buttons re-enabled.
			if (go_back)
			{
				SetPanelState(CurrentPanel, false);
				EventSystem.current.SetSelectedGameObject(null);
				CurrentPanel = null;
				ShowBottomBarButtons();
			}
		}
		else
		{
			return false;
		}

		UpdateMultiChooseModePanel();

		return true;
	}

	public void OnBackButtonClick()
	{
		TryBackInMenu();
	}

	/// <summary>
	/// Like going back to the bottom bar, but the bottom bar buttons stay disabled.
	/// </summary>
	public void HideCurrentPanel()
	{
		if (CurrentPanel != null)
		{
			SetPanelState(CurrentPanel, false);
			EventSystem.current.SetSelectedGameObject(null);
			CurrentPanel = null;
		}
	}

	/// <summary>
	/// Refreshes the parts built from saved state after it changes: the campaign buttons and the
	/// settings toggles.
	/// </summary>
	public void OnStateUpdate()
	{
		RebuildCampaignButtons();
		UpdateSettingsButtons();
	}

	/// <summary>
	/// Chooses the element to select for navigation. On the bottom bar it is the conquer button and
	/// on the battle panel the battle button; other known panels use their first active Button. It
	/// then prefers the first interactable descendant button with navigation enabled, and returns
	/// null for any other panel.
	/// </summary>
	public Selectable GetDefaultElement()
	{
		GameObject DefaultElementObject = null;

		if (CurrentPanel == null)
		{
			DefaultElementObject = ConquerButton;
		}
		else
		{
			if (CurrentPanel == SingleChooseCampaignPanel)
			{
				Button tmpBtn = SingleChooseCampaignPanel.GetComponentInChildren<Button>();
				if (tmpBtn)
				{
					DefaultElementObject = tmpBtn.gameObject;
				}
			}
			else
			{
				if (CurrentPanel == MultiChooseModePanel)
				{
					Button tmpBtn = MultiChooseModePanel.GetComponentInChildren<Button>();
					if (tmpBtn)
					{
						DefaultElementObject = tmpBtn.gameObject;
					}
				}
				else
				{
					if (CurrentPanel == MultiChooseBattlePanel)
					{
						DefaultElementObject = MCBP_BattleButton.gameObject;
					}
					else
					{
						if (CurrentPanel == MultiFriendsModePanel)
						{
							Button tmpBtn = MultiFriendsModePanel.GetComponentInChildren<Button>();
							if (tmpBtn)
							{
								DefaultElementObject = tmpBtn.gameObject;
							}
						}
						else
						{
							if (CurrentPanel == MultiSecretWordModePanel)
							{
								Button tmpBtn = MultiSecretWordModePanel.GetComponentInChildren<Button>();
								if (tmpBtn)
								{
									DefaultElementObject = tmpBtn.gameObject;
								}
							}
							else
							{
								if (CurrentPanel == SettingsPanel)
								{
									Button tmpBtn = SettingsPanel.GetComponentInChildren<Button>();
									if (tmpBtn)
									{
										DefaultElementObject = tmpBtn.gameObject;
									}
								}
								else
								{
									if (CurrentPanel == PlayerStatisticsPanel)
									{
										Button tmpBtn = PlayerStatisticsPanel.GetComponentInChildren<Button>();
										if (tmpBtn)
										{
											DefaultElementObject = tmpBtn.gameObject;
										}
									}
								}
							}
						}
					}
				}
			}
		}

		if (DefaultElementObject)
		{
			// The search includes the object itself, so an interactable navigable default keeps
			// its own selection.
			Button[] DefaultElementChildButtons = DefaultElementObject.GetComponentsInChildren<Button>(true);
			foreach (Button tmpChildBtn in DefaultElementChildButtons)
			{
				if (tmpChildBtn && tmpChildBtn.interactable)
				{
                    	if (tmpChildBtn.navigation.mode != Navigation.Mode.None)
                    	{
							DefaultElementObject = tmpChildBtn.gameObject;
						    break;
                    	}
				}
			}
		}
		
		return DefaultElementObject ? DefaultElementObject.GetComponent<Selectable>() : null;
	}

	public bool IsCreditsPanelActive()
	{
		return CYEActivationAnimation.IsObjectActive(CreditScreen);
	}

	/// <summary>
	/// Hides the top and lower panels while the credits show. When closing open credits, it
	/// reselects the default button before the credits are deactivated.
	/// </summary>
	public void SetCreditsPanelActive(bool value)
	{
		LowerPanel.SetActive(!value);
		TopPanel.SetActive(!value);

		if (value == false && IsCreditsPanelActive() == true)
		{
			Selectable cmpSelectable = GetDefaultElement();
			if (cmpSelectable && cmpSelectable.interactable)
			{
				Button cmpButton = cmpSelectable.GetComponent<Button>();
				if (cmpButton)
				{
					EventSystem.current.SetSelectedGameObject(cmpButton.gameObject);
				}
			}
		}

		CYEActivationAnimation.SetObjectActive(CreditScreen, value);
	}

	public void OnCreditsButtonClick()
	{
		SetCreditsPanelActive(true);
	}

	public bool IsSettingsPanelActive()
	{
		return CYEActivationAnimation.IsObjectActive(SettingsPanel);
	}

	public bool IsMultiChooseModePanelActive()
	{
		return CYEActivationAnimation.IsObjectActive(MultiChooseModePanel);
	}

	/// <summary>
	/// Routes the selection by LocalMultiplayerState. The getter sends every state other than
	/// VersusAI and VersusHuman to the online slot, while the setter writes the online slot only
	/// for None and logs an error for any other value.
	/// </summary>
	CYEBattleDescription CurrentSellectedBattle
	{
		get
		{
			switch (CYEGameStateController.LocalMultiplayerState)
			{
			   	case CYEGameStateController.LocalMultiplayerStates.VersusAI:
			   	{
					return SkirmishCurrentSellectedBattle;
			   	}
			   	case CYEGameStateController.LocalMultiplayerStates.VersusHuman:
			   	{
					return LocalMultiCurrentSellectedBattle;
			   	}
			   	default:
			   	{
					return OnlineMultiCurrentSellectedBattle;
			   	}
			}
		}

		set
		{
			switch (CYEGameStateController.LocalMultiplayerState)
		    {
			   case CYEGameStateController.LocalMultiplayerStates.VersusAI:
			   {
				   SkirmishCurrentSellectedBattle = value;
				   break;
			   }
			   case CYEGameStateController.LocalMultiplayerStates.VersusHuman:
			   {
				   LocalMultiCurrentSellectedBattle = value;
				   break;
			   }
			   case CYEGameStateController.LocalMultiplayerStates.None:
			   {
				   OnlineMultiCurrentSellectedBattle = value;
				   break;
			   }
			   default:
			   {
				   Debug.LogError("No LocalMultiplayerState");
				   break;
			   }
		    }
		}
	}

	/// <summary>
	/// Same routing for the list index, with the same get and set asymmetry.
	/// </summary>
	int CurrentSellectedBattleFromListID
	{
		get
		{
			switch (CYEGameStateController.LocalMultiplayerState)
			{
				case CYEGameStateController.LocalMultiplayerStates.VersusAI:
				   {
					return SkirmishCurrentSellectedBattleFromListID;
				   }
				   case CYEGameStateController.LocalMultiplayerStates.VersusHuman:
				{
					return LocalCurrentSellectedBattleFromListID;
				}
				default:
				   {
					return OnlineCurrentSellectedBattleFromListID;
				   }
			}
		}
		
		set
		{
			switch (CYEGameStateController.LocalMultiplayerState)
		    {
			   case CYEGameStateController.LocalMultiplayerStates.VersusAI:
			   {
				   SkirmishCurrentSellectedBattleFromListID = value;
				   break;
			   }
			   case CYEGameStateController.LocalMultiplayerStates.VersusHuman:
			   {
				   LocalCurrentSellectedBattleFromListID = value;
				   break;
			   }
			   case CYEGameStateController.LocalMultiplayerStates.None:
			   {
				   OnlineCurrentSellectedBattleFromListID = value;
				   break;
			   }
			   default:
			   {
				   Debug.LogError("No LocalMultiplayerState");
				   break;
			   }
		    }
		}
	}

	/// <summary>
	/// Writes only a non-empty nickname, and only while the field is visible, so an empty saved
	/// name leaves what the user typed.
	/// </summary>
	public void SetNickNameInputFieldText(string nick)
	{
		if (nick.Length > 0 && NickNameInputField.gameObject.activeInHierarchy)
		{
			NickNameInputField.text = nick;
		}
	}

	/// <summary>
	/// A changed non-empty name is saved. Empty input is replaced by the saved name. SaveState runs
	/// in both cases whenever the field differed from the saved name.
	/// </summary>
	public void OnNickNameInputFieldEditEnd()
	{
		if (NickNameInputField.text != CYEGameStateController.Get().GameState.PlayerName)
		{
			if (NickNameInputField.text.Length > 0)
			{
				CYEGameStateController.Get().GameState.PlayerName = NickNameInputField.text;
			}
			else
			{
				NickNameInputField.text = CYEGameStateController.Get().GameState.PlayerName;
			}

			CYEGameStateController.Get().SaveState();
		}
	}

	/// <summary>
	/// Any player value other than PLAYER2 returns the player 1 controller.
	/// </summary>
	public CYEHumanArmyController GetHumanArmyController(CYE_PLAYER player)
	{
		if (player == CYE_PLAYER.PLAYER2)
		{
			return HumanArmyControllerPlayer2;
		}
		
		return HumanArmyControllerPlayer1;
	}
}
