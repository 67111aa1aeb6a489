using UnityEngine;


public class ELVONEXInputMode {


    #region Attributes

    // mode
    protected CYEINPUTMODE Mode;

    // input controller
    protected ELVONEXInputController InputController;

    #endregion // Attributes

    #region Unity Functions

    // mode + input controller
    public ELVONEXInputMode(CYEINPUTMODE mode, ELVONEXInputController inputController) {
        Mode = mode;
        InputController = inputController;
    }

    /// <summary>
    /// The pad BACK button counts as escape only when the owning controller's exact type is
    /// ELVONEXPadController; subclasses are not matched.
    /// </summary>
    private bool IsEscape(bool canBeBackButton = true) {
        // A key press counts only while WasEscape is still false, so a single press is consumed
        // once even though several handlers may check it in the same frame.
        if (ELVONEXInputController.WasEscape == false && (Input.GetKeyDown(KeyCode.Escape) || (canBeBackButton && InputController && InputController.GetType() == typeof(ELVONEXPadController) && ((ELVONEXPadController)InputController).GetButtonDown(ELVONEXPadController.PAD_BUTTON.BACK)))) {
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// Marks the current press as consumed. Passing false ignores the pad BACK button, so only the
    /// Escape key sets the flag in that case.
    /// </summary>
    private void UpdateEscape(bool canBeBackButton = true) {
        if (Input.GetKeyDown(KeyCode.Escape) || (canBeBackButton && InputController && InputController.GetType() == typeof(ELVONEXPadController) && ((ELVONEXPadController)InputController).GetButtonDown(ELVONEXPadController.PAD_BUTTON.BACK))) {
            ELVONEXInputController.WasEscape = true;
        }
    }

    public virtual void AfterInit() {
    }

    public virtual void Update() {

        // With no world controller present, escape is handled by the main menu, if one exists.
        if (ELVONEXWorldController.Get() == null) {

            if (ELVONEXMainMenuUI.Get()) {
                if (IsEscape()){
                    // Escape is ignored while a message box or UI locker is open, so those handle
                    // the key themselves.
                    if (!ELVONEXGenericMessageBox.GetCurrentMessageBox() && !ELVONEXGenericUILocker.GetCurrentUILocker(false) && ELVONEXMainMenuUI.Get()) {

                        // Order matters. Credits close first, exit runs only when no panel is
                        // open, and otherwise the menu steps back one level.
                        if (ELVONEXMainMenuUI.Get().IsCreditsPanelActive()) {
                            ELVONEXMainMenuUI.Get().SetCreditsPanelActive(false);
                            UpdateEscape();
                        } else if (!ELVONEXMainMenuUI.Get().CurrentPanel) {
                            ELVONEXMainMenuUI.Get().OnExit();
                            UpdateEscape();
                        } else if (ELVONEXMainMenuUI.Get().TryBackInMenu()){
                            UpdateEscape();
                        }

                    }
                }
            }

       
        } else if (IsEscape() && OwnerController && OwnerController.OwningPlayer == ELVONEXWorldController.Get().GetLeadingPlayer()) {

            // Casting to ELVONEXInputModeGame relies on every GAME mode deriving from it. An
            // active drag is cancelled before any panel is touched.
            if (Mode == CYEINPUTMODE.GAME && (((ELVONEXInputModeGame)this).CurrentMovedSquad || ((ELVONEXInputModeGame)this).GetDragEntries().Count > 0)) {
                ((ELVONEXInputModeGame)this).CancelDrag();
                UpdateEscape();
            } else if (!ELVONEXGenericMessageBox.GetCurrentMessageBox() && !ELVONEXGenericUILocker.GetCurrentUILocker(false)) {

                if (ELVONEXDialogueUI.Get() && ELVONEXDialogueUI.Get().IsDialoguePanelActive()){
                    // The close button is preferred, then the skip button. When neither is usable,
                    // escape finishes the text being written.
                    if (ELVONEXDialogueUI.Get().CloseButton && ELVONEXDialogueUI.Get().CloseButton.gameObject.activeInHierarchy && ELVONEXDialogueUI.Get().CloseButton.interactable){
                        ELVONEXDialogueUI.Get().CloseButton.onClick.Invoke();
                    } else if (ELVONEXDialogueUI.Get().SkipButton && ELVONEXDialogueUI.Get().SkipButton.gameObject.activeInHierarchy) {
                        ELVONEXDialogueUI.Get().SkipButton.onClick.Invoke();
                    } else {
                        ELVONEXDialogueUI.Get().FinishWriting();
                    }
                    UpdateEscape();
                } else if (ELVONEXStoryMapUI.Get() && ELVONEXStoryMapUI.Get().IsShopPanelActive()) {
                    ELVONEXStoryMapUI.Get().OnCloseShopButtonClick();
                    UpdateEscape();
                } else if (ELVONEXAlmanachUI.Get() && ELVONEXAlmanachUI.Get().IsAlmanachPanelActive()) {
                    ELVONEXAlmanachUI.Get().OnCloseClick();
                    UpdateEscape();
                } else if (ELVONEXIngameUI.Get()) {

                    if (ELVONEXMainSetupPhaseController.Get().IsGameStarted == true) {

                        if (ELVONEXIngameUI.Get().IsGamePanelActive() && !ELVONEXWorldController.Get().FinishedGame) {

                            // While an item is selected for either player, escape does nothing and
                            // the press is not consumed.
                            if (ELVONEXIngameUI.Get().ItemsControllerForPlayer1 && ELVONEXIngameUI.Get().ItemsControllerForPlayer1.CurrentSelectedItem){
                                
                            } else if (ELVONEXIngameUI.Get().ItemsControllerForPlayer2 && ELVONEXIngameUI.Get().ItemsControllerForPlayer2.CurrentSelectedItem){
                                
                            } else if (ELVONEXIngameUI.Get().IsPrepareSplashPanelActive() && ELVONEXIngameUI.Get().PrepareSplashButton && ELVONEXIngameUI.Get().PrepareSplashButton.gameObject.activeInHierarchy) {
                                ELVONEXIngameUI.Get().PrepareSplashButton.onClick.Invoke();
                                UpdateEscape();
                            } else if (ELVONEXIngameUI.Get().ExitButton && ELVONEXIngameUI.Get().ExitButton.activeInHierarchy) {

                                UnityEngine.UI.Button btn = ELVONEXIngameUI.Get().ExitButton.GetComponent<UnityEngine.UI.Button>();
                                if (btn) {
                                    btn.onClick.Invoke();
                                    // Only the Escape key is marked as consumed, so a pad BACK
                                    // press in this frame can still be seen by the next check.
                                    UpdateEscape(false);
                                }

                            } else {
                                ELVONEXIngameUI.Get().OnPauseButtonClick();
                                UpdateEscape(false);
                            }

                        } else if (ELVONEXIngameUI.Get().IsPrepareSplashPanelActive()) {
                            // This branch does not call UpdateEscape, so the same press can still
                            // be read later in this frame.
                            ELVONEXIngameUI.Get().OnPrepareSplashButtonThingyClick();
                        } else if (ELVONEXIngameUI.Get().IsSuccessSplashActive() || ELVONEXIngameUI.Get().IsFailureSplashPanelActive()) {
                            ELVONEXIngameUI.Get().OnCloseSplashButtonClick();
                        } else if (ELVONEXIngameUI.Get().IsPausePanelActive()) {

                            if (ELVONEXIngameUI.Get().PP_PauseOnly && ELVONEXIngameUI.Get().PP_PauseOnly.activeInHierarchy) {
                                ELVONEXIngameUI.Get().ShowOnContinueQuestionBoxWithText("GUI/question_surrender");
                            } else if (ELVONEXIngameUI.Get().PP_PauseAfterGoalWonOnly && ELVONEXIngameUI.Get().PP_PauseAfterGoalWonOnly.activeInHierarchy) {
                                ELVONEXIngameUI.Get().ShowOnContinueQuestionBoxWithText("GUI/question_leave_after_win");
                            }
                            // Continue runs right after any question box is shown, so both happen
                            // on the same press.
                            ELVONEXIngameUI.Get().OnContinue("campaign_map");
                            UpdateEscape();
                        }
                    } else if (!ELVONEXWorldController.Get().FinishedGame && !ELVONEXIngameUI.Get().IsPrepareSplashPanelActive() && !ELVONEXGenericMessageBox.GetCurrentMessageBox()){

                        // ExitButton is dereferenced without a null check here, unlike in the
                        // branch above.
                        if (ELVONEXIngameUI.Get().ExitButton.activeInHierarchy) {

                            UnityEngine.UI.Button btn = ELVONEXIngameUI.Get().ExitButton.GetComponent<UnityEngine.UI.Button>();
                            if (btn) {
                                btn.onClick.Invoke();
                                UpdateEscape(false);
                            }

                        } else {
                            ELVONEXMainSetupPhaseController.Get().OnReadyButtonClick();
                            UpdateEscape(false);
                        }

                    }

                }else if (ELVONEXStoryMapUI.Get()){

                    if (ELVONEXStoryMapUI.Get().IsBattlePanelActive()) {
                        ELVONEXStoryMapUI.Get().OnInStoryMapMenuHide();
                        ELVONEXStoryMapUI.Get().HideBattlePanel();
                        ELVONEXStoryMapUI.Get().SetGamePanelActive(true);
                        UpdateEscape();
                    } else if (ELVONEXStoryMapUI.Get().IsGamePanelActive()) {
                        ELVONEXStoryMapUI.Get().SetPausePanelActive(true);
                        ELVONEXStoryMapUI.Get().OnInStoryMapMenuShow();
                        ELVONEXStoryMapUI.Get().SetGamePanelActive(false);
                        UpdateEscape(false);
                    } else if (ELVONEXStoryMapUI.Get().IsPausePanelActive()){

                        // IsEscape was already true to enter this path and WasEscape has not been
                        // set since, so this check holds and the else path cannot run.
                        if (IsEscape()) {
                            ELVONEXStoryMapUI.Get().OnMainMenu();
                            UpdateEscape();
                        } else {
                            ELVONEXStoryMapUI.Get().OnInStoryMapMenuHide();
                            ELVONEXStoryMapUI.Get().SetPausePanelActive(false);
                            ELVONEXStoryMapUI.Get().SetGamePanelActive(true);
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

    public ELVONEXInputController OwnerController {
        get { return InputController; }
    }

    #endregion  // Getter & Setter

}
