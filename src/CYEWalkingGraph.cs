using UnityEngine;
using System.Collections.Generic;

//////////////////////////////////////////////
//
// CYEWalkingGraph
//
// One vertex per map tile and one edge per step to an enterable neighbour (built by
// CYEWorldController in Start). Paths are searched with the cheapest-first (Dijkstra) search,
// the edges allowed and priced by a CYEFindPathCostEvaluator.
//
//////////////////////////////////////////////
public class CYEWalkingGraph
{
	private int SizeX = 0;
	private int SizeY = 0;
	private CYEWalkingVertex[] Vertices = new CYEWalkingVertex[0];

	/// <summary>
	/// Makes one vertex per tile index of a sizeX by sizeY grid, without tiles or edges.
	/// </summary>
	public void Init(int sizeX, int sizeY)
	{
		SizeX = Mathf.Max(sizeX, 0);
		SizeY = Mathf.Max(sizeY, 0);
		Vertices = new CYEWalkingVertex[SizeX * SizeY];

		for(int y=0;y<SizeY;y++)
		{
			for(int x=0;x<SizeX;x++)
			{
				CYEWalkingVertex v = new CYEWalkingVertex();
				v.Index = x + y * SizeX;
				v.Index2D = new Vector2(x, y);
				Vertices[v.Index] = v;
			}
		}
	}

	public void SetTile(Vector2 index, CYETileController tile)
	{
		CYEWalkingVertex v = GetVertexAt(index);
		if(v == null)
			return;

		v.Tile = tile;
		if(tile)
			v.Position = tile.transform.position;
	}

	public void AddEdge(Vector2 from, Vector2 to, float cost)
	{
		CYEWalkingVertex vFrom = GetVertexAt(from);
		CYEWalkingVertex vTo = GetVertexAt(to);
		if(vFrom == null || vTo == null)
			return;

		CYEWalkingEdge edge = new CYEWalkingEdge();
		edge.ConnectFrom = vFrom;
		edge.ConnectTo = vTo;
		edge.Cost = cost;
		vFrom.Edges.Add(edge);
	}

	public Vector2 GetSize()
	{
		return new Vector2(SizeX, SizeY);
	}

	/// <summary>
	/// The vertex of a tile index, or null outside the grid.
	/// </summary>
	public CYEWalkingVertex GetVertexAt(Vector2 index)
	{
		int x = Mathf.RoundToInt(index.x);
		int y = Mathf.RoundToInt(index.y);
		if(x < 0 || x >= SizeX || y < 0 || y >= SizeY)
			return null;

		return Vertices[x + y * SizeX];
	}

	public CYEWalkingVertex GetVertexByIndex(int index)
	{
		if(index < 0 || index >= Vertices.Length)
			return null;

		return Vertices[index];
	}

	/// <summary>
	/// The cheapest path between two tile indices, both ends included (a single vertex when they
	/// are the same tile). Empty when the end cannot be reached, null when an index is outside the
	/// grid. Without an evaluator each edge costs what it was built with.
	/// </summary>
	public List<CYEPathVertex> FindPath(Vector2 from, Vector2 to, CYE_PLAYER player, int costMultiplier = 1, CYEFindPathCostEvaluator costEvaluator = null, float minEdgeCost = 0.0f)
	{
		CYEWalkingVertex start = GetVertexAt(from);
		CYEWalkingVertex end = GetVertexAt(to);
		if(start == null || end == null)
			return null;

		float[] dist;
		int[] prev;
		FindPathInternal(start, end, player, out dist, out prev, costMultiplier, costEvaluator, minEdgeCost);

		List<CYEPathVertex> path = new List<CYEPathVertex>();
		if(start != end && prev[end.Index] == -1)
			return path;

		// Walks back from the end and reverses, so the list runs from start to end.
		for(int i = end.Index; i != -1; i = prev[i])
		{
			CYEPathVertex pathVertex = new CYEPathVertex();
			pathVertex.Vertex = Vertices[i];
			path.Add(pathVertex);
			if(i == start.Index)
				break;
		}
		path.Reverse();

		return path;
	}

	/// <summary>
	/// Cheapest-first search from start over the whole graph. dist holds the cost to each vertex
	/// (float.MaxValue where unreached) and prev the index of the vertex before it on the cheapest
	/// path (-1 for the start and every unreached vertex). The evaluator gets the search's start
	/// and end with each edge. Each edge cost is multiplied by costMultiplier and kept at least
	/// minEdgeCost.
	/// </summary>
	public void FindPathInternal(CYEWalkingVertex start, CYEWalkingVertex end, CYE_PLAYER player, out float[] dist, out int[] prev, int costMultiplier, CYEFindPathCostEvaluator costEvaluator, float minEdgeCost)
	{
		dist = new float[Vertices.Length];
		prev = new int[Vertices.Length];
		bool[] done = new bool[Vertices.Length];
		for(int i=0;i<Vertices.Length;i++)
		{
			dist[i] = float.MaxValue;
			prev[i] = -1;
		}

		if(start == null)
			return;

		PriorityQueue<int, float> open = new PriorityQueue<int, float>();
		dist[start.Index] = 0;
		open.Enqueue(start.Index, 0);

		int current;
		float currentDist;
		while(open.TryDequeue(out current, out currentDist))
		{
			// A vertex can be queued more than once; only its cheapest entry counts.
			if(done[current])
				continue;
			done[current] = true;

			CYEWalkingVertex from = Vertices[current];
			foreach(CYEWalkingEdge edge in from.Edges)
			{
				int next = edge.ConnectTo.Index;
				if(done[next])
					continue;

				if(costEvaluator != null && !costEvaluator.IsEdgePossible(edge, start, end))
					continue;

				float cost = (costEvaluator != null ? costEvaluator.CalculateEdgeCost(edge, start, end) : edge.Cost) * costMultiplier;
				cost = Mathf.Max(cost, minEdgeCost);

				float newDist = dist[current] + cost;
				if(newDist < dist[next])
				{
					dist[next] = newDist;
					prev[next] = current;
					open.Enqueue(next, newDist);
				}
			}
		}
	}
}
