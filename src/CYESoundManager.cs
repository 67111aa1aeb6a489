using UnityEngine;
using System.Collections.Generic;

//////////////////////////////////////////////
//
// CYESoundManager
//
// Spawns one-shot and looped sounds as objects with an AudioSource, keeps their volume in
// step with the saved settings (SFX, music, voice), fades them in and out and removes them
// when they end.
//
//////////////////////////////////////////////
public class CYESoundManager : MonoBehaviour
{
	private static CYESoundManager m_Instance = null;

	/// <summary>
	/// The manager lives across scenes; the first call creates it when no scene has one.
	/// </summary>
	public static CYESoundManager Get()
	{
		if(m_Instance == null)
		{
			m_Instance = (CYESoundManager)FindObjectOfType(typeof(CYESoundManager));

			if(m_Instance == null)
			{
				GameObject managerObject = new GameObject("CYESoundManager");
				m_Instance = managerObject.AddComponent<CYESoundManager>();
			}
		}

		return m_Instance;
	}

	public const string MusicGroup = "Music";
	public const string VoiceGroup = "Voice";

	/// <summary>
	/// Seconds of FadeInMusic and FadeOutMusic.
	/// </summary>
	public float MusicFadeTime = 1f;

	class PlayingSound
	{
		public GameObject Object;
		public AudioSource Source;
		public string Group;
		public float Volume;
		public float Fade = 1f;
		// Fade change per second: above zero fades in, below zero fades out and removes the sound.
		public float FadeSpeed;
		public float Delay;
		public bool Started;
		// Seconds left for a sound that does not loop.
		public float TimeLeft;
	}

	private List<PlayingSound> Sounds = new List<PlayingSound>();

