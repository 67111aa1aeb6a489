/*
 * Path rules for a route drawn with a finger. They reuse the input evaluator's checks and costs
 * and also forbid stepping onto tiles already on the drawn path.
 */
using UnityEngine;

public class CYEFindPathCostEvaluatorForFinger : CYEFindPathCostEvaluator
{
    public CYESquadController Squad;
    public CYEFingerDrawPath Finger;
    public CYEFindPathCostEvaluatorForInput CostEvaluatorForInput;

    public override bool IsEdgePossible(CYEWalkingEdge edge, CYEWalkingVertex from, CYEWalkingVertex to)
    {
        // Without a finger path every edge is refused. CostEvaluatorForInput must be set before
        // use.
        if (!this.Finger) return false;

        bool result = this.CostEvaluatorForInput.IsEdgePossible(edge, from, to);

        if (result && this.Finger)
        {
            foreach (CYETileController tile in this.Finger.TilesList)
            {
                // Entering the first drawn tile stays allowed; only the later tiles of the stroke
                // are blocked.
                if (edge.ConnectTo.Tile == tile && tile != this.Finger.TilesList[0]) 
                {
                    return false;
                }
            }
        }

        return result;
    }

    public override float CalculateEdgeCost(CYEWalkingEdge edge, CYEWalkingVertex from, CYEWalkingVertex to)
    {
        return this.CostEvaluatorForInput.CalculateEdgeCost(edge, from, to);
    }

}
