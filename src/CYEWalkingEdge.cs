//////////////////////////////////////////////
//
// CYEWalkingEdge
//
// A one-way step between two neighbouring tiles of the walking graph.
//
//////////////////////////////////////////////
public class CYEWalkingEdge
{
	public CYEWalkingVertex ConnectFrom;
	public CYEWalkingVertex ConnectTo;
	// Cost given when the graph was built (the average speed multiplier of both tiles, more on a
	// diagonal); used when a search has no cost evaluator.
	public float Cost;
}
