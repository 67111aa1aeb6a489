// Stand-in for the Unity engine (not the engine itself): keeps its contract so the game's scripts run without it. No rendering.

namespace UnityEngine
{
	public enum ParticleSystemStopBehavior
	{
		StopEmittingAndClear = 0,
		StopEmitting = 1
	}

	// Particles are only counted, not drawn: emission at a constant rate over the emission
	// window, each particle living startLifetime. Time is the scaled game time.
	public partial class ParticleSystem : Component
	{
		/// <summary>
		/// Only the constant mode is kept; Unity's curve and random-between-two modes are absent,
		/// so every setting here is one number.
		/// </summary>
		public struct MinMaxCurve
		{
			public float constant;

			public MinMaxCurve(float constant)
			{
				this.constant = constant;
			}

			public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
		}

		public struct MinMaxGradient
		{
			public Color color;

			public MinMaxGradient(Color color)
			{
				this.color = color;
			}

			public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
		}

		// Views on the system: setting through a copy changes the system.
		public struct MainModule
		{
			readonly ParticleSystem ps;

			internal MainModule(ParticleSystem ps)
			{
				this.ps = ps;
			}

			public float duration { get { return ps.m_Duration; } set { ps.m_Duration = value; } }
			public bool loop { get { return ps.m_Loop; } set { ps.m_Loop = value; } }
			public MinMaxCurve startLifetime { get { return ps.m_StartLifetime; } set { ps.m_StartLifetime = value; } }
			public MinMaxCurve startSpeed { get { return ps.m_StartSpeed; } set { ps.m_StartSpeed = value; } }
			public MinMaxCurve startSize { get { return ps.m_StartSize; } set { ps.m_StartSize = value; } }
			public MinMaxGradient startColor { get { return ps.m_StartColor; } set { ps.m_StartColor = value; } }
			public int maxParticles { get { return ps.m_MaxParticles; } set { ps.m_MaxParticles = value; } }
			public bool playOnAwake { get { return ps.m_PlayOnAwake; } set { ps.m_PlayOnAwake = value; } }
			public float simulationSpeed { get { return ps.m_SimulationSpeed; } set { ps.m_SimulationSpeed = value; } }
		}

		public struct EmissionModule
		{
			readonly ParticleSystem ps;

			internal EmissionModule(ParticleSystem ps)
			{
				this.ps = ps;
			}

			public bool enabled { get { return ps.m_EmissionEnabled; } set { ps.m_EmissionEnabled = value; } }
			public MinMaxCurve rateOverTime { get { return ps.m_RateOverTime; } set { ps.m_RateOverTime = value; } }
		}

		float m_Duration = 5f;
		bool m_Loop = true;
		MinMaxCurve m_StartLifetime = 5f;
		MinMaxCurve m_StartSpeed = 5f;
		MinMaxCurve m_StartSize = 1f;
		MinMaxGradient m_StartColor = Color.white;
		int m_MaxParticles = 1000;
		bool m_PlayOnAwake = true;
		float m_SimulationSpeed = 1f;
		bool m_EmissionEnabled = true;
		MinMaxCurve m_RateOverTime = 10f;

		// Simulation clock, in seconds since the last fresh Play.
		[System.NonSerialized] bool started;
		[System.NonSerialized] bool playing;
		[System.NonSerialized] bool paused;
		[System.NonSerialized] float sim;
		[System.NonSerialized] float lastTime;
		[System.NonSerialized] float stopTime = float.PositiveInfinity;
		[System.NonSerialized] float clearTime;

		public MainModule main { get { return new MainModule(this); } }
		public EmissionModule emission { get { return new EmissionModule(this); } }

		// Old forms of the main module's settings.
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public float duration { get { return m_Duration; } }
		public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
		public Color startColor { get { return m_StartColor.color; } set { m_StartColor = value; } }

		public float time
		{
			get
			{
				Advance();
				return m_Loop && m_Duration > 0f ? sim % m_Duration : Mathf.Min(sim, m_Duration);
			}
		}

		public bool isPaused { get { return paused; } }

		public bool isEmitting
		{
			get
			{
				Advance();
				return started && !paused && sim < EmissionEnd();
			}
		}

		public bool isPlaying
		{
			get { return playing && !paused && IsAlive(); }
		}

		public bool isStopped
		{
			get { return !paused && !IsAlive(); }
		}

		public int particleCount
		{
			get
			{
				Advance();
				// Turning emission off zeroes the count at once, particles already emitted
				// included; in Unity those particles run out their lifetime.
				if (!started || !m_EmissionEnabled)
				{
					return 0;
				}
				float from = Mathf.Max(Mathf.Max(0f, sim - m_StartLifetime.constant), clearTime);
				float to = Mathf.Min(sim, EmissionEnd());
				if (to <= from)
				{
					return 0;
				}
				return Mathf.Min(m_MaxParticles, Mathf.FloorToInt(m_RateOverTime.constant * (to - from)));
			}
		}

		public bool IsAlive() { return IsAlive(true); }

		/// <summary>
		/// withChildren is ignored here and in Play, Stop, Pause and Clear; in Unity true also
		/// takes in child particle systems.
		/// </summary>
		public bool IsAlive(bool withChildren)
		{
			return isEmitting || particleCount > 0;
		}

		public void Play() { Play(true); }

		public void Play(bool withChildren)
		{
			Advance();
			if (paused)
			{
				paused = false;
			}
			else if (!playing || !IsAlive())
			{
				sim = 0f;
				clearTime = 0f;
				stopTime = float.PositiveInfinity;
				started = true;
			}
			playing = true;
			lastTime = Time.time;
		}

		public void Stop() { Stop(true, ParticleSystemStopBehavior.StopEmitting); }
		public void Stop(bool withChildren) { Stop(withChildren, ParticleSystemStopBehavior.StopEmitting); }

		// Emission ends now; live particles run out unless cleared.
		public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
		{
			Advance();
			playing = false;
			paused = false;
			stopTime = Mathf.Min(stopTime, sim);
			if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear)
			{
				clearTime = sim;
			}
		}

		public void Pause() { Pause(true); }

		public void Pause(bool withChildren)
		{
			Advance();
			if (started)
			{
				paused = true;
			}
		}

		public void Clear() { Clear(true); }

		public void Clear(bool withChildren)
		{
			Advance();
			clearTime = sim;
		}

		float EmissionEnd()
		{
			return m_Loop ? stopTime : Mathf.Min(m_Duration, stopTime);
		}

		void Advance()
		{
			float now = Time.time;
			if (started && !paused)
			{
				sim += (now - lastTime) * m_SimulationSpeed;
			}
			lastTime = now;
		}
	}
}
