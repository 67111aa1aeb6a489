// Stand-in for the Unity engine (not the engine itself): keeps its contract so the game's scripts run without it. No rendering.
namespace UnityEngine
{
	// Simple geometry: anchoredPosition is the local position in the parent; the rect is the size
	// (the parent's size between the anchors plus sizeDelta) placed around the pivot.
	public sealed partial class RectTransform : Transform
	{
		public enum Axis { Horizontal = 0, Vertical = 1 }

		public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta = new Vector2(100f, 100f);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);

		public Vector2 anchoredPosition
		{
			get { Vector3 p = localPosition; return new Vector2(p.x, p.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		public Vector3 anchoredPosition3D { get { return localPosition; } set { localPosition = value; } }

		public Vector2 offsetMin
		{
			get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
			set
			{
				Vector2 offset = value - offsetMin;
				sizeDelta -= offset;
				anchoredPosition += Vector2.Scale(offset, Vector2.one - pivot);
			}
		}

		public Vector2 offsetMax
		{
			get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
			set
			{
				Vector2 offset = value - offsetMax;
				sizeDelta += offset;
				anchoredPosition += Vector2.Scale(offset, pivot);
			}
		}

		// Size of the parent rect (a root canvas covers the screen).
		Vector2 ParentSize()
		{
			RectTransform p = parent as RectTransform;
			return p != null ? p.rect.size : Vector2.zero;
		}

		Vector2 Size()
		{
			Canvas c = GetComponent<Canvas>();
			if (c != null && c.isRootCanvas && c.renderMode != RenderMode.WorldSpace)
				return c.ScreenSize();
			return Vector2.Scale(ParentSize(), anchorMax - anchorMin) + sizeDelta;
		}

		public Rect rect
		{
			get
			{
				Vector2 s = Size();
				return new Rect(-pivot.x * s.x, -pivot.y * s.y, s.x, s.y);
			}
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			int i = (int)axis;
			Vector2 sd = sizeDelta;
			sd[i] = size - ParentSize()[i] * (anchorMax[i] - anchorMin[i]);
			sizeDelta = sd;
		}

		// Corners in the order bottom-left, top-left, top-right, bottom-right.
		public void GetLocalCorners(Vector3[] fourCornersArray)
		{
			Rect r = rect;
			fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
			fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
			fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
			fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
		}

		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			GetLocalCorners(fourCornersArray);
			for (int i = 0; i < 4; i++)
				fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
		}
	}

	public static class RectTransformUtility
	{
		// Point on the rect's plane under the screen point (no camera: screen space is world space).
		static Vector3 ScreenToPlane(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			if (cam == null)
				return new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
			float depth = rect.position.z - cam.transform.position.z;
			return cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, depth));
		}

		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			Vector3 p = rect.InverseTransformPoint(ScreenToPlane(rect, screenPoint, cam));
			localPoint = new Vector2(p.x, p.y);
			return true;
		}

		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			Vector2 local;
			ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out local);
			return rect.rect.Contains(local);
		}
	}

	public interface ICanvasRaycastFilter
	{
		bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
	}
}
