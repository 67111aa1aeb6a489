// Stand-in for the Unity engine (not the engine itself): keeps its contract so the game's scripts run without it. No rendering.

namespace UnityEngine
{
	public enum SpriteMeshType
	{
		FullRect = 0,
		Tight = 1
	}

	// A rectangle of a texture with a pivot; pivot is kept in pixels from the rect's corner.
	public partial class Sprite : Object
	{
		Texture2D m_Texture;
		Rect m_Rect;
		Vector2 m_Pivot;
		float m_PixelsPerUnit;
		Vector4 m_Border;

		Sprite()
		{
		}

		public Texture2D texture { get { return m_Texture; } }
		public Rect rect { get { return m_Rect; } }
		// Sprites are not packed, so the texture rect is the rect.
		public Rect textureRect { get { return m_Rect; } }
		public Vector2 pivot { get { return m_Pivot; } }
		public float pixelsPerUnit { get { return m_PixelsPerUnit; } }
		public Vector4 border { get { return m_Border; } }

		// Local box in world units, centred relative to the pivot.
		public Bounds bounds
		{
			get
			{
				Vector2 sizePx = m_Rect.size;
				Vector2 c = (sizePx * 0.5f - m_Pivot) / m_PixelsPerUnit;
				return new Bounds(new Vector3(c.x, c.y, 0f), new Vector3(sizePx.x / m_PixelsPerUnit, sizePx.y / m_PixelsPerUnit, 0f));
			}
		}

		// pivot is normalized (0..1 over the rect).
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight, Vector4 border = default(Vector4))
		{
			Sprite s = new Sprite();
			s.m_Texture = texture;
			s.m_Rect = rect;
			s.m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			s.m_PixelsPerUnit = pixelsPerUnit;
			s.m_Border = border;
			return s;
		}
	}

	public partial class Texture : Object
	{
		protected int m_Width;
		protected int m_Height;

		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
	}

	public partial class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			m_Width = width;
			m_Height = height;
		}
	}
}
