/*
 * Serializable graphics settings, plus CYESpriteCombineContainer, a named sprite list kept in
 * SpritesCombineContainers. The fields cover people scale, death and explosion prefabs with their
 * probabilities and timings, idle intervals, splash and squad effect prefabs, and rain and swamp
 * toggles. They also hold the respect and water sprites, talk cloud, font presets and rich text
 * presets. GetDefaultFlagOffset is the only method: it adjusts the flag offset by the main
 * camera's Multiplier.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Groups sprites under a type name; both fields start empty rather than null.
/// </summary>
[System.Serializable]
public class CYESpriteCombineContainer {

    public string TypeName = string.Empty;
    public List<Sprite> SpritesContainer = new List<Sprite>();
}

[System.Serializable]
public class CYEGraphicsSettings {
    public float PeopleScale = 1.0f;
    public float TimeToDestroyPersonAfterDie;
    public GameObject BlobLightPrefab;
    public GameObject DuringBuildingEffectPrefab;
    public GameObject BuildingFinishEffectPrefab;
    public GameObject ExplosionPrefab;
    public GameObject ExplosionSmokeEffectPrefab;
    public float AnotherDieAnimationProbability = 0.5f;
    public float ExplodeDieAnimationProbability = 0.5f;
    public float ExplodeDieAnimAfterHitGroundProbability = 0.1f;
    public float MaxPersonCorpsesOnScene = 100;
    public float TimeToExplodeAfterDie = 0.15f;
    public float MinKickbackDieDistance = 0.5f;
    public float MaxKickbackDieDistance = 1f;

    public float MinFunnyIdleInterval = 4.0f;
    public float MaxFunnyIdleInterval = 15.0f;

    public Vector3 DefaultFlagOffset = new Vector3(0.35f, -0.35f, 0);

    public GameObject BloodSplashPrefab;

    public GameObject BloodExplodeEffectPrefab;
    public GameObject BuildingSkullPrefab;
    public GameObject[] SquadFightEffectPrefabs;
    public GameObject[] SquadMoveEffectPrefabs;
    public GameObject TileTakeOverEffectPrefab;
    public GameObject WaterSplashEffectPrefab;
    public GameObject SwampSplashEffectPrefab;
    public GameObject SquadOverSizeEffectPrefab;

    public bool RainEnabled = true;
    public bool ComplexSwampEnabled = true;

    public List<CYESpriteCombineContainer> SpritesCombineContainers = new List<CYESpriteCombineContainer>();

    public Sprite RespectAchievedSprite;
    public Sprite RespectUnachievedSprite;

    public Sprite InvertedWaterSprite;

    public CYESquadTalkCloud SquadTalkCloud;

    /// <summary>
    /// Returns a copy of DefaultFlagOffset with y lowered for three exact camera Multiplier values;
    /// Vector3 is a struct, so the field itself keeps its value. It calls CYEWorldController.Get()
    /// with no check, so a world controller with a MainCamera must exist.
    /// </summary>
    public Vector3 GetDefaultFlagOffset() {
        Vector3 baseOffset = DefaultFlagOffset;

        // These are exact float comparisons: 1.5 and 2 lower y by 0.01, 2.5 lowers it by 0.015,
        // and any other value, such as 1.75, leaves it unchanged. With the default offset and a
        // multiplier of 2.5, y becomes -0.365.
        if (CYEWorldController.Get().MainCamera.Multiplier == 1.5f) {
            baseOffset.y -= 0.01f;
        } else if (CYEWorldController.Get().MainCamera.Multiplier == 2f) {
            baseOffset.y -= 0.01f;
        } else if (CYEWorldController.Get().MainCamera.Multiplier == 2.5f) {
            baseOffset.y -= 0.015f;
        }

        return baseOffset;
    }

    public List<CYEFontController.FontPreset> FontsPresets = new List<CYEFontController.FontPreset>();

    public bool SwitchLanguage;

    public CYERichTextPresets RichTextPresets;
}
