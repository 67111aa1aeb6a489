/*
 * Runs the in-battle UI as a scene-wide singleton. It shows and hides the game, pause, prepare,
 * success and failure panels, pauses or resumes play through Time.timeScale, and turns button
 * clicks into scene loads, rematch requests and ad prompts. Update handles cursor hiding, the
 * opening fade, notifications, the challenge bar and the resource slots; LateUpdate then runs the
 * victory countdown and the prepare splash, and restores the time scale in online play.
 * ShowVictoryScreen maps the result to the local human and hands off to the success or failure
 * splash checks, which latch so the final splash appears once. OnContinue is retried from Update
 * while a target scene is pending, until no message box, UI locker or dialogue blocks it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Party's UI controller, receives messages from UI elements and broadcast them to rest components
public class CYEIngameUI : MonoBehaviour {

	/// <summary>
	/// Cached singleton; Get fills it lazily, and Awake overwrites it so the newest instance wins.
	/// </summary>
	private static CYEIngameUI m_Instance = null;
	/// <summary>
	/// Searches the scene only while CanFindInstance is true and nothing is cached. When a story
	/// map controller or main menu UI exists, it turns the search off instead, so later calls
	/// return null without repeating FindObjectOfType until ResetInstance, Awake, Start, OnDestroy
	/// or OnApplicationQuit sets the flag back.
	/// </summary>
	public static CYEIngameUI Get() {
		if(CanFindInstance && m_Instance == null) {	
			// A story map or main menu marks a scene with no in-battle UI, so the costly
			// FindObjectOfType is skipped from then on.
			if((CYEWorldController.Get() && CYEWorldController.Get().StoryMapController) || CYEMainMenuUI.Get())
				CanFindInstance = false;
			else
				m_Instance = (CYEIngameUI)FindObjectOfType(typeof(CYEIngameUI));
		}
		// May be null, either outside battle scenes or before any instance has woken.
		return m_Instance;
	}
	/// <summary>
	/// Gate for the scene search in Get; cleared only by Get itself when a non-battle scene is
	/// detected.
	/// </summary>
	public static bool CanFindInstance = true;
	/// <summary>
	/// Used when switching scenes so the next Get performs a fresh search instead of returning a
	/// stale reference.
	/// </summary>
	public static void ResetInstance() {
		m_Instance = null;
		CanFindInstance = true;
	}
	
	/// <summary>
	/// The cached reference is left alone, but Unity's overloaded == makes a destroyed instance
	/// compare equal to null, so with the flag set again Get searches anew.
	/// </summary>
	void OnDestroy() {
		CanFindInstance = true;
	}	
	void OnApplicationQuit() {
		CanFindInstance = true;
	}
	
	/// <summary>
	/// Registers this object as the singleton before any Start runs, then resets per-battle state:
	/// the notification queue, the victory countdown and the prepare splash timer.
	/// </summary>
	void Awake() {	
		m_Instance = this;
		CanFindInstance = true;	
		
		if(PeopleCountPanel)
			PeopleCountPanel.SetActive(false);
		
		// Drops notifications left over from an earlier battle so UpdateNotificationBars starts
		// with an empty queue.
		AllNotifies.Clear();
		
		if(FasterButton)
			FasterButtonAnimator = FasterButton.GetComponent<Animator>();
	
		// The countdown starts full; LateUpdate only decrements it once the world reports
		// FinishedGame, so e.g. with the default 2 the victory screen appears 2 unscaled seconds
		// after the end.
		CurrentTimeToShowVictoryScreen = TimeToShowVictoryScreen;
		// Zero keeps the prepare splash hidden until ShowPrepareSlpash arms the timer.
		PrepareSplashTimer = 0;
		
		// When no button is assigned in the inspector, the first Button under the prepare splash
		// (inactive ones included) whose name contains "back" in any letter case is used.
		if(PrepareSplashButton == null && PrepareSplash) {
			UnityEngine.UI.Button[] list = PrepareSplash.GetComponentsInChildren<UnityEngine.UI.Button>(true);
			foreach(UnityEngine.UI.Button btn in list) {
				if(btn.name.ToLower().Contains("back")) {
					PrepareSplashButton = btn;
					break;
				}
			}
		}
		
		// Accept buttons stay hidden until OnReceiveRematchData swaps one in for the matching
		// request button.
		SS_AcceptRematchAnyLocationButton.gameObject.SetActive(false);
		SS_AcceptRematchSameLocationButton.gameObject.SetActive(false);
		FS_AcceptRematchAnyLocationButton.gameObject.SetActive(false);
		FS_AcceptRematchSameLocationButton.gameObject.SetActive(false);
		
		// Without a net army controller (offline) the pause button is shown and the exit button
		// hidden; online it is the other way round.
		if(CYENetArmyController.Get() == null) {
			if(PauseButton)
				PauseButton.SetActive(true);
			if(ExitButton)
				ExitButton.SetActive(false);
		}
		else {
			if(PauseButton)
				PauseButton.SetActive(false);			
			if(ExitButton)
				ExitButton.SetActive(true);
		}
		
		// Refreshes the achievement step counters for respect points and beer at the start of each
		// battle scene.
		if(CYEGameStateController.Get()) {
			CYEGameStateController.Get().UpdateTotalRespectPointsForAchievementSteps();
			CYEGameStateController.Get().UpdateTotalBeerForAchievementSteps();
		}
	}
	
	public bool IsGamePanelActive() {
		return CYEActivationAnimation.IsObjectActive(GamePanel);
	}
	/// <summary>
	/// Showing the game panel is refused once the battle is finished, so the HUD cannot come back
	/// over the result screens; hiding always works.
	/// </summary>
	public void SetGamePanelActive(bool value) {
		if((value ==  true) && CYEWorldController.Get().FinishedGame)
			return;
		CYEActivationAnimation.SetObjectActive(GamePanel, value);
	}
	
	/// <summary>
	/// Local multiplayer uses the skirmish pause panel; every other mode uses the regular one, and
	/// this check must agree with SetPausePanelActive.
	/// </summary>
	public bool IsPausePanelActive() {
		if(CYEGameStateController.LocalMultiplayerState != CYEGameStateController.LocalMultiplayerStates.None)
			return CYEActivationAnimation.IsObjectActive(PauseSkirmishPanel);
		else
			return CYEActivationAnimation.IsObjectActive(PausePanel);
	}
	/// <summary>
	/// Picks the same panel as IsPausePanelActive, then puts the pad/keyboard focus on that panel's
	/// first navigable button.
	/// </summary>
	public void SetPausePanelActive(bool value) {
		GameObject activeObject = PausePanel;
		if(value == true && CYEGameStateController.ShowOtherLogs) {
			Debug.Log("SetPausePanelActive");
		}
		if(CYEGameStateController.LocalMultiplayerState != CYEGameStateController.LocalMultiplayerStates.None) {
			activeObject = PauseSkirmishPanel;
			CYEActivationAnimation.SetObjectActive(PauseSkirmishPanel, value);
		}
		else
			CYEActivationAnimation.SetObjectActive(PausePanel, value);
		
		// EventSystem.current can be null in scenes without an event system, so focus is set only
		// when one exists.
		if(activeObject && UnityEngine.EventSystems.EventSystem.current) {
			GameObject defaultButton = GetDefaultButton(activeObject);
			if(defaultButton)
				UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(defaultButton);
		}
	}
	/// <summary>
	/// Returns the first Button in depth-first child order, inactive children included, that is
	/// interactable and whose navigation mode is not None; returns null for a null panel or when no
	/// button qualifies.
	/// </summary>
	public GameObject GetDefaultButton(GameObject panelObject) {
		if(panelObject) {
			UnityEngine.UI.Button[] list = panelObject.GetComponentsInChildren<UnityEngine.UI.Button>(true);
			foreach(UnityEngine.UI.Button btn in list) {
				if(btn && btn.interactable) {
					if(btn.navigation.mode != UnityEngine.UI.Navigation.Mode.None)
						return btn.gameObject;
				}
			}
		}
		return null;
	}
	
	public bool IsPrepareSplashPanelActive() {
		return CYEActivationAnimation.IsObjectActive(PrepareSplash);
	}
	public void SetPrepareSplashPanelActive(bool value) {
		CYEActivationAnimation.SetObjectActive(PrepareSplash, value);
	}
	
	public bool IsSuccessSplashActive() {
		return CYEActivationAnimation.IsObjectActive(SuccessSplash);
	}
	public void SetSuccessSplashActive(bool value) {
		CYEActivationAnimation.SetObjectActive(SuccessSplash, value);
	}
	
	public bool IsFailureSplashPanelActive() {
		return CYEActivationAnimation.IsObjectActive(FailureSplash);
	}
	public void SetFailureSplashPanelActive(bool value) {
		CYEActivationAnimation.SetObjectActive(FailureSplash, value);
	}
	
	/// <summary>
	/// Swaps the on-screen positions of the two item controllers at most once per instance, guarded
	/// by WasSwitchItemsSlots, when the local player is the online client or both players are
	/// human.
	/// </summary>
	public void InitItemsSlots() {
		if(CYEWorldController.Get()) {
			// && binds tighter than ||, so this reads (online and not master client) or (both
			// armies human-controlled).
			bool needSwitchItemsSlots = CYENetArmyController.Get() != null && !PhotonNetwork.isMasterClient || CYEWorldController.Get().IsHumanArmyControllerForPlayer1 && CYEWorldController.Get().IsHumanArmyControllerForPlayer2;
			
			if(needSwitchItemsSlots) {
				if(WasSwitchItemsSlots == false && ItemsControllerForPlayer1 && ItemsControllerForPlayer2) {
					// The old parent of player 1's items is saved before reparenting, because it
					// becomes player 2's new parent.
					Transform controllersTr = ItemsControllerForPlayer1.transform.parent;
					
					// Sibling indexes are read before any reparenting, since moving a transform
					// changes the indexes of its former siblings.
					int index1 = ItemsControllerForPlayer1.transform.GetSiblingIndex();
					int index2 = ItemsControllerForPlayer2.transform.GetSiblingIndex();
					
					// The right-side flags are swapped too, so ShowVictoryScreen later hides the
					// divider that is really next to each items bar.
					bool wasOnRight = ItemsControllerForPlayer1.OnRightSide;
					
					// switch
					ItemsControllerForPlayer1.transform.parent = ItemsControllerForPlayer2.transform.parent;
					ItemsControllerForPlayer2.transform.parent = controllersTr;
					ItemsControllerForPlayer1.transform.SetSiblingIndex(index2);
					ItemsControllerForPlayer2.transform.SetSiblingIndex(index1);
					
					ItemsControllerForPlayer1.OnRightSide = !wasOnRight;
					ItemsControllerForPlayer2.OnRightSide = wasOnRight;

					WasSwitchItemsSlots = true;
				}
			}
		}
	}
	
	/// <summary>
	/// Runs after every Awake, so world, mission and config singletons are in place; it finds the
	/// goal rows, builds the challenge list and applies platform layout tweaks.
	/// </summary>
	void Start() {
		CanFindInstance = true;
		
		InitItemsSlots();
			
		// Of the pause panel sections, only the plain pause one starts visible.
		if(PP_PauseAfterGoalWonOnly)
			PP_PauseAfterGoalWonOnly.SetActive(false);
		if(PP_PauseOnly)
			PP_PauseOnly.SetActive(true);
		if(PP_WinOnly)
			PP_WinOnly.SetActive(false);
		if(PP_LoseOnly)
			PP_LoseOnly.SetActive(false);
		
		{
			// Goal rows are found by child name under the simple pause panel; Transform.FindChild
			// without a path only looks at direct children.
			Transform goalTextObject;
			if((goalTextObject = SimplePanelInPausePanel.transform.FindChild("MainGoalText"))) {
				MainGoalText = goalTextObject.GetComponent<UnityEngine.UI.Text>();
				MainGoalText.enabled = false;
			}
			if(MainGoalText) {
				// The editor color is kept so UpdateMissionSummaryInPauseMenu can restore it after
				// a row was tinted cyan as locked.
				DefaultGoalTextColor = MainGoalText.color;
			}
		}
		{
			Transform goalTextObject;
			// The description text and checkbox are direct children of the main goal text, so
			// MainGoalText must have been found above.
			if((goalTextObject = MainGoalText.transform.FindChild("MainGoalDescText"))) {
				MainGoalDescText = goalTextObject.GetComponent<UnityEngine.UI.Text>();
				MainGoalDescText.enabled = false;
			}
			if((goalTextObject = MainGoalText.transform.FindChild("MainGoalCheckbox"))) {
				MainGoalCheckbox = goalTextObject.GetComponent<UnityEngine.UI.Image>();
			}
		}
		{
			Transform goalTextObject;
			if((goalTextObject = SimplePanelInPausePanel.transform.FindChild("AdditionalGoalText1"))) {
				AdditionalGoalText1 = goalTextObject.GetComponent<UnityEngine.UI.Text>();
				AdditionalGoalText1.enabled = false;
			}
			// As with the main goal, the description and checkbox are looked up under the first
			// additional goal text.
			if((goalTextObject = AdditionalGoalText1.transform.FindChild("AdditionalGoalDescText1"))) {
				AdditionalGoalDescText1 = goalTextObject.GetComponent<UnityEngine.UI.Text>();
				AdditionalGoalDescText1.enabled = false;
			}
			if((goalTextObject = AdditionalGoalText1.transform.FindChild("AdditionalGoalCheckbox1"))) {
				AdditionalGoalCheckbox1 = goalTextObject.GetComponent<UnityEngine.UI.Image>();
			}
		}
		{
			Transform goalTextObject;
			if((goalTextObject = SimplePanelInPausePanel.transform.FindChild("AdditionalGoalText2"))) {
				AdditionalGoalText2 = goalTextObject.GetComponent<UnityEngine.UI.Text>();
				AdditionalGoalText2.enabled = false;
			}
			// Same layout for the second additional goal row.
			if((goalTextObject = AdditionalGoalText2.transform.FindChild("AdditionalGoalDescText2"))) {
				AdditionalGoalDescText2 = goalTextObject.GetComponent<UnityEngine.UI.Text>();
				AdditionalGoalDescText2.enabled = false;
			}
			if((goalTextObject = AdditionalGoalText2.transform.FindChild("AdditionalGoalCheckbox2"))) {
				AdditionalGoalCheckbox2 = goalTextObject.GetComponent<UnityEngine.UI.Image>();
			}
		}
		
		// Only entries already in this list are ever enabled by UpdateMissionSummaryInPauseMenu;
		// nothing in this class adds to it.
		RespectObjects.Clear();
		
		// Three anim sets per kind, one per goal row (main plus two additional), indexed by row
		// minus one in UpdateMissionSummaryInPauseMenu.
		for(int i = 0; i < 3; ++i) {
			CheckboxChallengeAnimSets.Add(new ChallengeAnimSet());
		}
		for(int i = 0; i < 3; ++i) {
			CheckboxSuccessAnimSets.Add(new ChallengeAnimSet());
		}		
		
		// Heads start hidden; UpdateChallenges turns them on once each row's head delay has
		// passed.
		foreach(Animator headAnimator in HeadAnimators) {
			headAnimator.gameObject.SetActive(false);
		}
		
		// Every direct child of the challenges bar whose name contains "Challenge" becomes one
		// entry; each needs the children Challenge_icon, Challenge_text, Challenge_yes,
		// Challenge_no, Challenge_none and Challenge_banner with Positive and Negative inside it,
		// or the Find chain throws.
		if(TopBar && ChallengesBar.transform) {
			foreach(Transform child in ChallengesBar.transform) {
				if(child.name.Contains("Challenge")) {
					ChallengeSet newChal = new ChallengeSet();
					
					newChal.ChallengeObject = child.gameObject;
					newChal.ChallengeIcon = child.Find("Challenge_icon").GetComponent<UnityEngine.UI.Image>();
					newChal.ChallengeText = child.Find("Challenge_text").GetComponent<UnityEngine.UI.Text>();
					newChal.ChallengeYes = child.Find("Challenge_yes").GetComponent<UnityEngine.UI.Image>();
					newChal.ChallengeNo = child.Find("Challenge_no").GetComponent<UnityEngine.UI.Image>();
					newChal.ChallengeNone = child.Find("Challenge_none").GetComponent<UnityEngine.UI.Image>();
					
					newChal.ChallengeBanner = child.Find("Challenge_banner").gameObject;
					newChal.ChallengeBannerPositive = newChal.ChallengeBanner.transform.Find("Positive").GetComponent<UnityEngine.UI.Text>();
					newChal.ChallengeBannerNegative = newChal.ChallengeBanner.transform.Find("Negative").GetComponent<UnityEngine.UI.Text>();
					
					Challenges.Add(newChal);
					// Kept in step with Challenges: -1 means no banner animation yet, and zero or
					// more is the banner's elapsed time.
					ChallengesTimeToHide.Add(-1);
					
					// Icon 0 with empty text puts the new entry in its neutral state, showing the
					// "none" marker.
					SetChallengeState(Challenges.Count-1, 0, string.Empty, 0, false);
				}
			}
		}
		
		// Outside multiplayer the player 1 pad cursor is forced to white.
		if(CYEWorldController.Get().IsMultiplayer() == false && P1PadCursor) {
			UnityEngine.UI.Image cursorImg = P1PadCursor.GetComponent<UnityEngine.UI.Image>();
			if(cursorImg)
				cursorImg.color = Color.white;
		}

		{
			// The debug battle name is shown only when enabled in the debug settings and a battle
			// description exists; otherwise the label is hidden.
			if(DebugBattleName) {
				if(CYEMainConfig.Get().DebugSettings.ShowDebugBattleName && CYEWorldController.Get().BattleDescription) {
					DebugBattleName.text = CYEWorldController.Get().BattleDescription.GetDebugBattleName();
					
					// Appends the campaign ID in parentheses, e.g. a battle name followed by "
					// (campaign_id)".
					if(CYEGameStateController.Get().CurrentCampaign != null)
						DebugBattleName.text += " (" + CYEGameStateController.Get().CurrentCampaign.NameID + ")";
				}
				else
					DebugBattleName.gameObject.SetActive(false);
			}
		}
		
		// Orders this UI's children to match the configured in-game UI prefab.
		CYEMainConfig.Get().SortUIChildren(this.gameObject, CYEMainConfig.Get().GameplaySettings.IngameUIPrefab);
		
		CYESoundManager.Get().FadeInMusic();
		
		// On Android TV the HUD is pulled in from the screen edges: anchors move by 0.025, i.e.
		// 2.5% of the parent rect, and several bars shift by one pixel.
		if(CYEGameStateController.CheckIsAndroidTV()) {			
			((RectTransform)GamePanel.transform).anchorMax = new Vector2(((RectTransform)GamePanel.transform).anchorMax.x, ((RectTransform)GamePanel.transform).anchorMax.y - 0.025f);
			GamePanel.transform.GetChild(0).gameObject.SetActive(false); // fade 
			
			{ // a bit more setup
				// The setup panel's first child grows upward by the same 0.025 anchor fraction
				// that the game panel loses at the top.
				RectTransform tr = (RectTransform)SetupPhasePanel.transform.GetChild(0);
				tr.anchorMax = new Vector2(tr.anchorMax.x, tr.anchorMax.y + 0.025f);
			}
			
			((RectTransform)InGameElements.transform).anchorMin = new Vector2(((RectTransform)InGameElements.transform).anchorMin.x + 0.025f, ((RectTransform)InGameElements.transform).anchorMin.y);
			((RectTransform)InGameElements.transform).anchorMax = new Vector2(((RectTransform)InGameElements.transform).anchorMax.x - 0.025f, ((RectTransform)InGameElements.transform).anchorMax.y);
			
			((RectTransform)InGameElements.transform).anchoredPosition = new Vector2(((RectTransform)InGameElements.transform).anchoredPosition.x, ((RectTransform)InGameElements.transform).anchoredPosition.y + 1); // 1 pixel more to center everything on the screen width
			
			// moving all to safeline
			((RectTransform)VS_Text.transform).anchoredPosition = new Vector2(((RectTransform)VS_Text.transform).anchoredPosition.x, ((RectTransform)VS_Text.transform).anchoredPosition.y - 1);
			((RectTransform)ChallengesBar.transform).anchoredPosition = new Vector2(((RectTransform)ChallengesBar.transform).anchoredPosition.x, ((RectTransform)ChallengesBar.transform).anchoredPosition.y - 1);
			((RectTransform)LeftResourcesSlots.transform.GetChild(0)).anchoredPosition = new Vector2(((RectTransform)LeftResourcesSlots.transform.GetChild(0)).anchoredPosition.x, ((RectTransform)LeftResourcesSlots.transform.GetChild(0)).anchoredPosition.y - 1);
			((RectTransform)LeftResourcesSlots.transform.GetChild(1)).anchoredPosition = new Vector2(((RectTransform)LeftResourcesSlots.transform.GetChild(1)).anchoredPosition.x, ((RectTransform)LeftResourcesSlots.transform.GetChild(1)).anchoredPosition.y - 1);
			((RectTransform)RightResourcesSlots.transform.GetChild(0)).anchoredPosition = new Vector2(((RectTransform)RightResourcesSlots.transform.GetChild(0)).anchoredPosition.x, ((RectTransform)RightResourcesSlots.transform.GetChild(0)).anchoredPosition.y - 1);
			((RectTransform)RightResourcesSlots.transform.GetChild(1)).anchoredPosition = new Vector2(((RectTransform)RightResourcesSlots.transform.GetChild(1)).anchoredPosition.x, ((RectTransform)RightResourcesSlots.transform.GetChild(1)).anchoredPosition.y - 1);
			
			((RectTransform)TutorialHints.transform).anchorMax = new Vector2(((RectTransform)TutorialHints.transform).anchorMax.x, ((RectTransform)TutorialHints.transform).anchorMax.y - 0.025f);
		}
	}
	
	/// <summary>
	/// Per-frame upkeep with unscaled timers where needed, so cursors, the fade and the pulses keep
	/// moving while the game is paused at timeScale 0.
	/// </summary>
	void Update() {
		// Each frame's delta is capped at 1/60 s, so a long hitch only counts as one frame; with
		// the starting value 1, a cursor stays visible for at least 60 frames.
		TimeToHideP1PadCursor -= Mathf.Clamp(Time.unscaledDeltaTime, 0f, 1f/60);
		TimeToHideP2PadCursor -= Mathf.Clamp(Time.unscaledDeltaTime, 0f, 1f/60);
		
		// A cursor is hidden only when its timer has run out and it is still active, which avoids
		// calling SetActive every frame.
		if(TimeToHideP1PadCursor <= 0f && P1PadCursor != null && P1PadCursor.GetActive()) {
			P1PadCursor.SetActive(false);
		}
		if(TimeToHideP2PadCursor <= 0f && P2PadCursor != null && P2PadCursor.GetActive()) {
			P2PadCursor.SetActive(false);
		}
		
		if(FadeScreenObject) { // dirty black screen in first frames (when Update function runs but game still hasn't been rendered)
			// The fade starts on the fourth Update (UpdateCount is 3) and uses unscaled time: at
			// 60 fps alpha drops by about 3.3% of what is left each frame.
			if(WasFirstUpdate && UpdateCount > 2) { // set targetAlpha to smooth value
				FadeScreenObject.GetComponent<UnityEngine.UI.Image>().color = Color.Lerp(FadeScreenObject.GetComponent<UnityEngine.UI.Image>().color, new Color(0, 0, 0, 0), Time.unscaledDeltaTime*2);
			}
			
			// The fade object is switched off once alpha is at or below 0.01 so it stops blocking
			// clicks.
			FadeScreenObject.SetActive(FadeScreenObject.GetComponent<UnityEngine.UI.Image>().color.a > 0.01f);
		}
		
		UpdateNotificationBars();
		UpdateChallenges();
		
		// Slots for the leading player first, then for the opponent.
		UpdateResourcesSlotsVisibility(true);
		UpdateResourcesSlotsVisibility(false);
		
		// A pending continue is retried every frame until OnContinue gets past its blocking checks
		// or a No answer clears SceneAfterContinue.
		if(SceneAfterContinue != string.Empty)
			OnContinue(SceneAfterContinue); // try again after adding to game state
			
		// Set last, so the check above sees false on the very first frame.
		WasFirstUpdate = true;
		UpdateCount++;
	}
	
	/// <summary>
	/// Runs after every Update, so it sees this frame's pause, dialogue and splash states before
	/// deciding the time scale.
	/// </summary>
	void LateUpdate() {
		// The faster button's Enabled bool is synced only when timeScale has changed since the
		// last sync; LastFasterButtonSpeed starts at -1 so the first frame always syncs. The bool
		// follows the stored GameSpeed, not the current scale.
		if(FasterButton && FasterButtonAnimator && FasterButtonAnimator.isInitialized && LastFasterButtonSpeed != Time.timeScale) {
			if(CYEMainConfig.Get().GameplaySettings.GameSpeed != 1f)
				FasterButtonAnimator.SetBool("Enabled", true);
			else
				FasterButtonAnimator.SetBool("Enabled", false);
			LastFasterButtonSpeed = Time.timeScale;
		}
		
		// Reaching the victory screen needs a finished game and a closed pause panel.
		bool isTimeToShowVictoryScreen = CYEWorldController.Get().FinishedGame && IsPausePanelActive() == false;
		
		if(SuccessSplash.GetActive() == false && FailureSplash.GetActive() == false) {
			if(CYEDialogueUI.Get() == null || CYEDialogueUI.Get().IsDialoguePanelActive() == false) {
				// Entered while the countdown still has time or the game is over. Before the end
				// nothing is subtracted, so e.g. 2 s stays 2 s until FinishedGame becomes true.
				if(CurrentTimeToShowVictoryScreen > 0 || isTimeToShowVictoryScreen) {
					
					if(CYEWorldController.Get().FinishedGame)
						CurrentTimeToShowVictoryScreen -= Time.unscaledDeltaTime;
						
					// When the countdown reaches zero it is clamped, and ShowVictoryScreen is
					// asked with no delay; after that it is asked every frame, returning at once
					// once a splash is up.
					if(CurrentTimeToShowVictoryScreen <= 0) {
						CurrentTimeToShowVictoryScreen = 0;
						if(isTimeToShowVictoryScreen)
							Get().ShowVictoryScreen(CYEWorldController.Get().GameResult, false);
					}
				}
			}
		}
		
		// Without a real campaign, the campaign map button in the pause panel is found by name
		// once and relabelled for the main menu.
		if(IsPausePanelActive() && (CYEGameStateController.Get().CurrentCampaign == null || CYEGameStateController.Get().CurrentCampaign.NameID == CYEGameStateController.NoneCampaignNameID)) {
			if(CampaignMapButton == null) {
				// GetComponentsInChildren without an argument only returns active objects, so the
				// button must be visible when the pause panel is open.
				Transform[] objects = PausePanel.transform.GetComponentsInChildren<Transform>();
				foreach(Transform t in objects) {
					if(t.name == "CampaignMapButton") {
						CampaignMapButton = t.gameObject;
						
						UnityEngine.UI.Text campaingText = CampaignMapButton.GetComponentInChildren<UnityEngine.UI.Text>();
						if(campaingText)
							campaingText.text = "MAIN MENU";
					}
				}
			}
		}
		else
			CampaignMapButton = null;
		
		// Prepare splash: ShowPrepareSlpash arms the timer, and it only counts down when no
		// dialogue is up, the game panel is visible, one LateUpdate has passed, the world has
		// started and more than 0.5 unscaled seconds have passed since the world woke.
		if(PrepareSplashTimer > 0) {
			if(CYEDialogueUI.Get() == null || CYEDialogueUI.Get().IsDialoguePanelActive() == false) {
				if(IsGamePanelActive() && WasFirstLateUpdate && CYEWorldController.Get().WasStart && CYEWorldController.Get().UnscaledTimeSinceAwake > 0.5f) {
					// The step is capped at 1/30 s, so the default 3 s timer always lasts at least
					// 90 frames.
					PrepareSplashTimer -= Mathf.Clamp(Time.unscaledDeltaTime, 0f, 1f/30);
					
					if(PrepareSplashTimer > 0) {
						// Only on the frame the splash first appears: all four variant groups are
						// hidden, then exactly one is shown.
						if(IsPrepareSplashPanelActive() == false) {
							if(CYEGameStateController.ShowOtherLogs)
								Debug.Log("ShowPrepareSlpash()");
							
							foreach(GameObject go in PS_ForSingleVisibleObjects) {
								if(go)
									go.SetActive(false);
							}
							
							foreach(GameObject go in PS_ForBarbarianVisibleObjects) {
								if(go)
									go.SetActive(false);
							}
							
							foreach(GameObject go in PS_ForGeneriaVisibleObjects) {
								if(go)
									go.SetActive(false);
							}
							
							foreach(GameObject go in PS_ForMultiWaitingVisibleObjects) {
								if(go)
									go.SetActive(false);
							}
							
							bool localMulti = CYEWorldController.Get().IsHumanArmyControllerForPlayer1 && CYEWorldController.Get().IsHumanArmyControllerForPlayer2;
							
							// Offline: two humans get the variant for the splash's player (PLAYER1
							// Barbarian, PLAYER2 Generia); a single human gets the single-player
							// variant.
							if(CYENetArmyController.Get() == null && !CYEGameStateController.IsLocalMultiplayer()) { // not online
								if(localMulti && PrepareSplashPlayer == CYE_PLAYER.PLAYER1) { // human vs. human
									foreach(GameObject go in PS_ForBarbarianVisibleObjects) {
										if(go)
											go.SetActive(true);
									}
								}
								else if(localMulti && PrepareSplashPlayer == CYE_PLAYER.PLAYER2) { // human vs. human
									foreach(GameObject go in PS_ForGeneriaVisibleObjects) {
										if(go)
											go.SetActive(true);
									}
								}
								else {
									foreach(GameObject go in PS_ForSingleVisibleObjects) {
										if(go)
											go.SetActive(true);
									}
								}
							}
							else { // online
								// Online: waiting for the opponent after the game starts takes
								// priority over the per-faction variants.
								if(CYEMainSetupPhaseController.Get().IsGameStarted && CYEMainSetupPhaseController.Get().WaitForOpponent) {
									foreach(GameObject go in PS_ForMultiWaitingVisibleObjects) {
										if(go)
											go.SetActive(true);
									}
								}
								else if(PrepareSplashPlayer == CYE_PLAYER.PLAYER1) {
									foreach(GameObject go in PS_ForBarbarianVisibleObjects) {
										if(go)
											go.SetActive(true);
									}
								}
								else if(PrepareSplashPlayer == CYE_PLAYER.PLAYER2) {
									foreach(GameObject go in PS_ForGeneriaVisibleObjects) {
										if(go)
											go.SetActive(true);
									}
								}
								else {
									foreach(GameObject go in PS_ForSingleVisibleObjects) {
										if(go)
											go.SetActive(true);
									}
								}
							}
							
							SetPrepareSplashPanelActive(true);
						}
						
						// Time is frozen on every frame the splash is counting, overriding any
						// other code that resumed play.
						Time.timeScale = 0;
					}
					else {
						// When the timer runs out the splash is closed, unless an online match is
						// still waiting for the opponent.
						TryHidePrepareSlpash();
					}
				}
			}
		}
		
		if(SelectionRectangle) {
			GameObject currentSelectedObject = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
			// The focus frame is hidden when nothing is selected, the selection is inactive, no
			// alternative (pad/key) navigation has been used, or the prepare splash is showing;
			// otherwise it is moved onto the selected object.
			if(currentSelectedObject == null || currentSelectedObject.activeInHierarchy == false || CYEMainConfig.Get().WasSomeAlternativeUiNavigation == false || IsPrepareSplashPanelActive()) {
				if(SelectionRectangle.GetActive())
					SelectionRectangle.SetActive(false);
			}
			else {
				CYEMainConfig.Get().UpdateSelectionRectangle(SelectionRectangle, currentSelectedObject);
			}
		}

		// Online only: while the game runs and no message box, UI locker, setup panel or splash is
		// up, the configured game speed is written back each frame, undoing any pause set
		// elsewhere.
		if(CYEWorldController.Get().FinishedGame == false && CYENetArmyController.Get() != null && CYEGenericMessageBox.GetCurrentMessageBox() == null && CYEGenericUILocker.GetCurrentUILocker(false) == null) {
			
			if(SetupPhasePanel == null || !SetupPhasePanel.GetActive()) {
				if(PrepareSplash == null || !PrepareSplash.GetActive()) {
					if(SuccessSplash == null || !SuccessSplash.GetActive()) {
						if(FailureSplash == null || !FailureSplash.GetActive()) {
							// The setup phase must be absent, inactive or already started before
							// online speed is restored.
							if(CYEMainSetupPhaseController.Get() == null || !CYEMainSetupPhaseController.Get().gameObject.GetActive() || CYEMainSetupPhaseController.Get().IsGameStarted) {
								if(CYEWorldController.Get().FinishedGame == false || Time.timeScale <= 0)
									Time.timeScale = CYEMainConfig.Get().GameplaySettings.GameSpeed;
							}
						}
					}
				}
			}
		}
		else if(CYENetArmyController.Get() == null && !IsGamePanelActive()) {
			Time.timeScale = 0;
		}
		
		// After an online match, every rematch button is disabled once the room is gone or only
		// this player is left in it.
		if(CYEWorldController.Get().FinishedGame && CYENetArmyController.Get() != null) { // enable/disable rematch button
			if(IsSuccessSplashActive() || IsFailureSplashPanelActive()) {
				if(PhotonNetwork.room == null || PhotonNetwork.room.playerCount <= 1) {
					SS_RequestRematchAnyLocationButton.interactable = false;
					SS_RequestRematchSameLocationButton.interactable = false;
					FS_RequestRematchAnyLocationButton.interactable = false;
					FS_RequestRematchSameLocationButton.interactable = false;
					
					SS_AcceptRematchAnyLocationButton.interactable = false;
					SS_AcceptRematchSameLocationButton.interactable = false;
					FS_AcceptRematchAnyLocationButton.interactable = false;
					FS_AcceptRematchSameLocationButton.interactable = false;
				}
			}
		}
		
		// The opponent info box is tried from the second LateUpdate on until
		// ShowMultiplayerDescriptionBox succeeds.
		if(WasShowMultiplayerDescriptionBox == false && WasFirstLateUpdate && CYENetArmyController.Get()) {
			ShowMultiplayerDescriptionBox();
		}
		
		WasFirstLateUpdate = true;
	}
	
	/// <summary>
	/// Shows or hides one side's resource slots and plays their pulse animation. true means the
	/// leading player's slots; false means the opposite slots, paired with the opponent player.
	/// </summary>
	public void UpdateResourcesSlotsVisibility(bool LeadingPlayer) {
		CYE_PLAYER currentPlayer = CYE_PLAYER.PLAYER1;
		GameObject currentSlotsGameObject = null;
		
		if(LeadingPlayer) {
			currentSlotsGameObject = GetResourcesSlotsForPlayer(CYEWorldController.Get().GetLeadingPlayer());
			currentPlayer = CYEWorldController.Get().GetLeadingPlayer();
		}
		else {
			currentSlotsGameObject = GetResourcesSlotsForEnemyPlayer(CYEWorldController.Get().GetLeadingPlayer());
			currentPlayer = CYEWorldController.Get().GetOpponentPlayer();
		}
		
		if(!currentSlotsGameObject)
			return;
		
		// Slots for a player that is not human-controlled are hidden.
		if(CYEWorldController.Get().IsHumanPlayer(currentPlayer) == false) { // enemy AI slots deactivate
			if(currentSlotsGameObject.GetActive())
				currentSlotsGameObject.SetActive(false);
			return;
		}
		
		// Slots are hidden when no resources controller exists, it is disabled, or it has no child
		// resources.
		if(CYEMainResourcesController.Get() == null || !CYEMainResourcesController.Get().enabled || CYEMainResourcesController.Get().transform.GetChildCount() <= 0) { // no resources
			if(currentSlotsGameObject.GetActive())
				currentSlotsGameObject.SetActive(false);
			return;
		}
		
		if(!currentSlotsGameObject.GetActive()) {
			currentSlotsGameObject.SetActive(true);
		}
		
		// While play is running with the game panel hidden, the pulse is left unchanged; while
		// paused it still runs.
		if(Time.timeScale > 0 && !Get().IsGamePanelActive())
			return;
		
		// Slot sprites and counts are filled once per side, tracked by the flags behind these two
		// helpers.
		if(!WasFirstUpdateResourcesSlotsForPlayer(currentPlayer)) { // first update
			UpdateResourcesSlots(currentPlayer);
			SetWasFirstUpdateResourcesSlotsForPlayer(currentPlayer, true);
		}

		if(currentSlotsGameObject && currentSlotsGameObject.GetActive() && CYEMainResourcesController.Get()) {
			int index = -1;
			bool wasNewList = false;
			
			// Only active children are scanned here; each slot's icon is the first Image below the
			// slot itself.
			foreach(Transform t in currentSlotsGameObject.transform) {
				UnityEngine.UI.Image slotImage = null;
				// deep search image file, find image in parent objects
				UnityEngine.UI.Image[] images = t.GetComponentsInChildren<UnityEngine.UI.Image>();
				foreach(UnityEngine.UI.Image img in images) {
					if(img.transform != t) {
						slotImage = img;
						break;
					}
				}
				
				{
					index++;
					
					if(slotImage) {
						// The -666 sentinel means no default scale has been recorded yet; the
						// first icon found sets the rest scale for every slot on both sides.
						if(DefaultResourceSlotImageScale.x == -666) {
							wasNewList = true;
							DefaultResourceSlotImageScale = slotImage.transform.localScale;
						}
					
						List<float> animList = EarnedRespectAnimDeltaForLeftSlots;
						if(currentPlayer != CYEWorldController.Get().GetLeadingPlayer()) { // enemy AI
							animList = EarnedRespectAnimDeltaForRightSlots;
						}
						
						// Once wasNewList turns true it stays true for the rest of the loop, so
						// every later slot with an icon appends one zero; a side's list is filled
						// on its first pass.
						if(animList.Count <= 0)
							wasNewList = true;

						if(wasNewList)
							animList.Add(0);
					
						// A value of 0 means the slot is at rest; UpdateResourcesSlots nudges it
						// above 0 to start a pulse. Here it grows by 4 per unscaled second, so a
						// pulse lasts 0.25 s before it wraps to 0 and the scale is reset.
						if(index < animList.Count) {
							// A slot whose scale is not at rest also keeps advancing, so an
							// unfinished pulse runs to its end.
							if(slotImage.transform.localScale != DefaultResourceSlotImageScale || animList[index] > 0) { // scale up in animation
								animList[index] += Time.unscaledDeltaTime*4;
								if(animList[index] > 1)
									animList[index] = 0;
								
								if(animList[index] == 0) {
									slotImage.transform.localScale = DefaultResourceSlotImageScale;
								}
								else {
									// Bell curve over the pulse: extra scale = 0.3 × (cos((t −
									// 0.5)·2π)·0.5 + 0.5). With rest scale 1: t = 0 gives 1, t =
									// 0.25 gives 1.15, t = 0.5 gives the peak 1.3, and t = 1 gives
									// 1 again.
									float scaleDelta = DefaultResourceSlotImageScale.x + 0.3f * (Mathf.Cos((animList[index] - 0.5f) * Mathf.PI * 2) * 0.5f + 0.5f);
									slotImage.transform.localScale = new Vector3(scaleDelta, scaleDelta, scaleDelta);
								}
							}
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Writes sprite and count into a side's slots in child order, taking resources from the
	/// player's quantity list in order, and starts a pulse on slots whose count went up.
	/// </summary>
	public void UpdateResourcesSlots(CYE_PLAYER player) {
		// Online, the opponent's resources are never shown.
		if(CYENetArmyController.Get() != null && player != CYEWorldController.Get().GetLeadingPlayer()) // online hide all enemy resources
			return; 
	
		GameObject slotsObject = GetResourcesSlotsForPlayer(player);
		
		if(slotsObject && CYEMainResourcesController.Get() && CYEMainResourcesController.Get().enabled) {
			int resourceIndex = 0;			
			int slotIndex = -1;
			
			foreach(Transform t in slotsObject.transform) {
				UnityEngine.UI.Image slotImage = null;
				// deep search image file, and find image if it's parent object
				UnityEngine.UI.Image[] images = t.GetComponentsInChildren<UnityEngine.UI.Image>(true);
				foreach(UnityEngine.UI.Image img in images) {
					if(img.transform != t) {
						slotImage = img;
						break;
					}
				}
				
				UnityEngine.UI.Text[] texts = t.GetComponentsInChildren<UnityEngine.UI.Text>(true);
				
				slotIndex++;
				
				List<CYEResourcesInfoData> listResourcesQuantity = player == CYE_PLAYER.PLAYER1 ? CYEMainResourcesController.Get().ResourcesQuantityForPlayer1 : CYEMainResourcesController.Get().ResourcesQuantityForPlayer2;
				
				bool wasNewRespect = false;
				
				// image & text
				if(slotImage != null || texts.Length > 0) {
					// resourceIndex is kept across slots: each slot takes the next entry, at or
					// after where the last slot stopped, whose type matches a known resource. Null
					// and unmatched entries are skipped.
					for(; resourceIndex < listResourcesQuantity.Count; ++resourceIndex) {
						CYEResourcesInfoData R = listResourcesQuantity[resourceIndex];
						if(R == null)
							continue;
						
						bool wasAdded = false;
						
						foreach(CYEResourceController C in CYEMainResourcesController.Get().AllResourcesList) {
							if(C.Type == R.Type) {
								if(slotImage != null)
									slotImage.sprite = C.SpriteUI;
								
								foreach(UnityEngine.UI.Text txt in texts) {
									if(txt != null) {
										string prevString = txt.text;
										// Counts are clamped to 0..99 for display, e.g. 150 shows
										// as "99".
										txt.text = Mathf.Clamp(R.Quantity, 0f, 99).ToString();
										
										// An empty label (the first fill) or a higher number than
										// before counts as new respect and triggers the pulse.
										if(prevString == string.Empty || int.Parse(prevString) < int.Parse(txt.text)) { // new resources increased
											wasNewRespect = true;
										}
									}
								}
								
								wasAdded = true;
								break;
							}
						}
						
						if(wasAdded) {
							// The matched entry is used up, so the next slot starts at the entry
							// after it.
							resourceIndex++;
							break;
						}
					}
				}
				
				// need to animate scale up
				{
					List<float> animList = EarnedRespectAnimDeltaForLeftSlots;
					if(player != CYEWorldController.Get().GetLeadingPlayer()) { // enemy AI
						animList = EarnedRespectAnimDeltaForRightSlots;
					}

					// Moving the pulse value just above 0 is enough for
					// UpdateResourcesSlotsVisibility to play the full pulse.
					if(wasNewRespect && animList.Count > 0 && slotIndex >= 0 && slotIndex < animList.Count)
						animList[slotIndex] += Time.unscaledDeltaTime;
				}
				
				// When the list runs out, the remaining slots keep whatever they showed before.
				if(resourceIndex >= listResourcesQuantity.Count) {
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Writes "what: N" into the panel, reusing a label that already mentions what, or one that
	/// mentions "People", or else cloning another label one row lower.
	/// </summary>
	public void UpdatePeopleCountPanel(float count, string what = "People") {
		if(PeopleCountPanel) {
			UnityEngine.UI.Text textWithPeople = null;
			UnityEngine.UI.Text someText = null;
			
			UnityEngine.UI.Text[] texts = PeopleCountPanel.GetComponentsInChildren<UnityEngine.UI.Text>();
			// Matching ignores letter case; someText ends up as the last label checked before a
			// match, or the last label in the panel when none matches.
			foreach(UnityEngine.UI.Text txt in texts) {
				if(txt.text.ToLower().Contains(what.ToLower())) {
					textWithPeople = txt;
					break;
				}
				else {
					someText = txt;
				}
			}
			
			// When what is the default "People", this second search finds nothing new.
			if(textWithPeople == null && someText != null) {
				foreach(UnityEngine.UI.Text txt in texts) {
					if(txt.text.ToLower().Contains("people")) {
						textWithPeople = txt;
						break;
					}
				}
			}
			
			// The clone copies the source label's anchors, offsets and scale, then moves down by
			// its own height so it sits directly below.
			if(textWithPeople == null && someText != null) {
				textWithPeople = Instantiate(someText);
				textWithPeople.transform.parent = someText.transform.parent;
				RectTransform someTextRt = (RectTransform)someText.transform;
				RectTransform rt = (RectTransform)textWithPeople.transform;
				rt.anchorMin = someTextRt.anchorMin;
				rt.anchorMax = someTextRt.anchorMax;
				rt.offsetMin = someTextRt.offsetMin;
				rt.offsetMax = someTextRt.offsetMax;
				rt.localScale = someTextRt.localScale;
				rt.anchoredPosition = rt.anchoredPosition - new Vector2(0, rt.rect.height);
			}
			
			if(textWithPeople) {
				// The count is rounded up, e.g. 12.2 shows as "People: 13".
				textWithPeople.text = what + ": " + Mathf.CeilToInt(count).ToString();
			}
		}
	}
	
	public void CreateNewNotify(string text) { // create notify on the top of the screen
	}
	
	/// <summary>
	/// One queued notification: its bar, text, elapsed time and the colors it fades in toward.
	/// </summary>
	private class NotifyState {
		public GameObject BarObject;
		public UnityEngine.UI.Text ContentText;
		public float time;
		public Color DefaultBarColor;
		public Color DefaultTextColor;
	}
	
	private Queue<NotifyState> AllNotifies = new Queue<NotifyState>();
	/// <summary>
	/// Base display time in seconds, before the per-letter extra.
	/// </summary>
	private float NotificationShowTime = 3f;

	/// <summary>
	/// Only the oldest notification is animated; the queue does not advance while timeScale is 0,
	/// although the timing itself uses unscaled time.
	/// </summary>
	private void UpdateNotificationBars() {
		if(NotificationPanel == null || AllNotifies.Count <= 0 || Time.timeScale <= 0)
			return;
		
		NotifyState nS = AllNotifies.Peek();
		if(nS != null) {
			// E.g. a 20-letter text stays 3 + 20 × 0.075 = 4.5 s.
			float notifyDisplayTime = NotificationShowTime + nS.ContentText.text.Length * 0.075f; // 0.075 sec per letter
			
			nS.time = Mathf.Clamp(nS.time + Time.unscaledDeltaTime, 0, notifyDisplayTime);
			
			nS.BarObject.SetActive(true);
			
			Color newColor = Color.white;
			// First half: alpha eases toward the default colors. Second half: the bar drifts up 15
			// units per second and fades toward transparent.
			if(nS.time < notifyDisplayTime * 0.5f) {
				newColor = nS.BarObject.GetComponent<UnityEngine.UI.Image>().color;
				newColor.a = Mathf.Lerp(newColor.a, nS.DefaultBarColor.a, Time.unscaledDeltaTime * 4f);
				nS.BarObject.GetComponent<UnityEngine.UI.Image>().color = newColor;
				
				newColor = nS.ContentText.color;
				newColor.a = Mathf.Lerp(newColor.a, nS.DefaultTextColor.a, Time.unscaledDeltaTime * 4f);
				nS.ContentText.color = newColor;
			}
			
			if(nS.time >= notifyDisplayTime * 0.5f) {
				((RectTransform)nS.BarObject.transform).anchoredPosition += new Vector2(0, Time.unscaledDeltaTime * 15);
				
				newColor = nS.BarObject.GetComponent<UnityEngine.UI.Image>().color;
				newColor.a = Mathf.Lerp(newColor.a, 0f, Time.unscaledDeltaTime * 3f);
				nS.BarObject.GetComponent<UnityEngine.UI.Image>().color = newColor;
				
				newColor = nS.ContentText.color;
				newColor.a = Mathf.Lerp(newColor.a, 0f, Time.unscaledDeltaTime * 3f);
				nS.ContentText.color = newColor;
			}
			
			// The bar is removed when its full time is up, or earlier in the second half once the
			// text alpha is at or below 0.02.
			if(nS.time >= notifyDisplayTime || (nS.time > notifyDisplayTime * 0.5f && newColor.a <= 0.02f)) {
				AllNotifies.Dequeue();
				Destroy(nS.BarObject);
			}
		}
	}
	
	/// <summary>
	/// itemID 0 to 2 stands for the first, second and third goal. Clicking an achieved goal offers
	/// to leave for the campaign map; any other click opens the pause panel.
	/// </summary>
	public void OnChallengeBarItemClick(int itemID) {
		if(CYEWorldController.Get().FinishedGame)
			return;
		
		if(CYEMissionController.Get().IsEvenOneGoalAchieved) {
			if((itemID == 0 && CYEMissionController.Get().IsFirstGoalAchieved())
				|| (itemID == 1 && CYEMissionController.Get().IsSecondGoalAchieved())
				|| (itemID == 2 && CYEMissionController.Get().IsThirdGoalAchieved())) {
				
				// The question box opens first, so the OnContinue below only stores the target and
				// returns; Yes continues, and No clears the target.
				ShowOnContinueQuestionBoxWithText("GUI/question_leave_after_win");
				OnContinue("campaign_map");
				
				return;
			}
		}
		
		ShowPausePanel();
	}
	
	private void ShowPausePanel() {
		SetPausePanelActive(true);
		OnIngameMenuShow();
		
		SetGamePanelActive(false);
	}
	
	/// <summary>
	/// Offline, opening the menu freezes time; online the try-again button is hidden instead.
	/// </summary>
	public void OnIngameMenuShow() {
		if(CYENetArmyController.Get() == null) {
			Time.timeScale = 0;
		}
		else {
			TryAgainButton.SetActive(false);
		}
		
		// The summary refresh also sets timeScale to 0 when goals exist, even online; there
		// LateUpdate may restore the game speed on the next frame.
		UpdateMissionSummaryInPauseMenu();
	}
	
	public void OnIngameMenuHide() {
		// Time is left alone while the setup phase has not started or is waiting for the opponent,
		// and after the game has finished.
		if(CYEMainSetupPhaseController.Get() && (CYEMainSetupPhaseController.Get().IsGameStarted == false || CYEMainSetupPhaseController.Get().WaitForOpponent)) { // don't change if need wait setup phase
		}
		else if(CYEWorldController.Get().FinishedGame == false)
			Time.timeScale = CYEMainConfig.Get().GameplaySettings.GameSpeed;
	}
	
	public void OnTryAgainFromIngameMenu() {
		// Lets the goals be shown again when the reloaded battle starts.
		CYEGameStateController.Get().GameState.CanShowGoalsOnStart = true;
		OnTryAgain();
	}
	
	/// <summary>
	/// Set by a Yes answer or StaticOnTryAgain; lets OnTryAgain skip the open message box and UI
	/// locker checks that would otherwise stop it.
	/// </summary>
	private bool WasOnTryAgainYesClick = false;
	private void OnTryAgainYesClick() {
		WasOnTryAgainYesClick = true;
		OnTryAgain();
	}
	private void OnTryAgainNoClick() {
		WasOnTryAgainYesClick = false;
	}
	public void ShowOnTryAgainQuestionBoxWithText(string text) {
		CYEGenericMessageBox.Show(string.Empty, I2.Loc.ScriptLocalization.Get(text),
			CYEGenericMessageBox.ButtonsConfigEnum.YES_NO, string.Empty,
			null,
			OnTryAgainYesClick,
			OnTryAgainNoClick,
			CYENetArmyController.Get() == null);
	}
	
	private CYEGenericMessageBox MessageBoxForShowAdAfterBattle;
	private bool wasShowMessageBoxForShowAdAfterBattle = false;
	/// <summary>
	/// Returns true when the caller may go on now, and false when it must stop because a box is
	/// being shown. The callback is attached to that box's OK button so the action can be run
	/// again.
	/// </summary>
	private bool ShowAdAfterBattle(CYEGenericMessageBox.MyCustomButtonDelegate callAfterMessageBox = null) {
		// Multiplayer only looks at ads every second call: the counter starts at 1, so the first
		// call makes it 2, resets it and goes on to the ad checks; the next call makes it 1 and
		// returns true without an ad.
		if(CYENetArmyController.Get() != null || CYEGameStateController.IsLocalMultiplayer()) {
			CanShowAdCounterInMulti++;
			if(CanShowAdCounterInMulti >= 2)
				CanShowAdCounterInMulti = 0;
			else
				return true;
		}
		
		if(CYEPlatformController.CanShowAd() == false) {
			return true;
		}
		
		// The ad step runs only once per instance: afterwards the caller is held back only while
		// the earlier box is still open.
		if(wasShowMessageBoxForShowAdAfterBattle == true) {
			if(MessageBoxForShowAdAfterBattle && MessageBoxForShowAdAfterBattle.IsActive()) {
				return false;
			}
			else
				return true;
		}
		wasShowMessageBoxForShowAdAfterBattle = true;
		
		// A single-player battle with all three goals achieved gets a message box instead of an
		// ad, and its OK runs callAfterMessageBox; otherwise the ad is shown and the caller goes
		// on at once.
		if(CYEWorldController.Get().IsMultiplayer() == false && CYEMissionController.Get().IsFirstGoalAchieved() && CYEMissionController.Get().IsSecondGoalAchieved() && CYEMissionController.Get().IsThirdGoalAchieved()) {
			MessageBoxForShowAdAfterBattle = CYEGenericMessageBox.Show(string.Empty,
				I2.Loc.ScriptLocalization.Get("Mobile Free/scared_ad"),
				CYEGenericMessageBox.ButtonsConfigEnum.CUSTOM, "OK", callAfterMessageBox);
			return false;
		}
		else {
			CYEPlatformController.ShowAd();
			return true;
		}
	}
	
	/// <summary>
	/// Static entry point for use as a delegate; it marks the request as confirmed so the
	/// instance's OnTryAgain skips its blocking checks.
	/// </summary>
	public static void StaticOnTryAgain() {
		if(m_Instance) {
			m_Instance.WasOnTryAgainYesClick = true;
			m_Instance.OnTryAgain();
		}
	}
	
	/// <summary>
	/// Reloads the current scene after saving state and sending analytics, with time frozen for the
	/// transition.
	/// </summary>
	public void OnTryAgain() {
		if(WasOnTryAgainYesClick == false) {
			if(CYEGenericMessageBox.GetCurrentMessageBox())
				return;
			if(CYEGenericUILocker.GetCurrentUILocker(false) != null)
				return;
		}
		
		// Only online matches pass through the ad step here, with StaticOnTryAgain as the callback
		// to run after the box.
		if(CYENetArmyController.Get() != null && !ShowAdAfterBattle(StaticOnTryAgain)) 
			return;
		
		Time.timeScale = 0;
		
		// A finished battle already updated its statistics in ShowVictoryScreen, so they are
		// updated here only for an early restart.
		if(CYEWorldController.Get().FinishedGame == false) { // update only if player doesn't finish game
			CYEGameStateController.Get().UpdateStatisticsAfterBattle();
		}
		
		CYEGameStateController.Get().SaveState();
		CYEMissionController.Get().SubmitAnalytics();
			
		// Goes through the loading screen when one exists, else loads the scene directly.
		if(CYELoadingScreenUI.Get())
			CYELoadingScreenUI.Get().FateToScene(Application.loadedLevel);
		else
			Application.LoadLevel(Application.loadedLevel);
	}
	
	public void OnMainMenu() {
		// Passes itself as the callback, so the OK on the ad box calls it again; the ad step then
		// returns true because its box has closed.
		if(!ShowAdAfterBattle(OnMainMenu))
			return;
		
		CYEMissionController.Get().SubmitAnalytics();
		// Time.timeScale is global and carries over into the next scene, so the normal speed is
		// restored before loading.
		Time.timeScale = CYEMainConfig.Get().GameplaySettings.GameSpeed;
		
		if(CYELoadingScreenUI.Get())
			CYELoadingScreenUI.Get().FateToScene(CYEMainConfig.Get().MainMenuSceneName);
		else
			Application.LoadLevel(CYEMainConfig.Get().MainMenuSceneName);
	}
	
	public void OnNextLevel() {
		if(!ShowAdAfterBattle(OnNextLevel))
			return;
		
		CYEMissionController.Get().SubmitAnalytics();
		Time.timeScale = CYEMainConfig.Get().GameplaySettings.GameSpeed;
		
		// The next build index wraps around, e.g. index 9 of 10 scenes goes to 0.
		int nextLvlID = (Application.loadedLevel+1) % Application.levelCount;
		if(CYELoadingScreenUI.Get())
			CYELoadingScreenUI.Get().FateToScene(nextLvlID);
		else
			Application.LoadLevel(nextLvlID);
	}
	
	public void OnResetClick() {
		CYEGameStateController.Get().ResetGame();
	}
	
	/// <summary>
	/// Once Yes was clicked, ShowOnContinueQuestionBoxWithText stops asking again.
	/// </summary>
	private bool WasOnContinueYesClick = false;
	private void OnContinueYesClick() {
		WasOnContinueYesClick = true;
		// Any online waiting box is removed before continuing.
		if(CYENetArmyController.Get() && CYENetArmyController.Get().MultiWaitingBox) {
			CYENetArmyController.Get().MultiWaitingBox.DestroyBox();
		}
		OnContinue(SceneAfterContinue);
	}
	private void OnContinueNoClick() {
		// Clearing the target stops Update from retrying OnContinue.
		SceneAfterContinue = string.Empty;
		WasOnContinueYesClick = false;
		
		// An unfinished offline battle that is not local multiplayer goes back to the pause panel
		// after No.
		if(CYEWorldController.Get().FinishedGame == false && CYENetArmyController.Get() == null && CYEGameStateController.IsLocalMultiplayer() == false && IsGamePanelActive()) {
			ShowPausePanel();
		}
	}
	public void ShowOnContinueQuestionBoxWithText(string text) {
		if(WasOnContinueYesClick == false)
			CYEGenericMessageBox.Show(string.Empty, I2.Loc.ScriptLocalization.Get(text),
				CYEGenericMessageBox.ButtonsConfigEnum.YES_NO, string.Empty,
				null,
				OnContinueYesClick,
				OnContinueNoClick,
				CYENetArmyController.Get() == null);
	}
	private void OnContinueWithSceneAfterContinue() { // delayed call (after ads, for example)
		OnContinue(SceneAfterContinue);
	}
	/// <summary>
	/// Records the target, then returns while a message box, UI locker or dialogue is open; Update
	/// calls it again each frame while the target is non-empty.
	/// </summary>
	public void OnContinue(string sceneAfterContinue) {
		SceneAfterContinue = sceneAfterContinue;
		
		if(CYEGenericMessageBox.GetCurrentMessageBox() != null)
			return; // try again later after message box close
			
		if(CYEGenericUILocker.GetCurrentUILocker(true) != null)
			return; // try again later after message box close
		
		if(CYEDialogueUI.Get() && CYEDialogueUI.Get().IsDialoguePanelActive() == true) {
			return; // try again later after dialog close
		}
		
		// Queued items are shown one per call before leaving: each call shows and removes the
		// first item and returns, and the next retry shows the next one.
		if(StuffsToShowAfterContinue.Count > 0) {
			// Cleanup panels
			SetPausePanelActive(false);
			
			// Actually show stuff
			CYEWorldController.Get().ShowUIStuff(StuffsToShowAfterContinue[0]);
			
			StuffsToShowAfterContinue.RemoveAt(0);
			
			return;
		}
		
		// The state is saved only when the statistics update reports something new.
		if(!CYEWorldController.Get().FinishedGame && CYEMissionController.Get() && CYEGameStateController.Get().UpdateStatisticsAfterBattle()) {
			CYEGameStateController.Get().SaveState(); // only save game if new thins have been received
		}
		
		// OnContinueWithSceneAfterContinue is the callback, so a closed ad box re-enters with the
		// stored target.
		if(!ShowAdAfterBattle(OnContinueWithSceneAfterContinue))
			return;
		
		SetGamePanelActive(false);
		SetSuccessSplashActive(false);
		SetFailureSplashPanelActive(false);
		CYEMissionController.Get().SubmitAnalytics();
		
		// The scene loaded here comes from the current campaign, or is the main menu when there is
		// none or it is the none-campaign; the argument only marks that a continue is pending.
		if(CYEGameStateController.Get().CurrentCampaign != null && CYEGameStateController.Get().CurrentCampaign.NameID != CYEGameStateController.NoneCampaignNameID)
			sceneAfterContinue = CYEGameStateController.Get().CurrentCampaign.NameID;
		else
			sceneAfterContinue = CYEMainConfig.Get().MainMenuSceneName;
		
		// Only the direct-load path restores the game speed here.
		if(CYELoadingScreenUI.Get())
			CYELoadingScreenUI.Get().FateToScene(sceneAfterContinue);
		else {
			Application.LoadLevel(sceneAfterContinue);
			Time.timeScale = CYEMainConfig.Get().GameplaySettings.GameSpeed;
		}
	}

	public void ShowMissionSummary() { // User initiated
		CYEMissionController.Get().ShowMissionSummary(true);
	}
	
	public void HideMissionSummary() { // User initiated
		// Closes the summary and returns to play at the configured speed; SetGamePanelActive
		// ignores the request once the battle is finished.
		MissionGoalsPanel.SetActive(false);
		
		SetGamePanelActive(true);
		
		Time.timeScale = CYEMainConfig.Get().GameplaySettings.GameSpeed;
	}
	
	[HideInInspector] public float CurrentTimeToShowVictoryScreen = 0;
	public float TimeToShowVictoryScreen = 2;
	/// <summary>
	/// Set when the slow-motion lead-in has started, so it happens only once.
	/// </summary>
	private bool WasTimeToShow = false;
	
	[HideInInspector] public bool WasDisplayFirstSuccessPanel = false; // if battle win, and main goal achieved, the Split Panel screen appear first
	[HideInInspector] public bool ShowFirstSuccessPanel = false;
	
	[HideInInspector] public bool WasDisplayFirstSuccessSplash = false; // if there is some achieved goals for battle, the Success Splash screen appear first
	[HideInInspector] public bool ShowFirstSuccessSplash = false;
	
	/// <summary>
	/// Runs in two phases. A call with withTimeToShow starts slow motion, hides the HUD buttons,
	/// blocks input, arms the countdown and returns; once LateUpdate's countdown ends it calls
	/// again without the delay to play voices, update achievements and statistics, and open the
	/// right splash.
	/// </summary>
	public void ShowVictoryScreen(CYE_GAMERESULTTYPE result, bool withTimeToShow = true) {
		// Does nothing while a splash or a dialogue is already showing.
		if(SuccessSplash.GetActive() || FailureSplash.GetActive() || (CYEDialogueUI.Get() != null && CYEDialogueUI.Get().IsDialoguePanelActive())) {
			return;
		}
		
		if(CYEGameStateController.ShowOtherLogs) {
			Debug.Log("ShowVictoryScreen()" + (withTimeToShow ? " withTimeToShow" : string.Empty));
			Debug.Log("CYE_GAMERESULTTYPE: " + result);
		}
		
		WasDisplayFirstSuccessPanel = true;
		WasDisplayFirstSuccessSplash = true;
		
		// Only exactly one human army controller defines the local player; none or two leave
		// PLAYER1.
		CYE_PLAYER humanPlayer = CYE_PLAYER.PLAYER1;
		CYEHumanArmyController[] HumanArmyControllers = CYEWorldController.Get().gameObject.GetComponents<CYEHumanArmyController>();
		if(HumanArmyControllers != null && HumanArmyControllers.Length == 1)
			humanPlayer = HumanArmyControllers[0].Player;
		
		// The result is turned so that PLAYER1WINS always means the local human won, e.g. a human
		// PLAYER2 with PLAYER2WINS becomes PLAYER1WINS; a draw is unchanged.
		CYE_GAMERESULTTYPE resultNormalized = result;
		if(humanPlayer != CYE_PLAYER.PLAYER1 && resultNormalized != CYE_GAMERESULTTYPE.DRAW) {
			if(resultNormalized == CYE_GAMERESULTTYPE.PLAYER1WINS)
				resultNormalized = CYE_GAMERESULTTYPE.PLAYER2WINS;
			else if(resultNormalized == CYE_GAMERESULTTYPE.PLAYER2WINS)
				resultNormalized = CYE_GAMERESULTTYPE.PLAYER1WINS;
		}

		if(withTimeToShow && !WasTimeToShow) {
			// The lead-in starts only when the countdown is idle (0 or below) or full; otherwise
			// the call simply returns.
			if(CurrentTimeToShowVictoryScreen <= 0 || CurrentTimeToShowVictoryScreen >= TimeToShowVictoryScreen) {
				if(PauseButton)
					PauseButton.SetActive(false);
				if(ExitButton)
					ExitButton.SetActive(false);
				if(FasterButton)
					FasterButton.SetActive(false);
				if(DividerRightPause)
					DividerRightPause.SetActive(false);

				if(ItemsControllerForPlayer1) {
					foreach(GameObject go in ItemsControllerForPlayer1.ItemsButtons)
						go.SetActive(false);
					
					if(ItemsControllerForPlayer1.OnRightSide) {
						if(DividerBeforeRightItems)
							DividerBeforeRightItems.SetActive(false);
					}
					else {
						if(DividerAfterLeftItems)
							DividerAfterLeftItems.SetActive(false);
					}
				}
				if(ItemsControllerForPlayer2) {
					foreach(GameObject go in ItemsControllerForPlayer2.ItemsButtons)
						go.SetActive(false);
					
					if(ItemsControllerForPlayer2.OnRightSide) {
						if(DividerBeforeRightItems)
							DividerBeforeRightItems.SetActive(false);
					}
					else {
						if(DividerAfterLeftItems)
							DividerAfterLeftItems.SetActive(false);
					}
				}
				
				// Sets both the live scale and the stored game speed to 0.25, so code that later
				// restores GameSpeed keeps the slow motion.
				Time.timeScale = CYEMainConfig.Get().GameplaySettings.GameSpeed = 0.25f;
				WasTimeToShow = true;
				
				// Input is switched off for every player; MAX is passed as the player value here.
				CYEInputController.EnterModeForAllByPlayer(CYEINPUTMODE.NONE, CYE_PLAYER.MAX);
				
				CurrentTimeToShowVictoryScreen = TimeToShowVictoryScreen;
			}
			
			return;
		}
		else if(withTimeToShow && WasTimeToShow && CurrentTimeToShowVictoryScreen > 0) {
			return;
		}

		// The win or lose voice plays once per battle, based on the normalized result.
		if(CYEWorldController.Get().FinishedGame && WasPlayVoiceOnFinish == false) {
			WasPlayVoiceOnFinish = true;
			
			if(resultNormalized == CYE_GAMERESULTTYPE.PLAYER1WINS) {
				SpawnVoice(CurrentVoiceSet.OnWinBattleSounds, Vector3.zero, 1, false);
			}
			else {
				SpawnVoice(CurrentVoiceSet.OnLoseBattleSounds, Vector3.zero, 1, false);
			}
		}
		
		// Special Crushing Streak Achievement
		if(CYEWorldController.Get().IsMultiplayer() == false) {
			bool wasWin = false;
			string CRUSHING_STREAK = "CRUSHING_STREAK"; // steps - battlenames through semicolon
			ATAchievements.Achievement state = AchieveThat.Get().Achievements.GetAchievementSavedState(CRUSHING_STREAK);

			if(state == null || state.State != ATAchievements.Achievement.STATE.UNLOCKED) {
				if(resultNormalized == CYE_GAMERESULTTYPE.PLAYER1WINS) {
					if(CYEMissionController.Get().IsFirstGoalAchieved() && CYEMissionController.Get().IsSecondGoalAchieved() && CYEMissionController.Get().IsThirdGoalAchieved())
						wasWin = true;
				}
				
				// A missing or empty saved state is created first, then read back.
				if(state == null || state.ID.Length <= 0) {
					bool wasUpdate = AchieveThat.Get().Achievements.UpdateSavedState(CRUSHING_STREAK);
					if(wasUpdate == false && CYEGameStateController.ShowOtherLogs)
						Debug.LogError(CRUSHING_STREAK + " TRY - UpdateSavedState fail");
					
					state = AchieveThat.Get().Achievements.GetAchievementSavedState(CRUSHING_STREAK);
				}
				
				if(state != null && state.ID.Length > 0) {
					if(wasWin) {
						if(CYEWorldController.Get().BattleDescription.name.Length > 0) {
							if(state.UserDataString == null)
								state.UserDataString = string.Empty;
							
							if(state.UserDataString.Contains(CYEWorldController.Get().BattleDescription.name) == false) {
								state.UserDataString += CYEWorldController.Get().BattleDescription.name + ";";
								
								if(CYEGameStateController.ShowOtherLogs)
									Debug.Log("Update Achievement " + CRUSHING_STREAK + " UserDataString: " + state.UserDataString);
							}
							
							// E.g. "A;B;C;D;" splits into five parts with an empty last one; the
							// four non-empty names unlock the achievement.
							string[] splitString = state.UserDataString.Split(';');
							
							int wins = 0;
							foreach(string s in splitString) {
								string trimmed = s.TrimStart(' ');
								if(trimmed.Length > 0) {
									wins++;
								}
							}
							
							if(wins >= 4) {
								AchieveThat.Get().Achievements.Unlock(CRUSHING_STREAK);
							}
						}
					}
					else { // remove achievement steps
						state.UserDataString = string.Empty;
						if(CYEGameStateController.ShowOtherLogs)
							Debug.Log("Reset Achievement " + CRUSHING_STREAK + " UserDataString.");
					}
				}
			}
		}
		else if(WasManowarAchievementIncrement == false) {
			if(CYEWorldController.Get().FinishedGame && AchieveThat.Get() && CYENetArmyController.Get()) {
				AchieveThat.Get().Achievements.Increment("MANOWAR");
				WasManowarAchievementIncrement = true;
			}
		}
		
		{
			// From here on, result is the normalized one, seen from the local human.
			result = resultNormalized; // use normalized result after that

			bool WasShowAchievementsAndLevelUpPanel = false;
			
			{
				// When the previous state of this battle was not a win, the configured post-loss
				// or post-win UI items are shown first; whether any were shown decides the
				// fallback below.
				if(result != CYE_GAMERESULTTYPE.PLAYER1WINS && CYEWorldController.Get().PrevBattleStateWon == false && CYEWorldController.Get().StuffToShowAfterMainLose) {
					WasShowAchievementsAndLevelUpPanel = CYEWorldController.Get().ShowUIStuff(CYEWorldController.Get().StuffToShowAfterMainLose);
				}
				else if(result == CYE_GAMERESULTTYPE.PLAYER1WINS && CYEWorldController.Get().PrevBattleStateWon == false && CYEWorldController.Get().StuffToShowAfterMainWin) {
					WasShowAchievementsAndLevelUpPanel = CYEWorldController.Get().ShowUIStuff(CYEWorldController.Get().StuffToShowAfterMainWin);
				}
			}
			
			if(CYEGameStateController.ShowOtherLogs)
				Debug.Log("Updated result CYE_GAMERESULTTYPE: " + result);
			
			CYEGameStateController.Get().UpdateStatisticsAfterBattle();
				
			// A draw uses the success splash. A loss uses the success splash in local
			// human-versus-human play (one local player still won), and the failure splash
			// elsewhere. A win uses the success splash. Each branch stops here once its splash is
			// up.
			if(result == CYE_GAMERESULTTYPE.DRAW) {
				if(CheckCanShowSuccessSplash(true)) {
					return;
				}
			}
			else if(result != CYE_GAMERESULTTYPE.PLAYER1WINS) {
				if(CYEGameStateController.LocalMultiplayerState == CYEGameStateController.LocalMultiplayerStates.VersusHuman) {
					if(CheckCanShowSuccessSplash(true)) {
						return;
					}
				}
				else {
					if(CheckCanShowFailureSplash()) {
						return;
					}
				}
			}
			else if(result == CYE_GAMERESULTTYPE.PLAYER1WINS) { // victory
				if(CheckCanShowSuccessSplash(true)) {
					return;
				}
			}
			
			{
				// When no splash was shown: online goes straight to the main menu, offline tries
				// the mission summary and freezes play if it opened.
				if(WasShowAchievementsAndLevelUpPanel == false) {
					if(CYENetArmyController.Get() != null) {
						if(CYELoadingScreenUI.Get())
							CYELoadingScreenUI.Get().FateToScene(CYEMainConfig.Get().MainMenuSceneName);
						else
							Application.LoadLevel(CYEMainConfig.Get().MainMenuSceneName);
						return;
					}
					
					if(CYEMissionController.Get() && CYEMissionController.Get().ShowMissionSummary(false)) {
						SetGamePanelActive(false);
						Time.timeScale = 0;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Switches between speeds 1 and 2, storing the choice as the game speed; any other scale, e.g.
	/// the 0.25 slow motion, becomes 1. Below 0.1, which covers a paused game, the click does
	/// nothing.
	/// </summary>
	public void FasterButtonOnClick() {
		if(Time.timeScale >= 0.1f) {
			Time.timeScale = CYEMainConfig.Get().GameplaySettings.GameSpeed = Time.timeScale == 1f ? 2f : 1f;
			
			if(FasterButton) {
				// The button's text labels are hidden after its first use.
				UnityEngine.UI.Text[] texts = FasterButton.GetComponentsInChildren<UnityEngine.UI.Text>();
				foreach(UnityEngine.UI.Text txt in texts) {
					txt.enabled = false;
				}
			}
		}
	}
	
	/// <summary>
	/// Latch shared by both splash checks, so only one final splash is ever opened per battle.
	/// </summary>
	private bool wasShowFinalSplash = false;
	
	private void RepositionElementsContainerForMulti() {
		if(SS_ElementsContainer)
			((RectTransform)SS_ElementsContainer.transform).anchoredPosition = new Vector2(0, 25);
		if(FS_ElementsContainer)
			((RectTransform)FS_ElementsContainer.transform).anchoredPosition = new Vector2(0, 25);
	}
	
	/// <summary>
	/// Opens the failure splash the first time the game is finished with no dialogue up, then
	/// reports whether the failure splash is active.
	/// </summary>
	public bool CheckCanShowFailureSplash() {
		if(wasShowFinalSplash == false && FailureSplash && CYEMissionController.Get()) {
			
			// While a dialogue is open nothing happens; the result only says whether the splash is
			// already active.
			if(CYEDialogueUI.Get() && CYEDialogueUI.Get().IsDialoguePanelActive() == true) {
			}
			else if(CYEWorldController.Get().FinishedGame == true) {
				
				wasShowFinalSplash = true;
				
				Time.timeScale = 0;
				
				SetGamePanelActive(false);
				
				SetFailureSplashPanelActive(true);
				
				if(AchieveThat.Get()) 
					AchieveThat.Get().Achievements.Unlock("GO_BACK_TO_CASUAL_GAMES");
				
				// For an online loss, the battle name is added to the loss achievement's list and
				// its counter incremented, once per distinct battle.
				if(CYENetArmyController.Get()) {			
					// Suicidal tendencies achivement					
					if(AchieveThat.Get()) {
						bool needUpdateSuicidalAchivement = false;
						ATAchievements.Achievement stateSuicidalAchivement = AchieveThat.Get().Achievements.GetAchievementSavedState("SUICIDAL_TENDENCIES");
						// No saved state yet: increment, which also creates it.
						if(stateSuicidalAchivement == null) {
							needUpdateSuicidalAchivement = true;
						}
						else if(stateSuicidalAchivement.State == ATAchievements.Achievement.STATE.UNLOCKED) {
							needUpdateSuicidalAchivement = false;
						}
						else {	
							if(stateSuicidalAchivement != null) {
								// The counter only increments for a battle whose name is not in
								// the list yet.
								if(stateSuicidalAchivement.UserDataString == null || stateSuicidalAchivement.UserDataString.Contains(CYEWorldController.Get().BattleDescription.name) == false) {
									needUpdateSuicidalAchivement = true;
								}
							}
							
							// When the name is already listed, the names are counted again; more
							// names than steps adds one increment, e.g. "A;B;" with 1 step.
							if(needUpdateSuicidalAchivement == false && stateSuicidalAchivement != null) {
								if(stateSuicidalAchivement.UserDataString != null) {
									string[] splitString = stateSuicidalAchivement.UserDataString.Split(';');
									
									int battleWinCount = 0;
									foreach(string s in splitString) {
										if(s != "")
											battleWinCount++;
									}
									
									if(battleWinCount > stateSuicidalAchivement.CurrentSteps) {
										Debug.LogError("Achievement error: SUICIDAL_TENDENCIES - Wrong CurrentSteps: diff = " + (battleWinCount - stateSuicidalAchivement.CurrentSteps));
										needUpdateSuicidalAchivement = true;
									}
								}
							}
						}
						
						if(needUpdateSuicidalAchivement) {
							AchieveThat.Get().Achievements.Increment("SUICIDAL_TENDENCIES");
							
							stateSuicidalAchivement = AchieveThat.Get().Achievements.GetAchievementSavedState("SUICIDAL_TENDENCIES");
							if(stateSuicidalAchivement != null) {
								if(stateSuicidalAchivement.UserDataString == null || stateSuicidalAchivement.UserDataString.Contains(CYEWorldController.Get().BattleDescription.name) == false) {
									// C# concatenation treats a null string as empty, so a null
									// list becomes just the name and a semicolon.
									stateSuicidalAchivement.UserDataString = stateSuicidalAchivement.UserDataString + CYEWorldController.Get().BattleDescription.name + ";";
								}
							}
						}
					}
					
					// Multiplayer (online or local) gets the rematch buttons with the container
					// moved up; single player gets its own buttons.
					FS_ButtonsForSingle.SetActive(false);
					FS_ButtonsForMulti.SetActive(true);
					RepositionElementsContainerForMulti();
				}
				else if(CYEGameStateController.IsLocalMultiplayer()) {
					FS_ButtonsForSingle.SetActive(false);
					FS_ButtonsForMulti.SetActive(true);
					RepositionElementsContainerForMulti();
				}
				else {
					FS_ButtonsForSingle.SetActive(true);
					FS_ButtonsForMulti.SetActive(false);
				}
				
				// A one-shot lose sound, then the music fades out and the lose music starts
				// looping.
				CYESoundManager.Get().SpawnSound(CYEMainConfig.Get().AudioSettings.LoseSplashSound, 1f, false, 0f, 0f, string.Empty, false);
				
				CYESoundManager.Get().FadeOutMusic();
				CYESoundManager.Get().SpawnSound(CYEMainConfig.Get().AudioSettings.LoseMusic, 1f, true, 0.2f, 1, CYESoundManager.MusicGroup);
			}
		}
		
		if(FailureSplash.GetActive()) {
			return true;
		}
		
		return false;
	}
	/// <summary>
	/// With mustBeFinishedGame, only a finished game can open the final success splash. A running
	/// game with ShowFirstSuccessSplash set can instead open a mid-battle splash for a newly
	/// completed goal. Returns whether the success splash is active.
	/// </summary>
	public bool CheckCanShowSuccessSplash(bool mustBeFinishedGame = true) {
		if(mustBeFinishedGame && !CYEWorldController.Get().FinishedGame) {
			return false;
		}
		
		if(SuccessSplash && CYEMissionController.Get()) {
			if(CYEDialogueUI.Get() == null || CYEDialogueUI.Get().IsDialoguePanelActive() == false) {
				if(CYEWorldController.Get().FinishedGame == true) {
					if(wasShowFinalSplash == false) {
						// Time is frozen only for the final splash that needs a finished game.
						if(mustBeFinishedGame) // OR TIME SCALE != 1
							Time.timeScale = 0;
						
						wasShowFinalSplash = true;
						
						SetGamePanelActive(false);
						
						SetSuccessSplashActive(true);
						
						if(CYENetArmyController.Get() != null || CYEGameStateController.IsLocalMultiplayer()) {	
							if(AchieveThat.Get() && CYENetArmyController.Get()) {
								AchieveThat.Get().Achievements.Unlock("DEATH");
								AchieveThat.Get().Achievements.Increment("MEGADETH");
							}
							
							SS_ButtonsForSingleFinal.SetActive(false);
							SS_ButtonsForSingleOneGoal.SetActive(false);
							SS_ButtonsForMulti.SetActive(true);
							RepositionElementsContainerForMulti();
						}
						else {
							SS_ButtonsForSingleFinal.SetActive(true);
							SS_ButtonsForSingleOneGoal.SetActive(false);
							SS_ButtonsForMulti.SetActive(false);
						}
						
						SS_Title_General_Crush.gameObject.SetActive(false);
						SS_Title_General_Barbarians_Crushed_Generia.gameObject.SetActive(false);
						SS_Title_General_Generia_Crushed_Barbarians.gameObject.SetActive(false);
						SS_Title_General_Survive.gameObject.SetActive(false);
						SS_Title_General_Building.gameObject.SetActive(false);
						SS_Title_General_Draw.gameObject.SetActive(false);
						SS_Title_General_Other.gameObject.SetActive(false);
						
						SS_Button_Yeah_Text.gameObject.SetActive(true);
						SS_Button_Damn_Text.gameObject.SetActive(false);
						
						SS_Crown.gameObject.SetActive(true);
						SS_CrownShadow.gameObject.SetActive(true);
						
						// Player 2 counts as alive when any of its squads has HP left in active or
						// inactive people.
						bool somePlayer2Alive = false;
						foreach(CYESquadController squad in CYEWorldController.Get().AllSquads) {
							if(squad && squad.Player == CYE_PLAYER.PLAYER2 && (squad.InactivePeopleHPSumValue + squad.PeopleHPSumValue) > 0) {
								somePlayer2Alive = true;
								break;
							}
						}
						
						bool someTextAdded = false;
						
						// Title order: a draw with no player 2 left; then a versus-human faction
						// title from the raw world result; then the crush title with no player 2
						// left; then a completed building-capture goal; then a completed survival
						// goal; otherwise the general title.
						if(someTextAdded == false && somePlayer2Alive == false && CYEWorldController.Get().GameResult == CYE_GAMERESULTTYPE.DRAW) {
							SS_Title_General_Draw.gameObject.SetActive(true);
							
							SS_Button_Yeah_Text.gameObject.SetActive(false);
							SS_Button_Damn_Text.gameObject.SetActive(true);
							
							SS_Crown.gameObject.SetActive(false);
							SS_CrownShadow.gameObject.SetActive(false);
							
							someTextAdded = true;
						}
						else if(CYEGameStateController.LocalMultiplayerState == CYEGameStateController.LocalMultiplayerStates.VersusHuman) {
							if(CYEWorldController.Get().GameResult == CYE_GAMERESULTTYPE.PLAYER1WINS) {
								SS_Title_General_Barbarians_Crushed_Generia.gameObject.SetActive(true);
								someTextAdded = true;
							}
							else if(CYEWorldController.Get().GameResult == CYE_GAMERESULTTYPE.PLAYER2WINS) {
								SS_Title_General_Generia_Crushed_Barbarians.gameObject.SetActive(true);
								someTextAdded = true;
							}
						}
						
						if(someTextAdded == false && somePlayer2Alive == false) {
							SS_Title_General_Crush.gameObject.SetActive(true);
							someTextAdded = true;
						}
						if(someTextAdded == false) {
							// look at win goals
							foreach(CYEMissionGoal G in CYEMissionController.Get().Goals) {
								if(G.isActiveAndEnabled) {
									if(G.IsCompleted) {
										// A goal must match both the type hash and the C# type to
										// pick a title.
										if(G.TypeHash == CYECaptureBuildingGoal.GetMyHashType() && G is CYECaptureBuildingGoal) {
											SS_Title_General_Building.gameObject.SetActive(true);
											someTextAdded = true;
											break;
										}
									}
								}
							}
							
							if(someTextAdded == false) {
								// look at win goals
								foreach(CYEMissionGoal G in CYEMissionController.Get().Goals) {
									if(G.isActiveAndEnabled) {
										if(G.IsCompleted) {
											if(G.TypeHash == CYETimeSurvivalGoal.GetMyHashType() && G is CYETimeSurvivalGoal) {
												SS_Title_General_Survive.gameObject.SetActive(true);
												someTextAdded = true;
												break;
											}
										}
									}
								}
							}
						}
						
						if(someTextAdded == false) {
							SS_Title_General_Other.gameObject.SetActive(true);
							someTextAdded = true;
						}
						
						// The final splash shows no single objective line.
						SS_Title_Objective.gameObject.SetActive(false);
						SS_MainGoalText.gameObject.SetActive(false);
						
						CYESoundManager.Get().SpawnSound(CYEMainConfig.Get().AudioSettings.WinSplashSound, 1f, false, 0f, 0f, string.Empty, false);
						
						if(mustBeFinishedGame) {
							CYESoundManager.Get().FadeOutMusic();
							// Final music: the lose music for a draw, the win music otherwise.
							if(CYEWorldController.Get().GameResult == CYE_GAMERESULTTYPE.DRAW) {
								CYESoundManager.Get().SpawnSound(CYEMainConfig.Get().AudioSettings.LoseMusic, 1f, true, 0.2f, 1, CYESoundManager.MusicGroup);
							}
							else {
								CYESoundManager.Get().SpawnSound(CYEMainConfig.Get().AudioSettings.WinMusic, 1f, true, 0.2f, 1, CYESoundManager.MusicGroup);
							}
						}
					}
					
					// Reached even when the latch was already set, so any pending mid-battle
					// splash request is cancelled.
					WasDisplayFirstSuccessSplash = true;
					ShowFirstSuccessSplash = false;
				}
				else if(Time.timeScale > 0 && ShowFirstSuccessSplash == true) {
					bool someNewGoalCompleted = false;
					
					List<CYEMissionGoal> bestGoalsList = new List<CYEMissionGoal>();
					
					int num_goal_after_update = 0;
					int num_goal_completed_or_failed = 0;
					
					// A recorded last completed goal goes first, and the counts are set to 3 and 1
					// so the check below lets the splash open.
					if(CYEMissionGoal.LastCompletedGoal)
					{
						bestGoalsList.Add(CYEMissionGoal.LastCompletedGoal);
						someNewGoalCompleted = true;
						num_goal_after_update = 3;
						num_goal_completed_or_failed = 1;
					}
					
					// Otherwise the active goals are counted, along with those completed or no
					// longer achievable; the first goal that just changed to completed moves to
					// the front.
					if(bestGoalsList.Count <= 0) {
						foreach(CYEMissionGoal G in CYEMissionController.Get().Goals) {
							if(G.isActiveAndEnabled) {
								num_goal_after_update++;
								if(G.IsCompleted || !G.PermanentlyCanBeAchieved)
									num_goal_completed_or_failed++;
								
								if(someNewGoalCompleted == false && G.WasCompleted == false && G.IsCompleted == true) {
									bestGoalsList.Insert(0, G);
									someNewGoalCompleted = true;
								}
								else {
									bestGoalsList.Add(G);
								}
							}
						}
					}
					
					if(someNewGoalCompleted == true) {
						
						// When every active goal is already completed or failed, e.g. 3 of 3, no
						// mid-battle splash opens and the request is cleared.
						if(num_goal_after_update <= num_goal_completed_or_failed) {// prevoius click looks like hack
							someNewGoalCompleted = false;
							WasDisplayFirstSuccessSplash = true;
							ShowFirstSuccessSplash = false;
						}
						else {
							SetGamePanelActive(false);
							
							SetSuccessSplashActive(true);
							
							if(CYENetArmyController.Get() != null || CYEGameStateController.IsLocalMultiplayer()) {	
								SS_ButtonsForSingleFinal.SetActive(false);
								SS_ButtonsForSingleOneGoal.SetActive(false);
								SS_ButtonsForMulti.SetActive(true);
								RepositionElementsContainerForMulti();
							}
							else {
								SS_ButtonsForSingleFinal.SetActive(false);
								SS_ButtonsForSingleOneGoal.SetActive(true);
								SS_ButtonsForMulti.SetActive(false);
							}
							
							SS_Title_General_Crush.gameObject.SetActive(false);
							SS_Title_General_Barbarians_Crushed_Generia.gameObject.SetActive(false);
							SS_Title_General_Generia_Crushed_Barbarians.gameObject.SetActive(false);
							SS_Title_General_Survive.gameObject.SetActive(false);
							SS_Title_General_Building.gameObject.SetActive(false);
							SS_Title_General_Draw.gameObject.SetActive(false);
							SS_Title_General_Other.gameObject.SetActive(false);
							
							SS_Button_Yeah_Text.gameObject.SetActive(true);
							SS_Button_Damn_Text.gameObject.SetActive(false);
							
							SS_Crown.gameObject.SetActive(true);
							SS_CrownShadow.gameObject.SetActive(true);
							
							SS_Title_Objective.gameObject.SetActive(true);
							SS_MainGoalText.gameObject.SetActive(true);
							CYESoundManager.Get().SpawnSound(CYEMainConfig.Get().AudioSettings.WinSplashSound, 1f, false, 0f, 0f, string.Empty, false);
							
							Time.timeScale = 0;
							
							int goalTextIndex = 0;
							// Only the first goal in the list is written, into the main goal line;
							// the loop stops after it.
							foreach(CYEMissionGoal G in bestGoalsList) 
							{
								UnityEngine.UI.Text goalText = null;
								if(goalTextIndex == 0) {
									// The progress suffix, e.g. " (3/10)", is added only for a
									// goal not yet completed.
									goalText = SS_MainGoalText;
								}
								
								if(goalText)
								{
									goalText.enabled = true;
									goalText.text = G.Name;
									
									if(G.ChallengeText != string.Empty && G.IsCompleted == false) {
										goalText.text += " (";
										goalText.text += G.ChallengeText;
										if(G.ChallengeTotalText != string.Empty)
											goalText.text += "/" + G.ChallengeTotalText;
										goalText.text += ")";
									}

									goalTextIndex++;
								}
								break;
							}
							
							WasDisplayFirstSuccessSplash = true;
							ShowFirstSuccessSplash = false;
						}
					}
				}
			}
		}
		
		if(SuccessSplash.GetActive()) {
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Ignored while the prepare splash is open.
	/// </summary>
	public void OnExitButtonClick() {
		if(PrepareSplash.GetActive() == true)
			return;
		
		if(CYENetArmyController.Get()) { 
			
			// Online with an opponent present, the player is asked first and OnContinue waits for
			// the answer; alone in the room, the player leaves at once.
			if(PhotonNetwork.room != null && PhotonNetwork.room.playerCount >= 2) {
				ShowOnContinueQuestionBoxWithText("GUI/menu_exit_question");
			}
			
			OnContinue("campaign_map");
		}
		else if(CYEGameStateController.IsLocalMultiplayer() == false && CYEGameStateController.Get().CurrentCampaign != null) {
			OnContinue(CYEGameStateController.Get().CurrentCampaign.NameID);
		}
		else {
			ShowOnContinueQuestionBoxWithText("GUI/menu_exit_question");
			OnContinue("campaign_map");
		}
	}
	
	public void OnPauseButtonClick() {
		SetPausePanelActive(true);
		OnIngameMenuShow();
		
		SetGamePanelActive(false);
	}
	
	/// <summary>
	/// One-shot for both rematch buttons: after the first request, further clicks do nothing.
	/// </summary>
	private bool WasOnRequestButtonClick = false;
	/// <summary>
	/// Read and changed only by ShowAdAfterBattle; starting at 1 makes its first multiplayer call
	/// go on to the ad checks.
	/// </summary>
	private int CanShowAdCounterInMulti = 1; // start with Ad before multi battle because there is some lags - 2

	/// <summary>
	/// The other kind of request is disabled first. Online the request goes to the opponent; local
	/// multiplayer reloads the current scene directly.
	/// </summary>
	public void OnRequestRematchSameLocationButtonClick() {
		if(WasOnRequestButtonClick == false) {
			if(CYEMainConfig.Get().DebugSettings.EnableMultiplayerDebugMode)
				Debug.Log("OnRequestRematchSameLocationButtonClick()");
			
			SS_RequestRematchAnyLocationButton.interactable = false;
			FS_RequestRematchAnyLocationButton.interactable = false;
			
			if(CYENetArmyController.Get()) {
				CYENetArmyController.Get().OnRequestRematch(false, Application.loadedLevelName);
			}
			else if(CYEGameStateController.IsLocalMultiplayer()) {
				if(CYELoadingScreenUI.Get())
					CYELoadingScreenUI.Get().FateToScene(Application.loadedLevelName);
				else
					Application.LoadLevel(Application.loadedLevelName);
			}
			
			WasOnRequestButtonClick = true;
		}
	}
	/// <summary>
	/// Picks a random battle other than the current one. Free accounts, demo rooms or a non-premium
	/// opponent limit the choice to battles marked for free accounts.
	/// </summary>
	public void OnRequestRematchAnyLocationButtonClick() {
		if(WasOnRequestButtonClick == false) {
			if(CYEMainConfig.Get().DebugSettings.EnableMultiplayerDebugMode)
				Debug.Log("OnRequestRematchAnyLocationButtonClick()");
			
			SS_RequestRematchSameLocationButton.interactable = false;
			FS_RequestRematchSameLocationButton.interactable = false;
			
			bool freeBattle = false;
			
			if(CYENetArmyController.Get()) {
				freeBattle = false;
				// The room's IsDemo property, when present, starts the free-battle flag.
				if(PhotonNetwork.room != null && PhotonNetwork.room.customProperties != null && PhotonNetwork.room.customProperties.Count > 0) {
					if(PhotonNetwork.room.customProperties["IsDemo"] != null) {
						freeBattle = (bool)PhotonNetwork.room.customProperties["IsDemo"];
					}
				}
				
				// && binds tighter than ||: a free local account, or an opponent who is not
				// premium, forces free battles.
				if(CYEGameStateController.Get() != null && CYEGameStateController.Get().IsFreeAccount() || CYENetController.Get().GetIsIsOpponentPremium() == false) {
					freeBattle = true;
				}
			}
			else if(CYEGameStateController.Get() != null && CYEGameStateController.Get().IsFreeAccount()) {
				freeBattle = true;
			}
			
			List<CYEBattleDescription> battleDescList;
			if(freeBattle) { // free account - select level between free battles
				
				battleDescList = new List<CYEBattleDescription>();
				
				foreach(CYEBattleDescription BD in CYEGameStateController.Get().CampaignsList.GetMultiBattlesForCurrentMode()) {
					if(BD != null && BD.AvailableOnFreeAccountStatus == true) {
						battleDescList.Add(BD);
					}
				}
			}
			else { // premium account
				
				battleDescList = CYEGameStateController.Get().CampaignsList.GetMultiBattlesForCurrentMode();
			}
			
			{ // select battle
				string levelName = Application.loadedLevelName;
				
				// Up to 11 random picks (numAttempt 10 down to 0) look for a battle with a
				// different name. With an empty list, Range(0, 0) returns 0, the guard fails and
				// the current level is kept.
				for(int i = -1, numAttempt = 10; i == -1 && numAttempt >= 0; numAttempt--) {
					i = UnityEngine.Random.Range(0, battleDescList.Count);
					if(battleDescList.Count > 0 && battleDescList[i]) {
						if(battleDescList[i].name == Application.loadedLevelName) { // pick a different level than the current one
							i = -1;
						}
						else {
							levelName = battleDescList[i].name;
						}
					}
				}
				
				// Online the chosen level goes with the request; local multiplayer loads it
				// directly.
				if(CYENetArmyController.Get())
					CYENetArmyController.Get().OnRequestRematch(true, levelName);
				else if(CYEGameStateController.IsLocalMultiplayer()) {
					if(CYELoadingScreenUI.Get())
						CYELoadingScreenUI.Get().FateToScene(levelName);
					else
						Application.LoadLevel(levelName);
				}
			}
			
			WasOnRequestButtonClick = true;
		}
	}
	
	private string NewRematchBattleName = "";
	/// <summary>
	/// Does nothing until OnReceiveRematchData has stored a battle name.
	/// </summary>
	public void OnAcceptRematch() { // button info
		if(NewRematchBattleName.Length > 0) {
			Debug.LogError("OnAcceptRematch()");
			CYENetArmyController.Get().OnAcceptRematch(true, NewRematchBattleName);
		}
	}
	/// <summary>
	/// The matching request button is swapped for its accept button on both splashes, and the other
	/// kind of request is disabled; the battle name is stored for OnAcceptRematch.
	/// </summary>
	public void OnReceiveRematchData(bool onRandomScene, string battleName = "") {
		Debug.LogError("OnReceiveRematchData "+onRandomScene);
		if(onRandomScene) {
			SS_RequestRematchAnyLocationButton.gameObject.SetActive(false);
			SS_AcceptRematchAnyLocationButton.gameObject.SetActive(true);
			FS_RequestRematchAnyLocationButton.gameObject.SetActive(false);
			FS_AcceptRematchAnyLocationButton.gameObject.SetActive(true);
			
			SS_RequestRematchSameLocationButton.interactable = false;
			FS_RequestRematchSameLocationButton.interactable = false;
		}
		else {
			SS_RequestRematchSameLocationButton.gameObject.SetActive(false);
			SS_AcceptRematchSameLocationButton.gameObject.SetActive(true);
			FS_RequestRematchSameLocationButton.gameObject.SetActive(false);
			FS_AcceptRematchSameLocationButton.gameObject.SetActive(true);
			
			SS_RequestRematchAnyLocationButton.interactable = false;
			FS_RequestRematchAnyLocationButton.interactable = false;
		}
		
		NewRematchBattleName = battleName;
	}
	
	/// <summary>
	/// Online and local multiplayer go through the leave flow (the question is asked online only
	/// when the opponent is still there); single player closes the splash and returns to the game.
	/// </summary>
	public void OnCloseSplashButtonClick() {
		if(CYENetArmyController.Get()) {
			if(PhotonNetwork.room != null && PhotonNetwork.room.playerCount >= 2) {
				ShowOnContinueQuestionBoxWithText("GUI/menu_exit_question");
			}
			
			OnContinue("campaign_map");
		}
		else if(CYEGameStateController.IsLocalMultiplayer()) {
			ShowOnContinueQuestionBoxWithText("GUI/menu_exit_question");
			OnContinue("campaign_map");
		}
		else {
			OnIngameMenuHide();
			
			SetSuccessSplashActive(false);
			SetFailureSplashPanelActive(false);
			
			// Once the battle is finished, SetGamePanelActive refuses this request, so only the
			// splashes close.
			SetGamePanelActive(true);
		}
	}
	
	public delegate void MultiPanelCloseCallback();
	/// <summary>
	/// Hides the panel, brings back the game panel and runs the callback stored by ShowMultiPanel.
	/// </summary>
	public void OnMultiPanelClose() {
		SetGamePanelActive(true);
		MultiPanel.SetActive(false);
		
		if(OnMultiPanelCloseCallback != null)
			OnMultiPanelCloseCallback();
	}
	
	/// <summary>
	/// Shows a message panel over the hidden game panel; the callback runs when OnMultiPanelClose
	/// is called.
	/// </summary>
	public void ShowMultiPanel(string message, MultiPanelCloseCallback callback) {
		MultiPanelText.text = message;
		MultiPanel.SetActive(true);
		OnMultiPanelCloseCallback = callback;
		
		SetGamePanelActive(false);
	}
	
	// Multiplayer Description Box
	public CYEHintBox MultiPlayerDescriptionBox;
	public UnityEngine.UI.Text PlayerDescNameText;
	public UnityEngine.UI.Text PlayerDescStatisticsText;
	public UnityEngine.UI.Text PlayerDescScoreText;
	private string DefaultPlayerDescNameString = string.Empty;
	private string DefaultPlayerDescStatisticsString = string.Empty;
	private string DefaultPlayerDescScoreString = string.Empty;
	private bool WasShowMultiplayerDescriptionBox = false;
	/// <summary>
	/// Fills the opponent box once per instance, and only after the online opponent description
	/// with a non-empty name has arrived; LateUpdate keeps calling it until then.
	/// </summary>
	public void ShowMultiplayerDescriptionBox() {
		if(WasShowMultiplayerDescriptionBox == false && MultiPlayerDescriptionBox != null && CYENetArmyController.Get() != null && CYENetController.Get() != null && CYENetController.Get().OpponentDesc != null && CYENetController.Get().OpponentDesc.PlayerName != string.Empty) {
			if(CYEMainConfig.Get().DebugSettings.EnableMultiplayerDebugMode)
				Debug.Log("ShowMultiplayerDescriptionBox()");
			
			WasShowMultiplayerDescriptionBox = true;
			
			CYEActivationAnimation.SetObjectActive(MultiPlayerDescriptionBox.gameObject, true);
			
			PlayerDescNameText.text = I2.Loc.ScriptLocalization.Get("GUI/multi_username") + ": " + CYENetController.Get().OpponentDesc.PlayerName;
			
			PlayerDescStatisticsText.text = I2.Loc.ScriptLocalization.Get("GUI/multi_won") + ": " + CYENetController.Get().OpponentDesc.WonCount.ToString();
			PlayerDescStatisticsText.text += "   ";
			PlayerDescStatisticsText.text += I2.Loc.ScriptLocalization.Get("GUI/multi_lost") + ": " + CYENetController.Get().OpponentDesc.LoseCount.ToString();
			PlayerDescStatisticsText.text += "   ";
			PlayerDescStatisticsText.text += I2.Loc.ScriptLocalization.Get("GUI/multi_abandoned") + ": " + CYENetController.Get().OpponentDesc.AbandonedCount.ToString();
			
			// The shown score comes from the opponent's won, lost and abandoned counts.
			PlayerDescScoreText.text = I2.Loc.ScriptLocalization.Get("GUI/multi_score") + ": " + CYEGameStateController.Get().CalculateScore(CYENetController.Get().OpponentDesc.WonCount, CYENetController.Get().OpponentDesc.LoseCount, CYENetController.Get().OpponentDesc.AbandonedCount).ToString();
		}
	}
	
	[System.Serializable]
	public class VoiceSet {
		public AudioClip[] OnWinBattleSounds = new AudioClip[0];
		public AudioClip[] OnLoseBattleSounds = new AudioClip[0];
	}
	public GameObject SelectionRectangle;
	
	public GameObject PausePanel;
	public GameObject PP_PauseAfterGoalWonOnly;
	public GameObject PP_PauseOnly;
	public GameObject PP_WinOnly;
	public GameObject PP_LoseOnly;
	private GameObject CampaignMapButton;
	
	public GameObject PauseSkirmishPanel;
	public GameObject SimplePanelInPausePanel;
	
	public GameObject FadeScreenObject;
	
	public VoiceSet BarbarianVoiceSet;
	public VoiceSet GeneriaVoiceSet;
	
	/// <summary>
	/// Generia voices when the leading player is PLAYER2, Barbarian voices otherwise.
	/// </summary>
	[HideInInspector] public VoiceSet CurrentVoiceSet
	{
		get {
			if(CYEWorldController.Get().GetLeadingPlayer() == CYE_PLAYER.PLAYER2)
				return GeneriaVoiceSet;

			return BarbarianVoiceSet;
		}
	}
	
	public GameObject SuccessSplash;
	public GameObject SS_ElementsContainer;
	public UnityEngine.UI.Text SS_Title_General_Crush; // If we haven't other text
	public UnityEngine.UI.Text SS_Title_General_Barbarians_Crushed_Generia; // If other player killed/captured
	public UnityEngine.UI.Text SS_Title_General_Generia_Crushed_Barbarians;
	public UnityEngine.UI.Text SS_Title_General_Survive;
	public UnityEngine.UI.Text SS_Title_General_Building;
	public UnityEngine.UI.Text SS_Title_General_Draw;
	
	public UnityEngine.UI.Text SS_Title_General_Other;
	
	public UnityEngine.UI.Text SS_Title_Objective;

	public UnityEngine.UI.Text SS_MainGoalText;
	public UnityEngine.UI.Text SS_Button_Yeah_Text;
	public UnityEngine.UI.Text SS_Button_Damn_Text;

	public GameObject SS_Crown;
	public GameObject SS_CrownShadow;

	public UnityEngine.UI.Button SS_RequestRematchSameLocationButton;
	public UnityEngine.UI.Button SS_AcceptRematchSameLocationButton;
	public UnityEngine.UI.Button SS_RequestRematchAnyLocationButton;
	public UnityEngine.UI.Button SS_AcceptRematchAnyLocationButton;
	
	public GameObject SS_ButtonsForSingleFinal;
	public GameObject SS_ButtonsForSingleOneGoal;
	public GameObject SS_ButtonsForMulti;
	
	public GameObject FailureSplash;
	public GameObject FS_ElementsContainer;
	public UnityEngine.UI.Text FS_Title_General_Crush;
	public UnityEngine.UI.Text FS_Title_General_Failure;

	public UnityEngine.UI.Button FS_RequestRematchSameLocationButton;
	public UnityEngine.UI.Button FS_AcceptRematchSameLocationButton;
	public UnityEngine.UI.Button FS_RequestRematchAnyLocationButton;
	public UnityEngine.UI.Button FS_AcceptRematchAnyLocationButton;
	
	public GameObject FS_ButtonsForSingle;
	public GameObject FS_ButtonsForMulti;
	
	public GameObject GamePanel;
	public GameObject TopBar;
	public GameObject InGameElements;
	public UnityEngine.UI.Text VS_Text;
	public GameObject PauseButton;
	public GameObject ExitButton;
	
	public GameObject FasterButton;
	private Animator FasterButtonAnimator = null;
	private float LastFasterButtonSpeed = -1;
	
	public GameObject DividerRightPause;
	public GameObject TutorialHints;
	
	public CYEItemsController ItemsControllerForPlayer1;
	public CYEItemsController ItemsControllerForPlayer2;
	
	public UnityEngine.Sprite BlueItemInventoryButtonSprite;
	public UnityEngine.UI.SpriteState BlueItemInventoryButtonSpriteState;
	
	public GameObject DividerAfterLeftItems;
	public GameObject DividerBeforeRightItems;
	
	public GameObject ChallengesBar;
	
	public UnityEngine.UI.Text DebugBattleName;
	
	public GameObject MultiPanel;
	public UnityEngine.UI.Text MultiPanelText;
	private MultiPanelCloseCallback OnMultiPanelCloseCallback = null;
	
	private bool WasPlayVoiceOnFinish = false;
	
	public List<UnityEngine.Sprite> ChallengesIcons = new List<UnityEngine.Sprite>();
	
	/// <summary>
	/// Built in Start from the challenges bar; indexes match ChallengesTimeToHide.
	/// </summary>
	private List<ChallengeSet> Challenges = new List<ChallengeSet>();
	private List<float> ChallengesTimeToHide = new List<float>();
	
	public class ChallengeSet {
		public GameObject ChallengeObject;
		
		public UnityEngine.UI.Image ChallengeIcon;
		public UnityEngine.UI.Text ChallengeText;
		public UnityEngine.UI.Image ChallengeYes;
		public UnityEngine.UI.Image ChallengeNo;
		public UnityEngine.UI.Image ChallengeNone;
		
		public GameObject ChallengeBanner;
		public UnityEngine.UI.Text ChallengeBannerPositive;
		public UnityEngine.UI.Text ChallengeBannerNegative;
		
		/// <summary>
		/// Set by SetChallengeState when an outcome is shown, and cleared by UpdateChallenges after
		/// it plays the matching sound.
		/// </summary>
		public bool JustUpdated = false;
	}

	public List<UnityEngine.Sprite> CheckboxSprites = new List<UnityEngine.Sprite>();
	/// <summary>
	/// Delayed animation step for one goal row: Delay and HeadDelay count down in unscaled seconds,
	/// SetID 1/2/other picks yes/no/none, and RespectAnimSetID 1 plays the just-achieved head, 3
	/// the achieved-before head, -1 no head.
	/// </summary>
	public class ChallengeAnimSet {
		public UnityEngine.Animator MyAnimator;
		public float HeadDelay;
		public float Delay;
		public int SetID;
		public int RespectAnimSetID = -1;
	}
	private List<ChallengeAnimSet> CheckboxSuccessAnimSets = new List<ChallengeAnimSet>();
	private List<ChallengeAnimSet> CheckboxChallengeAnimSets = new List<ChallengeAnimSet>();
	
	/// <summary>
	/// Updates one challenge entry; out-of-range IDs are ignored. State 1 shows success, 2 failure,
	/// anything else neutral. An outcome applies only while the banner timer is -1, starting the
	/// banner animation, so later calls change just the icon and text.
	/// </summary>
	public void SetChallengeState(int challenge_id, int icon_id, string text, int state = 0, bool dim = false) {
		if(Challenges.Count > 0 && challenge_id < Challenges.Count && challenge_id >= 0) {
			if(icon_id >= 0 && icon_id < ChallengesIcons.Count)
				Challenges[challenge_id].ChallengeIcon.sprite = ChallengesIcons[icon_id];
				
			// Icon 0 gets left-aligned text; all other icons are centered.
			if(icon_id == 0)
				Challenges[challenge_id].ChallengeText.alignment = TextAnchor.MiddleLeft; // highscore differs
			else
				Challenges[challenge_id].ChallengeText.alignment = TextAnchor.MiddleCenter;
				
			Challenges[challenge_id].ChallengeText.text = text;
			
			switch(state) {
				case 1:
					if(ChallengesTimeToHide[challenge_id] == -1) {
						ChallengesTimeToHide[challenge_id] = 0;
						
						if(Challenges[challenge_id].ChallengeText.gameObject.activeSelf)
							Challenges[challenge_id].ChallengeText.gameObject.SetActive(false);
						if(Challenges[challenge_id].ChallengeYes.gameObject.activeSelf == false)
							Challenges[challenge_id].ChallengeYes.gameObject.SetActive(true);
						if(Challenges[challenge_id].ChallengeNo.gameObject.activeSelf == true)
							Challenges[challenge_id].ChallengeNo.gameObject.SetActive(false);
						if(Challenges[challenge_id].ChallengeNone.gameObject.activeSelf)
							Challenges[challenge_id].ChallengeNone.gameObject.SetActive(false);
						
						if(Challenges[challenge_id].ChallengeBannerPositive.gameObject.activeSelf == false)
							Challenges[challenge_id].ChallengeBannerPositive.gameObject.SetActive(true);
						if(Challenges[challenge_id].ChallengeBannerNegative.gameObject.activeSelf == true)
							Challenges[challenge_id].ChallengeBannerNegative.gameObject.SetActive(false);
						Challenges[challenge_id].JustUpdated = true;
					}
					
					dim = false;
					break;
				case 2:
					if(ChallengesTimeToHide[challenge_id] == -1) {
						ChallengesTimeToHide[challenge_id] = 0;
						
						if(Challenges[challenge_id].ChallengeText.gameObject.activeSelf)
							Challenges[challenge_id].ChallengeText.gameObject.SetActive(false);
						if(Challenges[challenge_id].ChallengeYes.gameObject.activeSelf == true)
							Challenges[challenge_id].ChallengeYes.gameObject.SetActive(false);
						if(Challenges[challenge_id].ChallengeNo.gameObject.activeSelf == false)
							Challenges[challenge_id].ChallengeNo.gameObject.SetActive(true);
						if(Challenges[challenge_id].ChallengeNone.gameObject.activeSelf)
							Challenges[challenge_id].ChallengeNone.gameObject.SetActive(false);
						
						if(Challenges[challenge_id].ChallengeBannerPositive.gameObject.activeSelf == true)
							Challenges[challenge_id].ChallengeBannerPositive.gameObject.SetActive(false);
						if(Challenges[challenge_id].ChallengeBannerNegative.gameObject.activeSelf == false)
							Challenges[challenge_id].ChallengeBannerNegative.gameObject.SetActive(true);
						Challenges[challenge_id].JustUpdated = true;
					}
					
					dim = false;
					break;
				// Neutral state: the text shows, the banner and yes/no marks are hidden, and the
				// "none" marker appears only for empty text.
				default:
					if(Challenges[challenge_id].ChallengeText.gameObject.activeSelf == false)
						Challenges[challenge_id].ChallengeText.gameObject.SetActive(true);
					if(Challenges[challenge_id].ChallengeBanner.activeSelf == true)
						Challenges[challenge_id].ChallengeBanner.SetActive(false);
					if(Challenges[challenge_id].ChallengeYes.gameObject.activeSelf == true)
						Challenges[challenge_id].ChallengeYes.gameObject.SetActive(false);
					if(Challenges[challenge_id].ChallengeNo.gameObject.activeSelf == true)
						Challenges[challenge_id].ChallengeNo.gameObject.SetActive(false);
					
					if(text == string.Empty) {
						if(Challenges[challenge_id].ChallengeNone.gameObject.activeSelf == false)
							Challenges[challenge_id].ChallengeNone.gameObject.SetActive(true);
					}
					else
					{
						if(Challenges[challenge_id].ChallengeNone.gameObject.activeSelf == true)
							Challenges[challenge_id].ChallengeNone.gameObject.SetActive(false);
					}
					break;
			}
		}
	}
	
	/// <summary>
	/// Adjusts the HUD to the mode, runs the challenge banners, and plays the delayed checkbox and
	/// head animations.
	/// </summary>
	private void UpdateChallenges() {		
		if(ChallengesBar) {
			// In multiplayer the challenge bar is hidden, and the faster button too unless the
			// debug setting or versus-AI mode keeps it; the VS text shows only in local
			// multiplayer.
			if(CYEWorldController.Get().IsMultiplayer() || CYEGameStateController.IsLocalMultiplayer()) {
				if(FasterButton.GetActive() && CYEMainConfig.Get().DebugSettings.ShowFasterButtonInMulti == false && CYEGameStateController.LocalMultiplayerState != CYEGameStateController.LocalMultiplayerStates.VersusAI) {
					FasterButton.SetActive(false);
				}
				if(ChallengesBar.GetActive()) {
					ChallengesBar.SetActive(false);
				}
				
				if(CYEWorldController.Get().IsLocalMultiplayer()) {
					if(VS_Text.gameObject.GetActive() == false)
						VS_Text.gameObject.SetActive(true);
				}
				else {
					if(VS_Text.gameObject.GetActive() == true)
						VS_Text.gameObject.SetActive(false);
				}
			}
			else if(CYEMainSetupPhaseController.Get() == null || CYEMainSetupPhaseController.Get().IsGameStarted == true) {
				if(SetupPhasePanel.GetActive() == false) {
					if(FasterButton.GetActive() == false && CYEWorldController.Get().FinishedGame == false) {
						FasterButton.SetActive(true);
					}
					if(ChallengesBar.GetActive() == false) {
						ChallengesBar.SetActive(true);
					}
				}
				
				if(VS_Text.gameObject.GetActive() == true)
					VS_Text.gameObject.SetActive(false);
			}
		}
		
		// Banner timeline: for 0.5 s it slides in from one banner height away, easing
		// quadratically; it holds until 5 s, slides back during 5 to 5.5 s, then hides. E.g. at
		// 0.25 s the offset is 0.25 × height. This uses scaled time, so banners freeze while
		// paused.
		for(int i = 0; i < Challenges.Count; ++i) {
			RectTransform rt = (RectTransform)Challenges[i].ChallengeBanner.transform;
			
			float showTime = 0.5f, hideTime = 5f;
			if(ChallengesTimeToHide[i] >= 0) { // start animation
				ChallengesTimeToHide[i] += Time.deltaTime;
				if(ChallengesTimeToHide[i] < showTime) {
					Challenges[i].ChallengeBanner.SetActive(true);
					
					rt.anchoredPosition = new Vector3(rt.anchoredPosition.x, rt.sizeDelta.y * Mathf.Pow(1 - ChallengesTimeToHide[i]/showTime, 2), 0);
				}
			}
			if(ChallengesTimeToHide[i] > hideTime + showTime) {
				Challenges[i].ChallengeBanner.gameObject.SetActive(false);
			}
			else if(ChallengesTimeToHide[i] > hideTime) {
				rt.anchoredPosition = new Vector3(rt.anchoredPosition.x, rt.sizeDelta.y * Mathf.Pow((ChallengesTimeToHide[i]-hideTime)/showTime, 2), 0);
			}
			
			// The outcome sound plays once per update, and only while the game panel is visible in
			// an unfinished battle.
			if(IsGamePanelActive() && CYEWorldController.Get().FinishedGame == false && Challenges[i].JustUpdated) {
				Challenges[i].JustUpdated = false;
				if(Challenges[i].ChallengeBannerPositive.gameObject.GetActive()) {
					CYEMainConfig.Get().PlaySound("checkbox_positive");
				}
				else if(Challenges[i].ChallengeBannerNegative.gameObject.GetActive()) {
					CYEMainConfig.Get().PlaySound("checkbox_negative");
				}
			}
		}
		
		// Head delays count down in unscaled time. An achieved-before head (3) appears at once; at
		// the end of the delay a head shows if its ID is 0 or more, then plays its just-achieved
		// (1) or achieved-before (3) trigger.
		for(int i = 0; i < CheckboxChallengeAnimSets.Count && i < HeadAnimators.Length; ++i) {
			if(CheckboxChallengeAnimSets[i].HeadDelay >= 0) {
				if(CheckboxChallengeAnimSets[i].RespectAnimSetID == 3) {
					HeadAnimators[i].gameObject.SetActive(true);
					if(HeadAnimators[i].enabled == false) {
						HeadAnimators[i].enabled = true;
						
						// Animators are stepped once by hand, except on iPhone, so the first
						// visible frame already shows the new state.
						if(Application.platform != RuntimePlatform.IPhonePlayer)
							HeadAnimators[i].Update(1.0f/60);
					}
				}
				
				CheckboxChallengeAnimSets[i].HeadDelay -= Time.unscaledDeltaTime;
				
				if(CheckboxChallengeAnimSets[i].HeadDelay <= 0) {
					HeadAnimators[i].gameObject.SetActive(CheckboxChallengeAnimSets[i].RespectAnimSetID >= 0);
					HeadAnimators[i].enabled = HeadAnimators[i].gameObject.GetActive();
					
					if(HeadAnimators[i].enabled && Application.platform != RuntimePlatform.IPhonePlayer)
						HeadAnimators[i].Update(1.0f/60);
						
					if(CheckboxChallengeAnimSets[i].RespectAnimSetID == 1) {
						
						HeadAnimators[i].SetTrigger("JustAchieved");
						
						// The sound and blood effect play only while the pause panel is open.
						if(IsPausePanelActive()) {
							CYEMainConfig.Get().PlaySound("head_stick");
							Transform blood = HeadAnimators[i].transform.FindChild("Blood");
							if(blood)
								blood.GetComponent<Animator>().SetTrigger("MakeBlood");
						}
					}
					else if(CheckboxChallengeAnimSets[i].RespectAnimSetID == 3 && HeadAnimators[i].gameObject.GetActive()) {
						HeadAnimators[i].SetTrigger("AchievedBefore");
					}
				}
			}
		}
		
		// One-second loop: alpha = 0.2 + 0.3 × (0.5 + 0.5·cos(2πt)), e.g. 0.5 at t = 0 and 0.2 at
		// t = 0.5.
		HeadsBlinkingTime += Time.unscaledDeltaTime;
		if(HeadsBlinkingTime > 1.0f)
			HeadsBlinkingTime -= 1;
		float newAlpha = 0.2f + 0.3f * (0.5f + 0.5f * Mathf.Cos(HeadsBlinkingTime * 2 * Mathf.PI));
		
		foreach(Animator headAnimator in HeadAnimators) {
			if(headAnimator) {
				Transform outlineTr = headAnimator.transform.FindChild("Outline");
				if(outlineTr) {
					UnityEngine.UI.Image outlineImg = outlineTr.GetComponent<UnityEngine.UI.Image>();
					if(outlineImg) {
						Color c = outlineImg.color;
						c.a = newAlpha;
						outlineImg.color = c;
					}
				}
			}
		}
		
		// When a checkbox delay runs out, the animator gets ToYes, ToNo or ToNone by SetID; the
		// sound plays only while the pause panel is open.
		for(int i = 0; i < CheckboxChallengeAnimSets.Count; ++i) {
			if(CheckboxChallengeAnimSets[i].Delay >= 0) {
				CheckboxChallengeAnimSets[i].Delay -= Time.unscaledDeltaTime;
				if(CheckboxChallengeAnimSets[i].Delay <= 0 && CheckboxChallengeAnimSets[i].MyAnimator) {
					if(CheckboxChallengeAnimSets[i].SetID == 1) {
						if(CheckboxChallengeAnimSets[i].MyAnimator.gameObject.GetActive()) {
							CheckboxChallengeAnimSets[i].MyAnimator.SetBool("ToYes", true);
							CheckboxChallengeAnimSets[i].MyAnimator.SetBool("ToNo", false);
							CheckboxChallengeAnimSets[i].MyAnimator.SetBool("ToNone", false);
						}
						
						if(IsPausePanelActive()) {
							CYEMainConfig.Get().PlaySound("checkbox_positive");
						}
					}
					else if(CheckboxChallengeAnimSets[i].SetID == 2) {
						if(CheckboxChallengeAnimSets[i].MyAnimator.gameObject.GetActive()) {
							CheckboxChallengeAnimSets[i].MyAnimator.SetBool("ToYes", false);
							CheckboxChallengeAnimSets[i].MyAnimator.SetBool("ToNo", true);
							CheckboxChallengeAnimSets[i].MyAnimator.SetBool("ToNone", false);
						}
						
						if(IsPausePanelActive()) {
							CYEMainConfig.Get().PlaySound("checkbox_negative");
						}
					}
					else if(CheckboxChallengeAnimSets[i].MyAnimator.gameObject.GetActive())
						CheckboxChallengeAnimSets[i].MyAnimator.SetBool("ToNone", true);
				}
			}
		}
		
		// Same steps for the success checkboxes, without the active check or sounds.
		for(int i = 0; i < CheckboxSuccessAnimSets.Count; ++i) {
			if(CheckboxSuccessAnimSets[i].Delay >= 0) {
				CheckboxSuccessAnimSets[i].Delay -= Time.unscaledDeltaTime;
				if(CheckboxSuccessAnimSets[i].Delay <= 0 && CheckboxSuccessAnimSets[i].MyAnimator) {
					Debug.Log(CheckboxSuccessAnimSets[i].SetID);
					if(CheckboxSuccessAnimSets[i].SetID == 1) {
						CheckboxSuccessAnimSets[i].MyAnimator.SetBool("ToYes", true);
						CheckboxSuccessAnimSets[i].MyAnimator.SetBool("ToNo", false);
						CheckboxSuccessAnimSets[i].MyAnimator.SetBool("ToNone", false);
					}
					else if(CheckboxSuccessAnimSets[i].SetID == 2) {
						CheckboxSuccessAnimSets[i].MyAnimator.SetBool("ToYes", false);
						CheckboxSuccessAnimSets[i].MyAnimator.SetBool("ToNo", true);
						CheckboxSuccessAnimSets[i].MyAnimator.SetBool("ToNone", false);
					}
					else
						CheckboxSuccessAnimSets[i].MyAnimator.SetBool("ToNone", true);
				}
			}
		}
	}
	
	private UnityEngine.UI.Text MainGoalText;
	private UnityEngine.UI.Text MainGoalDescText;
	private UnityEngine.UI.Image MainGoalCheckbox;
	private Color DefaultGoalTextColor = Color.white;
	private UnityEngine.UI.Text AdditionalGoalText1;
	private UnityEngine.UI.Text AdditionalGoalDescText1;
	private UnityEngine.UI.Image AdditionalGoalCheckbox1;
	private UnityEngine.UI.Text AdditionalGoalText2;
	private UnityEngine.UI.Text AdditionalGoalDescText2;
	private UnityEngine.UI.Image AdditionalGoalCheckbox2;
	
	/// <summary>
	/// Items shown one per OnContinue call before leaving the battle.
	/// </summary>
	[HideInInspector] public List<CYEStuffToShow> StuffsToShowAfterContinue = new List<CYEStuffToShow>();
	
	public GameObject RespectObjectPrefab;
	private UnityEngine.UI.Image StickImage;
	private UnityEngine.UI.Image HeadImage;
	private List<GameObject> RespectObjects = new List<GameObject>();
	
	/// <summary>
	/// Freezes play, refreshes the goals and fills up to three pause-menu rows, then schedules
	/// staggered checkbox and head animations that UpdateChallenges plays.
	/// </summary>
	public void UpdateMissionSummaryInPauseMenu() {
		if(CYEMissionController.Get() == null)
			return;
		
		if(CYEGameStateController.ShowOtherLogs)
			Debug.Log("CYEMissionController.Get().Goals.Count " + CYEMissionController.Get().Goals.Count);
		
		if(CYEMissionController.Get().Goals.Count > 0) {
			if(CYEGameStateController.ShowOtherLogs)
				Debug.Log("UpdateMissionSummaryInPauseMenu");
			
			Time.timeScale = 0;
				
			foreach(GameObject RO in RespectObjects) {
				RO.SetActive(false);
			}
			
			List<CYEMissionGoal> goalList = new List<CYEMissionGoal>();
			goalList.Clear();
			
			foreach(CYEMissionGoal CMG in CYEMissionController.Get().Goals) {
				CMG.enabled = true;
			}
			
			foreach(CYEMissionGoal CMG in CYEMissionController.Get().AllGoals) {
				goalList.Add(CMG);
			}
			
			// The refresh would change whether an unachieved main goal is pending, so the old
			// value is saved and put back.
			bool prevIsSomeUnachievedMainGoal = CYEMissionController.Get().IsSomeUnachievedMainGoal;
			
			CYEMissionController.Get().UpdateGoals(goalList); // update IsSomeUnachievedMainGoal
			
			CYEMissionController.Get().IsSomeUnachievedMainGoal = prevIsSomeUnachievedMainGoal;
			
			if(goalList.Count > 0) {
				int goalIndex = 0;
				int checkboxAnimIndex = 0; // only for not hidden goals
				foreach(CYEMissionGoal G in goalList) {
					// Hidden goals use no row or respect object.
					if(G.isActiveAndEnabled == false) { // hidden additional goal
						continue;
					}
					
					bool WasAchievedBefore = false;
					// A goal counts as achieved before when its NameID is in the current battle
					// state's achieved list.
					if(CYEMissionController.Get().CurrentBattleState != null) {
						foreach(CYEMissionGoalState G1 in CYEMissionController.Get().CurrentBattleState.AchievedGoals) {
							if(G1.NameID == G.NameID) {
								WasAchievedBefore = true;
								break;
							}
						}
					}
					
					Color goalColor = DefaultGoalTextColor;
					
					if(goalIndex < RespectObjects.Count) {
						GameObject target = RespectObjects[goalIndex];
						
						if(target) {
							target.SetActive(true);
							
							StickImage = null;
							HeadImage = null;
							
							Transform tr = target.transform.FindChild("StickImage");
							if(tr) {
								StickImage = tr.GetComponent<UnityEngine.UI.Image>();
							}
							tr = target.transform.FindChild("HeadImage");
							if(tr) {
								HeadImage = tr.GetComponent<UnityEngine.UI.Image>();
							}
							
							if(HeadImage) {
								// The head shows for goals completed earlier or completed and
								// recorded. Earlier ones appear at once; others fade in over 1 +
								// index seconds without time scaling, e.g. 3 s for the third.
								HeadImage.enabled = G.WasCompleted || (G.IsCompleted && WasAchievedBefore);
								
								if(G.WasCompleted) {
									HeadImage.CrossFadeAlpha(1, 0, true);
								}
								else {
									HeadImage.CrossFadeAlpha(0, 0, true);
									HeadImage.CrossFadeAlpha(1, 1 + goalIndex * 1f, true);
								}
							}
							
							if(StickImage)
								StickImage.GetComponent<UnityEngine.UI.Image>().color = goalColor;
							
							if(HeadImage)
								HeadImage.GetComponent<UnityEngine.UI.Image>().color = goalColor;
						}
					}
					
					// From here goalIndex is the 1-based row number; goals past row 3 are not
					// shown.
					goalIndex++;
					if(goalIndex > 3) {
						continue;
					}
					
					UnityEngine.UI.Text goalText = null;
					UnityEngine.UI.Text goalDescText = null;
					UnityEngine.UI.Image goalCheckbox = null;
					// A main goal always uses the main row; additional goals use row 2 or 3, and
					// one in row 1 gets no text.
					if(G.IsMainGoal) {
						goalText = MainGoalText;
						goalDescText = MainGoalDescText;
						goalCheckbox = MainGoalCheckbox;
					}
					else {
						if(goalIndex == 2) {
							goalText = AdditionalGoalText1;
							goalDescText = AdditionalGoalDescText1;
							goalCheckbox = AdditionalGoalCheckbox1;
						}
						else if(goalIndex == 3) {
							goalText = AdditionalGoalText2;
							goalDescText = AdditionalGoalDescText2;
							goalCheckbox = AdditionalGoalCheckbox2;
						}
					}
					
					if(goalText) {
						Animator goalCheckboxAnimator = goalCheckbox.GetComponent<Animator>();
						
						// With the hide setting on, an additional goal not achieved before shows
						// as locked while there is no battle state, the battle was never won, or a
						// main goal is still unachieved.
						if(CYEMainConfig.Get().GameplaySettings.HideAdditionalGoalsBeforeMain && (CYEMissionController.Get().CurrentBattleState == null
							|| CYEMissionController.Get().CurrentBattleState.WasWon == false 
								|| CYEMissionController.Get().IsSomeUnachievedMainGoal == true)
							&& G.IsMainGoal == false && WasAchievedBefore == false) {
							goalText.enabled = true;
							goalText.text = "Additional Locked Goal";
							goalText.color = Color.cyan;
							
							goalCheckbox.sprite = CheckboxSprites[0];
							
							if(goalDescText) {
								goalDescText.enabled = true;
								goalDescText.text = "???";
								goalDescText.color = Color.cyan;
							}
						}
						else
						{
							goalText.enabled = true;
							goalText.text = G.Name;
							
							// The progress suffix, e.g. " (3/10)", is omitted only for a goal that
							// is completed and recorded.
							if(G.ChallengeText != string.Empty) {
								if(!G.IsCompleted || !WasAchievedBefore) {
									goalText.text += " (";
									goalText.text += G.ChallengeText;
									if(G.ChallengeTotalText != string.Empty)
										goalText.text += "/" + G.ChallengeTotalText;
									goalText.text += ")";
								}
							}

							if(goalDescText) {
								goalDescText.enabled = true;
								goalDescText.text = G.Description;
							}
							
							// 1 = completed and recorded, 0 = still achievable and the summary
							// never shown, 2 = otherwise; the value indexes CheckboxSprites, so
							// that list needs three entries.
							int Tick_Yes_No = G.IsCompleted && WasAchievedBefore ? 1 : G.PermanentlyCanBeAchieved && !CYEMissionController.Get().WasShowMissionSummary ? 0 : 2;
							
							// The head triggers are reset and the head hidden, to be shown again
							// by UpdateChallenges after its delay.
							if(goalIndex - 1 < CheckboxChallengeAnimSets.Count && goalIndex - 1 < HeadAnimators.Length) {
								if(HeadAnimators[goalIndex - 1].gameObject.GetActive()) {
									HeadAnimators[goalIndex - 1].ResetTrigger("JustAchieved");
									HeadAnimators[goalIndex - 1].ResetTrigger("AchievedBefore");
									HeadAnimators[goalIndex - 1].SetTrigger("Reset");
								}
								
								if(G.WasCompleted) {
									CheckboxChallengeAnimSets[goalIndex - 1].RespectAnimSetID = 3;
								}
								else if(G.IsCompleted && WasAchievedBefore) {
									CheckboxChallengeAnimSets[goalIndex - 1].RespectAnimSetID = 1;
									if(HeadAnimators[goalIndex - 1].gameObject.GetActive())
										HeadAnimators[goalIndex - 1].ResetTrigger("Reset");
								}
								else
									CheckboxChallengeAnimSets[goalIndex - 1].RespectAnimSetID = -1;
								
								if(Application.platform != RuntimePlatform.IPhonePlayer) {
									HeadAnimators[goalIndex - 1].Update(1.0f/60);
								}
								HeadAnimators[goalIndex - 1].gameObject.SetActive(false); // avoid bug with blinking heads for several frames
							}
							
							if(goalCheckboxAnimator) {
								if(goalIndex - 1 < CheckboxChallengeAnimSets.Count) {
									
									CheckboxChallengeAnimSets[goalIndex - 1].MyAnimator = goalCheckboxAnimator;

									// Rows are staggered: row 1 waits checkboxAnimIndex × 0.4 +
									// 0.4 s, later rows the previous row's delay + 0.4 s. E.g.
									// 0.4, 0.8, 1.2; a row ticked 0 is shortened by 0.85, e.g. 0.8
									// becomes 0.68 and the next row 1.08.
									if((goalIndex - 1) > 0) {
										CheckboxChallengeAnimSets[goalIndex - 1].Delay = Mathf.Max(0, CheckboxChallengeAnimSets[goalIndex - 2].Delay + 0.4f);
									}
									else
										CheckboxChallengeAnimSets[goalIndex - 1].Delay = Mathf.Max(0, checkboxAnimIndex*0.4f + 0.4f);
									
									if(Tick_Yes_No <= 0)
										CheckboxChallengeAnimSets[goalIndex - 1].Delay *= 0.85f;
									
									CheckboxChallengeAnimSets[goalIndex - 1].HeadDelay = Mathf.Max(0, CheckboxChallengeAnimSets[goalIndex - 1].Delay);
									
									CheckboxChallengeAnimSets[goalIndex - 1].SetID = Tick_Yes_No;
									
									if(CheckboxChallengeAnimSets[goalIndex - 1].MyAnimator && CheckboxChallengeAnimSets[goalIndex - 1].MyAnimator.gameObject.GetActive()) {
										CheckboxChallengeAnimSets[goalIndex - 1].MyAnimator.SetBool("ToYes", false);
										CheckboxChallengeAnimSets[goalIndex - 1].MyAnimator.SetBool("ToNo", false);
										CheckboxChallengeAnimSets[goalIndex - 1].MyAnimator.SetBool("ToNone", false);
										
										if(Application.platform != RuntimePlatform.IPhonePlayer) {
											CheckboxChallengeAnimSets[goalIndex - 1].MyAnimator.Update(1.0f/60); // avoid lags in first frame for reset animator speed
										}
									}
								}
							}
							else {
								// Without an animator the checkbox simply shows the chosen sprite.
								goalCheckbox.sprite = CheckboxSprites[Tick_Yes_No];
							}
							
							checkboxAnimIndex++;
						}
					}
				}
			}
		}
	}
	
	private float HeadsBlinkingTime = 0;
	public Animator[] HeadAnimators;
	
	public GameObject LeftResourcesSlots;
	public GameObject RightResourcesSlots;
	private bool WasFirstUpdateLeftResourcesSlots = false;
	private bool WasFirstUpdateRightResourcesSlots = false;
	
	private List<float> EarnedRespectAnimDeltaForLeftSlots = new List<float>();
	private List<float> EarnedRespectAnimDeltaForRightSlots = new List<float>();
	/// <summary>
	/// The -666 sentinel marks that the rest scale has not been recorded yet;
	/// UpdateResourcesSlotsVisibility replaces it.
	/// </summary>
	private Vector3 DefaultResourceSlotImageScale = new Vector3(-666, -666, -666);
	
	public GameObject PeopleCountPanel;
	
	public GameObject SetupPhasePanel;
	public GameObject MissionGoalsPanel;
	public GameObject DialoguePanel;
	
	public GameObject TimerPanelObject;
	
	public GameObject NotificationPanel;
	public GameObject SingleNotifyBarObject;
	
	public GameObject P1PadCursor;
	public GameObject P2PadCursor;
	/// <summary>
	/// Cursor countdowns in seconds, run down in Update; once one reaches zero its cursor is
	/// hidden.
	/// </summary>
	[HideInInspector]public float TimeToHideP1PadCursor = 1;
	[HideInInspector]public float TimeToHideP2PadCursor = 1;
	
	public GameObject TryAgainButton;
	
	/// <summary>
	/// Seconds left on the prepare splash; 0 means inactive.
	/// </summary>
	[HideInInspector] public float PrepareSplashTimer = 0;
	private CYE_PLAYER PrepareSplashPlayer = CYE_PLAYER.NONE;
	public float DefaultPrepareSplashTimer = 3;
	
	public GameObject PrepareSplash;
	public UnityEngine.UI.Button PrepareSplashButton;
	public GameObject[] PS_ForSingleVisibleObjects;
	public GameObject[] PS_ForBarbarianVisibleObjects; // visible if player is barbarian
	public GameObject[] PS_ForGeneriaVisibleObjects; // visible if player is generia
	public GameObject[] PS_ForMultiWaitingVisibleObjects;
	
	/// <summary>
	/// Non-empty means a continue is pending and Update keeps retrying it.
	/// </summary>
	private string SceneAfterContinue = string.Empty;
	
	private CYE_PLAYER HumanPlayer = CYE_PLAYER.MAX;
	
	private bool WasSwitchItemsSlots = false;
	private bool WasManowarAchievementIncrement = false;
	
	private bool WasFirstUpdate = false;
	private bool WasFirstLateUpdate = false;
	
	private int UpdateCount = 0;
	
	/// <summary>
	/// Plays a random clip from the set only when the leading player is human-controlled; returns
	/// null for an empty set, a non-human leader or a leader other than PLAYER1/PLAYER2.
	/// </summary>
	public GameObject SpawnVoice(AudioClip[] sets, Vector3 position, float volume = 1, bool is3D = true, bool isLoop = false, float fadeInTime = 0) {
		if(sets == null || sets.Length <= 0)
			return null;
		
		if(CYEWorldController.Get().GetLeadingPlayer() == CYE_PLAYER.PLAYER1) {
			if(CYEWorldController.Get().IsHumanArmyControllerForPlayer1 == false)
				return null;
		}
		else if(CYEWorldController.Get().GetLeadingPlayer() == CYE_PLAYER.PLAYER2) {
			if(CYEWorldController.Get().IsHumanArmyControllerForPlayer2 == false)
				return null;
		}
		else
			return null;
		
		// The integer Random.Range excludes the maximum, so the index is always within the set.
		int index = UnityEngine.Random.Range(0, sets.Length);
		if(index >= 0 && index < sets.Length) {
			return CYESoundManager.Get().SpawnSound(sets[index], position, volume, is3D, isLoop, fadeInTime);
		}
		
		return null;
	}
	
	/// <summary>
	/// Looks under the first active pause section in a fixed order; the button must be a direct
	/// child of that section.
	/// </summary>
	public GameObject GetCampaignMapButton() {
		GameObject panelObject = null;
		
		if(PP_PauseAfterGoalWonOnly.GetActive())
			panelObject = PP_PauseAfterGoalWonOnly;
		else if(PP_PauseOnly.GetActive())
			panelObject = PP_PauseOnly;
		else if(PP_WinOnly.GetActive())
			panelObject = PP_WinOnly;
		else if(PP_LoseOnly.GetActive())
			panelObject = PP_LoseOnly;
		
		if(panelObject) {
			Transform obj = panelObject.transform.FindChild("CampaignMapButton");
			if(obj)
				return obj.gameObject;
		}
		
		return null;
	}
	
	public GameObject GetTryAgainButton() {
		GameObject panelObject = null;
		
		if(PP_PauseAfterGoalWonOnly.GetActive())
			panelObject = PP_PauseAfterGoalWonOnly;
		else if(PP_PauseOnly.GetActive())
			panelObject = PP_PauseOnly;
		else if(PP_WinOnly.GetActive())
			panelObject = PP_WinOnly;
		else if(PP_LoseOnly.GetActive())
			panelObject = PP_LoseOnly;
		
		if(panelObject) {
			Transform obj = panelObject.transform.FindChild("TryAgainButton");
			if(obj)
				return obj.gameObject;
		}
		
		return null;
	}
	
	/// <summary>
	/// Any value other than PLAYER1 maps to player 2's controller.
	/// </summary>
	public CYEItemsController GetItemsControllerForPlayer(CYE_PLAYER player) {
		if(player == CYE_PLAYER.PLAYER1)
			return ItemsControllerForPlayer1;
		else
			return ItemsControllerForPlayer2;
	}
	
	/// <summary>
	/// Only offline PLAYER2 uses the right slots; online, the local side is always on the left.
	/// </summary>
	public GameObject GetResourcesSlotsForPlayer(CYE_PLAYER player) {
		if(player == CYE_PLAYER.PLAYER2 && CYENetArmyController.Get() == null) {
			return RightResourcesSlots;
		}
		return LeftResourcesSlots;
	}
	
	/// <summary>
	/// Mirrors GetResourcesSlotsForPlayer, giving the opposite side.
	/// </summary>
	public GameObject GetResourcesSlotsForEnemyPlayer(CYE_PLAYER player) {
		if(player == CYE_PLAYER.PLAYER2 && CYENetArmyController.Get() == null) {
			return LeftResourcesSlots;
		}
		return RightResourcesSlots;
	}
	
	/// <summary>
	/// Uses the same side mapping as GetResourcesSlotsForPlayer, so each flag belongs to a screen
	/// side, not a player.
	/// </summary>
	private bool WasFirstUpdateResourcesSlotsForPlayer(CYE_PLAYER player) {
		if(player == CYE_PLAYER.PLAYER2 && CYENetArmyController.Get() == null) {
			return WasFirstUpdateRightResourcesSlots;
		}
		else {
			return WasFirstUpdateLeftResourcesSlots;
		}
	}
	
	private void SetWasFirstUpdateResourcesSlotsForPlayer(CYE_PLAYER player, bool value) {
		if(player == CYE_PLAYER.PLAYER2 && CYENetArmyController.Get() == null) {
			WasFirstUpdateRightResourcesSlots = value;
		}
		else {
			WasFirstUpdateLeftResourcesSlots = value;
		}
	}
	
	public void OnPrepareSlpashClick() {
		TryHidePrepareSlpash();
	}
	
	public void OnPrepareSplashButtonThingyClick() {
		if(CYENetArmyController.Get() != null) {
			CYENetArmyController.Get().OnCancelWaitingForOpponent();
		}
	}
	
	/// <summary>
	/// Online, while a started game waits for the opponent, the splash stays open.
	/// </summary>
	public void TryHidePrepareSlpash() {
		if(CYEMainSetupPhaseController.Get() != null && CYENetArmyController.Get() != null && CYEMainSetupPhaseController.Get().IsGameStarted && CYEMainSetupPhaseController.Get().WaitForOpponent) { // don't change if need wait setup phase
			Debug.Log("Can't because CYEMainSetupPhaseController");
		}
		else
			HidePrepareSlpash();
	}
	
	/// <summary>
	/// Clears the timer, closes the splash and shows the setup panel. Offline play resumes if the
	/// setup was readied but not started; online, the waiting box comes back once the game has
	/// started and no longer waits.
	/// </summary>
	public void HidePrepareSlpash() {
		if(CYEGameStateController.ShowOtherLogs)
			Debug.Log("HidePrepareSlpash()");
		
		CYEMainConfig.Get().WasSomeAlternativeUiNavigation = false;
		
		PrepareSplashTimer = 0;
		
		SetPrepareSplashPanelActive(false);
		
		if(SetupPhasePanel.GetActive() == false)
			SetupPhasePanel.SetActive(true);
		
		if(CYEMainSetupPhaseController.Get().WasReadyAndStart && CYEMainSetupPhaseController.Get().IsGameStarted == false && CYEMainSetupPhaseController.Get().WaitForOpponent == false && CYENetArmyController.Get() == null) {
			Time.timeScale = CYEMainConfig.Get().GameplaySettings.GameSpeed;
		}
		
		if(CYENetArmyController.Get() != null && CYENetArmyController.Get().MultiWaitingBox != null && CYEMainSetupPhaseController.Get().IsGameStarted == true && CYEMainSetupPhaseController.Get().WaitForOpponent == false) {
			CYENetArmyController.Get().MultiWaitingBox.gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Only arms the timer and records the player; LateUpdate opens the splash when its conditions
	/// are met.
	/// </summary>
	public void ShowPrepareSlpash(CYE_PLAYER forPlayer) {
		PrepareSplashPlayer = forPlayer;
		PrepareSplashTimer = DefaultPrepareSplashTimer;
	}
}
