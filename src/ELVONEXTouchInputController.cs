/*
 * Touch-screen input controller that fills its mode slots with touch versions of the game, setup
 * phase and items modes.
 */
using UnityEngine;

public class ELVONEXTouchInputController : CYEInputController {
    #region Unity Functions

    public ELVONEXTouchInputController() {
    }

    void Start () {
        base.Start();
        // Touches are no longer also reported as mouse input.
        UnityEngine.Input.simulateMouseWithTouches = false;
    }

    #endregion // Unity Functions

    #region Internal

    protected override void CreateInputModes() {
        InputModes[0] = new ELVONEXInputModeGameTouch(CYEINPUTMODE.GAME, this);
		InputModes[1] = new ELVONEXInputModeSetupPhaseTouch(CYEINPUTMODE.SETUPPHASE, this);
        InputModes[2] = new ELVONEXInputModeItemsTouch(CYEINPUTMODE.ITEMS, this);
        InputModes[3] = new CYEInputModeMainManu(CYEINPUTMODE.MAIN_MENU, this);
        // The NONE slot uses the base mode, which only handles escape.
        InputModes[4] = new ELVONEXInputMode(CYEINPUTMODE.NONE, this);

    }

    #endregion // Internal  
}
