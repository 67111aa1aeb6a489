// Stand-in for the Unity engine (not the engine itself): keeps its contract so the game's scripts run without it. No rendering.
using System.Collections.Generic;

namespace UnityEngine
{
	// Keeps its drawing settings; draws nothing.
	public partial class Renderer : Component
	{
		static readonly List<string> sortingLayerNames = new List<string> { "Default" };

		public bool enabled = true;
		public int sortingOrder;
		string m_SortingLayerName = "Default";
		Material[] m_SharedMaterials = new Material[0];
		// The copy that the material getter made for this renderer, if any.
		[System.NonSerialized] Material m_OwnInstance;

		public string sortingLayerName
		{
			get { return m_SortingLayerName; }
			set { m_SortingLayerName = value ?? "Default"; }
		}

		// Each layer name gets a stable id, "Default" being 0.
		public int sortingLayerID
		{
			get
			{
				int i = sortingLayerNames.IndexOf(m_SortingLayerName);
				if (i < 0)
				{
					sortingLayerNames.Add(m_SortingLayerName);
					i = sortingLayerNames.Count - 1;
				}
				return i;
			}
			set { m_SortingLayerName = value >= 0 && value < sortingLayerNames.Count ? sortingLayerNames[value] : "Default"; }
		}

		public Material sharedMaterial
		{
			get { return m_SharedMaterials.Length > 0 ? m_SharedMaterials[0] : null; }
			set
			{
				if (m_SharedMaterials.Length == 0)
				{
					m_SharedMaterials = new Material[1];
				}
				m_SharedMaterials[0] = value;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_SharedMaterials.Clone(); }
			set { m_SharedMaterials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		// Reading gives this renderer its own copy, named "<name> (Instance)", made once.
		public Material material
		{
			get
			{
				Material shared = sharedMaterial;
				if (shared == null)
				{
					return null;
				}
				if (!ReferenceEquals(shared, m_OwnInstance))
				{
					m_OwnInstance = new Material(shared);
					m_OwnInstance.name = shared.name + " (Instance)";
					m_SharedMaterials[0] = m_OwnInstance;
				}
				return m_OwnInstance;
			}
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				_ = material;
				return sharedMaterials;
			}
			set { sharedMaterials = value; }
		}

		// Nothing is culled: visible while enabled on an active object.
		public bool isVisible
		{
			get { return enabled && gameObject.activeInHierarchy; }
		}

		// World box from the transform; subclasses add their own extent.
		public Bounds bounds
		{
			get { return WorldBounds(); }
		}

		internal virtual Bounds WorldBounds()
		{
			return new Bounds(transform.position, Vector3.zero);
		}
	}

	public partial class MeshRenderer : Renderer
	{
	}

	public enum SpriteDrawMode
	{
		Simple = 0,
		Sliced = 1,
		Tiled = 2
	}

	public partial class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public bool flipX;
		public bool flipY;
		public SpriteDrawMode drawMode;
		Vector2 m_Size;
		bool m_SizeSet;

		// Draw size for sliced and tiled modes; the sprite's own size until set.
		public Vector2 size
		{
			get
			{
				if (!m_SizeSet && sprite != null)
				{
					return (Vector2)sprite.bounds.size;
				}
				return m_Size;
			}
			set
			{
				m_Size = value;
				m_SizeSet = true;
			}
		}

		// The sprite's box, flipped, scaled and moved by the transform (rotation left out).
		internal override Bounds WorldBounds()
		{
			if (sprite == null)
			{
				return base.WorldBounds();
			}
			Bounds local = sprite.bounds;
			Vector3 c = local.center;
			Vector3 s = local.size;
			if (drawMode != SpriteDrawMode.Simple)
			{
				Vector2 full = size;
				c = new Vector3(c.x * full.x / (s.x == 0f ? 1f : s.x), c.y * full.y / (s.y == 0f ? 1f : s.y), c.z);
				s = new Vector3(full.x, full.y, s.z);
			}
			if (flipX)
			{
				c.x = -c.x;
			}
			if (flipY)
			{
				c.y = -c.y;
			}
			Vector3 scale = transform.lossyScale;
			Vector3 absScale = new Vector3(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z));
			return new Bounds(transform.position + Vector3.Scale(c, scale), Vector3.Scale(s, absScale));
		}
	}
}
