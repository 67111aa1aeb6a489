/*
 * Serializable input and UI settings. They hold 32 and 64 cursor texture variants, sprite sets for
 * red, yellow and grey buttons, per-platform icons, and message box, path drawing and squad count
 * prefabs. Path sounds, path length, person move timing, radial menu switches and movement rules
 * complete the set. Three nested serializable classes group the paired values.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class CYEInputSettings {

    /// <summary>
    /// Pairs one cursor texture with a time value, collected in the 32 and 64 lists below.
    /// </summary>
    [System.Serializable]
    public class CursorTextures {
        public Texture2D CursorTexture;
        public float TimeToNextTexture;
    }

    /// <summary>
    /// Pairs a button's normal sprite with a Unity UI SpriteState, which holds the sprites for its
    /// other interaction states.
    /// </summary>
    [System.Serializable]
    public class ButtonSpriteStateSet {
        public Sprite NormalSprite;
        public SpriteState Set;
    }

    /// <summary>
    /// A default sprite with an Android-specific alternative.
    /// </summary>
    [System.Serializable]
    public class IconForPlatform {
        public Sprite Default;
        public Sprite Android;
    }

    public Texture2D HoldingCursorTexture32;
    public Texture2D HoldingCursorTexture64;
    /// <summary>
    /// HideInInspector keeps this runtime value out of the inspector, but as a public field it is
    /// still serialized.
    /// </summary>
    [HideInInspector] public float CurrentCursorAnimationTime;
    public bool ToggleGraphicCursor = true;
    public List<CursorTextures> CursorTextures32 = new List<CursorTextures>();
    public List<CursorTextures> CursorTextures64 = new List<CursorTextures>();


    public ButtonSpriteStateSet RedButtonSpriteState;
    public ButtonSpriteStateSet YellowButtonSpriteState;
    public ButtonSpriteStateSet GreyButtonSpriteState;

    public List<IconForPlatform> IconForPlatformSetups = new List<IconForPlatform>();

    public GameObject GenericMessageBox;
    public GameObject GenericMessageBoxNoHeader;

    public GameObject LineDrawerPrefab;
    public GameObject GeneriaLineDrawerPrefab;
    public GameObject StoryMapLineDrawerPrefab;
    public GameObject StoryMapSquadTargetPrefab;
    public bool ShowSquadPathInStoryMap;
    public bool BlinkingSelectedSquad;
    public GameObject SquadCountButtonPrefab;
    public GameObject SquadSmoothCountButtonPrefab;
    public CYESquadSmoothCountController SquadSmoothCountPanelPlayer1Prefab;
    public CYESquadSmoothCountController SquadSmoothCountPanelPlayer2Prefab;

    public AudioClip AddingPathSound;
    public AudioClip DeletePathSound;

    public int MaxPathLenght = 10;
    public float StartMoveDelay = 1.0f;
    /// <summary>
    /// Added to the move period for each second past StartMoveDelay; the negative default shortens
    /// the period down to MinPersonMovePeriod.
    /// </summary>
    public float PersonMoveAcceleration = -0.01f;
    public float MinPersonMovePeriod = 0.01f;
    public float PersonMovePeriod = 0.1f;
    public float WrongPathTransparency = 0.5f;

    public bool RadialMenuForPeopleToSend = true;
    public bool RadialMenuSmoothNumberSetting = true;
    public bool RadialMenuTapTap = true;
    public bool RadialMenuTenHalfFull = true;
    public bool CancelOnlyAfterTapOnSquad = true;
    public bool CancelAfterSendingPeople = true;
    public bool AutomaticPath = true;

    /// <summary>
    /// Defaults to opaque green.
    /// </summary>
    public Color ColorMixSelectedSquad = new Color(0, 1, 0, 1);

    public bool CanDragStoryMap = true;
    public bool CanSendOversizePeopleCount = true;
    public bool CanMoveTroughSameType = true;
    public bool ContinueSquadMovementPathAfterBlocking = true;
}
