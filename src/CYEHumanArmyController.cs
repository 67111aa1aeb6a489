/*
 * Chooses and swaps the input controller component (mouse and keyboard, gamepad or touch) that
 * drives one human army. Start adds the first controller, taken from the versus-mode control setup
 * or from the platform, and can queue a switch to the pad saved in the game state. Outside versus
 * mode, Update polls on unscaled timers, watches the mouse, touches and the first two joysticks,
 * and replaces the controller when another device is used. Instances share a static
 * LastUpdatePlayer and leave out pads other players hold, so PLAYER1 picks before PLAYER2.
 */
using UnityEngine;
using System.Collections.Generic;

public class CYEHumanArmyController : CYEArmyController {

	[HideInInspector]
	public CYEInputController InputController;

    /// <summary>
    /// Set when the joystick list should be rebuilt on the next input poll; cleared once
    /// AvailableControllers is rebuilt.
    /// </summary>
    private bool DoUpdateJoystickNames;
    private CYEForGamePadObjectsActivator GamePadObjectsActivator;

    /// <summary>
    /// Shared by all instances: the player whose update last chose a controller type. Starting at
    /// PLAYER2 keeps PLAYER2's Update idle until PLAYER1 has made a choice.
    /// </summary>
    private static CYE_PLAYER LastUpdatePlayer = CYE_PLAYER.PLAYER2;

    /// <summary>
    /// Pad index queued in Start from the saved game state, with -1 meaning nothing is queued. It
    /// gets one detection pass and is then reset.
    /// </summary>
    private int SwitchToGamePadOnStart = -1;

    /// <summary>
    /// Seconds between input polls; the timer starts full, so the first frame polls at once.
    /// </summary>
    private float InputUpdateInterval = 0.05f;
    private float InputUpdateTimer = 0.05f;

    /// <summary>
    /// Seconds between joystick list rebuilds; this timer also starts full.
    /// </summary>
    private float PadUpdateInterval = 0.5f;
    private float PadUpdateTimer = 0.5f;

    /// <summary>
    /// Joystick indices with a non-empty name, at most two, minus any pads other players already
    /// hold.
    /// </summary>
    private List<int> AvailableControllers = new List<int>();
    private List<string> Buttons = new List<string>();
    private List<string> Axis = new List<string>();

    /// <summary>
    /// Button and axis name suffixes; Update prefixes them with P1_ or P2_ to build input names for
    /// joystick 1 or 2.
    /// </summary>
    private void Awake() {
        Buttons.Clear();
        Buttons.Add("A");
        Buttons.Add("B");
        Buttons.Add("X");
        Buttons.Add("Y");
        Buttons.Add("LB");
        Buttons.Add("RB");
        Buttons.Add("Back");
        Buttons.Add("Start");
        Buttons.Add("LS");
        Buttons.Add("RS");
        Buttons.Add("Select");
        Buttons.Add("11");
        Buttons.Add("12");
        Buttons.Add("13");
        Buttons.Add("14");
        Buttons.Add("15");
        Buttons.Add("16");
        Buttons.Add("17");
        Buttons.Add("18");
        Buttons.Add("19");

        Axis.Clear();
        Axis.Add("LS X Axis");
        Axis.Add("LS Y Axis");
        Axis.Add("RS X Axis");
        Axis.Add("RS Y Axis");
        Axis.Add("D-Pad X Axis");
        Axis.Add("D-Pad Y Axis");
        Axis.Add("Triggers");
        Axis.Add("LT");
        Axis.Add("RT");
    }

