// Stand-in for the Unity engine (not the engine itself): keeps its contract so the game's scripts run without it. No rendering.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		/// <summary>
		/// A settable field that stays LinuxPlayer unless changed; in Unity it is read-only and
		/// reports the platform the player actually runs on.
		/// </summary>
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static string version = "1.0";
		public static int targetFrameRate = -1;
		public static bool runInBackground;
		/// <summary>
		/// Always true here, even when platform names an editor; in Unity it is false in the editor
		/// outside play mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.LinuxEditor; } }
		public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
		public static bool isConsolePlatform { get { return platform == RuntimePlatform.PS4 || platform == RuntimePlatform.XboxOne || platform == RuntimePlatform.Switch; } }

		// Settable by the host/tests; default $CYE_DATA_PATH or ~/.local/share/cye.
		public static string persistentDataPath = DefaultDataPath();
		public static string dataPath = AppContext.BaseDirectory;

		static string DefaultDataPath()
		{
			string env = Environment.GetEnvironmentVariable("CYE_DATA_PATH");
			if (!string.IsNullOrEmpty(env))
				return env;
			return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "cye");
		}

		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		// Every Debug message, as in the engine.
		public static event LogCallback logMessageReceived;
		internal static void RaiseLog(string condition, string stackTrace, LogType type) { logMessageReceived?.Invoke(condition, stackTrace, type); }

		// OnApplicationQuit to every live script, prefs saved, then the host stops (EngineHost.QuitRequested).
		public static void Quit()
		{
			Engine.SendToAll("OnApplicationQuit", null, false);
			PlayerPrefs.Save();
			EngineHost.QuitRequested = true;
		}

		/// <summary>
		/// Only logs the address; Unity opens it in the system's browser or handler.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

		public static void LoadLevel(int index) { SceneManagement.SceneManager.LoadScene(index); }
		public static void LoadLevel(string name) { SceneManagement.SceneManager.LoadScene(name); }
		public static int loadedLevel { get { return SceneManagement.SceneManager.GetActiveScene().buildIndex; } }
		public static string loadedLevelName { get { return SceneManagement.SceneManager.GetActiveScene().name; } }
		public static int levelCount { get { return EngineHost.Scenes.Count; } }
		public static bool isLoadingLevel { get { return SceneManagement.SceneManager.IsLoadPending; } }

		internal static void ResetState()
		{
			platform = RuntimePlatform.LinuxPlayer;
			systemLanguage = SystemLanguage.English;
			internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			targetFrameRate = -1;
			runInBackground = false;
		}
	}

	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
		LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, PS4 = 25, XboxOne = 27, tvOS = 31, Switch = 32
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
		Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
		Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}

	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	// The window; width/height settable by the host (default 1280x720).
	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
		public static bool fullScreen;
		public static float dpi = 96f;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
		// Ascending, as the engine lists them.
		public static Resolution[] resolutions = DefaultResolutions();
		/// <summary>
		/// Mirrors the window size at a fixed 60 Hz; in Unity, a windowed player reports the
		/// desktop's resolution here instead.
		/// </summary>
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }

		static Resolution[] DefaultResolutions()
		{
			return new[]
			{
				new Resolution { width = 1024, height = 768, refreshRate = 60 },
				new Resolution { width = 1280, height = 720, refreshRate = 60 },
				new Resolution { width = 1600, height = 900, refreshRate = 60 },
				new Resolution { width = 1920, height = 1080, refreshRate = 60 },
			};
		}

		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
		/// <summary>
		/// The refresh rate is ignored here, while Unity passes it on to the display.
		/// </summary>
		public static void SetResolution(int w, int h, bool full, int preferredRefreshRate) { SetResolution(w, h, full); }

		internal static void ResetState()
		{
			width = 1280;
			height = 720;
			fullScreen = false;
			dpi = 96f;
			sleepTimeout = SleepTimeout.SystemSetting;
			resolutions = DefaultResolutions();
		}
	}
}
