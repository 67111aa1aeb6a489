/*
 * Default path rules: every edge is allowed and each step costs 1, so a search with these rules
 * minimises the step count.
 */
using UnityEngine;

public class CYEFindPathCostEvaluator
{

    public virtual bool IsEdgePossible(CYEWalkingEdge edge, CYEWalkingVertex from, CYEWalkingVertex to)
    {
        return true;
    }

    public virtual float CalculateEdgeCost(CYEWalkingEdge edge, CYEWalkingVertex from, CYEWalkingVertex to)
    {
        return 1.0f;
    }

}