    // Use this for initialization
    void Start () {

        // In local versus mode each side's saved control setup decides the device: PLAYER1 reads
        // the Barbarians setup and PLAYER2 reads the Generia setup. Update returns early in this
        // mode, so these controllers stay.
        if (CYEWorldController.Get() && CYEGameStateController.LocalMultiplayerState == CYEGameStateController.LocalMultiplayerStates.VersusHuman) {

            CYEGameStateController.ControlSetup controlSetup = null;
            if (Player == CYE_PLAYER.PLAYER1) {
                controlSetup = CYEGameStateController.Get().BarbariansControlSetup;
            } else if (Player == CYE_PLAYER.PLAYER2) {
                controlSetup = CYEGameStateController.Get().GeneriaControlSetup;
            }

            if (controlSetup != null) {

                switch (controlSetup._ControlType) {
                    case CYEGameStateController.ControlSetup.ControlType.Mouse:
                    InputController = gameObject.AddComponent<CYEMouseKeyboardInputController>();
                    break;
                case CYEGameStateController.ControlSetup.ControlType.Gamepad:
                    InputController = gameObject.AddComponent<CYEPadController>();
                    (InputController as CYEPadController).SetPadID(controlSetup._InputID);
                    break;
                case CYEGameStateController.ControlSetup.ControlType.Touch:
                    InputController = gameObject.AddComponent<ELVONEXTouchInputController>();
                    break;
                }
            }
        } else {

            // Outside versus mode the platform decides. Consoles give PLAYER1 pad 0 and other
            // players pad 1, and desktops start on mouse and keyboard. Mobile uses a pad only when
            // a joystick is reported and detection is on, and touch otherwise.
            if (!Application.isMobilePlatform) {

                if (Application.isConsolePlatform) {
                    InputController = gameObject.AddComponent<CYEPadController>();
                    (InputController as CYEPadController).SetPadID((Player == CYE_PLAYER.PLAYER1) ? 0 : 1);
                } else {
                    InputController = gameObject.AddComponent<CYEMouseKeyboardInputController>();
                }

                // A pad used earlier is not taken here; its index is queued for the first poll in
                // Update.
                if (CYEGameStateController.Get().WasGamePadOn) {
                    SwitchToGamePadOnStart = CYEGameStateController.Get().LastFirstGamePadID;
                }
            } else {

                string[] names = Input.GetJoystickNames();
                if (names.Length > 0 && (CYEGameStateController.HaveToDetectGamepad() || CYEGameStateController.Get().GameState.DetectGamePads)) {
                    InputController = gameObject.AddComponent<CYEPadController>();
                    (InputController as CYEPadController).SetPadID((Player == CYE_PLAYER.PLAYER1) ? 0 : 1);
                } else {
                    InputController = gameObject.AddComponent<ELVONEXTouchInputController>();
                }
            }
        }

        InputController.Init(Player);

        GamePadObjectsActivator = CYEForGamePadObjectsActivator.Get();
    }
	
