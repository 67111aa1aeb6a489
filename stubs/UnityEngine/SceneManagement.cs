// Stand-in for the Unity engine (not the engine itself): keeps its contract so the game's scripts run without it. No rendering.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene
	{
		internal int m_Index;
		public int buildIndex { get { return m_Index; } }
		public string name { get { return IsValid() ? EngineHost.Scenes[m_Index].Key : null; } }
		public bool isLoaded { get { return IsValid() && SceneManager.GetActiveScene().m_Index == m_Index; } }
		public bool IsValid() { return m_Index >= 0 && m_Index < EngineHost.Scenes.Count; }
	}

	// Scenes are the builders registered with EngineHost.RegisterScene. A load asked for during a frame
	// happens at its end; otherwise at once.
	public static class SceneManager
	{
		static int s_Active = -1;
		static int s_Pending = -1;
		static LoadSceneMode s_PendingMode;
		static AsyncOperation s_PendingOp;
		static bool s_Loading;

		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		public static int sceneCount { get { return s_Active >= 0 ? 1 : 0; } }
		public static int sceneCountInBuildSettings { get { return EngineHost.Scenes.Count; } }
		internal static bool IsLoadPending { get { return s_Pending >= 0; } }

		public static Scene GetActiveScene() { return new Scene { m_Index = s_Active }; }

		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode) { Request(IndexOf(sceneName), sceneName, mode, null); }
		public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { Request(sceneBuildIndex, "#" + sceneBuildIndex, mode, null); }

		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { AsyncOperation op = new AsyncOperation(); return Request(IndexOf(sceneName), sceneName, mode, op) ? op : null; }
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { AsyncOperation op = new AsyncOperation(); return Request(sceneBuildIndex, "#" + sceneBuildIndex, mode, op) ? op : null; }

		static int IndexOf(string name)
		{
			// A name or a path ending with /name
			return EngineHost.Scenes.FindIndex(s => s.Key == name || name.EndsWith("/" + s.Key) || name == s.Key + ".unity" || name.EndsWith("/" + s.Key + ".unity"));
		}

		static bool Request(int index, string what, LoadSceneMode mode, AsyncOperation op)
		{
			if (index < 0 || index >= EngineHost.Scenes.Count)
			{
				Debug.LogError("Scene '" + what + "' couldn't be loaded because it has not been added to the build settings.");
				return false;
			}
			s_Pending = index;
			s_PendingMode = mode;
			s_PendingOp = op;
			if (!Engine.InFrame && !s_Loading && op == null)
				LoadPending();
			return true;
		}

		// At the end of a frame (or at once outside frames): the pending load, if its activation is allowed.
		internal static void LoadPending()
		{
			while (s_Pending >= 0 && !s_Loading && (s_PendingOp == null || s_PendingOp.allowSceneActivation))
			{
				int index = s_Pending;
				LoadSceneMode mode = s_PendingMode;
				AsyncOperation op = s_PendingOp;
				s_Pending = -1;
				s_PendingOp = null;
				Load(index, mode);
				if (op != null)
					op.Complete();
			}
		}

		// Single: every live root that is not DontDestroyOnLoad goes; then the builder runs as a scene load.
		static void Load(int index, LoadSceneMode mode)
		{
			s_Loading = true;
			try
			{
				if (mode == LoadSceneMode.Single)
				{
					foreach (Transform root in Engine.Roots())
						if (!root.m_GameObject.m_DontDestroyOnLoad)
							Engine.DestroyNow(root.m_GameObject);
					Engine.Compact();
					s_Active = index;
					Time.LevelLoaded();
				}
				using (EngineHost.Loading())
					EngineHost.Scenes[index].Value();
			}
			finally
			{
				s_Loading = false;
			}
			Scene scene = new Scene { m_Index = index };
			sceneLoaded?.Invoke(scene, mode);
			Engine.SendToAll("OnLevelWasLoaded", index, true);
		}

		internal static void ResetState()
		{
			s_Active = -1;
			s_Pending = -1;
			s_PendingOp = null;
			s_Loading = false;
			sceneLoaded = null;
		}
	}
}
