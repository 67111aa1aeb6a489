// Stand-in for the Unity engine (not the engine itself): keeps its contract so the game's scripts run without it. No rendering.
using System;

namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

	// A root canvas in screen space covers the screen: overlay puts one unit on one pixel, a
	// camera canvas sits planeDistance in front of its camera and fills its view. The root is
	// placed when it is raycast and on ForceUpdateCanvases.
	[RequireComponent(typeof(RectTransform))]
	public sealed partial class Canvas : Behaviour
	{
		public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
		public Camera worldCamera;
		public float planeDistance = 100f;
		public int sortingOrder;
		public string sortingLayerName = "Default";
		public bool overrideSorting;
		public float scaleFactor = 1f;

		// No enabled canvas above this one.
		public bool isRootCanvas { get { return rootCanvas == this; } }

		public Canvas rootCanvas
		{
			get
			{
				Canvas root = this;
				for (Transform t = transform.parent; t != null; t = t.parent)
				{
					Canvas c = t.GetComponent<Canvas>();
					if (c != null && c.enabled)
						root = c;
				}
				return root;
			}
		}

		// The camera a screen point goes through (null for overlay).
		internal Camera ScreenCamera()
		{
			Canvas root = rootCanvas;
			if (root.renderMode == RenderMode.ScreenSpaceOverlay || (root.renderMode == RenderMode.ScreenSpaceCamera && root.worldCamera == null))
				return null;
			return root.worldCamera != null ? root.worldCamera : Camera.main;
		}

		internal Vector2 ScreenSize()
		{
			return new Vector2(Screen.width, Screen.height) / scaleFactor;
		}

		// Places a screen-space root canvas over the screen.
		internal void SyncRoot()
		{
			if (!isRootCanvas || renderMode == RenderMode.WorldSpace)
				return;
			Camera cam = renderMode == RenderMode.ScreenSpaceCamera ? worldCamera : null;
			if (cam == null)
			{
				transform.rotation = Quaternion.identity;
				transform.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
				transform.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
				return;
			}
			// The stand-in camera maps the screen orthographically.
			float s = 2f * cam.orthographicSize / ScreenSize().y;
			transform.rotation = cam.transform.rotation;
			transform.position = cam.transform.position + cam.transform.forward * planeDistance;
			transform.localScale = new Vector3(s, s, s);
		}

		public static void ForceUpdateCanvases()
		{
			foreach (Canvas c in FindObjectsOfType<Canvas>())
				c.SyncRoot();
		}
	}

	// Alpha, interactable and raycast blocking for the objects below it.
	public sealed partial class CanvasGroup : Behaviour, ICanvasRaycastFilter
	{
		public float alpha = 1f;
		public bool interactable = true;
		public bool blocksRaycasts = true;
		public bool ignoreParentGroups;

		public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
		{
			return blocksRaycasts;
		}
	}

	// Keeps the colour and alpha a graphic is drawn with (no drawing).
	public sealed partial class CanvasRenderer : Component
	{
		[NonSerialized] Color m_Color = Color.white;

		public bool cull;

		public void SetColor(Color color) { m_Color = color; }
		public Color GetColor() { return m_Color; }
		public void SetAlpha(float alpha) { m_Color.a = alpha; }
		public float GetAlpha() { return m_Color.a; }
	}
}