	// Update is called once per frame
	void Update () {

        if (CYEWorldController.Get() && CYEGameStateController.LocalMultiplayerState == CYEGameStateController.LocalMultiplayerStates.VersusHuman) {
            return;
        }

        // PLAYER1 always polls, and players other than the first two never do. PLAYER2 polls only
        // while the last controller choice came from PLAYER1, and after its own choice it waits
        // until PLAYER1 chooses again.
        if((Player != CYE_PLAYER.PLAYER1) && (Player != CYE_PLAYER.PLAYER2 || LastUpdatePlayer != CYE_PLAYER.PLAYER1)) {
            return;
        }

        // Unscaled time keeps polling running when Time.timeScale slows or pauses the game.
        InputUpdateTimer += Time.unscaledDeltaTime;
        PadUpdateTimer += Time.unscaledDeltaTime;

        System.Type newControllerType = null;
        // A left click on desktop returns PLAYER1 to mouse and keyboard.
        if (!Application.isConsolePlatform && !Application.isMobilePlatform && Input.GetMouseButtonDown(0) && (Player == CYE_PLAYER.PLAYER1)) {
            newControllerType = typeof(CYEMouseKeyboardInputController);
        }

        // With gamepad detection off, a pad controller or a missing controller falls back to mouse
        // and keyboard.
        if (!CYEGameStateController.HaveToDetectGamepad() && !CYEGameStateController.Get().GameState.DetectGamePads) {
            if (!InputController || InputController.GetType() == typeof(CYEPadController)) {
                newControllerType = typeof(CYEMouseKeyboardInputController);
            }
        }

        string[] names = Input.GetJoystickNames();
        // The joystick list is refreshed every PadUpdateInterval, or at once when a switch is
        // already requested or queued from Start.
        if (PadUpdateTimer >= PadUpdateInterval || newControllerType != null || SwitchToGamePadOnStart >= 0) {
            DoUpdateJoystickNames = true;
            PadUpdateTimer = 0;
        }

        if (InputUpdateTimer >= InputUpdateInterval || newControllerType != null || SwitchToGamePadOnStart >= 0) {

            InputUpdateTimer = 0;

            int selectedPad = 0;
            string prefix = "P1_";
            
            // On mobile any touch switches to touch input unless touch is already active.
            if (Application.isMobilePlatform && Input.touchCount > 0 && CYEGameStateController.LocalMultiplayerState != CYEGameStateController.LocalMultiplayerStates.VersusHuman && InputController.GetType() != typeof(ELVONEXTouchInputController)) {
                newControllerType = typeof(ELVONEXTouchInputController);
            } else if(CYEGameStateController.HaveToDetectGamepad() || CYEGameStateController.Get().GameState.DetectGamePads) {

                // Pads are searched only while this player is not on a pad. Once on a pad, the
                // player stays there until a click, a touch or disabled detection replaces it.
                if (!InputController || InputController.GetType() != typeof(CYEPadController)) {

                    if (DoUpdateJoystickNames) {

                        // Keeps the first two indices with non-empty names. For example, names
                        // {"", "Pad", "Pad"} give indices 1 and 2.
                        AvailableControllers.Clear();
                        for (int i = 0; i < names.Length; i++) {
                            if (names[i].Length > 0) {
                                AvailableControllers.Add(i);
                            }

                            if (AvailableControllers.Count >= 2) {
                                break;
                            }
                        }
                        DoUpdateJoystickNames = false;
                    }


                    bool otherControllerAssigned = false;
                    bool player1Controller = false;

                    // Without a world controller, only the human controllers on this same game
                    // object are checked.
                    List<CYEHumanArmyController> availableHumanControllers = null;
                    if (CYEWorldController.Get()) {
                        availableHumanControllers = CYEWorldController.Get().HumanArmyControllers;
                    } else {
                        CYEHumanArmyController[] localHumanControllers = gameObject.GetComponents<CYEHumanArmyController>();
                        availableHumanControllers = new List<CYEHumanArmyController>();
                        availableHumanControllers.AddRange(localHumanControllers);
                    }

                    if (availableHumanControllers != null) {
                        foreach (CYEHumanArmyController hAC in availableHumanControllers) {
                            if (hAC && hAC.enabled) {
                                if (hAC.InputController) {

                                    if (hAC.Player == CYE_PLAYER.PLAYER1) {
                                        player1Controller = true;
                                    }

                                    // A pad held by another enabled human controller is removed
                                    // from the choices, so this player does not pick it.
                                    if (hAC.InputController.GetType() == typeof(CYEPadController)) {

                                        if (InputController == hAC.InputController) {
                                            otherControllerAssigned = true;
                                        } else {
                                            AvailableControllers.Remove((hAC.InputController as CYEPadController).PadID);
                                        }

                                    }

                                }
                            }
                        }
                    }

                    // PLAYER2 waits while pads are free but no PLAYER1 has a controller yet,
                    // leaving PLAYER1 the first pick; this return also keeps a queued start pad in
                    // place.
                    if ((Player == CYE_PLAYER.PLAYER2) && !player1Controller && AvailableControllers.Count > 0) {
                        return;
                    }

                    // With no joysticks or no free pads, the fallback is touch on mobile and mouse
                    // and keyboard elsewhere. If that type is already active, the existing
                    // component is kept.
                    if (!otherControllerAssigned && (names.Length <= 0 || AvailableControllers.Count <= 0)) {

                        if (Application.isMobilePlatform) {
                            newControllerType = typeof(ELVONEXTouchInputController);
                        } else {
                            newControllerType = typeof(CYEMouseKeyboardInputController);
                        }
                    } else {

                        if (AvailableControllers.Count > 0) {

                            bool changeToPad = false;
                            for (int i = 0; i < AvailableControllers.Count; i++) {

                                // Joystick index 0 reads P1_ inputs and index 1 reads P2_; higher
                                // indices have no input names and are skipped.
                                int joystickNum = AvailableControllers[i] + 1;
                                if (joystickNum >= 3) {
                                    continue;
                                }

                                string currentPrefix = "P" + joystickNum + "_";
                                bool someButtonTaped = false;
                            
                                foreach (string b in Buttons) {
                                    if (Input.GetButton(currentPrefix + b)) {
                                        someButtonTaped = true;
                                        break;
                                    }
                                }

                                bool someAxisMoved = false;

                                foreach (string ax in Axis) {
                                    float val = Input.GetAxis(currentPrefix + ax);
                                    // An axis counts as moved only for magnitudes between 0.15 and
                                    // 0.85, excluding 0.45 to 0.55: 0.3 counts, while 0.1, 0.5 and
                                    // 0.9 do not.
                                    if (Mathf.Abs(val) > 0.15f && Mathf.Abs(val) < 0.85f) {
                                        if (Mathf.Abs(val) < 0.45f || Mathf.Abs(val) > 0.55f) {
                                            someAxisMoved = true;
                                            break;
                                        }
                                    }
                                }

                                // Because && binds before ||, this matches the first pad with a
                                // pressed button or moved axis, or else the queued start pad.
                                // Example: with pad 1 queued and a button held on pad 0, pad 0 is
                                // taken first and the loop goes on; pad 1 then overrides it and
                                // ends the loop.
                                if (!changeToPad && (someButtonTaped || someAxisMoved) || (SwitchToGamePadOnStart >= 0) && (SwitchToGamePadOnStart == AvailableControllers[i])) {

                                    changeToPad = true;
                                    newControllerType = typeof(CYEPadController);
                                    prefix = currentPrefix;
                                    selectedPad = AvailableControllers[i];

                                    // Stops at the first active pad, unless a queued start pad may
                                    // still come later in the list.
                                    if (SwitchToGamePadOnStart < 0 || (SwitchToGamePadOnStart == AvailableControllers[i])) {
                                        break;
                                    }
                                }
                            }
                        }


                    }

                    SwitchToGamePadOnStart = -1;
                }
            }

            if (newControllerType != null) {

                // Recording the player here lets PLAYER2 poll after PLAYER1's choice and idles
                // PLAYER2 again after its own.
                LastUpdatePlayer = Player;

                // Open drags in the items, setup phase and game input modes are cancelled before
                // the old controller is removed.
                if (InputController && InputController.GetType() != newControllerType) {

                    Debug.Log("Current InputController: " + InputController.GetType());
                    (InputController.GetInputMode(CYEINPUTMODE.ITEMS) as CYEInputModeItems).CancelDrag();
                    (InputController.GetInputMode(CYEINPUTMODE.SETUPPHASE) as CYEInputModeSetupPhase).CancelDrag();
                    (InputController.GetInputMode(CYEINPUTMODE.GAME) as CYEInputModeGame).CancelDrag();

                    // Immediate destruction removes the old component now instead of at frame end,
                    // so only the new controller is on the object when it is added and
                    // initialised.
                    DestroyImmediate(InputController);
                    InputController = null;
                }

                if (InputController == null) {
                    InputController = gameObject.AddComponent(newControllerType) as CYEInputController;

                    if (InputController) {

                        if (InputController.GetType() == typeof(CYEPadController)) {
                            (InputController as CYEPadController).PadID = selectedPad;
                            (InputController as CYEPadController).InputPrefix = prefix;
                            // Ini runs only when the selected index lies within the current
                            // joystick names list.
                            if (selectedPad >= 0 && selectedPad < names.Length && names.Length > 0) {
                                (InputController as CYEPadController).Ini(selectedPad);
                            }
                        }

                        Debug.Log("New InputController: " + InputController.GetType());
                        InputController.Init(Player);

                        // The activator is forced to refresh at once after the controller change.
                        if (GamePadObjectsActivator) {
                            GamePadObjectsActivator.DoForceUpdate();
                        }
                    }
                }

                if (InputController != null && Player == CYE_PLAYER.PLAYER1) {

                    // PLAYER1's controller is saved on the game state so the next scene can start
                    // on the same pad.
                    CYEGameStateController.Get().WasGamePadOn = InputController.GetType() == typeof(CYEPadController);
                    if (CYEGameStateController.Get().WasGamePadOn) {
                        CYEGameStateController.Get().LastFirstGamePadID = (InputController as CYEPadController).PadID;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The base class changes the army's player first, and then the input controller is given the
    /// same player.
    /// </summary>
    public override void ChangePlayer(CYE_PLAYER newPlayer) {
        base.ChangePlayer(newPlayer);
        if (InputController) {
            InputController.ChangePlayer(newPlayer);
        }
    }
}
