/*
 * Turns one gamepad's raw Unity axes and buttons into logical PAD_AXIS and PAD_BUTTON values, then
 * uses them each frame to drive UI clicks, menu shortcuts, selection movement, slider and scroll
 * control, item hotkeys and a virtual on-screen cursor. Ini picks a GamepadType from the connected
 * joystick names, and GetAxis and GetButtonString turn each logical control into an input entry
 * name that is prefixed with InputPrefix; SetPadID sets both the prefix and the layout for one pad
 * index. Update goes through a chain of overlays: loading fade, premium message, UI locker,
 * message box, hint box, dialogue, in-game and story map panels, and main menu. Several of these
 * end the frame early; the rest fall through to navigation. UpdateVirtualCursorPosition moves,
 * clamps, target-snaps and tile-snaps the cursor using the trigger edges that Update computes.
 * Previous axis values, trigger edges, the escape latch and LastInvokedSelectable are kept between
 * or within frames so that presses register once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Per-pad input controller built on CYEInputController. Each instance reads only the Input entries
/// whose names start with its InputPrefix, so instances with prefixes such as P1_ and P2_ can serve
/// two players side by side, each with its own cursor object.
/// </summary>
public class CYEPadController : CYEInputController
{
  //--------------------------------------------------------------------------------------------------------------------
  public enum PAD_AXIS
  {
    /// <summary>
    /// Logical analog inputs: two sticks, the D-pad axes, the two triggers and a combined triggers
    /// axis. GetAxis maps each one to a device-specific entry, and on some layouts it derives a
    /// value from buttons or from a differently named axis.
    /// </summary>
    LS_X_AXIS, LS_Y_AXIS,
    RS_X_AXIS, RS_Y_AXIS,
    D_X_AXIS, D_Y_AXIS,
    LT, RT, TRIGGERS
  }
  // 9
  //--------------------------------------------------------------------------------------------------------------------//--------------------------------------------------------------------------------------------------------------------
  public enum PAD_BUTTON
  {
    /// <summary>
    /// Logical buttons: the named face, shoulder, stick and menu buttons, then the numbered B0 to
    /// B19. Every layout in GetButtonString leaves B0 to B10 unmapped, so for those GetButton,
    /// GetButtonDown and GetButtonUp return false without querying Input.
    /// </summary>
    A, B, X, Y,
    LB, RB,
    BACK, START,
    LS, RS,
    SELECT,
    B0, B1, B2, B3, B4, B5, B6, B7, B8, B9, B10, B11, B12, B13, B14, B15, B16, B17, B18, B19
  }
  // 20+11 = 31
  //--------------------------------------------------------------------------------------------------------------------
  private CYEItemsController MyItemsController;
  //--------------------------------------------------------------------------------------------------------------------//--------------------------------------------------------------------------------------------------------------------
  private GameObject LastMainMenuPanel = null;
  //--------------------------------------------------------------------------------------------------------------------//--------------------------------------------------------------------------------------------------------------------
  private Selectable LastInvokedSelectable = null;
  //--------------------------------------------------------------------------------------------------------------------//--------------------------------------------------------------------------------------------------------------------
  private Vector2 VirtualCursorPosition = new Vector2(-666f, -666f);
  //--------------------------------------------------------------------------------------------------------------------//--------------------------------------------------------------------------------------------------------------------
  private Vector2 CursorOffset = Vector2.zero;
  //--------------------------------------------------------------------------------------------------------------------//--------------------------------------------------------------------------------------------------------------------
  private Vector2 LastCursorOffset = Vector2.zero;
  //--------------------------------------------------------------------------------------------------------------------//--------------------------------------------------------------------------------------------------------------------
  private bool WasFirstDefultSelection = false;
  //--------------------------------------------------------------------------------------------------------------------//--------------------------------------------------------------------------------------------------------------------
  private float TimeOfMove = 0f;
  //--------------------------------------------------------------------------------------------------------------------//--------------------------------------------------------------------------------------------------------------------
  private float PrevMagnitude = 0f;
  //--------------------------------------------------------------------------------------------------------------------//--------------------------------------------------------------------------------------------------------------------
  private float PrevDPadXAxis = 0f;
  //--------------------------------------------------------------------------------------------------------------------//--------------------------------------------------------------------------------------------------------------------
  private float PrevDPadYAxis = 0f;
  //--------------------------------------------------------------------------------------------------------------------//--------------------------------------------------------------------------------------------------------------------
  private float PrevLSPadXAxis = 0f;
  //--------------------------------------------------------------------------------------------------------------------//--------------------------------------------------------------------------------------------------------------------
  private float PrevLSPadYAxis = 0f;
  //--------------------------------------------------------------------------------------------------------------------//--------------------------------------------------------------------------------------------------------------------
  private float MoveByInputTickTime = 0f;
  //--------------------------------------------------------------------------------------------------------------------//--------------------------------------------------------------------------------------------------------------------
  [HideInInspector]
  public bool IsDPadUp = false;
  //--------------------------------------------------------------------------------------------------------------------//--------------------------------------------------------------------------------------------------------------------
  [HideInInspector]
  public bool IsDPadDown = false;
  //--------------------------------------------------------------------------------------------------------------------//--------------------------------------------------------------------------------------------------------------------
  private bool DoRepeatButton = false;
  //--------------------------------------------------------------------------------------------------------------------//--------------------------------------------------------------------------------------------------------------------
  private float RepeatButtonHoldTimer = 0f;
  //--------------------------------------------------------------------------------------------------------------------//--------------------------------------------------------------------------------------------------------------------
  private float RepeatButtonHoldTime = 0.15f;
  //--------------------------------------------------------------------------------------------------------------------//--------------------------------------------------------------------------------------------------------------------
  private bool WasDownAxisLT = false;
  //--------------------------------------------------------------------------------------------------------------------//--------------------------------------------------------------------------------------------------------------------
  private bool WasDownAxisRT = false;
  //--------------------------------------------------------------------------------------------------------------------//--------------------------------------------------------------------------------------------------------------------
  [HideInInspector]
  public bool IsLTPressed = false;
  //--------------------------------------------------------------------------------------------------------------------//--------------------------------------------------------------------------------------------------------------------
  [HideInInspector]
  public bool IsRTPressed = false;
  //--------------------------------------------------------------------------------------------------------------------
  public int PadID = 0;
  //--------------------------------------------------------------------------------------------------------------------
  public string InputPrefix = "P1_";
  //--------------------------------------------------------------------------------------------------------------------
  public GameObject PadCursor = null;
  //--------------------------------------------------------------------------------------------------------------------//--------------------------------------------------------------------------------------------------------------------
  public Animator PadCursorAnimator = null;
  //--------------------------------------------------------------------------------------------------------------------
  [HideInInspector]
  public Vector2 SnappedCursorPosition = Vector2.zero;
  //--------------------------------------------------------------------------------------------------------------------
  [HideInInspector]
  public bool WasFirstPadMove = false;
  //--------------------------------------------------------------------------------------------------------------------//--------------------------------------------------------------------------------------------------------------------
  private bool IsFirstUpdate = true;
  //--------------------------------------------------------------------------------------------------------------------//--------------------------------------------------------------------------------------------------------------------
  private bool WasFirstCursorActivate = false;
  //--------------------------------------------------------------------------------------------------------------------//--------------------------------------------------------------------------------------------------------------------
  private bool WasLTOnMacIni = false;
  //--------------------------------------------------------------------------------------------------------------------//--------------------------------------------------------------------------------------------------------------------
  private bool WasRTOnMacIni = false;
  //--------------------------------------------------------------------------------------------------------------------
  public enum EGamepadType
  {
    /// <summary>
    /// Device families that Ini recognises from the joystick name. GENERIC is both the field
    /// default and the result for a name that contains both generic and joystick.
    /// </summary>
    GENERIC = 0,
    XBOX360 = 1,
    AMAZON_TV = 2,
    NVIDIA_SHIELD = 3,
    OTHER = 4
  }
  /// <summary>
  /// Written by Ini and read by GetAxis and GetButtonString on every call. When Ini finds no named
  /// pad at the requested index, it leaves this value as it was.
  /// </summary>
  public EGamepadType GamepadType = EGamepadType.GENERIC;
  //--------------------------------------------------------------------------------------------------------------------
  //--------------------------------------------------------------------------------------------------------------------//------------------------------------------------------------------------------------------------------------------------
  private void Start()
  {
    //--------------------------------------
    CYEInputModeGame InputModeGame = GetInputMode(CYEINPUTMODE.GAME) as CYEInputModeGame;
    // Places the cursor on the last squad position saved by the game input mode, converted from
    // world to screen space. An x value of -666 in the saved slot means no position is stored, and
    // the default stays in place.
    if (InputModeGame != null)
    {
      // Each player is checked against its own slot: PLAYER2 against the P2 position, and every
      // other player value against the P1 position.
      if ((Player == CYE_PLAYER.PLAYER2 && InputModeGame.MyLastP2SquadPosition.x != -666f) ||
          (Player != CYE_PLAYER.PLAYER2 && InputModeGame.MyLastP1SquadPosition.x != -666f))
      {
        //--------------------------------------
        Vector3 PosToUseOnScreen = Camera.main.WorldToScreenPoint(InputModeGame.MyLastP1SquadPosition);
        if (Player == CYE_PLAYER.PLAYER2)
        {
          PosToUseOnScreen = Camera.main.WorldToScreenPoint(InputModeGame.MyLastP2SquadPosition);
        }
        VirtualCursorPosition.x = PosToUseOnScreen.x;
        VirtualCursorPosition.y = PosToUseOnScreen.y;
        if (CYEMainConfig.Get().DebugSettings.DebugGamePadInputs)
          Debug.LogError(VirtualCursorPosition.x);
        //--------------------------------------
      }
    }
    // When VirtualCursorPosition still holds its initial (-666, -666), the cursor is centred, for
    // example at (960, 540) on a 1920 by 1080 screen. If a story map controller exists but is not
    // yet initialized, the -666 values stay.
    if (VirtualCursorPosition.x == -666f)
    {
      if (CYEWorldController.Get() == null ||
          CYEWorldController.Get().StoryMapController == null ||
          CYEWorldController.Get().StoryMapController.IsInitialized())
      {
        VirtualCursorPosition = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
      }
    }
    // The snapped position starts equal to the virtual one, so both agree before the first tile
    // snap. base.Start runs only after both are set.
    SnappedCursorPosition = VirtualCursorPosition;
    base.Start();
    //--------------------------------------
    if (CYEForGamePadObjectsActivator.Get())
    {
      // The activator is asked to update when this controller starts, and OnDestroy asks again, so
      // it re-evaluates both when a pad controller appears and when one is destroyed.
      CYEForGamePadObjectsActivator.Get().DoForceUpdate();
    }
  }
  //--------------------------------------------------------------------------------------------------------------------
  private void OnDestroy()
  {
    if (CYEForGamePadObjectsActivator.Get())
    {
      CYEForGamePadObjectsActivator.Get().DoForceUpdate();
    }
  }
  //--------------------------------------------------------------------------------------------------------------------//------------------------------------------------------------------------------------------------------------------------
  public void SetPadID(int id)
  {
    // Pad 0 gets the prefix P1_, pad 1 gets P2_, and so on. Every axis and button name read from
    // Input is this prefix plus a suffix from the mapping methods, so the input manager entries
    // must follow the same pattern. Ini then chooses the device layout for the same index.
    PadID = id;
    InputPrefix = "P" + (id + 1) + "_";
    Ini(id);
  }
  //--------------------------------------------------------------------------------------------------------------------//------------------------------------------------------------------------------------------------------------------------
  //--------------------------------------------------------------------------------------------------------------------//------------------------------------------------------------------------------------------------------------------------
  public void Ini(int joystickID)
  {
    // Collects the non-empty joystick names in connection order and skips empty entries, so
    // joystickID indexes this compacted list and not Unity's raw array. For example, with raw
    // names ["", "PadA", "PadB"], joystickID 0 refers to PadA.
    List<string> AllGamePads = new List<string>();
    for (int i = 0; i < Input.GetJoystickNames().Length; i++)
    {
      if (Input.GetJoystickNames()[i].Length > 0)
      {
        AllGamePads.Add(Input.GetJoystickNames()[i]);
      }
      // Collection stops after two named pads, so a joystickID of 2 or more never matches and
      // GamepadType keeps its previous value.
      if (AllGamePads.Count >= 2)
      {
        break;
      }
    }
    if (joystickID >= 0 && joystickID < AllGamePads.Count)
    {
      Debug.Log(AllGamePads[joystickID]);
      // The name is lower-cased, so matching ignores case. The tests run in order and the first
      // matching substring wins. The AMAZON_TV match applies only on Android mobile builds, and a
      // name that matches none of the tests becomes OTHER.
      if (Application.platform == RuntimePlatform.Android &&
          Application.isMobilePlatform &&
          AllGamePads[joystickID].ToLower().Contains("amazon"))
      {
        GamepadType = EGamepadType.AMAZON_TV;
      }
      else if (AllGamePads[joystickID].ToLower().Contains("xbox") || AllGamePads[joystickID].ToLower().Contains("x-box"))
      {
        GamepadType = EGamepadType.XBOX360;
      }
      else if (AllGamePads[joystickID].ToLower().Contains("nvidia") || AllGamePads[joystickID].ToLower().Contains("shield"))
      {
        GamepadType = EGamepadType.NVIDIA_SHIELD;
      }
      else if (AllGamePads[joystickID].ToLower().Contains("generic") && AllGamePads[joystickID].ToLower().Contains("joystick"))
      {
        GamepadType = EGamepadType.GENERIC;
      }
      else
      {
        GamepadType = EGamepadType.OTHER;
      }
    }
  }
  //--------------------------------------------------------------------------------------------------------------------
  //--------------------------------------------------------------------------------------------------------------------//------------------------------------------------------------------------------------------------------------------------
  public void SetVirtualCursorPosition(Vector3 newPos)
  {
    // Sets the virtual and snapped positions together and bypasses stick movement and tile
    // snapping. Assigning the Vector3 to Vector2 fields drops z.
    SnappedCursorPosition = VirtualCursorPosition = newPos;
  }
  //------------------------------------------------------------------------------------------------------------------------
  private void OnEnable()
  {
    // On the first enable, the cursor object is looked up from whichever UI singleton exists.
    // Update also calls OnEnable while IsFirstUpdate is true, so the lookup is retried on each
    // frame until one Update pass completes.
    if (IsFirstUpdate)
    {
      UpdatePadCursor();
    }
    // The cursor is shown on enable only when there is no story map controller. On the story map,
    // UpdateVirtualCursorPosition activates it after the first pad move. SnappedCursorPosition
    // takes the cursor object's current position so the two start aligned.
    if (PadCursor != null && CYEWorldController.Get())
    {
      if (!PadCursor.GetActive() && CYEWorldController.Get().StoryMapController == null)
      {
        PadCursor.SetActive(true);
      }
      //------------
      SnappedCursorPosition = PadCursor.transform.position;
    }
  }
  //------------------------------------------------------------------------------------------------------------------------//--------------------------------------------------------------------------------------------------------------------
  private void OnDisable()
  {
    // Turns the EventSystem's own navigation events back on, because Update may switch them off
    // during the setup phase, and hides the pad cursor while this controller is disabled.
    if (EventSystem.current)
    {
      EventSystem.current.sendNavigationEvents = true;
    }
    //-----------------
    if (PadCursor && PadCursor.GetActive())
    {
      PadCursor.SetActive(false);
    }
  }
  //------------------------------------------------------------------------------------------------------------------------
  private void UpdatePadCursor()
  {
    // Chooses the cursor object by context: the story map UI's single cursor, the in-game UI's
    // cursor for this player when a world exists, or otherwise the main menu cursor. If none of
    // these singletons exists, PadCursor keeps its previous value.
    if (CYEWorldController.Get())
    {
      if (CYEWorldController.IsStoryMap)
      {
        PadCursor = CYEStoryMapUI.Get().PadCursor;
      }
      else
      {
        if (Player == CYE_PLAYER.PLAYER2)
        {
          PadCursor = CYEIngameUI.Get().P2PadCursor;
        }
        else
        {
          PadCursor = CYEIngameUI.Get().P1PadCursor;
        }
      }
    }
    else if (CYEMainMenuUI.Get())
    {
      PadCursor = CYEMainMenuUI.Get().PadCursor;
    }
    // The animator is cached here. Update uses it only when it is non-null, to set the Click
    // trigger and the Hold flag.
    if (PadCursor)
    {
      PadCursorAnimator = PadCursor.GetComponent<Animator>();
    }
  }
  //--------------------------------------------------------------------------------------------------------------------//------------------------------------------------------------------------------------------------------------------------
  //--------------------------------------------------------------------------------------------------------------------//------------------------------------------------------------------------------------------------------------------------
  public float GetAxis(PAD_AXIS axis)
  {
    // Resolves the logical axis to an entry suffix for the current device and platform, then
    // returns Input.GetAxis(InputPrefix + suffix) multiplied by MultCoef. Branches that build the
    // value from buttons or rescale it return directly and skip that final read.
    string AxisToUse = string.Empty;
    float MultCoef = 1f;
    // This layout reads shifted entries: RS_X_AXIS reads Triggers, RS_Y_AXIS reads RS X Axis,
    // D_X_AXIS reads RS Y Axis, and D_Y_AXIS reads D-Pad X Axis with its sign flipped. A raw 0.8
    // on that last entry returns -0.8.
    if (GamepadType == EGamepadType.AMAZON_TV)
    {
      switch (axis)
      {
        case PAD_AXIS.LS_X_AXIS: { AxisToUse = "LS X Axis"; } break;
        case PAD_AXIS.LS_Y_AXIS: { AxisToUse = "LS Y Axis"; } break;
        case PAD_AXIS.RS_X_AXIS: { AxisToUse = "Triggers"; } break;
        case PAD_AXIS.RS_Y_AXIS: { AxisToUse = "RS X Axis"; } break;
        case PAD_AXIS.D_X_AXIS: { AxisToUse = "RS Y Axis"; } break;
        case PAD_AXIS.D_Y_AXIS: { AxisToUse = "D-Pad X Axis"; MultCoef = -1f; } break;
        case PAD_AXIS.LT: { AxisToUse = "LT"; } break;
        case PAD_AXIS.RT: { AxisToUse = "RT"; } break;
        case PAD_AXIS.TRIGGERS: { AxisToUse = "Triggers"; } break;
      }
    }
    else if (GamepadType == EGamepadType.XBOX360)
    {
      // On macOS this layout builds the triggers from other axes and the D-pad from buttons, and
      // returns those values directly instead of using MultCoef.
      if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer)
      {
        switch (axis)
        {
          case PAD_AXIS.LS_X_AXIS: { AxisToUse = "LS X Axis"; } break;
          case PAD_AXIS.LS_Y_AXIS: { AxisToUse = "LS Y Axis"; } break;
          case PAD_AXIS.RS_X_AXIS: { AxisToUse = "Triggers"; } break;
          case PAD_AXIS.RS_Y_AXIS: { AxisToUse = "RS X Axis"; } break;
          case PAD_AXIS.LT:
            {
              // LT is read from the RS Y Axis entry and rescaled from -1..1 to 0..1: raw -1 gives
              // 0, raw 0 gives 0.5 and raw 1 gives 1. Until a raw value other than 0 or 0.5 has
              // been seen, WasLTOnMacIni is false and the method returns 0, so a resting 0 reads
              // as released. After that, a raw 0 returns 0.5.
              float RSYAxis = Input.GetAxis(InputPrefix + "RS Y Axis");
              if (RSYAxis == 0f || RSYAxis == 0.5f)
              {
                if (!WasLTOnMacIni)
                {
                  return 0f;
                }
              }
              WasLTOnMacIni = true;
              RSYAxis = (RSYAxis + 1f) * 0.5f;
              return RSYAxis;
            }
          case PAD_AXIS.RT:
            {
              // RT follows the same rescaling and first-use rule as LT, but reads the D-Pad X Axis
              // entry and uses its own flag, WasRTOnMacIni.
              float DPXAxis = Input.GetAxis(InputPrefix + "D-Pad X Axis");
              if (DPXAxis == 0f || DPXAxis == 0.5f)
              {
                if (!WasRTOnMacIni)
                {
                  return 0f;
                }
              }
              WasRTOnMacIni = true;
              DPXAxis = (DPXAxis + 1f) * 0.5f;
              return DPXAxis;
            }
          case PAD_AXIS.D_X_AXIS:
            {
              // The D-pad X value comes from two button entries: Start alone gives -1, LS alone
              // gives +1, and both or neither give 0.
              bool IsStart = Input.GetButton(InputPrefix + "Start");
              bool IsLS = Input.GetButton(InputPrefix + "LS");
              if (IsStart && IsLS)
              {
                return 0f;
              }
              if (IsStart)
                return -1f;
              if (IsLS)
                return 1f;
              return 0f;
            }
          case PAD_AXIS.D_Y_AXIS:
            {
              // The D-pad Y value comes from RB alone (+1) or Back alone (-1). Both together or
              // neither give 0.
              bool IsRB = Input.GetButton(InputPrefix + "RB");
              bool IsBack = Input.GetButton(InputPrefix + "Back");
              if (IsRB && IsBack)
              {
                return 0f;
              }
              if (IsRB)
                return 1f;
              if (IsBack)
                return -1f;
              return 0f;
            }
          // This layout provides no combined triggers axis, so it reports 0.
          case PAD_AXIS.TRIGGERS: { return 0f; }
        }
      }
      else if (Application.platform == RuntimePlatform.Android)
      {
        // Android reads numbered axes. D_Y_AXIS is negated, so a raw 1 on entry 5 returns -1. LT
        // and RT keep their named entries.
        switch (axis)
        {
          case PAD_AXIS.LS_X_AXIS: { AxisToUse = "0 Axis"; } break;
          case PAD_AXIS.LS_Y_AXIS: { AxisToUse = "1 Axis"; } break;
          case PAD_AXIS.RS_X_AXIS: { AxisToUse = "2 Axis"; } break;
          case PAD_AXIS.RS_Y_AXIS: { AxisToUse = "3 Axis"; } break;
          case PAD_AXIS.D_X_AXIS: { AxisToUse = "4 Axis"; } break;
          case PAD_AXIS.D_Y_AXIS: { AxisToUse = "5 Axis"; MultCoef = -1f; } break;
          case PAD_AXIS.LT: { AxisToUse = "LT"; } break;
          case PAD_AXIS.RT: { AxisToUse = "RT"; } break;
          case PAD_AXIS.TRIGGERS: { AxisToUse = "6 Axis"; } break;
        }
      }
      else
      {
        // Every other platform maps each logical axis to the entry of the same name, with no sign
        // change.
        switch (axis)
        {
          case PAD_AXIS.LS_X_AXIS: { AxisToUse = "LS X Axis"; } break;
          case PAD_AXIS.LS_Y_AXIS: { AxisToUse = "LS Y Axis"; } break;
          case PAD_AXIS.RS_X_AXIS: { AxisToUse = "RS X Axis"; } break;
          case PAD_AXIS.RS_Y_AXIS: { AxisToUse = "RS Y Axis"; } break;
          case PAD_AXIS.D_X_AXIS: { AxisToUse = "D-Pad X Axis"; } break;
          case PAD_AXIS.D_Y_AXIS: { AxisToUse = "D-Pad Y Axis"; } break;
          case PAD_AXIS.LT: { AxisToUse = "LT"; } break;
          case PAD_AXIS.RT: { AxisToUse = "RT"; } break;
          case PAD_AXIS.TRIGGERS: { AxisToUse = "Triggers"; } break;
        }
      }
    }
    else if (GamepadType == EGamepadType.GENERIC)
    {
      // This layout maps RS_X_AXIS to the Triggers entry and reads the combined TRIGGERS from RS X
      // Axis.
      switch (axis)
      {
        case PAD_AXIS.LS_X_AXIS: { AxisToUse = "LS X Axis"; } break;
        case PAD_AXIS.LS_Y_AXIS: { AxisToUse = "LS Y Axis"; } break;
        case PAD_AXIS.RS_X_AXIS: { AxisToUse = "Triggers"; } break;
        case PAD_AXIS.RS_Y_AXIS: { AxisToUse = "RS Y Axis"; } break;
        case PAD_AXIS.D_X_AXIS: { AxisToUse = "D-Pad X Axis"; } break;
        case PAD_AXIS.D_Y_AXIS: { AxisToUse = "D-Pad Y Axis"; } break;
        // On this layout the triggers are digital: LT is 1 while the LB entry is held and 0
        // otherwise, and RT works the same way with RB. Neither returns a partial value.
        case PAD_AXIS.LT:
          {
            bool IsLB = Input.GetButton(InputPrefix + "LB");
            if (IsLB)
            {
              return 1f;
            }
            return 0f;
          }
        case PAD_AXIS.RT:
          {
            bool IsRB = Input.GetButton(InputPrefix + "RB");
            if (IsRB)
            {
              return 1f;
            }
            return 0f;
          }
        case PAD_AXIS.TRIGGERS: { AxisToUse = "RS X Axis"; } break;
      }
    }
    else if (GamepadType == EGamepadType.NVIDIA_SHIELD)
    {
      // Numbered axes 0 to 8, in PAD_AXIS order. D_Y_AXIS is negated the same way as on the
      // Android branch above.
      switch (axis)
      {
        case PAD_AXIS.LS_X_AXIS: { AxisToUse = "0 Axis"; } break;
        case PAD_AXIS.LS_Y_AXIS: { AxisToUse = "1 Axis"; } break;
        case PAD_AXIS.RS_X_AXIS: { AxisToUse = "2 Axis"; } break;
        case PAD_AXIS.RS_Y_AXIS: { AxisToUse = "3 Axis"; } break;
        case PAD_AXIS.D_X_AXIS: { AxisToUse = "4 Axis"; } break;
        case PAD_AXIS.D_Y_AXIS: { AxisToUse = "5 Axis"; MultCoef = -1f; } break;
        case PAD_AXIS.LT: { AxisToUse = "6 Axis"; } break;
        case PAD_AXIS.RT: { AxisToUse = "7 Axis"; } break;
        case PAD_AXIS.TRIGGERS: { AxisToUse = "8 Axis"; } break;
      }
    }
    else if (GamepadType == EGamepadType.OTHER)
    {
      // Shifted entries: the triggers read the LS and RS entries, and TRIGGERS reads D-Pad Y Axis.
      switch (axis)
      {
        case PAD_AXIS.LS_X_AXIS: { AxisToUse = "LS X Axis"; } break;
        case PAD_AXIS.LS_Y_AXIS: { AxisToUse = "LS Y Axis"; } break;
        case PAD_AXIS.RS_X_AXIS: { AxisToUse = "Triggers"; } break;
        case PAD_AXIS.RS_Y_AXIS: { AxisToUse = "RS X Axis"; } break;
        case PAD_AXIS.D_X_AXIS: { AxisToUse = "RS Y Axis"; } break;
        case PAD_AXIS.D_Y_AXIS: { AxisToUse = "D-Pad X Axis"; } break;
        case PAD_AXIS.LT: { AxisToUse = "LS"; } break;
        case PAD_AXIS.RT: { AxisToUse = "RS"; } break;
        case PAD_AXIS.TRIGGERS: { AxisToUse = "D-Pad Y Axis"; } break;
      }
    }
    //--------------
    if (AxisToUse.Length <= 0)
    {
      if (CYEMainConfig.Get().DebugSettings.DebugGamePadInputs)
        Debug.LogError(axis);
      return 0f;
    }
    return Input.GetAxis(InputPrefix + AxisToUse) * MultCoef;
  }
  //--------------------------------------------------------------------------------------------------------------------
  public string GetButtonString(PAD_BUTTON button)
  {
    // Returns the Input entry suffix for this device and platform, or an empty string when the
    // layout has no entry for the button. It does not read Input itself; callers add InputPrefix.
    string ButtonToUse = string.Empty;
    if (GamepadType == EGamepadType.AMAZON_TV)
    {
      switch (button)
      {
        // Numbered entries. START and SELECT both map to 7, so one physical press reports both
        // logical buttons.
        case PAD_BUTTON.A: { ButtonToUse = "0"; } break;
        case PAD_BUTTON.B: { ButtonToUse = "1"; } break;
        case PAD_BUTTON.X: { ButtonToUse = "2"; } break;
        case PAD_BUTTON.Y: { ButtonToUse = "3"; } break;
        case PAD_BUTTON.LB: { ButtonToUse = "4"; } break;
        case PAD_BUTTON.RB: { ButtonToUse = "5"; } break;
        case PAD_BUTTON.BACK: { ButtonToUse = "6"; } break;
        case PAD_BUTTON.START: { ButtonToUse = "7"; } break;
        case PAD_BUTTON.LS: { ButtonToUse = "8"; } break;
        case PAD_BUTTON.RS: { ButtonToUse = "9"; } break;
        case PAD_BUTTON.SELECT: { ButtonToUse = "7"; } break;
        case PAD_BUTTON.B11: { ButtonToUse = "11"; } break;
        case PAD_BUTTON.B12: { ButtonToUse = "12"; } break;
        case PAD_BUTTON.B13: { ButtonToUse = "13"; } break;
        case PAD_BUTTON.B14: { ButtonToUse = "14"; } break;
        case PAD_BUTTON.B15: { ButtonToUse = "15"; } break;
        case PAD_BUTTON.B16: { ButtonToUse = "16"; } break;
        case PAD_BUTTON.B17: { ButtonToUse = "17"; } break;
        case PAD_BUTTON.B18: { ButtonToUse = "18"; } break;
        case PAD_BUTTON.B19: { ButtonToUse = "19"; } break;
      }
    }
    else if (GamepadType == EGamepadType.XBOX360)
    {
      if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer)
      {
        switch (button)
        {
          // On macOS the face buttons use entries 16 to 19, the shoulder buttons 13 and 14, and
          // the sticks 11 and 12. These are the same suffixes that B11 to B19 use, so for example
          // A and B16 read the same entry. BACK and SELECT share the Select entry, and START reads
          // the RS entry.
          case PAD_BUTTON.A: { ButtonToUse = "16"; } break;
          case PAD_BUTTON.B: { ButtonToUse = "17"; } break;
          case PAD_BUTTON.X: { ButtonToUse = "18"; } break;
          case PAD_BUTTON.Y: { ButtonToUse = "19"; } break;
          case PAD_BUTTON.LB: { ButtonToUse = "13"; } break;
          case PAD_BUTTON.RB: { ButtonToUse = "14"; } break;
          case PAD_BUTTON.BACK: { ButtonToUse = "Select"; } break;
          case PAD_BUTTON.START: { ButtonToUse = "RS"; } break;
          case PAD_BUTTON.LS: { ButtonToUse = "11"; } break;
          case PAD_BUTTON.RS: { ButtonToUse = "12"; } break;
          case PAD_BUTTON.SELECT: { ButtonToUse = "Select"; } break;
          case PAD_BUTTON.B11: { ButtonToUse = "11"; } break;
          case PAD_BUTTON.B12: { ButtonToUse = "12"; } break;
          case PAD_BUTTON.B13: { ButtonToUse = "13"; } break;
          case PAD_BUTTON.B14: { ButtonToUse = "14"; } break;
          case PAD_BUTTON.B15: { ButtonToUse = "15"; } break;
          case PAD_BUTTON.B16: { ButtonToUse = "16"; } break;
          case PAD_BUTTON.B17: { ButtonToUse = "17"; } break;
          case PAD_BUTTON.B18: { ButtonToUse = "18"; } break;
          case PAD_BUTTON.B19: { ButtonToUse = "19"; } break;
        }
      }
      else
      {
        switch (button)
        {
          case PAD_BUTTON.A: { ButtonToUse = "A"; } break;
          case PAD_BUTTON.B: { ButtonToUse = "B"; } break;
          case PAD_BUTTON.X: { ButtonToUse = "X"; } break;
          case PAD_BUTTON.Y: { ButtonToUse = "Y"; } break;
          case PAD_BUTTON.LB: { ButtonToUse = "LB"; } break;
          case PAD_BUTTON.RB: { ButtonToUse = "RB"; } break;
          case PAD_BUTTON.BACK: { ButtonToUse = "Back"; } break;
          // On Android, START uses entry 10 instead of the named Start entry.
          case PAD_BUTTON.START:
            {
              if (Application.platform == RuntimePlatform.Android)
              {
                ButtonToUse = "10";
              }
              else
              {
                ButtonToUse = "Start";
              }
            }
            break;
          case PAD_BUTTON.LS: { ButtonToUse = "LS"; } break;
          case PAD_BUTTON.RS: { ButtonToUse = "RS"; } break;
          // On Android, SELECT uses entry 7 instead of the named Select entry.
          case PAD_BUTTON.SELECT:
            {
              if (Application.platform == RuntimePlatform.Android)
              {
                ButtonToUse = "7";
              }
              else
              {
                ButtonToUse = "Select";
              }
            }
            break;
          case PAD_BUTTON.B11: { ButtonToUse = "11"; } break;
          case PAD_BUTTON.B12: { ButtonToUse = "12"; } break;
          case PAD_BUTTON.B13: { ButtonToUse = "13"; } break;
          case PAD_BUTTON.B14: { ButtonToUse = "14"; } break;
          case PAD_BUTTON.B15: { ButtonToUse = "15"; } break;
          case PAD_BUTTON.B16: { ButtonToUse = "16"; } break;
          case PAD_BUTTON.B17: { ButtonToUse = "17"; } break;
          case PAD_BUTTON.B18: { ButtonToUse = "18"; } break;
          case PAD_BUTTON.B19: { ButtonToUse = "19"; } break;
        }
      }
    }
    else if (GamepadType == EGamepadType.NVIDIA_SHIELD)
    {
      // Numbered entries. BACK and B11 share entry 11, and SELECT uses 6.
      switch (button)
      {
        case PAD_BUTTON.A: { ButtonToUse = "0"; } break;
        case PAD_BUTTON.B: { ButtonToUse = "1"; } break;
        case PAD_BUTTON.X: { ButtonToUse = "2"; } break;
        case PAD_BUTTON.Y: { ButtonToUse = "3"; } break;
        case PAD_BUTTON.LB: { ButtonToUse = "4"; } break;
        case PAD_BUTTON.RB: { ButtonToUse = "5"; } break;
        case PAD_BUTTON.BACK: { ButtonToUse = "11"; } break;
        case PAD_BUTTON.START: { ButtonToUse = "10"; } break;
        case PAD_BUTTON.LS: { ButtonToUse = "8"; } break;
        case PAD_BUTTON.RS: { ButtonToUse = "9"; } break;
        case PAD_BUTTON.SELECT: { ButtonToUse = "6"; } break;
        case PAD_BUTTON.B11: { ButtonToUse = "11"; } break;
        case PAD_BUTTON.B12: { ButtonToUse = "12"; } break;
        case PAD_BUTTON.B13: { ButtonToUse = "13"; } break;
        case PAD_BUTTON.B14: { ButtonToUse = "14"; } break;
        case PAD_BUTTON.B15: { ButtonToUse = "15"; } break;
        case PAD_BUTTON.B16: { ButtonToUse = "16"; } break;
        case PAD_BUTTON.B17: { ButtonToUse = "17"; } break;
        case PAD_BUTTON.B18: { ButtonToUse = "18"; } break;
        case PAD_BUTTON.B19: { ButtonToUse = "19"; } break;
      }
    }
    else if (GamepadType == EGamepadType.GENERIC)
    {
      // Face buttons are numbered in a different order (A 2, B 1, X 3, Y 0). SELECT and B11 read
      // the LT and RT entries, so on this layout those trigger entries act as buttons.
      switch (button)
      {
        case PAD_BUTTON.A: { ButtonToUse = "2"; } break;
        case PAD_BUTTON.B: { ButtonToUse = "1"; } break;
        case PAD_BUTTON.X: { ButtonToUse = "3"; } break;
        case PAD_BUTTON.Y: { ButtonToUse = "0"; } break;
        case PAD_BUTTON.LB: { ButtonToUse = "6"; } break;
        case PAD_BUTTON.RB: { ButtonToUse = "7"; } break;
        case PAD_BUTTON.BACK: { ButtonToUse = "8"; } break;
        case PAD_BUTTON.START: { ButtonToUse = "9"; } break;
        case PAD_BUTTON.LS: { ButtonToUse = "10"; } break;
        case PAD_BUTTON.RS: { ButtonToUse = "11"; } break;
        case PAD_BUTTON.SELECT: { ButtonToUse = "LT"; } break;
        case PAD_BUTTON.B11: { ButtonToUse = "RT"; } break;
        case PAD_BUTTON.B12: { ButtonToUse = "12"; } break;
        case PAD_BUTTON.B13: { ButtonToUse = "13"; } break;
        case PAD_BUTTON.B14: { ButtonToUse = "14"; } break;
        case PAD_BUTTON.B15: { ButtonToUse = "15"; } break;
        case PAD_BUTTON.B16: { ButtonToUse = "16"; } break;
        case PAD_BUTTON.B17: { ButtonToUse = "17"; } break;
        case PAD_BUTTON.B18: { ButtonToUse = "18"; } break;
        case PAD_BUTTON.B19: { ButtonToUse = "19"; } break;
      }
    }
    else if (GamepadType == EGamepadType.OTHER)
    {
      // Shifted named entries: for example, X reads the Y entry and Y reads the LB entry. BACK and
      // SELECT share Select.
      switch (button)
      {
        case PAD_BUTTON.A: { ButtonToUse = "A"; } break;
        case PAD_BUTTON.B: { ButtonToUse = "B"; } break;
        case PAD_BUTTON.X: { ButtonToUse = "Y"; } break;
        case PAD_BUTTON.Y: { ButtonToUse = "LB"; } break;
        case PAD_BUTTON.LB: { ButtonToUse = "Back"; } break;
        case PAD_BUTTON.RB: { ButtonToUse = "Start"; } break;
        case PAD_BUTTON.BACK: { ButtonToUse = "Select"; } break;
        case PAD_BUTTON.START: { ButtonToUse = "11"; } break;
        case PAD_BUTTON.LS: { ButtonToUse = "13"; } break;
        case PAD_BUTTON.RS: { ButtonToUse = "14"; } break;
        case PAD_BUTTON.SELECT: { ButtonToUse = "Select"; } break;
        case PAD_BUTTON.B11: { ButtonToUse = "11"; } break;
        case PAD_BUTTON.B12: { ButtonToUse = "12"; } break;
        case PAD_BUTTON.B13: { ButtonToUse = "13"; } break;
        case PAD_BUTTON.B14: { ButtonToUse = "14"; } break;
        case PAD_BUTTON.B15: { ButtonToUse = "15"; } break;
        case PAD_BUTTON.B16: { ButtonToUse = "16"; } break;
        case PAD_BUTTON.B17: { ButtonToUse = "17"; } break;
        case PAD_BUTTON.B18: { ButtonToUse = "18"; } break;
        case PAD_BUTTON.B19: { ButtonToUse = "19"; } break;
      }
    }
    // Empty for any button the chosen layout does not list, including every button when
    // GamepadType matches no branch.
    return ButtonToUse;
  }
  //--------------------------------------------------------------------------------------------------------------------
  public bool GetButton(PAD_BUTTON button)
  {
    // GetButton, GetButtonDown and GetButtonUp share one pattern: map the button, return false for
    // an unmapped button without calling Input, and otherwise query the prefixed entry.
    string ButtonToUse = GetButtonString(button);
    //
    if (ButtonToUse.Length > 0)
    {
      return Input.GetButton(InputPrefix + ButtonToUse);
    }
    return false;
  }
  //--------------------------------------------------------------------------------------------------------------------
  //--------------------------------------------------------------------------------------------------------------------
  public bool GetButtonDown(PAD_BUTTON button)
  {
    string ButtonToUse = GetButtonString(button);
    //
    if (ButtonToUse.Length > 0)
    {
      // Unity reports Down only during the frame the entry was pressed, and repeated calls in that
      // frame return the same value. This is what makes the many GetButtonDown checks in Update
      // fire once per press, and also lets several of them see the same press.
      return Input.GetButtonDown(InputPrefix + ButtonToUse);
    }
    return false;
  }
  //--------------------------------------------------------------------------------------------------------------------
  //--------------------------------------------------------------------------------------------------------------------
  public bool GetButtonUp(PAD_BUTTON button)
  {
    string ButtonToUse = GetButtonString(button);
    //
    if (ButtonToUse.Length > 0)
    {
      // True only during the frame the entry is released. Update uses it to clear the cursor
      // animator's Hold flag.
      return Input.GetButtonUp(InputPrefix + ButtonToUse);
    }
    return false;
  }
  //------------------------------------------------------------------------------------------------------------------------
  private void DebugIfButton(string button)
  {
    // Logs the raw suffix during the frame its prefixed entry is pressed. Update's debug sweep
    // calls it for numbered entries 0 to 29.
    if (Input.GetButtonDown(InputPrefix + button))
    {
      Debug.Log(button);
    }
  }
  //------------------------------------------------------------------------------------------------------------------------
  private void DebugIfAxis(string axis)
  {
    // Logs the prefixed axis whenever it reads nonzero, so a held stick logs on every frame.
    float Ax = Input.GetAxis(InputPrefix + axis);
    if (Ax != 0f)
    {
      Debug.Log(axis + ": " + Ax);
    }
  }
  //------------------------------------------------------------------------------------------------------------------------
  private void UpdateEscape(bool canBeBackButton = true)
  {
    // Latches WasEscape when Escape or the mapped Back button was pressed this frame. LateUpdate
    // clears the latch, so it lasts only for the rest of the current frame.
    if (Input.GetKeyDown(KeyCode.Escape) || (canBeBackButton && GetButtonDown(PAD_BUTTON.BACK)))
    {
      WasEscape = true;
    }
  }
  //------------------------------------------------------------------------------------------------------------------------
  private bool IsEscape(bool canBeBackButton = true)
  {
    // True only for an Escape or Back press that no handler has latched yet this frame. It does
    // not latch by itself, so a handler that acts on it must call UpdateEscape to keep later
    // checks in the same frame from reacting to the same press.
    if (!WasEscape)
    {
      if (Input.GetKeyDown(KeyCode.Escape) || (canBeBackButton && GetButtonDown(PAD_BUTTON.BACK)))
      {
        return true;
      }
    }
    return false;
  }
  //------------------------------------------------------------------------------------------------------------------------
  private void LateUpdate()
  {
    // Clears the escape latch after all Update work for the frame, and before the base class runs
    // its LateUpdate.
    WasEscape = false;
    //
    base.LateUpdate();
  }
  //--------------------------------------------------------------------------------------------------------------------//------------------------------------------------------------------------------------------------------------------------
  private void Update()
  {
    // With DebugGamePadInputs enabled, logs raw numbered axes 0 to 19 and numbered buttons 0 to
    // 29, then every logical axis, every logical button, Escape and Menu, whenever they are
    // active.
    if (CYEMainConfig.Get().DebugSettings.DebugGamePadInputs)
    {
      for (int a = 0; a < 20; a++)
      {
        DebugIfAxis(a + " Axis");
      }
      for (int a = 0; a < 30; a++)
      {
        DebugIfButton("" + a);
      }
      if (GetAxis(PAD_AXIS.LS_X_AXIS) != 0f)
      {
        Debug.Log("LS_X_AXIS " + GetAxis(PAD_AXIS.LS_X_AXIS));
      }
      if (GetAxis(PAD_AXIS.LS_Y_AXIS) != 0f)
      {
        Debug.Log("LS_Y_AXIS " + GetAxis(PAD_AXIS.LS_Y_AXIS));
      }

      if (GetAxis(PAD_AXIS.RS_X_AXIS) != 0f)
      {
        Debug.Log("RS_X_AXIS " + GetAxis(PAD_AXIS.RS_X_AXIS));
      }
      if (GetAxis(PAD_AXIS.RS_Y_AXIS) != 0f)
      {
        Debug.Log("RS_Y_AXIS " + GetAxis(PAD_AXIS.RS_Y_AXIS));
      }

      if (GetAxis(PAD_AXIS.D_X_AXIS) != 0f)
      {
        Debug.Log("D_X_AXIS " + GetAxis(PAD_AXIS.D_X_AXIS));
      }
      if (GetAxis(PAD_AXIS.D_Y_AXIS) != 0f)
      {
        Debug.Log("D_Y_AXIS " + GetAxis(PAD_AXIS.D_Y_AXIS));
      }

      if (GetAxis(PAD_AXIS.LT) != 0f)
      {
        Debug.Log("LT " + GetAxis(PAD_AXIS.LT));
      }
      if (GetAxis(PAD_AXIS.RT) != 0f)
      {
        Debug.Log("RT " + GetAxis(PAD_AXIS.RT));
      }
      if (GetAxis(PAD_AXIS.TRIGGERS) != 0f)
      {
        Debug.Log("TRIGGERS " + GetAxis(PAD_AXIS.TRIGGERS));
      }

      if (GetButtonDown(PAD_BUTTON.A))
      {
        Debug.Log("A");
      }
      if (GetButtonDown(PAD_BUTTON.B))
      {
        Debug.Log("B");
      }
      if (GetButtonDown(PAD_BUTTON.X))
      {
        Debug.Log("X");
      }
      if (GetButtonDown(PAD_BUTTON.Y))
      {
        Debug.Log("Y");
      }

      if (GetButtonDown(PAD_BUTTON.LB))
      {
        Debug.Log("LB");
      }
      if (GetButtonDown(PAD_BUTTON.RB))
      {
        Debug.Log("RB");
      }
      if (GetButtonDown(PAD_BUTTON.BACK))
      {
        Debug.Log("Back");
      }
      if (GetButtonDown(PAD_BUTTON.START))
      {
        Debug.Log("Start");
      }
      if (GetButtonDown(PAD_BUTTON.LS))
      {
        Debug.Log("LS");
      }
      if (GetButtonDown(PAD_BUTTON.RS))
      {
        Debug.Log("RS");
      }
      if (GetButtonDown(PAD_BUTTON.SELECT))
      {
        Debug.Log("Select");
      }


      if (GetButtonDown(PAD_BUTTON.B0))
      {
        Debug.Log("B0");
      }
      if (GetButtonDown(PAD_BUTTON.B1))
      {
        Debug.Log("B1");
      }
      if (GetButtonDown(PAD_BUTTON.B2))
      {
        Debug.Log("B2");
      }
      if (GetButtonDown(PAD_BUTTON.B3))
      {
        Debug.Log("B3");
      }
      if (GetButtonDown(PAD_BUTTON.B4))
      {
        Debug.Log("B4");
      }
      if (GetButtonDown(PAD_BUTTON.B5))
      {
        Debug.Log("B5");
      }
      if (GetButtonDown(PAD_BUTTON.B6))
      {
        Debug.Log("B6");
      }
      if (GetButtonDown(PAD_BUTTON.B7))
      {
        Debug.Log("B7");
      }
      if (GetButtonDown(PAD_BUTTON.B8))
      {
        Debug.Log("B8");
      }
      if (GetButtonDown(PAD_BUTTON.B9))
      {
        Debug.Log("B9");
      }
      if (GetButtonDown(PAD_BUTTON.B10))
      {
        Debug.Log("B10");
      }
      if (GetButtonDown(PAD_BUTTON.B11))
      {
        Debug.Log("B11");
      }
      if (GetButtonDown(PAD_BUTTON.B12))
      {
        Debug.Log("B12");
      }
      if (GetButtonDown(PAD_BUTTON.B13))
      {
        Debug.Log("B13");
      }
      if (GetButtonDown(PAD_BUTTON.B14))
      {
        Debug.Log("B14");
      }
      if (GetButtonDown(PAD_BUTTON.B15))
      {
        Debug.Log("B15");
      }
      if (GetButtonDown(PAD_BUTTON.B16))
      {
        Debug.Log("B16");
      }
      if (GetButtonDown(PAD_BUTTON.B17))
      {
        Debug.Log("B17");
      }
      if (GetButtonDown(PAD_BUTTON.B18))
      {
        Debug.Log("B18");
      }
      if (GetButtonDown(PAD_BUTTON.B19))
      {
        Debug.Log("B19");
      }

      if (Input.GetKeyDown(KeyCode.Escape))
      {
        Debug.Log("KeyCode.Escape");
      }
      if (Input.GetKeyDown(KeyCode.Menu))
      {
        Debug.Log("KeyCode.Menu");
      }
    }

    // IsFirstUpdate is cleared only at the very end of Update, so every frame that returns early
    // before then repeats this OnEnable call on the next frame.
    if (IsFirstUpdate)
    {
      OnEnable();
    }
    // During the setup phase, before the game starts, a controller whose Player is not the setup's
    // current player is kept out of the submit and navigation blocks that check UIIsActive.
    bool UIIsActive = true;
    if (CYEMainSetupPhaseController.Get() != null && !CYEMainSetupPhaseController.Get().IsGameStarted && CYEMainSetupPhaseController.Get().CurrentPlayer != Player)
    {
      UIIsActive = false;
    }
    // Cleared every frame, so it only stops the same selectable from being invoked twice within
    // one frame across the submit blocks below (and the Android block from reusing a used press).
    LastInvokedSelectable = null;
    // Hides the pad cursor while time is stopped, after the game has finished, or while a visible
    // mouse is present outside versus-human local multiplayer.
    if (Time.timeScale <= 0f ||
        (CYEWorldController.Get() && CYEWorldController.Get().FinishedGame) ||
        (Input.mousePresent && Cursor.visible && CYEGameStateController.LocalMultiplayerState != CYEGameStateController.LocalMultiplayerStates.VersusHuman))
    {
      if (PadCursor.GetActive())
      {
        PadCursor.SetActive(false);
      }
    }
    if (CYEStoryMapUI.Get() != null && CYEStoryMapUI.Get().IsBattlePanelActive())
    {
      PadCursor.SetActive(false);
    }
    // On mobile, a focused text field takes all input: the rest of Update is skipped, including
    // the saving of previous axis values and base.Update.
    if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
    {
      if (EventSystem.current && EventSystem.current.currentSelectedGameObject)
      {
        InputField IF = EventSystem.current.currentSelectedGameObject.GetComponent<InputField>();
        if (IF && IF.isFocused)
        {
          return;
        }
      }
    }
    if (UIIsActive)
    {
      if (EventSystem.current && EventSystem.current.currentSelectedGameObject)
      {
        Dropdown DU = EventSystem.current.currentSelectedGameObject.GetComponent<Dropdown>();
        Toggle TU = EventSystem.current.currentSelectedGameObject.GetComponent<Toggle>();
        // First submit path: pressing A clicks the selected element. On Android or Android TV it
        // goes ahead only for dropdowns, toggles, or when neither the Submit nor the Fire1 entry
        // is held. On any platform, a held Submit entry blocks everything except dropdowns and
        // toggles.
        if (GetButtonDown(PAD_BUTTON.A))
        {
          if ((!CYEGameStateController.CheckIsAndroidTV() && Application.platform != RuntimePlatform.Android) || (DU != null || TU != null || (!Input.GetButton("Submit") && !Input.GetButton("Fire1"))))
          {
            if (!Input.GetButton("Submit") || DU != null || TU != null)
            {
              Selectable sel = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>();
              if (sel &&
                  sel.enabled && sel.interactable &&
                  sel.gameObject.activeInHierarchy &&
                  LastInvokedSelectable != sel)
              {
                if (CYEMainConfig.Get().DebugSettings.DebugGamePadInputs)
                  Debug.Log("sel.onClick.Invoke() " + sel + ( sel.transform.parent ? sel.transform.parent.name : string.Empty));
                // Buttons run onClick, dropdowns open their list, and toggles flip. Every clicked
                // element except a toggle is stored in LastInvokedSelectable, and the later submit
                // paths in this frame check it before clicking.
                Button B = sel.GetComponent<Button>();
                if (B != null)
                {
                  B.onClick.Invoke();
                }
                else if (DU != null)
                {
                  DU.Show();
                }
                else if (TU != null)
                {
                  TU.isOn = !TU.isOn;
                }

                if (TU == null)
                {
                  LastInvokedSelectable = sel;
                }
              }
            }
          }
        }
      }
    }
    // Sets this player's in-game cursor hide timer to 2 on every frame that reaches this point.
    if (CYEIngameUI.Get() != null)
    {
      //-----------------
      if (Player == CYE_PLAYER.PLAYER2)
      {
        CYEIngameUI.Get().TimeToHideP2PadCursor = 2f;
      }
      else
      {
        CYEIngameUI.Get().TimeToHideP1PadCursor = 2f;
      }
      //-----------------
    }
    // Clock for slider steps. Unscaled time builds up, and each time it passes 0.15 s one tick
    // fires and 0.15 is subtracted. At 60 fps (0.0167 s per frame) a tick fires about every 9th
    // frame, which is about 6 to 7 whole-number slider steps per second, whatever Time.timeScale
    // is.
    bool DoTickMove = false;
    MoveByInputTickTime += Time.unscaledDeltaTime;
    if (MoveByInputTickTime > 0.15f)
    {
      MoveByInputTickTime -= 0.15f;
      DoTickMove = true;
    }
    // The triggers become digital with a 0.2 threshold. IsLTPressed and IsRTPressed are true only
    // on the frame the value first rises above it, because the state is stored right after. For
    // example, LT readings 0.1, 0.5 and 0.6 give false, true, false.
    bool IsDownAxisLT = (GetAxis(PAD_AXIS.LT) > 0.2f);
    bool IsDownAxisRT = (GetAxis(PAD_AXIS.RT) > 0.2f);
    IsLTPressed = (IsDownAxisLT && !WasDownAxisLT);
    IsRTPressed = (IsDownAxisRT && !WasDownAxisRT);
    WasDownAxisLT = IsDownAxisLT;
    WasDownAxisRT = IsDownAxisRT;
    //--------------------------------------
    float LSXA = GetAxis(PAD_AXIS.LS_X_AXIS);
    float LSYA = -GetAxis(PAD_AXIS.LS_Y_AXIS);
    float RSXA = GetAxis(PAD_AXIS.RS_X_AXIS);
    float RSYA = -GetAxis(PAD_AXIS.RS_Y_AXIS);
    float DPXA = GetAxis(PAD_AXIS.D_X_AXIS);
    float DPYA = GetAxis(PAD_AXIS.D_Y_AXIS);
    // These flags fire once when the D-pad Y value moves from zero or the other side into the
    // positive or negative side. For example, readings 0 then 1 set IsDPadUp for one frame, and 1
    // then 1 does not. The previous values are saved only at the end of Update.
    IsDPadUp = ((PrevDPadYAxis <= 0f) && DPYA > 0f);
    IsDPadDown = ((PrevDPadYAxis >= 0f) && DPYA < 0f);
    //--------------------------------------
    if (CYELoadingScreenUI.Get() && CYELoadingScreenUI.Get().IsFading())
    {
      //------_---------------------
      EventSystem.current.SetSelectedGameObject(null);
      return;
    }
    CYEPremiumSummaryMessage PremMsg = CYEPremiumSummaryMessage.Get();
    // A visible premium summary takes over the pad. B or Escape presses its No button. Otherwise
    // at most one of X (restore), Y (buy), RB (next page) or LB (previous page) acts, and the
    // frame ends either way.
    if (PremMsg && PremMsg.gameObject.GetActive())
    {
      //------_---------------------
      EventSystem.current.SetSelectedGameObject(null);
      if (GetButtonDown(PAD_BUTTON.B) || IsEscape())
      {
        if (PremMsg.NoButton && PremMsg.NoButton.gameObject.activeInHierarchy)
        {
          // The escape latch is set after the click, so no later IsEscape check in this frame sees
          // the same press.
          PremMsg.NoButton.onClick.Invoke();
          UpdateEscape();
          return;
        }
      }
      if (GetButtonDown(PAD_BUTTON.X) && PremMsg.RestoreButton && PremMsg.RestoreButton.gameObject.activeInHierarchy)
      {
        PremMsg.RestoreButton.onClick.Invoke();
      }
      else if (GetButtonDown(PAD_BUTTON.Y) && PremMsg.BuyButton && PremMsg.BuyButton.gameObject.activeInHierarchy)
      {
        PremMsg.BuyButton.onClick.Invoke();
      }
      else if (GetButtonDown(PAD_BUTTON.RB) && PremMsg.NextPageButton && PremMsg.NextPageButton.gameObject.activeInHierarchy)
      {
        PremMsg.NextPageButton.onClick.Invoke();
      }
      else if (GetButtonDown(PAD_BUTTON.LB))
      {
        PremMsg.ShowPrevPage();
      }
      return;
    }
    //--------------------------------------
    CYEGenericUILocker Locker = CYEGenericUILocker.GetCurrentUILocker(false);
    // While a locker is returned, only B is handled: once the locker is initialized, B calls its
    // OnClick. Every other input is dropped for the frame.
    if (Locker)
    {
      //-----------------
      EventSystem.current.SetSelectedGameObject(null);
      if (Locker.IsInitialized() && GetButtonDown(PAD_BUTTON.B))
      {
        Locker.OnClick();
      }
      return;
    }
    CYEGenericMessageBox MsgBox = CYEGenericMessageBox.GetCurrentMessageBox();
    // In a message box, B picks the No button first, then A picks Yes, then Y picks the custom
    // button, each only if that button is active. The first match wins, so pressing B and A
    // together picks No. The frame ends even when nothing was picked or the box is not initialized
    // yet.
    if (MsgBox)
    {
      //-----------------
      EventSystem.current.SetSelectedGameObject(null);
      if (MsgBox.IsInitialized())
      {
        bool WasButtonPicked = false;
        Selectable SelToUse = null;
        //-----------------
        if (MsgBox.NoButton && MsgBox.NoButton.gameObject.GetActive())
        {
          if (GetButtonDown(PAD_BUTTON.B))
          {
            SelToUse = MsgBox.NoButton;
            WasButtonPicked = true;
          }
        }
        if (!WasButtonPicked && GetButtonDown(PAD_BUTTON.A) && MsgBox.YesButton && MsgBox.YesButton.gameObject.GetActive())
        {
          SelToUse = MsgBox.YesButton;
          WasButtonPicked = true;
        }
        if (!WasButtonPicked && GetButtonDown(PAD_BUTTON.Y) &&
            MsgBox.CustomButton && MsgBox.CustomButton.gameObject.GetActive())
        {
          SelToUse = MsgBox.CustomButton;
          WasButtonPicked = true;
        }
        // A picked button that is not interactable or not active is skipped. Otherwise it is
        // selected first, so it holds the focus when its handler runs.
        if (SelToUse &&
            SelToUse.interactable &&
            SelToUse.gameObject.GetActive())
        {
          //-----------------
          EventSystem.current.SetSelectedGameObject(SelToUse.gameObject);
          Selectable sel = SelToUse.GetComponent<Selectable>();
          if (sel && sel != LastInvokedSelectable)
          {
            
            if (CYEMainConfig.Get().DebugSettings.DebugGamePadInputs)
              Debug.Log("sel.onClick.Invoke() " + sel + (sel.transform.parent ? sel.transform.parent.name : string.Empty));
            // Uses the same Button, Dropdown and Toggle handling as the first submit path,
            // checking each component directly on the picked selectable.
            Button B = sel.GetComponent<Button>();
            if (B)
            {
              B.onClick.Invoke();
            }
            else
            {
              Dropdown DU = sel.GetComponent<Dropdown>();
              if (DU != null)
              {
                DU.Show();
              }
              else
              {
                Toggle TU = sel.GetComponent<Toggle>();
                if (TU != null)
                {
                  TU.isOn = !TU.isOn;
                }
              }
            }
            // Non-toggle selectables are stored in LastInvokedSelectable so later submit checks in
            // this frame skip them.
            if (sel.GetComponent<Toggle>() == null)
            {
              LastInvokedSelectable = sel;
            }
          }
        }
      }
      return;
    }
    //--------------------------------------
    CYEHintBox CHB = CYEHintBox.GetCurrentHintBox();
    // With an active hint box whose I-get-it button is shown, Escape, Back, the Menu key or Start
    // dismisses it through that button, latches escape and ends the frame. Any other input falls
    // through to the handlers below.
    if (CHB && CHB.IGetItButton && CHB.IGetItButton.gameObject.GetActive() &&
        CHB.IsHintBoxActive() &&
        (IsEscape() || Input.GetKeyDown(KeyCode.Menu) || GetButtonDown(PAD_BUTTON.START)))
    {
      //-----------------
      EventSystem.current.SetSelectedGameObject(null);
      CHB.IGetItButton.onClick.Invoke();
      UpdateEscape();
      return;
    }
    //--------------------------------------
    if (CYEDialogueUI.Get() && CYEDialogueUI.Get().IsDialoguePanelActive())
    {
      //------_---------------------
      EventSystem.current.SetSelectedGameObject(null);
      if (GetButtonDown(PAD_BUTTON.X) && CYEDialogueUI.Get().BuyButton && CYEDialogueUI.Get().BuyButton.gameObject.activeInHierarchy)
      {
        CYEDialogueUI.Get().BuyButton.onClick.Invoke();
      }
      else if (GetButtonDown(PAD_BUTTON.B) && CYEDialogueUI.Get().CloseButton && CYEDialogueUI.Get().CloseButton.gameObject.activeInHierarchy && CYEDialogueUI.Get().CloseButton.interactable)
      {
        CYEDialogueUI.Get().CloseButton.onClick.Invoke();
      }
      else if (CYEDialogueUI.Get().IUnderstandButton.gameObject.activeInHierarchy)
      {
        if (GetButtonDown(PAD_BUTTON.Y))
        {
          CYEDialogueUI.Get().OnIUnderstandClick();
        }
      }
      else
      {
        if (GetButtonDown(PAD_BUTTON.A))
        {
          CYEDialogueUI.Get().OnPanelClick();
        }
        // When the skip button is not shown, B or Escape finishes writing the current text
        // instead, and the escape latch is set in both cases.
        if (GetButtonDown(PAD_BUTTON.B) || IsEscape())
        {
          if (CYEDialogueUI.Get().SkipButton && CYEDialogueUI.Get().SkipButton.gameObject.activeInHierarchy)
          {
            CYEDialogueUI.Get().SkipButton.onClick.Invoke();
          }
          else
          {
            CYEDialogueUI.Get().FinishWriting();
          }
          UpdateEscape();
        }
      }
      return;
    }
    //--------------------------------------
    if (CYEWorldController.Get())
    {
      if (CYEIngameUI.Get() != null)
      {
        // B steps back in order of priority: the prepare splash first, then the success or failure
        // splash, then an open pause panel, which closes only while the game is not finished.
        if (GetButtonDown(PAD_BUTTON.B))
        {
          if (CYEIngameUI.Get().IsPrepareSplashPanelActive())
            CYEIngameUI.Get().OnPrepareSplashButtonThingyClick();
          else if (CYEIngameUI.Get().IsSuccessSplashActive() || CYEIngameUI.Get().IsFailureSplashPanelActive())
            CYEIngameUI.Get().OnCloseSplashButtonClick();
          else if (CYEIngameUI.Get().IsPausePanelActive())
          {
            if (!CYEWorldController.Get().FinishedGame)
            {
              CYEIngameUI.Get().SetPausePanelActive(false);
              CYEIngameUI.Get().OnIngameMenuHide();
              CYEIngameUI.Get().SetGamePanelActive(true);
            }
          }
        }
        else if (GetButtonDown(PAD_BUTTON.START) || Input.GetKeyDown(KeyCode.Menu))
        {
          // Start or Menu is ignored after the game ends and during the prepare splash. Without a
          // net army controller it tries the exit button, then the pause button, then closing an
          // open pause panel. With one present, only the exit button is used.
          if (!CYEWorldController.Get().FinishedGame && !CYEIngameUI.Get().IsPrepareSplashPanelActive())
          {
            if (CYENetArmyController.Get() == null)
            {
              if (CYEIngameUI.Get().ExitButton.activeInHierarchy)
              {
                Button B = CYEIngameUI.Get().ExitButton.GetComponent<Button>();
                if (B)
                {
                  B.onClick.Invoke();
                }
              }
              else if (CYEIngameUI.Get().PauseButton.activeInHierarchy)
              {
                Button B = CYEIngameUI.Get().PauseButton.GetComponent<Button>();
                if (B)
                {
                  B.onClick.Invoke();
                }
              }
              else if (CYEIngameUI.Get().IsPausePanelActive())
              {
                CYEIngameUI.Get().SetPausePanelActive(false);
                CYEIngameUI.Get().OnIngameMenuHide();
                CYEIngameUI.Get().SetGamePanelActive(true);
              }
            }
            else if (CYEIngameUI.Get().ExitButton.activeInHierarchy)
            {
              Button B = CYEIngameUI.Get().ExitButton.GetComponent<Button>();
              if (B)
              {
                B.onClick.Invoke();
              }
            }
          }
        }
      }
      else if (CYEWorldController.Get().StoryMapController && CYEStoryMapUI.Get() != null)
      {
        // An object returned as locking the story map UI takes all input: Start, Menu or B
        // deactivates it, and the frame ends either way.
        GameObject uiLockindObject = CYEStoryMapUI.Get().GetUILockingObject();
        if (uiLockindObject != null)
        {
          if (GetButtonDown(PAD_BUTTON.START) || Input.GetKeyDown(KeyCode.Menu) || GetButtonDown(PAD_BUTTON.B))
          {
            uiLockindObject.SetActive(false);
          }
          return;
        }
        else if ((CYEStoryMapUI.Get().EpilogueScreen && CYEStoryMapUI.Get().EpilogueScreen.GetActive()) ||
                 (CYEStoryMapUI.Get().CredtitsScreen && CYEStoryMapUI.Get().CredtitsScreen.GetActive()))
        {
          // Start, Menu or B moves from the epilogue to the credits on one press and closes the
          // credits on the next. While either screen is active, the frame ends here.
          if (GetButtonDown(PAD_BUTTON.START) || Input.GetKeyDown(KeyCode.Menu) || GetButtonDown(PAD_BUTTON.B))
          {
            if (CYEStoryMapUI.Get().EpilogueScreen && CYEStoryMapUI.Get().EpilogueScreen.GetActive())
            {
              CYEStoryMapUI.Get().EpilogueScreen.SetActive(false);
              if (CYEStoryMapUI.Get().CredtitsScreen)
              {
                CYEStoryMapUI.Get().CredtitsScreen.SetActive(true);
              }
            }
            else if (CYEStoryMapUI.Get().CredtitsScreen && CYEStoryMapUI.Get().CredtitsScreen.GetActive())
            {
              CYEStoryMapUI.Get().CredtitsScreen.SetActive(false);
            }
          }
          return;
        }
        else
        {
          // Start or Menu toggles the story map pause panel. Opening requires the game panel to be
          // active, and closing shows the game panel again before the hide call.
          if (GetButtonDown(PAD_BUTTON.START) || Input.GetKeyDown(KeyCode.Menu))
          {
            if (!CYEStoryMapUI.Get().IsPausePanelActive())
            {
              if (CYEStoryMapUI.Get().IsGamePanelActive())
              {
                CYEStoryMapUI.Get().SetPausePanelActive(true);
                CYEStoryMapUI.Get().OnInStoryMapMenuShow();
                CYEStoryMapUI.Get().SetGamePanelActive(false);
              }
            }
            else
            {
              CYEStoryMapUI.Get().SetGamePanelActive(true);
              CYEStoryMapUI.Get().OnInStoryMapMenuHide();
              CYEStoryMapUI.Get().SetPausePanelActive(false);
            }
          }
          else if (GetButtonDown(PAD_BUTTON.X))
          {
            // X presses the shop's buy button only while the shop panel is open and that button is
            // active and interactable.
            if (CYEStoryMapUI.Get().IsShopPanelActive() &&
                CYEShopUI.Get() && CYEShopUI.Get().BuyingPanelBuyButton &&
                CYEShopUI.Get().BuyingPanelBuyButton.gameObject.activeInHierarchy &&
                CYEShopUI.Get().BuyingPanelBuyButton.interactable)
            {
              Button B = CYEShopUI.Get().BuyingPanelBuyButton.GetComponent<Button>();
              if (B)
              {
                B.onClick.Invoke();
              }
            }
          }
          else if (GetButtonDown(PAD_BUTTON.B) || IsEscape())
          {
            if (CYEStoryMapUI.Get().IsPausePanelActive())
            {
              if (IsEscape())
              {
                CYEStoryMapUI.Get().OnMainMenu();
                UpdateEscape();
                return;
              }
              CYEStoryMapUI.Get().SetGamePanelActive(true);
              CYEStoryMapUI.Get().OnInStoryMapMenuHide();
              CYEStoryMapUI.Get().SetPausePanelActive(false);
            }
            else if (CYEStoryMapUI.Get().IsBattlePanelActive())
            {
              CYEStoryMapUI.Get().OnInStoryMapMenuHide();
              CYEStoryMapUI.Get().HideBattlePanel();
              CYEStoryMapUI.Get().SetGamePanelActive(true);
              UpdateEscape();
            }
            else if (CYEStoryMapUI.Get().IsShopPanelActive())
            {
              CYEStoryMapUI.Get().OnCloseShopButtonClick();
              UpdateEscape();
            }
            else if (CYEAlmanachUI.Get() != null && CYEAlmanachUI.Get().IsAlmanachPanelActive())
            {
              CYEAlmanachUI.Get().OnCloseClick();
              UpdateEscape();
            }
          }
          else if (CYEStoryMapUI.Get().IsBattlePanelActive() && !CYEStoryMapUI.Get().NotEnoughRespect.GetActive() && EventSystem.current != null)
          {
            if (!EventSystem.current.currentSelectedGameObject ||
                !EventSystem.current.currentSelectedGameObject.activeInHierarchy)
            {
              EventSystem.current.SetSelectedGameObject(CYEStoryMapUI.Get().BP_LetsFightButton);
            }
          }
        }
      }
    }
    if (CYEMainMenuUI.Get() != null)
    {
      // While the credits panel is open, any selection is cleared on every frame, so pad
      // navigation has nothing to move between.
      if (CYEMainMenuUI.Get().IsCreditsPanelActive())
      {
        if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject)
        {
          EventSystem.current.SetSelectedGameObject(null);
        }
      }
      else
      {
        // On the battle-choice panel, LB and RB press the previous and next battle buttons while
        // those are active and interactable.
        if (CYEMainMenuUI.Get().CurrentPanel == CYEMainMenuUI.Get().MultiChooseBattlePanel)
        {
          if (CYEMainMenuUI.Get().MCBP_PrevBattleButton && CYEMainMenuUI.Get().MCBP_PrevBattleButton.gameObject.activeInHierarchy && CYEMainMenuUI.Get().MCBP_PrevBattleButton.interactable)
          {
            if (GetButtonDown(PAD_BUTTON.LB))
            {
              CYEMainMenuUI.Get().MCBP_PrevBattleButton.onClick.Invoke();
            }
          }
          if (CYEMainMenuUI.Get().MCBP_NextBattleButton && CYEMainMenuUI.Get().MCBP_NextBattleButton.gameObject.activeInHierarchy && CYEMainMenuUI.Get().MCBP_NextBattleButton.interactable)
          {
            if (GetButtonDown(PAD_BUTTON.RB))
            {
              CYEMainMenuUI.Get().MCBP_NextBattleButton.onClick.Invoke();
            }
          }
        }
        // Runs once per panel change, and once at first: if nothing active is selected, the
        // panel's default element is selected. The panel is then recorded either way, so a
        // selection lost later on the same panel is not restored here.
        if (CYEMainMenuUI.Get().CurrentPanel != LastMainMenuPanel || !WasFirstDefultSelection)
        {
          if (EventSystem.current != null)
          {
            if (!EventSystem.current.currentSelectedGameObject || !EventSystem.current.currentSelectedGameObject.activeInHierarchy)
            {
              Selectable defaultPanelElement = CYEMainMenuUI.Get().GetDefaultElement();
              if (defaultPanelElement != null && defaultPanelElement.interactable)
              {
                //-----------------------
                InputField IF = defaultPanelElement.GetComponent<InputField>();
                // A default element that is a focused input field is not selected again.
                if (IF != null && IF.isFocused)
                {
                }
                else
                {
                  EventSystem.current.SetSelectedGameObject(defaultPanelElement.gameObject);
                  if (CYEMainConfig.Get().DebugSettings.DebugGamePadInputs)
                    Debug.Log("SetSelectedGameObject " + defaultPanelElement + (defaultPanelElement.transform.parent ? defaultPanelElement.transform.parent.name : string.Empty));
                }
              }
            }
          }
          WasFirstDefultSelection = true;
          LastMainMenuPanel = CYEMainMenuUI.Get().CurrentPanel;
        }
      }
    }
    if (CYEMainMenuUI.Get())
    {
      // In the main menu, B or Escape first closes an open dropdown: either the selected dropdown
      // or the dropdown that contains a selected toggle item. An active ScrollRect under it marks
      // the list as open. Otherwise TryBackInMenu handles the current panel, and the escape latch
      // is set only when it returns true. Otherwise the credits panel closes.
      if (GetButtonDown(PAD_BUTTON.B) || IsEscape())
      {
        Dropdown DU = null;
        //-----------------
        if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject)
        {
          DU = EventSystem.current.currentSelectedGameObject.GetComponent<Dropdown>();
          if (!DU)
          {
            Toggle TU = EventSystem.current.currentSelectedGameObject.GetComponent<Toggle>();
            if (TU)
            {
              DU = TU.GetComponentInParent<Dropdown>();
            }
          }
        }
        if (DU && DU.GetComponentInChildren<ScrollRect>())
        {
          DU.Hide();
          UpdateEscape();
        }
        else if (CYEMainMenuUI.Get().CurrentPanel)
        {
          if (CYEMainMenuUI.Get().TryBackInMenu())
          {
            UpdateEscape();
          }
        }
        else if (CYEMainMenuUI.Get().IsCreditsPanelActive())
        {
          CYEMainMenuUI.Get().SetCreditsPanelActive(false);
          UpdateEscape();
        }
      }
    }
    //-----------------
    if (EventSystem.current && EventSystem.current.currentSelectedGameObject)
    {
      // A selected element that is not interactable and has navigation mode None is deselected,
      // unless it is a focused input field. Otherwise the pad would be left on an element it can
      // neither use nor navigate away from.
      Selectable Sel = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>();
      if (Sel && !Sel.interactable)
      {
        if (Sel.navigation.mode == Navigation.Mode.None)
        {
          //-----------------------
          InputField IF = Sel.GetComponent<InputField>();
          if (IF != null && IF.isFocused)
          {
          }
          else
          {
            EventSystem.current.SetSelectedGameObject(null);
            if (CYEMainConfig.Get().DebugSettings.DebugGamePadInputs)
              Debug.LogError("SetSelectedGameObject(null) 1");
          }
        }
      }
    }
    // Only a press that no block above has already used to click a selectable this frame.
    if (UIIsActive && Application.platform == RuntimePlatform.Android && GetButtonDown(PAD_BUTTON.A) && LastInvokedSelectable == null)
    {
      // Clicks only an active, enabled and interactable Button. Storing it in
      // LastInvokedSelectable keeps the world-scene submit path below from clicking it again in
      // this frame.
      GameObject goToInvokeClickOn = EventSystem.current.currentSelectedGameObject;
      Button B = null;
      //-----------------
      if (goToInvokeClickOn && goToInvokeClickOn.activeInHierarchy)
      {
        B = goToInvokeClickOn.GetComponent<Button>();
        if (B && B.enabled && B.interactable)
        {
          B.onClick.Invoke();
          LastInvokedSelectable = B;
        }
      }
    }
    // A fresh D-pad up on the in-game game panel presses the faster button while that button is
    // shown.
    if (CYEIngameUI.Get() != null && CYEIngameUI.Get().IsGamePanelActive() && IsDPadUp && CYEIngameUI.Get().FasterButton && CYEIngameUI.Get().FasterButton.GetActive())
    {
      CYEIngameUI.Get().FasterButtonOnClick();
    }
    if (UIIsActive)
    {
      // Any stick or D-pad deflection, or a fresh press of a common button, Start, Menu or Back,
      // sets the shared TimeToHideCursor in the main config back to 0.
      if (DPXA != 0f || DPYA != 0f || LSXA != 0f || LSYA != 0f ||
          GetButtonDown(PAD_BUTTON.START) || Input.GetKeyDown(KeyCode.Menu) || GetButtonDown(PAD_BUTTON.BACK) ||
          (GetButtonDown(PAD_BUTTON.A) || GetButtonDown(PAD_BUTTON.B) || GetButtonDown(PAD_BUTTON.X) || GetButtonDown(PAD_BUTTON.Y) || GetButtonDown(PAD_BUTTON.LB) ||
           GetButtonDown(PAD_BUTTON.RB) || GetButtonDown(PAD_BUTTON.LS) || GetButtonDown(PAD_BUTTON.RS)))
      {
        
            CYEMainConfig.Get().TimeToHideCursor = 0f;
      }
      //-----------------------
      bool UseNavigationAnyWay = (CYEWorldController.Get() == null || CYEMainSetupPhaseController.Get() == null || !CYEMainSetupPhaseController.Get().SetupPhasePanel.GetActive()
        && (CYEMainMenuUI.Get() == null || !CYEMainMenuUI.Get().IsCreditsPanelActive()));
      if (EventSystem.current)
      {
        if (UseNavigationAnyWay)
        {
          EventSystem.current.sendNavigationEvents = true;
        }
        else
        {
          EventSystem.current.sendNavigationEvents = false;
        }
      }
      if (!UseNavigationAnyWay)
      {
        // Reaching this point means a world, a setup controller and a visible setup panel exist,
        // so the Get call here returns an object. The setup's current player then gets pad-driven
        // navigation back, while the EventSystem's own navigation stays off.
        if (CYEWorldController.Get() == null || CYEMainSetupPhaseController.Get().CurrentPlayer == Player)
        {
          UseNavigationAnyWay = true;
        }
      }
      //-----------------
      if (CYEStoryMapUI.Get() && CYEStoryMapUI.Get().IsGamePanelActive() && Time.timeScale > 0f)
      {
        if (DPXA > 0f)
        {
          if (CYEStoryMapUI.Get() != null && !CYEStoryMapUI.Get().IsShopPanelActive())
          {
            CYEStoryMapUI.Get().OnShopButtonClick();
          }
        }
        else if (DPYA > 0f)
        {
          if (CYEAlmanachUI.Get() != null && !CYEAlmanachUI.Get().IsAlmanachPanelActive())
          {
            CYEAlmanachUI.Get().ShowAlmanach(string.Empty);
          }
        }
      }
      //-----------------------
      if (RSYA != 0f)
      {
        if (CYEStoryMapUI.Get() && CYEAlmanachUI.Get() && CYEAlmanachUI.Get().IsAlmanachPanelActive())
        {
          CYEAlmanachUI.Get().ContentScrollView.velocity = new Vector2(RSXA, -RSYA) * 800f;
        }
        if (CYEMainMenuUI.Get() != null && CYEMainMenuUI.Get().IsSettingsPanelActive() && CYEMainMenuUI.Get().SettingsContentScrollView)
        {
          CYEMainMenuUI.Get().SettingsContentScrollView.velocity = new Vector2(RSXA, -RSYA) * 100f;
        }
        if (CYEMainMenuUI.Get() != null && CYEMainMenuUI.Get().IsMultiChooseModePanelActive() && CYEMainMenuUI.Get().MultiChooseModeContentScrollView)
        {
          CYEMainMenuUI.Get().MultiChooseModeContentScrollView.velocity = new Vector2(RSXA, -RSYA) * 100f;
        }
      }
      // The right stick's X adjusts a selected slider. Whole-number sliders step by 1 per tick of
      // the 0.15 s clock; other sliders change by half the axis value every frame. For example,
      // RSXA 0.4 adds 0.2 per frame to a 0..1 slider. The result is then clamped to the slider's
      // range.
      if (RSXA != 0f && EventSystem.current && EventSystem.current.currentSelectedGameObject)
      {
        Slider SLI = EventSystem.current.currentSelectedGameObject.GetComponent<Slider>();
        if (SLI)
        {
          if (SLI.wholeNumbers)
          {
            if (DoTickMove)
            {
              SLI.value += (RSXA > 0f ? 1 : -1);
            }
          }
          else
          {
            SLI.value += RSXA * 0.5f;
          }
          SLI.value = Mathf.Clamp(SLI.value, SLI.minValue, SLI.maxValue);
        }
      }
      //-----------------
      
      if ((CYEWorldController.Get() == null ||
          Time.timeScale <= 0f ||
          (CYEWorldController.Get() != null && CYEWorldController.Get().FinishedGame) ||
          (CYEStoryMapUI.Get() != null && CYEStoryMapUI.Get().IsBattlePanelActive())) &&
          UseNavigationAnyWay)
      {
        // Pad-driven navigation runs outside a world, while time is stopped, after the game has
        // finished, or on the story map battle panel, and only when UseNavigationAnyWay allows it.
        // Otherwise the branch below uses the D-pad as item hotkeys.
        bool NeedToUpdateSelection = false;
        //-----------------------
        float EPS = 0.3f;
        if (Mathf.Abs(LSXA) < EPS && Mathf.Abs(LSYA) < EPS)
        {
          RepeatButtonHoldTimer = -0.25f;
        }
        bool PrefIsLeftPad = false;
        bool PrefIsRightPad = false;
        bool PrefIsUpPad = false;
        bool PrefIsDownPad = false;
        // A stick direction counts when the value first crosses the dead zone (the previous value
        // was inside it) or on each repeat tick while held past it. A D-pad direction counts when
        // its value changes to that side. Only one direction counts per frame, checked in the
        // order left, right, down, up. For example, LSXA going 0.1 then 0.6 gives one right, and
        // holding 0.6 repeats it on each tick.
        if ((LSXA < -EPS && (LSXA != PrevLSPadXAxis && PrevLSPadXAxis >= -EPS || DoRepeatButton)) || (DPXA != PrevDPadXAxis && DPXA < 0f))
        {
          PrefIsLeftPad = true;
        }
        else if ((LSXA > EPS && (LSXA != PrevLSPadXAxis && PrevLSPadXAxis <= EPS || DoRepeatButton)) || (DPXA != PrevDPadXAxis && DPXA > 0f))
        {
          PrefIsRightPad = true;
        }
        else if ((LSYA < -EPS * 1.5f && (LSYA != PrevLSPadYAxis && PrevLSPadYAxis >= -EPS * 1.5f || DoRepeatButton)) || (DPYA != PrevDPadYAxis && DPYA < 0f))
        {
          PrefIsDownPad = true;
        }
        else if ((LSYA > EPS * 1.5f && (LSYA != PrevLSPadYAxis && PrevLSPadYAxis <= EPS * 1.5f || DoRepeatButton)) || (DPYA != PrevDPadYAxis && DPYA > 0f))
        {
          PrefIsUpPad = true;
        }
        Selectable PreferableSel = null;
        // Any direction, or a press of Start, Menu, A, B or Y, first goes to the in-game setup
        // phase: the prepare splash is hidden, B clears the setup selection while a choice box or
        // slot is active, and Y readies and starts.
        if (PrefIsLeftPad || PrefIsRightPad || PrefIsUpPad || PrefIsDownPad ||
            GetButtonDown(PAD_BUTTON.START) || Input.GetKeyDown(KeyCode.Menu) ||
            GetButtonDown(PAD_BUTTON.A) ||
            GetButtonDown(PAD_BUTTON.B) ||
            GetButtonDown(PAD_BUTTON.Y))
        {
          //-----------------
          if (CYEWorldController.Get() != null && CYEIngameUI.Get() != null)
          {
            if (CYEIngameUI.Get().IsPrepareSplashPanelActive())
            {
              CYEIngameUI.Get().TryHidePrepareSlpash();
            }
            if (CYEMainSetupPhaseController.Get() != null && CYEMainSetupPhaseController.Get().SetupPhasePanel.GetActive())
            {
              if (CYEMainSetupPhaseController.Get().ChoiceBox.GetActive() || CYEMainSetupPhaseController.Get().CurrentSelectedSlot)
              {
                if (GetButtonDown(PAD_BUTTON.B))
                {
                  CYEMainSetupPhaseController.Get().ClearCurrentSelection();
                }
              }
              if (GetButtonDown(PAD_BUTTON.Y))
              {
                CYEMainSetupPhaseController.Get().ReadyAndStart(true);
              }
            }
          }
          // Third submit path, in world scenes only: A clicks the selected element unless the
          // Submit entry is held for an element that is neither a dropdown nor a toggle, and it
          // skips anything already clicked in this frame.
          if (EventSystem.current && EventSystem.current.currentSelectedGameObject)
          {
            Dropdown DU = EventSystem.current.currentSelectedGameObject.GetComponent<Dropdown>();
            Toggle TU = EventSystem.current.currentSelectedGameObject.GetComponent<Toggle>();
            if (!Input.GetButton("Submit") || DU != null || TU != null)
            {
              Selectable sel = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>();

              if (sel && sel.gameObject.activeInHierarchy && sel.enabled && sel.interactable && LastInvokedSelectable != sel && CYEWorldController.Get() &&
                  GetButtonDown(PAD_BUTTON.A))
              {
                
                if (CYEMainConfig.Get().DebugSettings.DebugGamePadInputs)
                  Debug.Log("sel.onClick.Invoke() " + sel + (sel.transform.parent ? sel.transform.parent.name : string.Empty));
                Button B = sel.GetComponent<Button>();
                {
                  if (B)
                  {
                    B.onClick.Invoke();
                  }
                  else if (DU != null)
                  {
                    DU.Show();
                  }
                  else if (TU != null)
                  {
                    TU.isOn = !TU.isOn;
                  }
                }

                if (TU == null)
                {
                  LastInvokedSelectable = sel;
                }
              }
            }
          }
        }
        // Moves the selection. When the selected element is active, Unity's FindSelectableOn for
        // the pressed direction gives the target. Otherwise all selectables are scanned, skipping
        // navigation mode None and input fields, and the one furthest toward the opposite side is
        // chosen. Pressing left therefore starts at the rightmost element, and pressing up starts
        // at the lowest.
        if (PrefIsLeftPad || PrefIsRightPad || PrefIsUpPad || PrefIsDownPad)
        {
          CYEMainConfig.Get().WasSomeAlternativeUiNavigation = true;
          NeedToUpdateSelection = true;
          GameObject CurrSelGO = EventSystem.current.currentSelectedGameObject;
          if (CurrSelGO && CurrSelGO.GetComponent<Selectable>() && CurrSelGO.activeInHierarchy)
          {
            if (PrefIsLeftPad)
            {
              PreferableSel = CurrSelGO.GetComponent<Selectable>().FindSelectableOnLeft();
            }
            else if (PrefIsRightPad)
            {
              PreferableSel = CurrSelGO.GetComponent<Selectable>().FindSelectableOnRight();
            }
            else if (PrefIsUpPad)
            {
              PreferableSel = CurrSelGO.GetComponent<Selectable>().FindSelectableOnUp();
            }
            else if (PrefIsDownPad)
            {
              PreferableSel = CurrSelGO.GetComponent<Selectable>().FindSelectableOnDown();
            }
          }
          else if (Selectable.allSelectables.Count > 0 && Selectable.allSelectables[0])
          {
            //-----------------
            for (int i = 0; i < Selectable.allSelectables.Count; i++)
            {
              Selectable Sel = Selectable.allSelectables[i];
              if (Sel)
              {
                if (Sel.navigation.mode == Navigation.Mode.None)
                {
                }
                else
                {
                  InputField IF = Sel.GetComponent<InputField>();
                  if (!IF)
                  {
                    //-----------------------
                    if (!PreferableSel)
                    {
                      PreferableSel = Sel;
                    }
                    else if (PrefIsLeftPad)
                    {
                      if (Sel.transform.position.x > PreferableSel.transform.position.x)
                      {
                        PreferableSel = Sel;
                      }
                    }
                    else if (PrefIsRightPad)
                    {
                      if (Sel.transform.position.x < PreferableSel.transform.position.x)
                      {
                        PreferableSel = Sel;
                      }
                    }
                    else if (PrefIsUpPad)
                    {
                      if (Sel.transform.position.y < PreferableSel.transform.position.y)
                      {
                        PreferableSel = Sel;
                      }
                    }
                    else if (PrefIsDownPad)
                    {
                      if (Sel.transform.position.y > PreferableSel.transform.position.y)
                      {
                        PreferableSel = Sel;
                      }
                    }
                  }
                }
              }
            }
          }
        }
        else if (PreferableSel == null && Selectable.allSelectables.Count == 1 && Selectable.allSelectables[0] &&
                 Selectable.allSelectables[0].gameObject.activeInHierarchy && Selectable.allSelectables[0].interactable)
        {
          NeedToUpdateSelection = true;
          PreferableSel = Selectable.allSelectables[0];
        }
        // Select runs only for a target chosen in this frame. A null result from FindSelectableOn
        // leaves the current selection unchanged.
        if (NeedToUpdateSelection && PreferableSel)
        {
          PreferableSel.Select();
        }
      }
      else
      {
        // During live gameplay, any UI selection is dropped and the D-pad triggers inventory items
        // instead. A fresh negative X press uses item 0, a fresh negative Y press item 1, and a
        // fresh positive X press item 2, each only if that index exists.
        if (CYEWorldController.Get() && Time.timeScale > 0f)
        {
          if (EventSystem.current && EventSystem.current.currentSelectedGameObject)
          {
            EventSystem.current.SetSelectedGameObject(null);
            CYEMainConfig.Get().WasSomeAlternativeUiNavigation = true;
          }
          // The items controller for this player is fetched from the in-game UI on first use and
          // kept for later frames.
          if (!MyItemsController && CYEIngameUI.Get())
          {
            MyItemsController = CYEIngameUI.Get().GetItemsControllerForPlayer(Player);
          }
          if (MyItemsController && MyItemsController.AllInventoryItemControllers != null && MyItemsController.AllInventoryItemControllers.Length > 0)
          {
            int ItemsCount = MyItemsController.AllInventoryItemControllers.Length;
            if (DPXA != PrevDPadXAxis && DPXA < 0f)
            {
              if (0 < ItemsCount)
              {
                MyItemsController.AllInventoryItemControllers[0].OnClick();
              }
            }
            else if (DPYA != PrevDPadYAxis && DPYA < 0f)
            {
              if (1 < ItemsCount)
              {
                MyItemsController.AllInventoryItemControllers[1].OnClick();
              }
            }
            else if (DPXA != PrevDPadXAxis && DPXA > 0f)
            {
              if (2 < ItemsCount)
              {
                MyItemsController.AllInventoryItemControllers[2].OnClick();
              }
            }
            // While an item is selected, the game input mode's drag is cancelled on every frame.
            if (MyItemsController.CurrentSelectedItem)
            {
              CYEInputModeGame IMG = GetInputMode(CYEINPUTMODE.GAME) as CYEInputModeGame;
              if (IMG != null)
              {
                IMG.CancelDrag();
              }
            }
          }
        }
      }
      //--------------------------------------
      if (PadCursorAnimator != null && PadCursor.GetActive())
      {
        if (GetButtonDown(PAD_BUTTON.A))
        {
          PadCursorAnimator.SetTrigger("Click");
        }
        else if (GetButton(PAD_BUTTON.A))
        {
          PadCursorAnimator.SetBool("Hold", true);
        }
        else if (GetButtonUp(PAD_BUTTON.A))
        {
          PadCursorAnimator.SetBool("Hold", false);
        }
      }
    }
    //--------------------------------------
    PrevDPadXAxis = DPXA;
    PrevDPadYAxis = DPYA;
    PrevLSPadXAxis = LSXA;
    PrevLSPadYAxis = LSYA;
    //------------------------
    DoRepeatButton = false;
    RepeatButtonHoldTimer += Time.unscaledDeltaTime;
    if (RepeatButtonHoldTimer > RepeatButtonHoldTime)
    {
      RepeatButtonHoldTimer -= RepeatButtonHoldTime;
      DoRepeatButton = true;
    }
    // The base class update runs last, and only then does IsFirstUpdate clear, which stops the
    // OnEnable retries.
    base.Update();
    IsFirstUpdate = false;
  }
  //--------------------------------------------------------------------------------------------------------------------//------------------------------------------------------------------------------------------------------------------------
  //--------------------------------------------------------------------------------------------------------------------//------------------------------------------------------------------------------------------------------------------------
  public Vector3 UpdateVirtualCursorPosition()
  {
    // Returns Vector3.zero when there is no cursor object. Otherwise it returns
    // VirtualCursorPosition after this call's movement, clamping, target snapping and tile
    // snapping. The trigger presses it uses are the ones computed by the latest Update.
    if (PadCursor == null) return Vector3.zero;
    if (PadCursor)
    {
      //--------------------------------------------------
      bool Pressed_LB = GetButtonDown(PAD_BUTTON.LB);
      bool Pressed_RB = GetButtonDown(PAD_BUTTON.RB);
      // The stick offset negates Y the same way Update does. A magnitude under 0.04 counts as an
      // idle stick.
      Vector2 Offset = new Vector2(GetAxis(PAD_AXIS.LS_X_AXIS), -GetAxis(PAD_AXIS.LS_Y_AXIS));
      float magnitude = Offset.magnitude;
      float MagnitudeTreshold = 0.04f;
      // WasFirstPadMove gates activation and snapping. Without a story map it is set on the first
      // call. On the story map it is set once the world has been awake for 0.25 s of unscaled
      // time, which also places the cursor on the current squad, or earlier by any LB, RB, trigger
      // press or stick movement.
      if (!WasFirstPadMove)
      {
        if (CYEWorldController.Get())
        {
          if (CYEWorldController.Get().StoryMapController)
          {
            if (CYEWorldController.Get().UnscaledTimeSinceAwake > 0.25f)
            {
              VirtualCursorPosition = Camera.main.WorldToScreenPoint(CYEWorldController.Get().StoryMapController.CurrentSquad.transform.position);
              WasFirstPadMove = true;
            }
          }
          else
          {
            WasFirstPadMove = true;
          }
        }
        else
        {
          WasFirstPadMove = true;
        }
        if (Pressed_LB || Pressed_RB || IsLTPressed || IsRTPressed || magnitude >= MagnitudeTreshold)
        {
          WasFirstPadMove = true;
        }
      }
      // The story map cursor is activated only once, after the first pad move.
      // WasFirstCursorActivate keeps it from being reactivated after other code hides it.
      if (!WasFirstCursorActivate && WasFirstPadMove && !PadCursor.GetActive() && CYEWorldController.Get() && CYEWorldController.Get().StoryMapController)
      {
        PadCursor.SetActive(true);
        WasFirstCursorActivate = true;
      }
      if (PadCursor.GetActive())
      {
        // True on the first frame of a push after the stick was idle, because PrevMagnitude is set
        // to 0 while the stick is idle.
        bool StartMoveByCoursor = (PrevMagnitude == 0f);
        CursorOffset = Offset;
        float resultCoef = magnitude;
        bool NeedToSnapCursorToTargetX = false;
        if (CursorOffset.magnitude < MagnitudeTreshold)
        {
          resultCoef = 0f;
          PrevMagnitude = 0f;
          TimeOfMove = 0f;
        }
        else
        {
          // Diagonal snapping: angles strictly between 18 and 72 degrees from horizontal become
          // exact 45 degree diagonals by setting the size of y to the size of x and keeping y's
          // sign. For example, (0.6, -0.4) has a tangent of 0.667, about 33.7 degrees, and becomes
          // (0.6, -0.6). 57.29578 converts Atan's radians to degrees.
          if (CursorOffset.x != 0f)
          {
            float Tn = Mathf.Abs(CursorOffset.y / CursorOffset.x);
            float Ang = Mathf.Atan(Tn) * 57.29578f;
            if (Ang > 18f && Ang < 72f)
            {
              bool IsYNeg = (CursorOffset.y < 0);
              CursorOffset.y = Mathf.Abs(CursorOffset.x);
              if (IsYNeg)
                CursorOffset.y *= -1f;
            }
          }
          // Easing off the stick by more than 0.1 in magnitude since the last call adds time to
          // TimeOfMove, which keeps the nudge branch below, which needs TimeOfMove at or below 0,
          // from firing.
          if (PrevMagnitude - resultCoef > 0.1f)
          {
            TimeOfMove += Time.unscaledDeltaTime;
          }
          // Nudge: on the first frame of a push, or when the stick is pushed further by more than
          // 0.1 while TimeOfMove is not positive, the cursor jumps 0.75 world units from the
          // cursor object's position in the stick direction. TimeOfMove is then set to a tenth of
          // the frame time, a small positive value that passes the following frames to the
          // continuous branch.
          if (StartMoveByCoursor || (TimeOfMove <= 0f && resultCoef > 0.0f && resultCoef - PrevMagnitude > 0.1f))
          {
            if (CursorOffset != Vector2.zero)
            {
              CursorOffset = CursorOffset.normalized * 0.75f;
            }
            // Converting the offset and the world origin to screen space and subtracting them
            // turns a world-space vector into a pixel delta for this camera.
            CursorOffset = Camera.main.WorldToScreenPoint(CursorOffset) - Camera.main.WorldToScreenPoint(Vector2.zero);
            VirtualCursorPosition = new Vector2(PadCursor.transform.position.x, PadCursor.transform.position.y) + CursorOffset;
            TimeOfMove = Time.unscaledDeltaTime * 0.1f;
            NeedToSnapCursorToTargetX = true;
          }
          else if (resultCoef > 0f)
          {
            TimeOfMove = Mathf.Clamp((TimeOfMove + Time.unscaledDeltaTime), 0f, 1f);
            float SummCoef = Mathf.Pow(CursorOffset.magnitude, 2f);
            CursorOffset = CursorOffset.normalized * SummCoef;
            CursorOffset = Camera.main.WorldToScreenPoint(CursorOffset * 0.25f * TimeOfMove) - Camera.main.WorldToScreenPoint(Vector2.zero);
            VirtualCursorPosition += CursorOffset;
            NeedToSnapCursorToTargetX = true;
          }
          PrevMagnitude = resultCoef;
        }
        //-----------------
        //-----------------
        if (CYEWorldController.Get() && CYEWorldController.Get().StoryMapController && CYEWorldController.Get().StoryMapController.IsInitialized() && WasFirstPadMove)
        {
          // On an initialized story map, x is clamped to the screen span of GlobalBounds. When
          // MaxXVisiblePos is not -666, the right limit is tightened to the screen x of 1.5 world
          // units past it.
          float MinXPosOnScreen = Camera.main.WorldToScreenPoint(CYEWorldController.Get().GlobalBounds.min).x;
          float MaxXPosOnScreen = Camera.main.WorldToScreenPoint(CYEWorldController.Get().GlobalBounds.max).x;
          if (CYEWorldController.Get().StoryMapController.MaxXVisiblePos != -666f)
          {
            float MaximalScreenPosX = Camera.main.WorldToScreenPoint(new Vector3(CYEWorldController.Get().StoryMapController.MaxXVisiblePos + 1.5f, 0f, 0f)).x;
            if (MaxXPosOnScreen > MaximalScreenPosX)
            {
              MaxXPosOnScreen = MaximalScreenPosX;
            }
          }
          VirtualCursorPosition.x = Mathf.Clamp(VirtualCursorPosition.x, MinXPosOnScreen, MaxXPosOnScreen);
          // IsSomeFreshTarget marks a camera target set by a snap. A stick move in this call
          // clears it; otherwise the cursor x is held at the screen position of TargetPosX.
          if (CYEWorldController.Get().StoryMapController.IsSomeFreshTarget)
          {
            if (NeedToSnapCursorToTargetX)
            {
              CYEWorldController.Get().StoryMapController.IsSomeFreshTarget = false;
            }
            else if (CYEWorldController.Get().StoryMapController.TargetPosX != -666f)
            {
              VirtualCursorPosition.x = Camera.main.WorldToScreenPoint(new Vector3(CYEWorldController.Get().StoryMapController.TargetPosX, 0f, 0f)).x;
            }
          }
          // Edge scrolling: with no fresh target pending, a cursor closer than one tile width (the
          // screen size of 1 world unit) to a screen edge sets TargetPosX to the world x of the
          // clamped edge point. For example, with 64 pixel tiles, a cursor at screen x 30 targets
          // the world x of screen x 64.
          if(!CYEWorldController.Get().StoryMapController.IsSomeFreshTarget)
          {
            float TileWidth = Camera.main.WorldToScreenPoint(new Vector3(1f, 0f, 0f)).x - Camera.main.WorldToScreenPoint(new Vector3(0f, 0f, 0f)).x;
            float TestPosOnScreen = Mathf.Clamp(VirtualCursorPosition.x, TileWidth, Screen.width - TileWidth);
            if (TestPosOnScreen != VirtualCursorPosition.x)
            {
              if (VirtualCursorPosition.x < TestPosOnScreen)
              {  
                CYEWorldController.Get().StoryMapController.TargetPosX = Camera.main.ScreenToWorldPoint(new Vector3(TestPosOnScreen, 0f, 0f)).x;
              }
              else if (VirtualCursorPosition.x > TestPosOnScreen)
              {
                CYEWorldController.Get().StoryMapController.TargetPosX = Camera.main.ScreenToWorldPoint(new Vector3(TestPosOnScreen, 0f, 0f)).x;
              }
            }
          }
        }
        else
        {
          // Without an initialized story map, x is kept inside the screen width. In both cases y
          // is then clamped to the screen height.
          VirtualCursorPosition.x = Mathf.Clamp(VirtualCursorPosition.x, 0f, Screen.width);
        }
        //-----------------
        VirtualCursorPosition.y = Mathf.Clamp(VirtualCursorPosition.y, 0f, Screen.height);
        //-----------------
        if (CYEWorldController.Get())
        {
          // A battle panel that was just hidden counts like an LB or RB press, so the cursor snaps
          // back to one of this owner's squads.
          bool WasSomeFreshTargetAfterBattleEnd = false;
          if (CYEStoryMapUI.Get() != null && CYEStoryMapUI.Get().IsBattlePanelJustHidded)
          {
            WasSomeFreshTargetAfterBattleEnd = true;
          }
          //-----------------
          bool WasSomeAlternativeUiNavigation = (IsLTPressed || IsRTPressed);
          bool WasNavigationButtonPressed = (Pressed_LB || Pressed_RB || WasSomeFreshTargetAfterBattleEnd);
          if (WasSomeAlternativeUiNavigation || WasNavigationButtonPressed)
          {
            List<Vector3> SnapElementsPositions = new List<Vector3>();
            bool Pressed_LST = false;
            bool Pressed_RST = false;
            if (WasSomeAlternativeUiNavigation)
            {
              Pressed_LST = IsLTPressed;
              Pressed_RST = IsRTPressed;
              //-----------------
              foreach (CYEBuildingController B in CYEWorldController.Get().AllBuildings)
              {
                if (B && B.Tile && B.Tile.Enterable)
                {
                  SnapElementsPositions.Add(B.Tile.transform.position);
                }
              }
              if (CYEWorldController.Get().StoryMapController)
              {
                foreach (CYEStoryMapBattleController SMBC in CYEWorldController.Get().StoryMapController.AllStoryMapBattles)
                {
                  if (SMBC != null && SMBC.Tile && SMBC.Tile.Enterable && SMBC.gameObject.GetActive())
                  {
                    SnapElementsPositions.Add(SMBC.Tile.transform.position);
                  }
                }
              }
            }
            else if (WasNavigationButtonPressed)
            {
              Pressed_LST = Pressed_LB;
              Pressed_RST = Pressed_RB;
              foreach (CYESquadController sq in CYEWorldController.Get().AllSquads)
              {
                if (sq != null && sq.Player == OwningPlayer && sq.SquadTile.Enterable)
                {
                  SnapElementsPositions.Add(sq.transform.position);
                }
              }
            }
            if (SnapElementsPositions.Count > 0)
            {
              // Sort key: the x difference times 10000 plus the y difference times 100, cast to
              // int, which orders mainly by x and then by y. For example, an x difference of 0.5
              // gives 5000, while an x difference of -0.01 with a y difference of 2 gives -100 +
              // 200 = 100.
              SnapElementsPositions.Sort((Vector3 a, Vector3 b) =>
              {
                return (int)((a.x - b.x) * 10000f + (a.y - b.y) * 100f);
              }
              );
              // The cursor's world position is shifted by (0.05, 0.05) back for the left input and
              // forward for the right input before distances are measured. T is the tile under the
              // unshifted cursor.
              Vector3 CursorPosition = Camera.main.ScreenToWorldPoint(VirtualCursorPosition);
              CYETileController T = CYEWorldController.Get().GetTileControllerAt(Camera.main.ScreenToWorldPoint(VirtualCursorPosition));
              if (Pressed_LST)
              {
                CursorPosition -= new Vector3(0.05f, 0.05f, 0f);
              }
              if (Pressed_RST)
              {
                CursorPosition += new Vector3(0.05f, 0.05f, 0f);
              }
              int TargetIndex = -1;
              bool WasTHandled = false;
              int ElementIndex = 0;
              float MinMag = 99999f;
              // Finds the element nearest in 2D (z is set to 0) and records whether any element
              // lies on a tile with the same x as the cursor's tile.
              foreach (Vector3 Vec3 in SnapElementsPositions)
              {
                Vector4 MVec4 = Vec3 - CursorPosition;
                MVec4.z = 0;
                float Mag = MVec4.magnitude;
                if (TargetIndex == -1 || Mag < MinMag)
                {
                  TargetIndex = ElementIndex;
                  MinMag = Mag;
                }
                if (!WasTHandled)
                {
                  CYETileController MT = CYEWorldController.Get().GetTileControllerAt(Vec3);
                  if (T && MT && T.transform.position.x == MT.transform.position.x)
                  {
                    WasTHandled = true;
                  }
                }
                ElementIndex++;
              }
              if (TargetIndex >= 0)
              {
                // If the nearest element is within 0.15 world units, the cursor is treated as
                // already on it, and the index moves one step in the pressed direction, wrapping
                // around the sorted list. With 4 elements, right from index 3 goes to 0, and left
                // from 0 goes to 3.
                if (MinMag <= 0.15f)
                {
                  if (Pressed_RST)
                  {
                    TargetIndex++;
                    if (TargetIndex >= SnapElementsPositions.Count)
                    {
                      TargetIndex -= SnapElementsPositions.Count;
                    }
                  }
                  else if (Pressed_LST)
                  {
                    TargetIndex--;
                    if (TargetIndex < 0)
                    {
                      TargetIndex += SnapElementsPositions.Count;
                    }
                  }
                }
                if (TargetIndex >= 0 && TargetIndex < SnapElementsPositions.Count)
                {
                  Vector3 MVe3 = SnapElementsPositions[TargetIndex];
                  // When no element shares the cursor tile's x and the chosen element lies on the
                  // wrong side for the pressed direction, the list is walked in that direction to
                  // the first element whose tile is at or past the cursor tile's x. The walk stops
                  // at the ends of the list without wrapping and keeps the earlier choice if
                  // nothing qualifies.
                  if (T && !WasTHandled)
                  {
                    CYETileController MT = CYEWorldController.Get().GetTileControllerAt(MVe3);
                    if (T && MT)
                    {
                      if ((Pressed_LST && MT.transform.position.x > T.transform.position.x) ||
                          (Pressed_RST && MT.transform.position.x < T.transform.position.x))
                      {
                        for (int i = TargetIndex; ;)
                        {
                          if (Pressed_RST)
                          {
                            i++;
                          }
                          else if (Pressed_LST)
                          {
                            i--;
                          }
                          else
                            break;
                          if (i < 0 || i >= SnapElementsPositions.Count)
                          {
                            break;
                          }
                          //-----------------
                          CYETileController MTestTile = CYEWorldController.Get().GetTileControllerAt(SnapElementsPositions[i]);
                          if (MTestTile != null)
                          {
                            if ((Pressed_LST && MTestTile.transform.position.x <= T.transform.position.x) ||
                                (Pressed_RST && MTestTile.transform.position.x >= T.transform.position.x))
                            {
                              TargetIndex = i;
                              MVe3 = SnapElementsPositions[i];
                              break;
                            }
                          }
                        }
                      }
                    }
                  }
                  // The chosen element becomes the cursor position and, on the story map, the
                  // camera's fresh target. Later calls hold the cursor x there until the stick
                  // moves.
                  VirtualCursorPosition = Camera.main.WorldToScreenPoint(MVe3);
                  if (CYEWorldController.Get().StoryMapController)
                  {
                    CYEWorldController.Get().StoryMapController.TargetPosX = MVe3.x;
                    CYEWorldController.Get().StoryMapController.IsSomeFreshTarget = true;
                  }
                }
              }
            }
          }
          if (WasFirstPadMove && PadCursor)
          {
            if (!CYEWorldController.Get().StoryMapController || CYEWorldController.Get().StoryMapController.IsInitialized())
            {
              // Final tile snap: the camera's OffsetPosition, converted to a screen delta, is
              // subtracted from x. The point then goes to world space, through SnapToEveryTile and
              // back to screen space, and both PadCursor and SnappedCursorPosition take the
              // result.
              VirtualCursorPosition.x = VirtualCursorPosition.x - (Camera.main.WorldToScreenPoint(CYEWorldController.Get().MainCamera.OffsetPosition).x - Camera.main.WorldToScreenPoint(Vector3.zero).x);
              Vector3 VC = new Vector3(VirtualCursorPosition.x, VirtualCursorPosition.y, 0);
              VC = Camera.main.ScreenToWorldPoint(VC);
              VC = CYEWorldController.Get().SnapToEveryTile(VC);
              VC = Camera.main.WorldToScreenPoint(VC);
              PadCursor.transform.position = VC;
              SnappedCursorPosition = VC;
              // When the snapped point differs from the last stored one and the stick did not move
              // the cursor in this call, VirtualCursorPosition is replaced by the snapped point,
              // stored in LastCursorOffset, and the hide timer resets. During stick moves the
              // unsnapped position is kept, so movement smaller than a tile keeps adding up.
              if (VC.x != LastCursorOffset.x || VC.y != LastCursorOffset.y)
              {
                if (!NeedToSnapCursorToTargetX)
                {
                  CYEMainConfig.Get().TimeToHideCursor = 0f;
                  VirtualCursorPosition = LastCursorOffset = new Vector2(VC.x, VC.y);
                }
              }
            }
          }
        }
      }
    }
    return VirtualCursorPosition;
  }
  //--------------------------------------------------------------------------------------------------------------------
  //--------------------------------------------------------------------------------------------------------------------//------------------------------------------------------------------------------------------------------------------------
  public static bool IsBackButton()
  {
    // Static check for a Back press on any human player's pad this frame. In a world scene it
    // tests the controllers of the leading and opposing players; in the main menu it tests those
    // of player 1 and player 2. Only controllers whose runtime type is exactly CYEPadController
    // are tested.
    CYEHumanArmyController HAC = null;
    if (CYEWorldController.Get())
    {
      //--------------------------------------------------------
      HAC = CYEWorldController.Get().GetHumanArmyController(CYEWorldController.Get().GetLeadingPlayer());
      if (HAC && HAC.InputController && HAC.InputController.GetType() == typeof(CYEPadController) && (HAC.InputController as CYEPadController).GetButtonDown(CYEPadController.PAD_BUTTON.BACK))
      {
        return true;
      }
      //--------------------------------------------------------
      HAC = CYEWorldController.Get().GetHumanArmyController(CYEWorldController.Get().GetOpponentPlayer());
      if (HAC && HAC.InputController && HAC.InputController.GetType() == typeof(CYEPadController) && (HAC.InputController as CYEPadController).GetButtonDown(CYEPadController.PAD_BUTTON.BACK))
      {
        return true;
      }
    }
    if (CYEMainMenuUI.Get())
    {
      //--------------------------------------------------------
      HAC = CYEMainMenuUI.Get().HumanArmyControllerPlayer1;
      if (HAC && HAC.InputController && HAC.InputController.GetType() == typeof(CYEPadController) && (HAC.InputController as CYEPadController).GetButtonDown(CYEPadController.PAD_BUTTON.BACK))
      {
        return true;
      }
      //--------------------------------------------------------
      HAC = CYEMainMenuUI.Get().HumanArmyControllerPlayer2;
      if (HAC && HAC.InputController && HAC.InputController.GetType() == typeof(CYEPadController) && (HAC.InputController as CYEPadController).GetButtonDown(CYEPadController.PAD_BUTTON.BACK))
      {
        return true;
      }
    }
    return false;
  }
  //--------------------------------------------------------------------------------------------------------------------
  //--------------------------------------------------------------------------------------------------------------------//------------------------------------------------------------------------------------------------------------------------
  protected override void CreateInputModes()
  {
    // Fills input mode slots 0 to 4 with modes for game, setup phase, items, main menu and none,
    // and gives each one this controller.
    InputModes[0] = new ELVONEXInputModeGamePad(CYEINPUTMODE.GAME, this);
    InputModes[1] = new CYEInputModeSetupPhasePad(CYEINPUTMODE.SETUPPHASE, this);
    InputModes[2] = new CYEInputModeItemsPad(CYEINPUTMODE.ITEMS, this);
    InputModes[3] = new CYEInputModeMainManuPad(CYEINPUTMODE.MAIN_MENU, this);
    InputModes[4] = new ELVONEXInputMode(CYEINPUTMODE.NONE, this);
  }
  //--------------------------------------------------------------------------------------------------------------------
}
