/*
 * Pathfinding rules for moving a squad on the story map. The story map controller decides which
 * tiles can be entered, and costs favour tiles that have a StoryMapPathController.
 */
using UnityEngine;

public class CYEFindPathCostEvaluatorForStoryMap : CYEFindPathCostEvaluator
{
    public CYESquadController Squad;

    public override bool IsEdgePossible(CYEWalkingEdge edge, CYEWalkingVertex from, CYEWalkingVertex to)
    {
		// Если это изначальный тайл или конечный тайл вне режима сюжетной карты
		if (edge.ConnectTo.Tile == from.Tile || 
			CYEWorldController.IsStoryMap == false && edge.ConnectTo.Tile == to.Tile)
		{
			return true;
		}
		else
		{
            // Off the story map, or when Squad or the controller is missing, every edge is
            // allowed.
            if (Squad && CYEWorldController.IsStoryMap && CYEWorldController.Get().StoryMapController)
            {
                if (!CYEWorldController.Get().StoryMapController.CanEnterTile(edge.ConnectFrom.Tile, edge.ConnectTo.Tile, this.Squad))
                {
                    return false;
                }
            }
        }

        return true;
    }

    public override float CalculateEdgeCost(CYEWalkingEdge edge, CYEWalkingVertex from, CYEWalkingVertex to)
    {
        float cost = 1.0f;
        if (edge.ConnectTo.Tile == to.Tile)
        {
            return cost;
        }
        // Uses the distance between the from and to vertices passed in, not between the edge's own
        // ends. For example, a distance of 3 onto a path tile costs 1 + 3 - 0.25 = 3.75. The
        // result is clamped at 0.
        cost += (from.Position - to.Position).magnitude;
        
        if (Squad)
        {
            if (edge.ConnectTo.Tile.Player != this.Squad.Player)
            {
                if (!CYEWorldController.IsStoryMap)
                {
                    cost += 1;
                }
            }

            if (edge.ConnectTo.Tile.StoryMapPathController)
            {
                cost += -0.25f;
            }
        }

        if (cost < 0)
        {
            cost = 0;
        }
        return cost;
    }

}
