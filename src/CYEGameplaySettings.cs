/*
 * Serializable gameplay tuning. It covers UI, flag and banner prefabs, the default squad, rules
 * for moving and seizing, game speed and the per-squad people cap. It also holds AI controller
 * prefabs per difficulty, minimums for kills and takeovers, tile materials, beer tribute icons,
 * and hint and goal display switches.
 */
using UnityEngine;
using System.Collections.Generic;

#region I2
using I2.Loc;
#endregion

[System.Serializable]
public class CYEGameplaySettings {

    /// <summary>
    /// One difficulty entry: an internal name and a localized name, paired with two AI controller
    /// prefabs, a default one and one for scenes with resources.
    /// </summary>
    [System.Serializable]
    public class AIArmyControllerByDifficultSet {
        public string DifficultLevelName;
        public string LocalizedName;
        public GameObject DefaultController;
        public GameObject ForSceneWithResourcesController;
    }

    public GameObject IngameUIPrefab;
    public GameObject StoryMapUIPrefab;
    public GameObject AlmanachPrefab;
    public GameObject SquadFlagPrefab;
    public Vector3 SquadMoveOrderFlagOffset;
    public GameObject BuildingBannerPrefab;
    public GameObject StoryMapBannerPrefab;

    public CYESquadController DefaultSquad;

    public bool MoveAndSeize;

    public float GameSpeed = 1.0f;
    public float PeopleCapPerSquad = 50.0f;

    public bool CanMoveFromEnemyToEnemyTile;


    public List<AIArmyControllerByDifficultSet> AIArmyControllerByDifficultSets = new List<AIArmyControllerByDifficultSet>();

    /// <summary>
    /// Hidden from the inspector but still serialized, starting at 1.
    /// </summary>
    [HideInInspector]
    public float VisiblePeopleRatio = 1.0f;
    public float DefaultHPFracture = 1.0f;
    public float MinimumKillCountPerSquad = 0.1f;
    public float MinimumTileTakeOverSpeed = 0.1f;
    public float BuildingSinglePersonCostTimeInterval = 0.1f;
    public float TileMorphingProgressFalldownTimeMult = 0.05f;
    public float NoMyTileMoveSpeedMultiply = 0.5f;

    public Material TileMorphMaterial = null;
    public Material OurDefaultMaterial = null;

    public GameObject BarbarianSquadSelectionPrefab;
    public GameObject GeneriaSquadSelectionPrefab;

    public int MaxBeerTributeCountPerIcon = 10;
    public GameObject BeerTributeIconPrefab;

    public bool HideAdditionalGoalsBeforeMain;

    /// <summary>
    /// When true, DefaultShowHints decides whether hints show, over the player's saved choice.
    /// </summary>
    public bool ForceSetShowHintsToDefault = false;
    public bool DefaultShowHints = true;
}
