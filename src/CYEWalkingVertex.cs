using UnityEngine;
using System.Collections.Generic;

//////////////////////////////////////////////
//
// CYEWalkingVertex
//
// One vertex of the walking graph: one map tile, with the edges that leave it.
//
//////////////////////////////////////////////
public class CYEWalkingVertex
{
	// Flat index in the graph (x + y * size x).
	public int Index;
	// Tile index on the map grid.
	public Vector2 Index2D;
	// World position of the tile; path users copy it into squad paths.
	public Vector3 Position;
	// Null where the map has no tile.
	public CYETileController Tile;

	public List<CYEWalkingEdge> Edges = new List<CYEWalkingEdge>();
}
