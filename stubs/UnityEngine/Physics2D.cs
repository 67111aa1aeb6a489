// Stand-in for the Unity engine (not the engine itself): keeps its contract so the game's scripts run without it. No rendering.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// Point queries over the colliders of active objects (enabled ones), in world space through
	// the transform (position, rotation, scale).
	public static class Physics2D
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		public const int AllLayers = -1;
		public static bool queriesHitTriggers = true;

		// The overlapping collider with the lowest z.
		public static Collider2D OverlapPoint(Vector2 point) { return OverlapPoint(point, DefaultRaycastLayers); }
		public static Collider2D OverlapPoint(Vector2 point, int layerMask) { return OverlapPoint(point, layerMask, float.NegativeInfinity, float.PositiveInfinity); }
		public static Collider2D OverlapPoint(Vector2 point, int layerMask, float minDepth, float maxDepth)
		{
			Collider2D[] all = OverlapPointAll(point, layerMask, minDepth, maxDepth);
			return all.Length > 0 ? all[0] : null;
		}

		// Sorted by increasing z.
		public static Collider2D[] OverlapPointAll(Vector2 point) { return OverlapPointAll(point, DefaultRaycastLayers); }
		public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask) { return OverlapPointAll(point, layerMask, float.NegativeInfinity, float.PositiveInfinity); }
		public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask, float minDepth, float maxDepth)
		{
			List<Collider2D> found = new List<Collider2D>();
			foreach (Collider2D c in Engine.LiveComponents<Collider2D>(Engine.Colliders))
			{
				float z = c.transform.position.z;
				if (c.enabled && ((1 << c.gameObject.layer) & layerMask) != 0 && z >= minDepth && z <= maxDepth
					&& (queriesHitTriggers || !c.isTrigger) && c.OverlapPoint(point))
					found.Add(c);
			}
			Collider2D[] result = found.ToArray();
			float[] keys = Array.ConvertAll(result, c => c.transform.position.z);
			Array.Sort(keys, result);
			return result;
		}
	}

	public abstract partial class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;

		// A world point inside the shape (only for enabled colliders on active objects).
		public bool OverlapPoint(Vector2 point) { return enabled && gameObject.activeInHierarchy && Contains(point); }
		internal abstract bool Contains(Vector2 world);
		public abstract Bounds bounds { get; }

		internal Vector2 ToLocal(Vector2 world) { Vector3 p = transform.InverseTransformPoint(new Vector3(world.x, world.y, transform.position.z)); return new Vector2(p.x, p.y); }

		// World bounds of local points.
		internal Bounds BoundsOf(IEnumerable<Vector2> local)
		{
			Bounds b = new Bounds();
			bool first = true;
			foreach (Vector2 p in local)
			{
				Vector3 w = transform.TransformPoint(new Vector3(p.x, p.y, 0f));
				if (first)
					b = new Bounds(w, Vector3.zero);
				else
					b.Encapsulate(w);
				first = false;
			}
			return b;
		}
	}

	public partial class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;

		internal override bool Contains(Vector2 world)
		{
			Vector2 d = ToLocal(world) - offset;
			return Math.Abs(d.x) <= size.x * 0.5f && Math.Abs(d.y) <= size.y * 0.5f;
		}

		public override Bounds bounds
		{
			get
			{
				Vector2 h = size * 0.5f;
				return BoundsOf(new[] { offset - h, offset + h, offset + new Vector2(h.x, -h.y), offset + new Vector2(-h.x, h.y) });
			}
		}
	}

	public partial class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }
		Vector2 WorldCenter { get { Vector3 c = transform.TransformPoint(new Vector3(offset.x, offset.y, 0f)); return new Vector2(c.x, c.y); } }

		internal override bool Contains(Vector2 world) { return (world - WorldCenter).sqrMagnitude <= WorldRadius * WorldRadius; }

		public override Bounds bounds { get { float r = WorldRadius * 2f; Vector2 c = WorldCenter; return new Bounds(new Vector3(c.x, c.y, transform.position.z), new Vector3(r, r, 0f)); } }
	}

	public partial class PolygonCollider2D : Collider2D
	{
		[SerializeField] List<Vector2[]> m_Paths = new List<Vector2[]> { new Vector2[0] };

		public Vector2[] points { get { return GetPath(0); } set { SetPath(0, value); } }
		public int pathCount { get { return m_Paths.Count; } set { while (m_Paths.Count < value) m_Paths.Add(new Vector2[0]); if (value < m_Paths.Count) m_Paths.RemoveRange(value, m_Paths.Count - value); } }
		public Vector2[] GetPath(int index) { return (Vector2[])m_Paths[index].Clone(); }
		public void SetPath(int index, Vector2[] path)
		{
			if (index >= pathCount)
				pathCount = index + 1;
			m_Paths[index] = path == null ? new Vector2[0] : (Vector2[])path.Clone();
		}
		public int GetTotalPointCount() { int n = 0; foreach (Vector2[] p in m_Paths) n += p.Length; return n; }

		// Even-odd rule over all paths, in local space.
		internal override bool Contains(Vector2 world)
		{
			Vector2 p = ToLocal(world) - offset;
			bool inside = false;
			foreach (Vector2[] path in m_Paths)
				for (int i = 0, j = path.Length - 1; i < path.Length; j = i++)
					if ((path[i].y > p.y) != (path[j].y > p.y)
						&& p.x < (path[j].x - path[i].x) * (p.y - path[i].y) / (path[j].y - path[i].y) + path[i].x)
						inside = !inside;
			return inside;
		}

		public override Bounds bounds
		{
			get
			{
				List<Vector2> all = new List<Vector2>();
				foreach (Vector2[] path in m_Paths)
					foreach (Vector2 v in path)
						all.Add(v + offset);
				return BoundsOf(all);
			}
		}
	}
}
