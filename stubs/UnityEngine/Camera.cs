// Stand-in for the Unity engine (not the engine itself): keeps its contract so the game's scripts run without it. No rendering.
using System;

namespace UnityEngine
{
	// Orthographic maths only, from the camera transform's position (rotation ignored), looking along +z.
	public partial class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth;
		public int cullingMask = -1;
		public Color backgroundColor;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);

		// The first enabled camera tagged "MainCamera" on an active object.
		public static Camera main
		{
			get
			{
				foreach (Camera c in Engine.LiveComponents<Camera>(Engine.Cameras))
					if (c.enabled && c.gameObject.CompareTag("MainCamera"))
						return c;
				return null;
			}
		}

		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }
		public float aspect { get { return pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight; } }

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Vector3 p = transform.position;
			float h = orthographicSize, w = h * aspect;
			return new Vector3(p.x + (v.x * 2f - 1f) * w, p.y + (v.y * 2f - 1f) * h, p.z + v.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 v)
		{
			Vector3 p = transform.position;
			float h = orthographicSize, w = h * aspect;
			return new Vector3(((v.x - p.x) / w + 1f) * 0.5f, ((v.y - p.y) / h + 1f) * 0.5f, v.z - p.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 v) { return new Vector3(v.x / pixelWidth, v.y / pixelHeight, v.z); }
		public Vector3 ViewportToScreenPoint(Vector3 v) { return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z); }
		public Vector3 ScreenToWorldPoint(Vector3 v) { return ViewportToWorldPoint(ScreenToViewportPoint(v)); }
		public Vector3 WorldToScreenPoint(Vector3 v) { return ViewportToScreenPoint(WorldToViewportPoint(v)); }
	}
}
