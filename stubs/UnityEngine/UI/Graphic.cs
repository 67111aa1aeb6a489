// Stand-in for the Unity engine (not the engine itself): keeps its contract so the game's scripts run without it. No rendering.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	// A drawable rectangle of a canvas; it keeps its values and takes part in raycasts.
	[RequireComponent(typeof(RectTransform))]
	[RequireComponent(typeof(CanvasRenderer))]
	public abstract class Graphic : UIBehaviour
	{
		public Color color = Color.white;
		public bool raycastTarget = true;

		public RectTransform rectTransform { get { return transform as RectTransform; } }

		// The nearest enabled canvas above (or on) this object.
		public Canvas canvas
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Canvas c = t.GetComponent<Canvas>();
					if (c != null && c.isActiveAndEnabled)
						return c;
				}
				return null;
			}
		}

		public CanvasRenderer canvasRenderer
		{
			get
			{
				CanvasRenderer r = GetComponent<CanvasRenderer>();
				return r != null ? r : gameObject.AddComponent<CanvasRenderer>();
			}
		}

		// Fades are applied at once (nothing is drawn).
		public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
		{
			Color c = targetColor;
			if (!useAlpha)
				c.a = canvasRenderer.GetAlpha();
			canvasRenderer.SetColor(c);
		}

		public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
			canvasRenderer.SetAlpha(alpha);
		}

		// Whether a screen point hits this graphic, given the raycast filters and canvas groups above it.
		public virtual bool Raycast(Vector2 sp, Camera eventCamera)
		{
			if (!isActiveAndEnabled)
				return false;
			bool ignoreParentGroups = false;
			for (Transform t = transform; t != null; t = t.parent)
			{
				bool continueTraversal = true;
				foreach (Component c in t.GetComponents<Component>())
				{
					Canvas cv = c as Canvas;
					if (cv != null && cv.overrideSorting)
						continueTraversal = false;
					ICanvasRaycastFilter filter = c as ICanvasRaycastFilter;
					if (filter == null)
						continue;
					Behaviour b = c as Behaviour;
					if (b != null && !b.isActiveAndEnabled)
						continue;
					CanvasGroup group = c as CanvasGroup;
					if (group != null)
					{
						if (ignoreParentGroups)
							continue;
						if (group.ignoreParentGroups)
							ignoreParentGroups = true;
					}
					if (!filter.IsRaycastLocationValid(sp, eventCamera))
						return false;
				}
				if (!continueTraversal)
					break;
			}
			return true;
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
		public bool maskable = true;
	}

	public class Text : MaskableGraphic
	{
		[SerializeField] string m_Text = string.Empty;

		public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
		public Font font;
		public int fontSize = 14;
		public FontStyle fontStyle = FontStyle.Normal;
		public TextAnchor alignment = TextAnchor.UpperLeft;
		public float lineSpacing = 1f;
		public bool supportRichText = true;
		public bool resizeTextForBestFit;
		public HorizontalWrapMode horizontalOverflow = HorizontalWrapMode.Wrap;
		public VerticalWrapMode verticalOverflow = VerticalWrapMode.Truncate;
	}

	public class Image : MaskableGraphic
	{
		public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }
		public enum FillMethod { Horizontal = 0, Vertical = 1, Radial90 = 2, Radial180 = 3, Radial360 = 4 }

		[SerializeField] float m_FillAmount = 1f;
		[NonSerialized] Sprite m_OverrideSprite;

		public Sprite sprite;
		public Type type = Type.Simple;
		public bool preserveAspect;
		public FillMethod fillMethod = FillMethod.Radial360;
		public bool fillClockwise = true;
		public int fillOrigin;

		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
		public Sprite overrideSprite { get { return m_OverrideSprite != null ? m_OverrideSprite : sprite; } set { m_OverrideSprite = value; } }

		// The rect takes the sprite's size in pixels (one canvas unit a pixel).
		public void SetNativeSize()
		{
			Sprite s = overrideSprite;
			if (s == null)
				return;
			RectTransform rt = rectTransform;
			rt.anchorMax = rt.anchorMin;
			// Unity divides the sprite's width and height by its pixels per unit over the canvas's
			// reference pixels per unit, while this stub uses them unscaled, so the two agree only
			// where that ratio is 1.
			rt.sizeDelta = new Vector2(s.rect.width, s.rect.height);
		}
	}

	public abstract class BaseMeshEffect : UIBehaviour
	{
		public Graphic graphic { get { return GetComponent<Graphic>(); } }
	}

	public class Shadow : BaseMeshEffect
	{
		public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
		public Vector2 effectDistance = new Vector2(1f, -1f);
	}

	public class Outline : Shadow
	{
	}

	// Hits the graphics of its canvas whose rect holds the pointer.
	public class GraphicRaycaster : BaseRaycaster
	{
		Canvas canvas { get { return GetComponent<Canvas>(); } }

		public override Camera eventCamera
		{
			get
			{
				Canvas c = canvas;
				return c != null ? c.ScreenCamera() : null;
			}
		}

		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
			Canvas c = canvas;
			if (c == null || !c.isActiveAndEnabled)
				return;
			c.rootCanvas.SyncRoot();
			Camera cam = eventCamera;
			Graphic[] graphics = c.GetComponentsInChildren<Graphic>();
			for (int i = graphics.Length - 1; i >= 0; i--)
			{
				Graphic g = graphics[i];
				// A nested canvas answers through its own raycaster.
				if (g.canvas != c)
					continue;
				if (!g.raycastTarget || g.rectTransform == null || g.canvasRenderer.cull)
					continue;
				if (!RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, eventData.position, cam))
					continue;
				if (!g.Raycast(eventData.position, cam))
					continue;
				RaycastResult r = new RaycastResult();
				r.gameObject = g.gameObject;
				r.module = this;
				// Unity measures the distance along the pointer's ray to the graphic's plane,
				// while this stub takes the straight distance from the camera to the graphic's
				// position; with no camera both give 0.
				r.distance = cam != null ? Vector3.Distance(cam.transform.position, g.transform.position) : 0f;
				r.index = resultAppendList.Count;
				r.depth = i;
				r.sortingOrder = c.sortingOrder;
				r.screenPosition = eventData.position;
				r.worldPosition = g.transform.position;
				resultAppendList.Add(r);
			}
		}
	}
}
