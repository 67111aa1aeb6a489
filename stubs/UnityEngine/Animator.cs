// Stand-in for the Unity engine (not the engine itself): keeps its contract so the game's scripts run without it. No rendering.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AnimatorUpdateMode
	{
		Normal = 0,
		AnimatePhysics = 1,
		UnscaledTime = 2
	}

	public partial class AnimationClip : Object
	{
		public float length;
		public float frameRate = 60f;
	}

	// The clips an animator's controller uses; the states are named like its clips.
	public partial class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips = new AnimationClip[0];
	}

	public struct AnimatorStateInfo
	{
		internal string m_Name;
		internal float m_Length;
		internal float m_NormalizedTime;
		internal float m_Speed;

		public bool IsName(string name)
		{
			if (m_Name == null)
			{
				return false;
			}
			// A state may be named alone or with its layer ("Base Layer.Name").
			return name == m_Name || name == "Base Layer." + m_Name;
		}

		public int shortNameHash { get { return m_Name == null ? 0 : Animator.StringToHash(m_Name); } }
		public int fullPathHash { get { return m_Name == null ? 0 : Animator.StringToHash("Base Layer." + m_Name); } }
		public float length { get { return m_Length; } }
		// Whole part: loops done; fraction: progress in the current loop.
		public float normalizedTime { get { return m_NormalizedTime; } }
		public float speed { get { return m_Speed; } }
	}

	// Keeps its parameters and the state last played; no state machine runs.
	public partial class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;
		public float speed = 1f;
		public AnimatorUpdateMode updateMode;
		public bool applyRootMotion;

		Dictionary<int, bool> bools = new Dictionary<int, bool>();
		Dictionary<int, int> ints = new Dictionary<int, int>();
		Dictionary<int, float> floats = new Dictionary<int, float>();
		HashSet<int> triggers = new HashSet<int>();

		[System.NonSerialized] string stateName;
		[System.NonSerialized] float stateTime;
		[System.NonSerialized] float lastClock = -1f;

		public static int StringToHash(string name)
		{
			// FNV-1a: stable across runs.
			unchecked
			{
				int h = (int)2166136261;
				foreach (char c in name)
				{
					h = (h ^ c) * 16777619;
				}
				return h;
			}
		}

		// Ready once it has a controller and is enabled on an active object.
		public bool isInitialized
		{
			get { return runtimeAnimatorController != null && isActiveAndEnabled; }
		}

		public void SetBool(string name, bool value) { bools[StringToHash(name)] = value; }
		public void SetBool(int id, bool value) { bools[id] = value; }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }

		public bool GetBool(int id)
		{
			bool v;
			return bools.TryGetValue(id, out v) && v;
		}

		public void SetInteger(string name, int value) { ints[StringToHash(name)] = value; }
		public void SetInteger(int id, int value) { ints[id] = value; }
		public int GetInteger(string name) { return GetInteger(StringToHash(name)); }

		public int GetInteger(int id)
		{
			int v;
			return ints.TryGetValue(id, out v) ? v : 0;
		}

		public void SetFloat(string name, float value) { floats[StringToHash(name)] = value; }
		public void SetFloat(int id, float value) { floats[id] = value; }
		public float GetFloat(string name) { return GetFloat(StringToHash(name)); }

		public float GetFloat(int id)
		{
			float v;
			return floats.TryGetValue(id, out v) ? v : 0f;
		}

		// A trigger stays set until reset (no transition consumes it here).
		public void SetTrigger(string name) { triggers.Add(StringToHash(name)); }
		public void SetTrigger(int id) { triggers.Add(id); }
		public void ResetTrigger(string name) { triggers.Remove(StringToHash(name)); }
		public void ResetTrigger(int id) { triggers.Remove(id); }

		// Not engine API: whether a trigger is set, for the stand-in's users.
		public bool IsTriggerSet(string name) { return triggers.Contains(StringToHash(name)); }

		public void Play(string stateName) { Play(stateName, -1, 0f); }
		public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }

		public void Play(string stateName, int layer, float normalizedTime)
		{
			this.stateName = stateName;
			float len = ClipLength(stateName);
			stateTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * len;
			lastClock = Clock();
		}

		// Advances the played state by deltaTime seconds (times speed).
		public void Update(float deltaTime)
		{
			Advance();
			stateTime += deltaTime * speed;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Advance();
			AnimatorStateInfo info = new AnimatorStateInfo();
			info.m_Name = stateName;
			info.m_Length = ClipLength(stateName);
			info.m_Speed = speed;
			// A state without a clip is done at once.
			info.m_NormalizedTime = info.m_Length > 0f ? stateTime / info.m_Length : (stateName == null ? 0f : 1f);
			return info;
		}

		// Time passes for the played state while enabled on an active object.
		void Advance()
		{
			float now = Clock();
			if (stateName != null && lastClock >= 0f && isActiveAndEnabled)
			{
				stateTime += (now - lastClock) * speed;
			}
			lastClock = now;
		}

		float Clock()
		{
			return updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledTime : Time.time;
		}

		float ClipLength(string clipName)
		{
			if (runtimeAnimatorController != null && clipName != null)
			{
				foreach (AnimationClip c in runtimeAnimatorController.animationClips)
				{
					if (c != null && c.name == clipName)
					{
						return c.length;
					}
				}
			}
			return 0f;
		}
	}
}
