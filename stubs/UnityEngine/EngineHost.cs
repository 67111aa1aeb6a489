// Stand-in for the Unity engine (not the engine itself): keeps its contract so the game's scripts run without it. No rendering.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// What the start program and the tests use to drive the stand-in engine.
	public static class EngineHost
	{
		internal static readonly List<KeyValuePair<string, Action>> Scenes = new List<KeyValuePair<string, Action>>();
		internal static readonly Dictionary<string, Object> Resources = new Dictionary<string, Object>();

		// Length of one frame in unscaled seconds.
		public static float FrameStep = 1f / 60f;
		// Set by Application.Quit: the host should stop.
		public static bool QuitRequested { get; set; }

		// Build index = order of registration. build() creates the scene's objects (it runs inside Loading()).
		public static void RegisterScene(string name, Action build) { Scenes.Add(new KeyValuePair<string, Action>(name, build)); }

		// While open, Awake/OnEnable of new or activated scripts wait; when the outermost scope closes
		// they run in creation order (Awake for all, then OnEnable), as when a scene is deserialised.
		public static IDisposable Loading()
		{
			Engine.LoadingDepth++;
			return new Scope();
		}

		sealed class Scope : IDisposable
		{
			bool m_Closed;
			public void Dispose()
			{
				if (m_Closed)
					return;
				m_Closed = true;
				Engine.EndLoading();
			}
		}

		// Takes go and its children out of the scene: a prefab that gets no messages, is not found,
		// survives scene loads. Build it inside Loading() (or inactive) so that its scripts never wake.
		public static void MakeAsset(GameObject go)
		{
			Transform t = go.transform;
			if (t.m_Parent != null)
			{
				Engine.RemoveRef(t.m_Parent.m_Children, t);
				t.m_Parent = null;
			}
			Engine.Walk(t, c =>
			{
				c.m_GameObject.m_Asset = true;
				foreach (Component comp in c.m_GameObject.m_Components)
					Engine.StopCoroutines(r => r.m_Owner == comp);
			});
		}

		// For Resources.Load (a GameObject registered here becomes an asset).
		public static void RegisterResource(string path, Object asset)
		{
			if (asset is GameObject)
				MakeAsset((GameObject)asset);
			Resources[path] = asset;
		}

		// One frame in the engine's order.
		public static void Step()
		{
			if (Engine.InFrame)
				throw new InvalidOperationException("Step() called inside a frame.");
			Engine.InFrame = true;
			try
			{
				Time.Advance(FrameStep);
				Input.Advance();
				Engine.RunStarts();
				while (Time.NextFixedStep())
				{
					Engine.Dispatch("FixedUpdate");
					Engine.TickCoroutines(Engine.Phase.Fixed);
				}
				Time.EndFixedSteps();
				Engine.Dispatch("Update");
				Engine.TickCoroutines(Engine.Phase.Frame);
				Engine.TickInvokes();
				Engine.Dispatch("LateUpdate");
				Engine.TickCoroutines(Engine.Phase.EndOfFrame);
				Engine.ProcessDestroys();
			}
			finally
			{
				Engine.InFrame = false;
			}
			SceneManagement.SceneManager.LoadPending();
		}

		public static void RunFrames(int n)
		{
			for (int i = 0; i < n; i++)
				Step();
		}

		public static void RunSeconds(float s) { RunFrames((int)Math.Ceiling(s / FrameStep)); }

		// OnApplicationPause(bool) / OnApplicationFocus(bool) to every live script.
		public static void SetPaused(bool paused) { Engine.SendToAll("OnApplicationPause", paused, true); }
		public static void SetFocused(bool focused) { Engine.SendToAll("OnApplicationFocus", focused, true); }

		// Destroys everything and clears the registries, time, input, screen, platform and pending loads.
		// Application.persistentDataPath/dataPath are kept.
		public static void Reset()
		{
			Engine.Clear();
			Scenes.Clear();
			Resources.Clear();
			FrameStep = 1f / 60f;
			QuitRequested = false;
			SceneManagement.SceneManager.ResetState();
			Time.ResetState();
			Input.ResetState();
			Screen.ResetState();
			Application.ResetState();
			PlayerPrefs.ResetState();
		}
	}
}
