// Stand-in for the Unity engine (not the engine itself): keeps its contract so the game's scripts run without it. No rendering.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
	// Keeps its exposed parameters, groups and snapshots; mixes nothing.
	public partial class AudioMixer : Object
	{
		internal readonly List<AudioMixerGroup> groups = new List<AudioMixerGroup>();
		internal readonly List<AudioMixerSnapshot> snapshots = new List<AudioMixerSnapshot>();
		readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

		public AudioMixerGroup outputAudioMixerGroup;

		public AudioMixer(string name)
		{
			this.name = name;
		}

		// Every name is taken as an exposed parameter.
		public bool SetFloat(string name, float value)
		{
			parameters[name] = value;
			return true;
		}

		// False for a parameter never set (its value would come from the mixer asset).
		public bool GetFloat(string name, out float value)
		{
			return parameters.TryGetValue(name, out value);
		}

		// Hands the parameter back to the snapshots.
		public bool ClearFloat(string name)
		{
			parameters.Remove(name);
			return true;
		}

		// Groups whose path ("Master/Music/...") contains subPath.
		public AudioMixerGroup[] FindMatchingGroups(string subPath)
		{
			List<AudioMixerGroup> found = new List<AudioMixerGroup>();
			foreach (AudioMixerGroup g in groups)
			{
				if (g.Path().Contains(subPath))
				{
					found.Add(g);
				}
			}
			return found.ToArray();
		}

		public AudioMixerSnapshot FindSnapshot(string name)
		{
			foreach (AudioMixerSnapshot s in snapshots)
			{
				if (s.name == name)
				{
					return s;
				}
			}
			return null;
		}

		// The snapshot last transitioned to.
		public AudioMixerSnapshot currentSnapshot { get; internal set; }
	}

	public partial class AudioMixerGroup : Object
	{
		public AudioMixer audioMixer { get; private set; }
		public AudioMixerGroup parent { get; private set; }

		// A group of the mixer under parent (null: at the top).
		public AudioMixerGroup(AudioMixer mixer, string name, AudioMixerGroup parent = null)
		{
			this.name = name;
			audioMixer = mixer;
			this.parent = parent;
			mixer.groups.Add(this);
		}

		internal string Path()
		{
			return parent == null ? name : parent.Path() + "/" + name;
		}
	}

	public partial class AudioMixerSnapshot : Object
	{
		public AudioMixer audioMixer { get; private set; }

		public AudioMixerSnapshot(AudioMixer mixer, string name)
		{
			this.name = name;
			audioMixer = mixer;
			mixer.snapshots.Add(this);
		}

		// The mixer takes this snapshot (at once: nothing is mixed).
		public void TransitionTo(float timeToReach)
		{
			audioMixer.currentSnapshot = this;
		}
	}
}
