/*
 * Serializable inspector toggles for debug overlays, test buttons, multiplayer and gamepad
 * debugging, forced TV mode and analytics logs. Every flag starts off except
 * CeilingDisplayedSquadCount.
 */
using UnityEngine;

[System.Serializable]
public class CYEDebugSettings {
    public bool ShowComplexEffectsButton;
    public bool ShowFPS;
    public bool ShowResourcesDebug;
    public bool ShowDebugBattleName;
    public bool ShowItemDebugText;
    public bool ShowSquadDebugText;
    public bool ShowMissionGoalsOnStart;
    public bool ShowResetGameButton;
    public bool ShowUnlockAllButton;
    public bool ShowUISelectionRectangle;
    public bool ShowFasterButtonInMulti;
    public bool EnableMultiplayerDebugMode;
    public bool DebugGamePadInputs;
    public bool ForceTVMode;
    public bool ShowAnalyticsLogs;

    /// <summary>
    /// When true, displayed squad counts are rounded up.
    /// </summary>
    public bool CeilingDisplayedSquadCount = true;
}
