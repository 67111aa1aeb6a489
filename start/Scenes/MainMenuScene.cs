/*
 * Builds the main menu scene in code and wires every menu control to the CYEMainMenuUI component
 * on the canvas root. Build first creates the platform controller if none exists yet, then the
 * camera, the event system and the canvas. It reads two registered resources: the main config and
 * the game state controller. The helper builders then add the panels and buttons, attaching each
 * click, value or edit event as a persistent listener to a method of the menu or of the panel's
 * own component. The config and game state controller resources must be registered before Build
 * runs.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Trollpants.CloudOnce.QuickStart;

/// <summary>
/// The main menu scene: the camera, the event system, the menu (CYEMainMenuUI with its panels,
/// buttons and texts, its buttons wired to the menu's On...Click methods), the loading screen and,
/// once for the whole run, the platform controller with the achievements.
/// </summary>
public static class CYEMainMenuScene
{
	/// <summary>
	/// The order matters for drawing: UI objects created later under the same root become later
	/// siblings, and Unity draws later siblings on top. So the fade screen, the premium message,
	/// the pad cursor and the loading screen end up above the panels built before them.
	/// </summary>
	public static void Build()
	{
		// The platform controller lives for the whole run, so it is built only on the first visit.
		// Without this check, every return to the main menu would add another controller with its
		// own achievements server.
		if (!Object.FindObjectOfType<CYEPlatformController>())
		{
			BuildPlatform();
		}

		// Placed at z -10 so it looks toward the scene's origin. The MainCamera tag lets
		// Camera.main find it.
		GameObject cameraObject = new GameObject("Main Camera", typeof(Camera), typeof(AudioListener), typeof(CYECameraController));
		cameraObject.tag = "MainCamera";
		cameraObject.transform.position = new Vector3(0, 0, -10);

		// UI buttons receive no pointer or keyboard events unless an EventSystem with an input
		// module exists in the scene.
		GameObject eventSystem = new GameObject("EventSystem", typeof(EventSystem), typeof(StandaloneInputModule));

		// The canvas is laid out for 1280 by 720, and every position below is given on that scale.
		// The GraphicRaycaster lets the canvas's buttons be hit by clicks.
		GameObject root = CYEStartUI.Node(null, "MainMenuUI", 0, 0, 1280, 720);
		root.AddComponent<Canvas>();
		root.AddComponent<GraphicRaycaster>();
		CYEMainMenuUI menu = root.AddComponent<CYEMainMenuUI>();
		root.AddComponent<Animator>();
		// The music is a 120-second placeholder clip that loops. It does not play on awake, so it
		// sounds only when code starts it.
		AudioSource music = root.AddComponent<AudioSource>();
		music.clip = CYEStartUI.Clip("MainMenuMusic", 120f);
		music.loop = true;
		music.playOnAwake = false;
		// Each player gets one human army controller on the menu root.
		root.AddComponent<CYEHumanArmyController>().Player = CYE_PLAYER.PLAYER1;
		root.AddComponent<CYEHumanArmyController>().Player = CYE_PLAYER.PLAYER2;
		root.AddComponent<CYEForGamePadObjectsActivator>();
		Transform ui = root.transform;

		// If the resource was never registered, Resources.Load returns null, the cast keeps null,
		// and GetComponent throws a NullReferenceException.
		CYEMainConfig config = ((GameObject)Resources.Load(CYEMainConfigAsset.ResourceName)).GetComponent<CYEMainConfig>();
		menu.BuildInfoTextPrefab = config.BuildInfoTextPrefab;
		CYEGameStateController stateController = ((GameObject)Resources.Load(CYEStart.GameStateControllerResource)).GetComponent<CYEGameStateController>();
		// The campaigns list comes from the game state controller resource, so the menu and the
		// game state share the same list object.
		menu.CampaignsListPrefab = stateController.CampaignsList;

		CYEStartUI.Picture(ui, "Background", 0, 0, 1280, 720);
		menu.TopPanel = CYEStartUI.Node(ui, "TopPanel", 0, 300, 1280, 120);
		CYEStartUI.Label(menu.TopPanel.transform, "Title", "Main menu", 0, 0, 600, 80);
		menu.InfoText = CYEStartUI.Label(ui, "Info", string.Empty, -340, -340, 600, 30);

		// The bottom bar: the three modes and the row of smaller buttons.
		menu.LowerPanel = CYEStartUI.Node(ui, "LowerPanel", 0, -230, 1280, 200);
		// The three mode buttons sit at x -400, 0 and 400. The helper makes each one 200 wide,
		// which leaves 200 of space between neighbours.
		Transform lower = menu.LowerPanel.transform;
		menu.ConquerButton = Button(lower, "ConquerButton", "Conquer", -400, 120, menu.OnConquerButtonClick);
		menu.BarbaricDuelButton = Button(lower, "BarbaricDuelButton", "Online duel", 0, 120, menu.OnBarbaricDuelClick);
		menu.LocalMultiplayerButton = Button(lower, "LocalMultiplayerButton", "Local versus", 400, 120, menu.OnLocalMultiplayerClick);
		menu.MainMenuButtonsPanel = CYEStartUI.Node(lower, "MainMenuButtonsPanel", 0, -50, 1280, 60);
		// The six small buttons are 210 apart at ±105, ±315 and ±525, so each 200-wide button
		// leaves a 10 gap to the next. The outermost edges reach ±625, inside the 1280-wide bar.
		Transform buttons = menu.MainMenuButtonsPanel.transform;
		Button(buttons, "SettingsButton", "Settings", -525, 0, menu.OnSettingsButtonClick);
		Button(buttons, "PlayerStatisticsButton", "Statistics", -315, 0, menu.OnPlayerStatisticsButtonClick);
		Button(buttons, "CreditsButton", "Credits", -105, 0, menu.OnCreditsButtonClick);
		// Only the achievements and exit buttons are stored on the menu; the other buttons in this
		// row are only wired to their click handlers.
		menu.AchievementsButton = Button(buttons, "AchievementsButton", "Achievements", 105, 0, menu.OnShowAchievements);
		Button(buttons, "LeaderboardButton", "Leaderboard", 315, 0, menu.OnLeaderboardButtonClick);
		menu.ExitButton = Button(buttons, "ExitButton", "Exit", 525, 0, menu.OnExit);

		BuildCampaignPanel(menu, ui);
		BuildOnlinePanels(menu, ui);
		BuildBattlePanel(menu, ui);
		BuildSettingsPanel(menu, ui);

		menu.PlayerStatisticsPanel = Panel(menu, ui, "PlayerStatisticsPanel", "Statistics");
		// The statistics view gets the label it writes into; the label starts empty.
		menu.PlayerStatisticsPanel.AddComponent<CYEStartStatisticsView>().StatisticsText = CYEStartUI.Label(menu.PlayerStatisticsPanel.transform, "StatisticsText", string.Empty, 0, 50, 600, 300);
		menu.CreditScreen = Panel(menu, ui, "CreditScreen", "Credits");
		CYEStartUI.Label(menu.CreditScreen.transform, "CreditsText", "Made with the game's scripts, run by the start program.", 0, 100, 1000, 80);
		// These three help panels have no back button. Their close button only deactivates the
		// panel.
		menu.KeyboardControlsPanel = ClosablePanel(ui, "KeyboardControlsPanel", "Drag a squad along a path with the mouse; Escape goes back.");
		menu.GamePadControlsPanel = ClosablePanel(ui, "GamePadControlsPanel", "Move the cursor with the left stick; A picks, B goes back.");
		menu.GamePadControlsAndroidPanel = ClosablePanel(ui, "GamePadControlsAndroidPanel", "Move the cursor with the left stick; A picks, B goes back.");

		// The MultiMessage panel's cancel button is its only control and calls the menu's cancel
		// handler.
		menu.MultiMessage = CYEStartUI.Panel(ui, "MultiMessage");
		menu.MultiMessageText = CYEStartUI.Label(menu.MultiMessage.transform, "MultiMessageText", string.Empty, 0, 50, 1000, 80);
		Button(menu.MultiMessage.transform, "CancelButton", "Cancel", 0, -100, menu.OnMultiMessageCancel);

		// Fades out after the start.
		menu.FadeScreenObject = CYEStartUI.Node(ui, "FadeScreen", 0, 0, 1280, 720);
		// The screen is a full 1280 by 720 black image added after the panels, so it covers the
		// whole menu until it fades out.
		menu.FadeScreenObject.AddComponent<Image>().color = Color.black;

		BuildPremiumSummaryMessage(ui);

		// The pad's cursor (hidden until a pad is in use); it catches no clicks.
		Image padCursor = CYEStartUI.Picture(ui, "PadCursor", 0, 0, 40, 40, false);
		padCursor.raycastTarget = false;
		menu.PadCursor = padCursor.gameObject;

		CYEStartUI.LoadingScreen(ui);
	}

	/// <summary>
	/// The helper returns the GameObject, so callers that need to keep the Button fetch it with
	/// GetComponent.
	/// </summary>
	static GameObject Button(Transform parent, string name, string label, float x, float y, UnityEngine.Events.UnityAction onClick)
	{
		Button button = CYEStartUI.Button(parent, name, label, x, y, 200, 50);
		button.onClick.AddPersistentListener(onClick);
		return button.gameObject;
	}

	/// <summary>
	/// A menu panel (hidden) with its title and a back button.
	/// </summary>
	static GameObject Panel(CYEMainMenuUI menu, Transform ui, string name, string title)
	{
		GameObject panel = CYEStartUI.Panel(ui, name);
		CYEStartUI.Label(panel.transform, "Title", title, 0, 280, 600, 60);
		Button(panel.transform, "BackButton", "Back", 0, -300, menu.OnBackButtonClick);
		return panel;
	}

	static GameObject ClosablePanel(Transform ui, string name, string text)
	{
		GameObject panel = CYEStartUI.Panel(ui, name);
		CYEStartUI.Label(panel.transform, "Text", text, 0, 50, 1000, 80);
		Button close = CYEStartUI.Button(panel.transform, "CloseButton", "Close", 0, -100, 200, 50);
		// This is a persistent listener with a stored argument, so each click calls
		// SetActive(false) on the panel itself.
		close.onClick.AddPersistentListener(panel.SetActive, false);
		return panel;
	}

	/// <summary>
	/// The campaign list: a template button (name, "Respect" count and "Locker") the menu copies
	/// for each campaign, and the skirmish button kept last.
	/// </summary>
	static void BuildCampaignPanel(CYEMainMenuUI menu, Transform ui)
	{
		menu.SingleChooseCampaignPanel = Panel(menu, ui, "SingleChooseCampaignPanel", "Conquer");
		Transform list = CYEStartUI.Node(menu.SingleChooseCampaignPanel.transform, "Campaigns", 0, 100, 600, 400).transform;
		// The template's text starts empty. The "Respect" and "Locker" children keep exactly these
		// names, which the copies carry.
		menu.CampaignButton = CYEStartUI.Button(list, "CampaignButton", string.Empty, 0, 100, 500, 80).gameObject;
		GameObject respect = CYEStartUI.Picture(menu.CampaignButton.transform, "Respect", 200, 0).gameObject;
		CYEStartUI.Label(respect.transform, "Text", "0", 60, 0, 120, 40);
		CYEStartUI.Picture(menu.CampaignButton.transform, "Locker", 200, 0, 40, 40, false);
		// The skirmish button sits at y -150, below the template at y 100, leaving room for the
		// campaign copies between them.
		menu.SkirmishButton = Button(list, "SkirmishButton", "Skirmish", 0, -150, menu.OnSkirmishClick);
	}

	static void BuildOnlinePanels(CYEMainMenuUI menu, Transform ui)
	{
		menu.MultiChooseModePanel = Panel(menu, ui, "MultiChooseModePanel", "Online duel");
		Transform mode = menu.MultiChooseModePanel.transform;
		Button(mode, "QuickMatchButton", "Quick match", -300, 150, menu.OnQuickOneWithAStrangerButtonClick);
		Button(mode, "CrushAnyoneButton", "Crush anyone", -300, 80, menu.OnCrushAnyoneButtonClick);
		menu.MCMP_CrushAFriendButton = Button(mode, "CrushAFriendButton", "Crush a friend", -300, 10, menu.OnCrushAFriendButtonClick).GetComponent<Button>();
		Button(mode, "LeaderboardButton", "Leaderboard", -300, -60, menu.OnLeaderboardButtonClick);
		menu.PlayerDescriptionContainer = CYEStartUI.Node(mode, "PlayerDescription", 250, 50, 500, 400);
		Transform desc = menu.PlayerDescriptionContainer.transform;
		menu.NickNameInputField = CYEStartUI.Field(desc, "NickNameInputField", "Your name", 0, 150);
		// onEndEdit passes the field's final text to the menu when editing ends.
		menu.NickNameInputField.onEndEdit.AddPersistentListener(menu.OnNickNameInputFieldEditEnd);
		menu.PlayerDescNameText = CYEStartUI.Label(desc, "PlayerDescNameText", string.Empty, 0, 90, 480, 40);
		menu.PlayerDescStatisticsText = CYEStartUI.Label(desc, "PlayerDescStatisticsText", string.Empty, 0, 10, 480, 110);
		menu.PlayerDescScoreText = CYEStartUI.Label(desc, "PlayerDescScoreText", string.Empty, 0, -70, 480, 40);
		menu.PlayerRankingPlaceContainer = CYEStartUI.Node(desc, "PlayerRankingPlace", 0, -120, 480, 40, false);
		menu.PlayerRankingPlaceText = CYEStartUI.Label(menu.PlayerRankingPlaceContainer.transform, "PlayerRankingPlaceText", string.Empty, 0, 0, 480, 40);
		menu.PlayerRankingIconContainer = CYEStartUI.Node(desc, "PlayerRankingIcon", -220, -120, 40, 40, false);
		menu.PlayerRankingIconImage = CYEStartUI.Picture(menu.PlayerRankingIconContainer.transform, "PlayerRankingIconImage");
		// The sprites go into the list in the order of these names, from RankUp to RankThird, so
		// each sprite's index follows that order.
		menu.PlayerRankingIconSprites = new System.Collections.Generic.List<Sprite>();
		foreach (string icon in new[] { "RankUp", "RankDown", "RankFirst", "RankSecond", "RankThird" })
		{
			menu.PlayerRankingIconSprites.Add(CYEStartUI.Sprite(icon));
		}

		menu.MultiFriendsModePanel = Panel(menu, ui, "MultiFriendsModePanel", "Crush a friend");
		Button(menu.MultiFriendsModePanel.transform, "InviteAFriendButton", "Invite a friend", 0, 80, menu.OnInviteAFriendButtonClick);
		Button(menu.MultiFriendsModePanel.transform, "JoinAFriendButton", "Join a friend", 0, 0, menu.OnCrushAnyFriendButtonClick);

		menu.MultiSecretWordModePanel = Panel(menu, ui, "MultiSecretWordModePanel", "Join a friend");
		menu.JoinPrivateGameInputField = CYEStartUI.Field(menu.MultiSecretWordModePanel.transform, "JoinPrivateGameInputField", "Secret word", 0, 80);
		menu.JoinPrivateGameButton = Button(menu.MultiSecretWordModePanel.transform, "JoinPrivateGameButton", "Join", 0, 0, menu.OnJoinPrivateGame).GetComponent<Button>();
	}

	/// <summary>
	/// The battle choice of the skirmish, local versus and online modes: the battle button (its
	/// label is the battle's name; a click starts it), the previous and next battle, the difficulty
	/// (skirmish), the controls of both sides (local versus) and the secret word (online friend).
	/// </summary>
	static void BuildBattlePanel(CYEMainMenuUI menu, Transform ui)
	{
		menu.MultiChooseBattlePanel = Panel(menu, ui, "MultiChooseBattlePanel", "Choose a battle");
		Transform panel = menu.MultiChooseBattlePanel.transform;
		menu.MCBP_PrevBattleButton = Button(panel, "PrevBattleButton", "<", -330, 150, menu.OnPrevBattleButtonClick).GetComponent<Button>();
		// The label starts empty and is filled in with the battle's name by the menu.
		menu.MCBP_BattleButton = Button(panel, "BattleButton", string.Empty, 0, 150, menu.OnLetsFightButtonClick).GetComponent<Button>();
		menu.MCBP_BattleButton_GuiPremiumIcon = CYEStartUI.Picture(menu.MCBP_BattleButton.transform, "GuiPremiumIcon", 90, 0, 40, 40, false).gameObject;
		menu.MCBP_NextBattleButton = Button(panel, "NextBattleButton", ">", 330, 150, menu.OnNextBattleButtonClick).GetComponent<Button>();
		// The battle button also creates the private game of the secret word.
		menu.CreatePrivateGameButton = menu.MCBP_BattleButton;

		menu.MCBP_DifficultLevelContainer = CYEStartUI.Node(panel, "DifficultLevel", 0, 50, 800, 60, false);
		Transform difficulty = menu.MCBP_DifficultLevelContainer.transform;
		menu.MCBP_PrevDifficultLevelButton = Button(difficulty, "PrevDifficultLevelButton", "<", -250, 0, menu.OnPrevDifficultLevelButtonClick).GetComponent<Button>();
		menu.MCBP_DifficultLevelText = CYEStartUI.Label(difficulty, "DifficultLevelText", string.Empty, 0, 0, 260, 50);
		menu.MCBP_NextDifficultLevelButton = Button(difficulty, "NextDifficultLevelButton", ">", 250, 0, menu.OnNextDifficultLevelButtonClick).GetComponent<Button>();

		// The difficulty container and this controls container are both created with the false
		// flag, and they hold the per-mode rows.
		menu.MCBP_LocalControlsContainer = CYEStartUI.Node(panel, "LocalControls", 0, -20, 800, 140, false);
		Transform controls = menu.MCBP_LocalControlsContainer.transform;
		CYEStartUI.Label(controls, "BarbariansLabel", "Barbarians", -200, 40, 240, 40);
		menu.MCBP_ControlsBarbariansDropDown = CYEStartUI.Dropdown(controls, "BarbariansControls", -200, -20);
		menu.MCBP_ControlsBarbariansDropDown.onValueChanged.AddPersistentListener(menu.OnChangeBarbariansLocalMultiplayerControl);
		CYEStartUI.Label(controls, "GeneriaLabel", "Generia", 200, 40, 240, 40);
		menu.MCBP_ControlsGeneriaDropDown = CYEStartUI.Dropdown(controls, "GeneriaControls", 200, -20);
		menu.MCBP_ControlsGeneriaDropDown.onValueChanged.AddPersistentListener(menu.OnChangeGeneriaLocalMultiplayerControl);

		// The secret word field is shown in the online friend mode only.
		menu.CreatePrivateGameInputField = CYEStartUI.Field(panel, "CreatePrivateGameInputField", "Secret word", 0, -150);
		// The menu keeps the field's GameObject under a second name, and that object starts
		// inactive.
		menu.SecretWordInMultiChooseModePanel = menu.CreatePrivateGameInputField.gameObject;
		menu.SecretWordInMultiChooseModePanel.SetActive(false);
	}

	/// <summary>
	/// Settings: the volumes (sliders 0..10), the on/off switches, the language (previous / next)
	/// and the controls help.
	/// </summary>
	static void BuildSettingsPanel(CYEMainMenuUI menu, Transform ui)
	{
		menu.SettingsPanel = Panel(menu, ui, "SettingsPanel", "Settings");
		Transform panel = menu.SettingsPanel.transform;
		// Each row steps 55 down from 220. The rows land at 220, 165, 110, 55, 0, -55, -110, -165,
		// the language row at -220, and the controls row at -275.
		float y = 220;
		CYEStartUI.Label(panel, "SFXLabel", "Sound effects volume", -300, y, 340, 40);
		menu.SettingsSFXSlider = CYEStartUI.Slider(panel, "SFXSlider", 150, y, 10);
		menu.SettingsSFXSlider.onValueChanged.AddPersistentListener(menu.OnSFXVolumeChange);
		y -= 55;
		CYEStartUI.Label(panel, "MusicLabel", "Music volume", -300, y, 340, 40);
		menu.SettingsMusicSlider = CYEStartUI.Slider(panel, "MusicSlider", 150, y, 10);
		menu.SettingsMusicSlider.onValueChanged.AddPersistentListener(menu.OnMusicVolumeChange);
		y -= 55;
		menu.SoundEffectsButton = Switch(panel, "SoundEffectsButton", "Sound effects", y, menu.OnToggleSoundsClick);
		y -= 55;
		menu.MusicButton = Switch(panel, "MusicButton", "Music", y, menu.OnToggleMusicClick);
		y -= 55;
		menu.HintsButton = Switch(panel, "HintsButton", "Hints", y, menu.OnToggleHintsClick);
		y -= 55;
		menu.FullScreenButtonContainer = CYEStartUI.Node(panel, "FullScreen", 0, y, 800, 50);
		// The switch sits at y 0 inside its container, and the container carries the row's
		// position. Deactivating the container hides both the label and the switch of that row.
		menu.FullScreenButton = Switch(menu.FullScreenButtonContainer.transform, "FullScreenButton", "Full screen", 0, menu.OnToggleFullscreenButton);
		y -= 55;
		menu.ComplexEffectsButtonContainer = CYEStartUI.Node(panel, "ComplexEffects", 0, y, 800, 50);
		menu.ComplexEffectsButton = Switch(menu.ComplexEffectsButtonContainer.transform, "ComplexEffectsButton", "Complex effects", 0, menu.OnToggleComplexEffectsClick);
		y -= 55;
		menu.GamePadsContainer = CYEStartUI.Node(panel, "GamePads", 0, y, 800, 50);
		menu.GamePadsButton = Switch(menu.GamePadsContainer.transform, "GamePadsButton", "Detect gamepads", 0, menu.OnToggleGamePadsButton);
		y -= 55;
		Button(panel, "PrevLanguageButton", "<", -300, y, menu.OnPrevLanguageClick);
		menu.LanguageText = CYEStartUI.Label(panel, "LanguageText", string.Empty, 0, y, 340, 40);
		Button(panel, "NextLanguageButton", ">", 300, y, menu.OnNextLanguageClick);
		y -= 55;
		menu.ControlsButtonContainer = CYEStartUI.Node(panel, "Controls", 0, y, 800, 50);
		Button(menu.ControlsButtonContainer.transform, "ControlsButton", "Controls", 0, 0, menu.OnControlsButtonClick);
	}

	static Button Switch(Transform parent, string name, string label, float y, UnityEngine.Events.UnityAction onClick)
	{
		// The label's name is derived from the button's name: "SoundEffectsButton" becomes
		// "SoundEffectsLabel" and "FullScreenButton" becomes "FullScreenLabel". This requires
		// every name passed here to contain "Button".
		CYEStartUI.Label(parent, name.Replace("Button", "Label"), label, -300, y, 340, 40);
		Button button = CYEStartUI.Switch(parent, name, 150, y);
		button.onClick.AddPersistentListener(onClick);
		return button;
	}

	/// <summary>
	/// The free account's message about the premium account (it hides itself when it wakes).
	/// </summary>
	static void BuildPremiumSummaryMessage(Transform ui)
	{
		GameObject go = CYEStartUI.Panel(ui, "PremiumSummaryMessage", true);
		CYEPremiumSummaryMessage message = go.AddComponent<CYEPremiumSummaryMessage>();
		// The pages are added in order, so Page1 is at index 0 and Page2 at index 1.
		message.Pages.Add(CYEStartUI.Label(go.transform, "Page1", "Premium: every battle, online duels with friends.", 0, 100, 1000, 80).gameObject);
		message.Pages.Add(CYEStartUI.Label(go.transform, "Page2", "Premium: no ads.", 0, 100, 1000, 80).gameObject);
		// These two buttons call the message's own methods, not the menu's, so the message pages
		// and hides itself.
		message.NextPageButton = Button(go.transform, "NextPageButton", "Next", 250, -100, message.ShowNextPage).GetComponent<Button>();
		message.NoButton = Button(go.transform, "NoButton", "No, thanks", -250, -100, message.Hide).GetComponent<Button>();
	}

	/// <summary>
	/// The platform controller (it stays for the whole run) with the achievements and their local
	/// server.
	/// </summary>
	static void BuildPlatform()
	{
		GameObject go = new GameObject("PlatformController");
		CYEPlatformController platform = go.AddComponent<CYEPlatformController>();
		// Both flags are switched on for the controller.
		platform.SoomlaEnabled = true;
		platform.AdsEnabled = true;
		// Each call of UILocker makes a new locker asset. The guard in Build keeps this to one per
		// run.
		platform.UILockerPrefab = CYEMainConfigAsset.UILocker();
		go.AddComponent<InitializeCloudOnce>();
		ATFakeSarver server = go.AddComponent<ATFakeSarver>();
		// The ten IDs are the eight named here plus the campaign-wide respect and beer
		// achievements defined on CYEGameStateController.
		foreach (string id in new[] { "FIRST_BEER", "HITEM_WITH_ECONOMY", "GO_BACK_TO_CASUAL_GAMES", "DEATH", "MEGADETH", "MANOWAR", "SUICIDAL_TENDENCIES", "CRUSHING_STREAK", CYEGameStateController.TotalRespectAchievementID, CYEGameStateController.TotalBeerAchievementID })
		{
			ATAchievements.Achievement achievement = new ATAchievements.Achievement();
			achievement.ID = id;
			// The respect and beer ones follow the totals of all campaigns.
			achievement.TotalSteps = id == "MEGADETH" || id == "MANOWAR" || id == CYEGameStateController.TotalBeerAchievementID ? 10 : id == "SUICIDAL_TENDENCIES" || id == "CRUSHING_STREAK" || id == CYEGameStateController.TotalRespectAchievementID ? 3 : 1;
			server.Achievements.Add(achievement);
		}
		// The components are linked in a chain: the server goes into the Steam methods, the
		// methods into ATAchievements, and ATAchievements into AchieveThat. Each is attached to
		// the same object as the platform controller, so all of them live as long as it does.
		ATSteamMethods methods = go.AddComponent<ATSteamMethods>();
		methods.FakeServer = server;
		ATAchievements achievements = go.AddComponent<ATAchievements>();
		achievements.Methods = methods;
		go.AddComponent<AchieveThat>().Achievements = achievements;
	}
}