	void Awake()
	{
		if(m_Instance != null && m_Instance != this)
		{
			Destroy(gameObject);
			return;
		}

		m_Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	void OnDestroy()
	{
		if(m_Instance == this)
			m_Instance = null;
	}

	/// <summary>
	/// Plays a sound that has no place in the world (music, splashes).
	/// </summary>
	public GameObject SpawnSound(AudioClip clip, float volume, bool isLoop, float fadeInTime, float delay, string group = "", bool dontDestroyOnLoad = false)
	{
		return SpawnSound(clip, Vector3.zero, volume, false, isLoop, fadeInTime, delay, group, dontDestroyOnLoad);
	}

	/// <summary>
	/// Plays a clip at a position. The group "Music" follows the music volume, "Voice" the voice
	/// volume, the rest the SFX volume. randomPitch varies pitch and volume by the audio settings.
	/// Returns the sound object, or null without a clip.
	/// </summary>
	public GameObject SpawnSound(AudioClip clip, Vector3 position, float volume = 1, bool is3D = true, bool isLoop = false, float fadeInTime = 0, float delay = 0, string group = "", bool dontDestroyOnLoad = false, bool randomPitch = false)
	{
		if(!clip)
			return null;

		CYEAudioSettings settings = CYEMainConfig.Get() ? CYEMainConfig.Get().AudioSettings : null;

		GameObject soundObject = null;
		if(settings != null && settings.SpawnSoundObjectPrefab)
			soundObject = Instantiate(settings.SpawnSoundObjectPrefab, position, Quaternion.identity) as GameObject;
		if(!soundObject)
		{
			soundObject = new GameObject("Sound");
			soundObject.transform.position = position;
		}
		soundObject.name = "Sound " + clip.name;

		AudioSource source = soundObject.GetComponent<AudioSource>();
		if(!source)
			source = soundObject.AddComponent<AudioSource>();

		source.clip = clip;
		source.loop = isLoop;
		source.playOnAwake = false;
		source.spatialBlend = is3D ? 1f : 0f;
		source.pitch = 1f;
		if(settings != null && settings.SameVolumeAndMinDistanceForAllSounds)
			source.minDistance = settings.DefaultMinDistance;

		if(randomPitch && settings != null)
		{
			source.pitch = Random.Range(settings.MinSpawnSoundObjectPitch, settings.MaxSpawnSoundObjectPitch);
			volume = Mathf.Clamp01(volume + Random.Range(-settings.SpawnSoundObjectVolumeVar, settings.SpawnSoundObjectVolumeVar));
		}

		if(dontDestroyOnLoad)
			DontDestroyOnLoad(soundObject);

		PlayingSound sound = new PlayingSound();
		sound.Object = soundObject;
		sound.Source = source;
		sound.Group = group == null ? string.Empty : group;
		sound.Volume = volume;
		sound.Delay = delay;
		if(fadeInTime > 0)
		{
			sound.Fade = 0f;
			sound.FadeSpeed = 1f / fadeInTime;
		}
		sound.TimeLeft = clip.length / Mathf.Max(Mathf.Abs(source.pitch), 0.01f);
		Sounds.Add(sound);

		UpdateSound(sound, 0f);
		return soundObject;
	}

	/// <summary>
	/// Plays one clip picked at random from the list; null for an empty list.
	/// </summary>
	public GameObject SpawnRandomSound(AudioClip[] clips, Vector3 position, float volume = 1, bool is3D = true, bool isLoop = false, float fadeInTime = 0, float delay = 0, string group = "", bool dontDestroyOnLoad = false, bool randomPitch = false)
	{
		if(clips == null || clips.Length <= 0)
			return null;

		AudioClip clip = clips[Random.Range(0, clips.Length)];
		return SpawnSound(clip, position, volume, is3D, isLoop, fadeInTime, delay, group, dontDestroyOnLoad, randomPitch);
	}

	/// <summary>
	/// Plays a named UI sound through the sound list of the main config.
	/// </summary>
	public void PlaySoundType(string sound_type)
	{
		if(CYEMainConfig.Get())
			CYEMainConfig.Get().PlaySound(sound_type);
	}

	/// <summary>
	/// Fades the music playing now up from silence.
	/// </summary>
	public void FadeInMusic()
	{
		foreach(PlayingSound sound in Sounds)
		if(sound.Group == MusicGroup)
		{
			if(sound.FadeSpeed >= 0)
				sound.Fade = 0f;
			sound.FadeSpeed = MusicFadeTime > 0 ? 1f / MusicFadeTime : 1000f;
		}
	}

	/// <summary>
	/// Fades out and removes the music playing now. Music spawned after this call plays on.
	/// </summary>
	public void FadeOutMusic()
	{
		foreach(PlayingSound sound in Sounds)
		if(sound.Group == MusicGroup)
			sound.FadeSpeed = MusicFadeTime > 0 ? -1f / MusicFadeTime : -1000f;
	}

	public float GetSFXVolume()
	{
		return CYEGameStateController.Get().GameState.SFXVolume;
	}

	public void SetSFXVolume(float volume)
	{
		CYEGameStateController.Get().GameState.SFXVolume = Mathf.Clamp01(volume);
		UpdateVolumes();
	}

	public float GetMusicVolume()
	{
		return CYEGameStateController.Get().GameState.MusicVolume;
	}

	public void SetMusicVolume(float volume)
	{
		CYEGameStateController.Get().GameState.MusicVolume = Mathf.Clamp01(volume);
		UpdateVolumes();
	}

	public void SetVoiceVolume(float volume)
	{
		CYEGameStateController.Get().GameState.VoiceVolume = Mathf.Clamp01(volume);
		UpdateVolumes();
	}

	void UpdateVolumes()
	{
		foreach(PlayingSound sound in Sounds)
		if(sound.Source)
			sound.Source.volume = GetVolume(sound);
	}

	float GetVolume(PlayingSound sound)
	{
		float setting;
		if(sound.Group == MusicGroup)
			setting = CYEGameStateController.Get().GameState.GetMusicVolume();
		else if(sound.Group == VoiceGroup)
			setting = CYEGameStateController.Get().GameState.GetVoiceVolume();
		else
			setting = CYEGameStateController.Get().GameState.GetSFXVolume();

		return Mathf.Clamp01(sound.Volume * sound.Fade * setting);
	}

	/// <summary>
	/// Runs the delay, the fade and the end of one sound. Returns false once the sound is gone.
	/// </summary>
	bool UpdateSound(PlayingSound sound, float deltaTime)
	{
		if(!sound.Object || !sound.Source)
			return false;

		if(!sound.Started)
		{
			sound.Delay -= deltaTime;
			if(sound.Delay > 0)
			{
				sound.Source.volume = GetVolume(sound);
				return true;
			}

			sound.Started = true;
			sound.Source.Play();
			deltaTime = 0f;
		}

		if(sound.FadeSpeed != 0)
		{
			sound.Fade += sound.FadeSpeed * deltaTime;
			if(sound.Fade >= 1f)
			{
				sound.Fade = 1f;
				sound.FadeSpeed = 0f;
			}
			else if(sound.Fade <= 0f && sound.FadeSpeed < 0)
			{
				Destroy(sound.Object);
				return false;
			}
		}

		sound.Source.volume = GetVolume(sound);

		if(!sound.Source.loop)
		{
			sound.TimeLeft -= deltaTime;
			if(sound.TimeLeft <= 0f)
			{
				Destroy(sound.Object);
				return false;
			}
		}

		return true;
	}

	// Sounds go on while the game is paused, so they run on unscaled time.
	void Update()
	{
		for(int i = Sounds.Count - 1; i >= 0; i--)
		{
			if(!UpdateSound(Sounds[i], Time.unscaledDeltaTime))
				Sounds.RemoveAt(i);
		}
	}
}
