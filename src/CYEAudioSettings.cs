/*
 * Serializable audio settings that Unity shows and saves inside the object that owns them. It
 * holds a prefab for spawned sound objects, with a default pitch range of 0.95 to 1.05 and a
 * volume variation, plus single clips and clip arrays for building, tile, swamp, squad, win, lose
 * and beer tribute events.
 */
using UnityEngine;
using UnityEngine.Audio;

[System.Serializable]
public class CYEAudioSettings {
    public GameObject SpawnSoundObjectPrefab;
    public float MinSpawnSoundObjectPitch = 0.95f;
    public float MaxSpawnSoundObjectPitch = 1.05f;
    public float SpawnSoundObjectVolumeVar = 0.1f;
    public AudioClip BuildingSound;
    public AudioClip BuildingTakingOverSound;
    public AudioClip[] BuildingTakeOverFinishSounds;

    public AudioClip[] BuildingFinishedSounds;

    public AudioClip[] TileTakingOverSounds;

    public AudioClip[] MovementInSwampSounds;
    public AudioClip[] TileTakeOverFinishSounds;
    public AudioClip[] SquadDeathSounds;

    public AudioClip[] SquadPersonDeathSounds;

    public AudioClip WinSplashSound;
    public AudioClip WinMusic;
    public AudioClip LoseSplashSound;
    public AudioClip LoseMusic;

    public AudioClip[] BeerTributeDropSounds;
    public AudioClip[] BeerTributePickSounds;

    /// <summary>
    /// When true, every spawned sound takes DefaultMinDistance (10) as its minimum distance.
    /// </summary>
    public bool SameVolumeAndMinDistanceForAllSounds;
    public float DefaultMinDistance = 10;
}
