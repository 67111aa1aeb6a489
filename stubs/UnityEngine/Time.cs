// Stand-in for the Unity engine (not the engine itself): keeps its contract so the game's scripts run without it. No rendering.
using System;

namespace UnityEngine
{
	// Simulated clock: each frame lasts EngineHost.FrameStep unscaled seconds; deltaTime = step * timeScale.
	public static class Time
	{
		static float s_Time, s_UnscaledTime, s_DeltaTime, s_UnscaledDeltaTime, s_FixedTime, s_LevelLoadTime;
		static bool s_InFixed;
		static float s_TimeScale = 1f;

		public static float time { get { return s_InFixed ? s_FixedTime : s_Time; } }
		public static float deltaTime { get { return s_InFixed ? fixedDeltaTime : s_DeltaTime; } }
		public static float unscaledTime { get { return s_UnscaledTime; } }
		public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
		public static float smoothDeltaTime { get { return s_DeltaTime; } }
		public static float realtimeSinceStartup { get { return s_UnscaledTime; } }
		public static float timeSinceLevelLoad { get { return s_Time - s_LevelLoadTime; } }
		public static float fixedTime { get { return s_FixedTime; } }
		public static float fixedDeltaTime = 0.02f;
		public static float maximumDeltaTime = 0.3333333f;
		public static int frameCount { get; private set; }

		public static float timeScale
		{
			get { return s_TimeScale; }
			set
			{
				if (value < 0f)
					throw new ArgumentException("Time.timeScale can't be negative.");
				s_TimeScale = value;
			}
		}

		internal static void Advance(float step)
		{
			frameCount++;
			s_UnscaledDeltaTime = step;
			s_UnscaledTime += step;
			s_DeltaTime = Math.Min(step, maximumDeltaTime) * s_TimeScale;
			s_Time += s_DeltaTime;
		}

		// True while a FixedUpdate step is due before the frame's time.
		internal static bool NextFixedStep()
		{
			if (fixedDeltaTime <= 0f || s_FixedTime + fixedDeltaTime > s_Time + 1e-6f)
				return false;
			s_FixedTime += fixedDeltaTime;
			s_InFixed = true;
			return true;
		}

		internal static void EndFixedSteps() { s_InFixed = false; }
		internal static void LevelLoaded() { s_LevelLoadTime = s_Time; }

		internal static void ResetState()
		{
			s_Time = s_UnscaledTime = s_DeltaTime = s_UnscaledDeltaTime = s_FixedTime = s_LevelLoadTime = 0f;
			s_InFixed = false;
			s_TimeScale = 1f;
			fixedDeltaTime = 0.02f;
			frameCount = 0;
		}
	}
}
