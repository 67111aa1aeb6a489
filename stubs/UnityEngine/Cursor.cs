// Stand-in for the Unity engine (not the engine itself): keeps its contract so the game's scripts run without it. No rendering.

namespace UnityEngine
{
	public enum CursorMode
	{
		Auto = 0,
		ForceSoftware = 1
	}

	public enum CursorLockMode
	{
		None = 0,
		Locked = 1,
		Confined = 2
	}

	// The system pointer's settings, kept.
	public static class Cursor
	{
		public static bool visible = true;
		public static CursorLockMode lockState;

		// Not engine API: the last SetCursor arguments.
		public static Texture2D currentTexture { get; private set; }
		public static Vector2 currentHotspot { get; private set; }
		public static CursorMode currentMode { get; private set; }

		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
		{
			currentTexture = texture;
			currentHotspot = hotspot;
			currentMode = cursorMode;
		}
	}

	public struct Resolution
	{
		public int width;
		public int height;
		public int refreshRate;

		public override string ToString()
		{
			return width + " x " + height + " @ " + refreshRate + "Hz";
		}
	}
}
