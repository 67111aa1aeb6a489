// Stand-in for the Unity engine (not the engine itself): keeps its contract so the game's scripts run without it. No rendering.
using UnityEngine.Audio;

namespace UnityEngine
{
	public enum AudioDataLoadState
	{
		Unloaded = 0,
		Loading = 1,
		Loaded = 2,
		Failed = 3
	}

	// Sound data is not kept, only its size.
	public partial class AudioClip : Object
	{
		public bool preloadAudioData = true;
		int m_Samples;
		int m_Channels = 1;
		int m_Frequency = 44100;

		AudioClip()
		{
		}

		public int samples { get { return m_Samples; } }
		public int channels { get { return m_Channels; } }
		public int frequency { get { return m_Frequency; } }
		public float length { get { return m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f; } }
		public AudioDataLoadState loadState { get; private set; } = AudioDataLoadState.Loaded;

		public bool UnloadAudioData()
		{
			loadState = AudioDataLoadState.Unloaded;
			return true;
		}

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip c = new AudioClip();
			c.name = name;
			c.m_Samples = lengthSamples;
			c.m_Channels = channels;
			c.m_Frequency = frequency;
			return c;
		}
	}

	// Global listener settings, kept.
	public partial class AudioListener : Behaviour
	{
		public static float volume = 1f;
		public static bool pause;
	}

	// Plays nothing: tracks what would be playing on the unscaled clock.
	public partial class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		public int priority = 128;
		public float spatialBlend;
		public float panStereo;
		public float minDistance = 1f;
		public float maxDistance = 500f;
		public bool ignoreListenerPause;
		public bool ignoreListenerVolume;
		public AudioMixerGroup outputAudioMixerGroup;

		[System.NonSerialized] bool playing;
		[System.NonSerialized] bool paused;
		// Clock time at which the clip's start is (or was) heard; later than now while delayed.
		[System.NonSerialized] float startClock;
		[System.NonSerialized] float pausedAt;
		[System.NonSerialized] float oneShotsEnd = float.NegativeInfinity;

		public bool isPlaying
		{
			get
			{
				float now = Clock();
				if (now < oneShotsEnd)
				{
					return true;
				}
				if (!playing || paused || clip == null)
				{
					return false;
				}
				return loop || now < startClock + ClipDuration();
			}
		}

		// Position in the clip, in seconds.
		public float time
		{
			get
			{
				if (!playing || clip == null)
				{
					return 0f;
				}
				float elapsed = ((paused ? pausedAt : Clock()) - startClock) * Mathf.Abs(pitch);
				if (elapsed <= 0f)
				{
					return 0f;
				}
				if (loop && clip.length > 0f)
				{
					return elapsed % clip.length;
				}
				return Mathf.Min(elapsed, clip.length);
			}
			set
			{
				startClock = (paused ? pausedAt : Clock()) - value / (pitch == 0f ? 1f : Mathf.Abs(pitch));
			}
		}

		public void Play()
		{
			playing = true;
			paused = false;
			startClock = Clock();
		}

		public void Play(ulong delaySamples)
		{
			float freq = clip != null && clip.frequency > 0 ? clip.frequency : 44100f;
			PlayDelayed(delaySamples / freq);
		}

		public void PlayDelayed(float delay)
		{
			playing = true;
			paused = false;
			startClock = Clock() + Mathf.Max(0f, delay);
		}

		// Does not change clip; heard alongside it until that clip's length has passed.
		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip == null)
			{
				return;
			}
			float end = Clock() + clip.length / (pitch == 0f ? 1f : Mathf.Abs(pitch));
			oneShotsEnd = Mathf.Max(oneShotsEnd, end);
		}

		public void Stop()
		{
			playing = false;
			paused = false;
			oneShotsEnd = float.NegativeInfinity;
		}

		public void Pause()
		{
			if (playing && !paused)
			{
				paused = true;
				pausedAt = Clock();
			}
		}

		public void UnPause()
		{
			if (paused)
			{
				paused = false;
				startClock += Clock() - pausedAt;
			}
		}

		float ClipDuration()
		{
			return clip.length / (pitch == 0f ? 1f : Mathf.Abs(pitch));
		}

		// Sound runs in real time, whatever the time scale.
		static float Clock()
		{
			return Time.unscaledTime;
		}
	}
}
