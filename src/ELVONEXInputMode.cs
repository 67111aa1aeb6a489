/*
 * Base input mode that maps the Escape key, and a pad's BACK button, onto closing or backing out
 * of whatever menu, dialogue or panel is showing. Each frame, Update checks the screens in a fixed
 * order of priority and acts on the first match. After acting it calls UpdateEscape, which sets
 * the shared static CYEInputController.WasEscape flag, so IsEscape reports false to every mode for
 * as long as that flag stays set. Subclasses override the empty lifecycle hooks and reach their
 * owning controller through OwnerController.
 */
using UnityEngine;


public class ELVONEXInputMode {


    #region Attributes

    // mode
    protected CYEINPUTMODE Mode;

    // input controller
    protected CYEInputController InputController;

    #endregion // Attributes

    // The engine's object calls, which the modes make without a prefix.
    protected static void Destroy(Object obj) { Object.Destroy(obj); }
    protected static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Object.Instantiate(original, position, rotation); }

    #region Unity Functions

    // mode + input controller
    public ELVONEXInputMode(CYEINPUTMODE mode, CYEInputController inputController) {
        Mode = mode;
        InputController = inputController;
    }

    /// <summary>
    /// The pad BACK button counts as escape only when the owning controller's exact type is
    /// CYEPadController; subclasses are not matched.
    /// </summary>
    private bool IsEscape(bool canBeBackButton = true) {
        // Returns true only on the frame a key goes down, and only while no handler has set
        // WasEscape yet; with canBeBackButton false, only the keyboard Escape key counts.
        if (CYEInputController.WasEscape == false && (Input.GetKeyDown(KeyCode.Escape) || (canBeBackButton && InputController && InputController.GetType() == typeof(CYEPadController) && ((CYEPadController)InputController).GetButtonDown(CYEPadController.PAD_BUTTON.BACK)))) {
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// Marks the press as consumed; with canBeBackButton false only the Escape key sets the flag,
    /// so a pad BACK press on that frame leaves WasEscape unset.
    /// </summary>
    private void UpdateEscape(bool canBeBackButton = true) {
        if (Input.GetKeyDown(KeyCode.Escape) || (canBeBackButton && InputController && InputController.GetType() == typeof(CYEPadController) && ((CYEPadController)InputController).GetButtonDown(CYEPadController.PAD_BUTTON.BACK))) {
            CYEInputController.WasEscape = true;
        }
    }

    public virtual void AfterInit() {
    }

    public virtual void Update() {

        // With no world controller the only escape target is the main menu; otherwise escape is
        // handled only for the controller whose player is the leading player, so among several
        // controllers only that one acts.
        if (CYEWorldController.Get() == null) {

            if (CYEMainMenuUI.Get()) {
                if (IsEscape()){
                    // Escape is ignored while a message box or a UI locker is current.
                    if (!CYEGenericMessageBox.GetCurrentMessageBox() && !CYEGenericUILocker.GetCurrentUILocker(false) && CYEMainMenuUI.Get()) {

                        // Credits close first; with no panel open, escape exits the menu;
                        // otherwise TryBackInMenu steps back, and the press is consumed only when
                        // it returns true.
                        if (CYEMainMenuUI.Get().IsCreditsPanelActive()) {
                            CYEMainMenuUI.Get().SetCreditsPanelActive(false);
                            UpdateEscape();
                        } else if (!CYEMainMenuUI.Get().CurrentPanel) {
                            CYEMainMenuUI.Get().OnExit();
                            UpdateEscape();
                        } else if (CYEMainMenuUI.Get().TryBackInMenu()){
                            UpdateEscape();
                        }

                    }
                }
            }

       
        } else if (IsEscape() && OwnerController && OwnerController.OwningPlayer == CYEWorldController.Get().GetLeadingPlayer()) {

            // Casting to CYEInputModeGame relies on every GAME mode deriving from it. An
            // active drag is cancelled before any panel is touched.
            if (Mode == CYEINPUTMODE.GAME && (((CYEInputModeGame)this).CurrentMovedSquad || ((CYEInputModeGame)this).GetDragEntries().Count > 0)) {
                ((CYEInputModeGame)this).CancelDrag();
                UpdateEscape();
            } else if (!CYEGenericMessageBox.GetCurrentMessageBox() && !CYEGenericUILocker.GetCurrentUILocker(false)) {

                // In a dialogue, escape clicks the close button when it is visible and
                // interactable, else the skip button when visible, else finishes the text being
                // written.
                if (CYEDialogueUI.Get() && CYEDialogueUI.Get().IsDialoguePanelActive()){
                    if (CYEDialogueUI.Get().CloseButton && CYEDialogueUI.Get().CloseButton.gameObject.activeInHierarchy && CYEDialogueUI.Get().CloseButton.interactable){
                        CYEDialogueUI.Get().CloseButton.onClick.Invoke();
                    } else if (CYEDialogueUI.Get().SkipButton && CYEDialogueUI.Get().SkipButton.gameObject.activeInHierarchy) {
                        CYEDialogueUI.Get().SkipButton.onClick.Invoke();
                    } else {
                        CYEDialogueUI.Get().FinishWriting();
                    }
                    UpdateEscape();
                } else if (CYEStoryMapUI.Get() && CYEStoryMapUI.Get().IsShopPanelActive()) {
                    CYEStoryMapUI.Get().OnCloseShopButtonClick();
                    UpdateEscape();
                } else if (CYEAlmanachUI.Get() && CYEAlmanachUI.Get().IsAlmanachPanelActive()) {
                    CYEAlmanachUI.Get().OnCloseClick();
                    UpdateEscape();
                } else if (CYEIngameUI.Get()) {

                    // Before the game has started this is the setup phase, handled in the else
                    // branch; afterwards escape acts on the game panel, then the prepare splash,
                    // the success or failure splash and the pause panel, in that order.
                    if (CYEMainSetupPhaseController.Get().IsGameStarted == true) {

                        if (CYEIngameUI.Get().IsGamePanelActive() && !CYEWorldController.Get().FinishedGame) {

                            if (CYEIngameUI.Get().ItemsControllerForPlayer1 && CYEIngameUI.Get().ItemsControllerForPlayer1.CurrentSelectedItem){
                                
                            } else if (CYEIngameUI.Get().ItemsControllerForPlayer2 && CYEIngameUI.Get().ItemsControllerForPlayer2.CurrentSelectedItem){
                                
                            } else if (CYEIngameUI.Get().IsPrepareSplashPanelActive() && CYEIngameUI.Get().PrepareSplashButton && CYEIngameUI.Get().PrepareSplashButton.gameObject.activeInHierarchy) {
                                // The prepare splash is dismissed through its button's onClick, so
                                // that button's listeners run.
                                CYEIngameUI.Get().PrepareSplashButton.onClick.Invoke();
                                UpdateEscape();
                            } else if (CYEIngameUI.Get().ExitButton && CYEIngameUI.Get().ExitButton.activeInHierarchy) {

                                // ExitButton is a GameObject, so its Button component is looked
                                // up; without one nothing happens and the press is not consumed.
                                UnityEngine.UI.Button btn = CYEIngameUI.Get().ExitButton.GetComponent<UnityEngine.UI.Button>();
                                if (btn) {
                                    btn.onClick.Invoke();
                                    UpdateEscape(false);
                                }

                            } else {
                                CYEIngameUI.Get().OnPauseButtonClick();
                                UpdateEscape(false);
                            }

                        } else if (CYEIngameUI.Get().IsPrepareSplashPanelActive()) {
                            CYEIngameUI.Get().OnPrepareSplashButtonThingyClick();
                        } else if (CYEIngameUI.Get().IsSuccessSplashActive() || CYEIngameUI.Get().IsFailureSplashPanelActive()) {
                            CYEIngameUI.Get().OnCloseSplashButtonClick();
                        } else if (CYEIngameUI.Get().IsPausePanelActive()) {

                            // The question depends on which pause sub-panel is visible: the plain
                            // pause panel asks about surrendering, the one shown after a won goal
                            // asks about leaving.
                            if (CYEIngameUI.Get().PP_PauseOnly && CYEIngameUI.Get().PP_PauseOnly.activeInHierarchy) {
                                CYEIngameUI.Get().ShowOnContinueQuestionBoxWithText("GUI/question_surrender");
                            } else if (CYEIngameUI.Get().PP_PauseAfterGoalWonOnly && CYEIngameUI.Get().PP_PauseAfterGoalWonOnly.activeInHierarchy) {
                                CYEIngameUI.Get().ShowOnContinueQuestionBoxWithText("GUI/question_leave_after_win");
                            }
                            CYEIngameUI.Get().OnContinue("campaign_map");
                            UpdateEscape();
                        }
                    } else if (!CYEWorldController.Get().FinishedGame && !CYEIngameUI.Get().IsPrepareSplashPanelActive() && !CYEGenericMessageBox.GetCurrentMessageBox()){

                        // During setup, escape clicks the visible exit button, or otherwise acts
                        // as the ready button.
                        if (CYEIngameUI.Get().ExitButton.activeInHierarchy) {

                            UnityEngine.UI.Button btn = CYEIngameUI.Get().ExitButton.GetComponent<UnityEngine.UI.Button>();
                            if (btn) {
                                btn.onClick.Invoke();
                                UpdateEscape(false);
                            }

                        } else {
                            CYEMainSetupPhaseController.Get().OnReadyButtonClick();
                            UpdateEscape(false);
                        }

                    }

                }else if (CYEStoryMapUI.Get()){

                    // On the story map, escape hides the battle panel back to the game panel,
                    // opens the pause menu from the game panel, and from the pause menu returns to
                    // the main menu.
                    if (CYEStoryMapUI.Get().IsBattlePanelActive()) {
                        CYEStoryMapUI.Get().OnInStoryMapMenuHide();
                        CYEStoryMapUI.Get().HideBattlePanel();
                        CYEStoryMapUI.Get().SetGamePanelActive(true);
                        UpdateEscape();
                    } else if (CYEStoryMapUI.Get().IsGamePanelActive()) {
                        CYEStoryMapUI.Get().SetPausePanelActive(true);
                        CYEStoryMapUI.Get().OnInStoryMapMenuShow();
                        CYEStoryMapUI.Get().SetGamePanelActive(false);
                        UpdateEscape(false);
                    } else if (CYEStoryMapUI.Get().IsPausePanelActive()){

                        if (IsEscape()) {
                            CYEStoryMapUI.Get().OnMainMenu();
                            UpdateEscape();
                        } else {
                            CYEStoryMapUI.Get().OnInStoryMapMenuHide();
                            CYEStoryMapUI.Get().SetPausePanelActive(false);
                            CYEStoryMapUI.Get().SetGamePanelActive(true);
                        }

                    }


                }

            }
        }
    }

    public virtual void LateUpdate() {

    }

    public virtual void OnEnter() {
    }


    public virtual void OnExit() {
    }

    public virtual void UpdatePlayer() {
    }

    #endregion // Unity Functions

    #region Getter & Setter

    /// <summary>
    /// Read-only access to the controller given to the constructor; Update uses it to find the
    /// owning player.
    /// </summary>
    public CYEInputController OwnerController {
        get { return InputController; }
    }

    #endregion  // Getter & Setter

}
