/*
 * Pathfinding rules for a squad moved by player input. IsEdgePossible refuses tiles that are not
 * enterable, and tiles holding squads that block, can melee this squad, or would overfill a
 * same-type squad. The start tile is always allowed, and so is the target tile off the story map.
 * CalculateEdgeCost adds to a base of 1 a small position-based tie-breaker and penalties or
 * bonuses from tile ownership, tile speed and nearby squads. Squad must be set for the
 * squad-dependent checks.
 */
using UnityEngine;

public class CYEFindPathCostEvaluatorForInput : CYEFindPathCostEvaluator
{
    
    public CYESquadController Squad;

    public override bool IsEdgePossible(CYEWalkingEdge edge, CYEWalkingVertex from, CYEWalkingVertex to)
    {
        if (!edge.ConnectTo.Tile.Enterable)
        {
            return false;
        }

        // Если это изначальный тайл или конечный тайл вне режима сюжетной карты
        if (edge.ConnectTo.Tile == from.Tile || 
            CYEWorldController.IsStoryMap == false && edge.ConnectTo.Tile == to.Tile)
        {
            return true;
        }
        else
        {
            if (Squad && edge.ConnectTo.Tile.SquadsList.Count > 0)
            {
                foreach (CYESquadController squad in edge.ConnectTo.Tile.SquadsList)
                {
                    
                    // Empty squads never block.
                    if (squad.People.Count <= 0)
                    {
                        continue;
                    }

                    // Если на этом тайле есть отряд, который не НПС
                    if (squad.People.Count > 0)
                    {
                        // Only a squad with Player NONE that is not ThisDragon, is moving along a
                        // non-empty path and is not fighting is ignored here; any other squad
                        // blocks.
                        if (squad.Player != CYE_PLAYER.NONE
                            || squad.ThisDragon 
                            || false == squad.IsDuringMovement
                            || squad.MovementPath.Count <= 0
                            || squad.IsDuringCombat
                            )
                        {
                            // A blocking squad can still be passed when the config allows it, the
                            // squad is not fighting, and it has the same player and squad type as
                            // this one.
                            if (false == CYEMainConfig.Get().InputSettings.CanMoveTroughSameType
                                || squad.IsDuringCombat
                                || squad.Player != this.Squad.Player
                                || squad.SquadType != this.Squad.SquadType) 
                            {
                                return false;
                            }
                        }
                    }

                    // Если прёт на ближайших врагов, то нет.
                    if (squad.CanMeleeWithHis && squad.SquadType != this.Squad.SquadType)
                    {
                        return false;
                    }

                    // Проверка на максимальное количество войск в своём отряде того же типа, но только если не контрим врагов
                    if (false == CYEMainConfig.Get().InputSettings.CanSendOversizePeopleCount 
                        && squad.CanMeleeWithHis == false
                        && squad.Player == Squad.Player
                        && squad.SquadType == this.Squad.SquadType
                        && squad.PeopleHPSumValue + squad.InactivePeopleHPSumValue >= CYEMainConfig.Get().GameplaySettings.PeopleCapPerSquad
                        )
                    {
                        return false;
                    }

                }
            }
        }

        return true;
    }

    public override float CalculateEdgeCost(CYEWalkingEdge edge, CYEWalkingVertex from, CYEWalkingVertex to)
    {
        float cost = 1.0f;

        // The tie-breaker makes otherwise equal routes differ slightly. For a tile at (2, 3) with
        // index 5, reached by a one-unit 2D step, it is 0.00537 + 0.0005 + 0.1 ≈ 0.106.
        float tieBreaker = (edge.ConnectTo.Tile.transform.position.x + edge.ConnectTo.Tile.transform.position.y * 1.12345f) * 0.001f;
        tieBreaker += edge.ConnectTo.Index * 0.0001f;
        tieBreaker += (edge.ConnectFrom.Index2D - edge.ConnectTo.Index2D).magnitude * 0.1f;

        cost += tieBreaker;

        bool haveSquad = Squad != null;

        //Логика для штрафования за заход на чужой неутрализованный тайл.
        if (haveSquad
            && false == CYEMainConfig.Get().GameplaySettings.CanMoveFromEnemyToEnemyTile
            && false == this.Squad.AlwaysCanMoveOnAllTiles 
            && edge.ConnectFrom.Tile.Player != CYE_PLAYER.NEUTRAL
            && edge.ConnectFrom.Tile.Player != this.Squad.Player
            && edge.ConnectTo.Tile.Player != CYE_PLAYER.NEUTRAL
            && edge.ConnectTo.Tile.Player != this.Squad.Player)
        {
            // The penalty grows with the morphing still left on the source tile and shrinks with
            // morphing speed. Progress 0.5 and speed 2 give 0.25 × 0.018 = 0.0045. With zero or
            // negative speed the remainder is used unscaled.
            float p = 1f-edge.ConnectFrom.Tile.MorphProgress;
            float speed = from.Tile.MorphingSpeedPerPerson * Squad.RealTileMorphingSpeed;
            if (speed > 0f)
            {
                p /= speed;
            }
            cost += p * 18f / 1000f;
        }

        if (haveSquad)
        {
            if (edge.ConnectTo.Tile.Player != this.Squad.Player)
            {
                // Each step onto a tile this player does not own adds 0.1.
                cost += 100 / 1000f;
            }

            if (this.Squad.AlwaysCanMoveOnAllTiles == false)
            {
                // Leaving a foreign tile for an own or neutral tile subtracts 0.5. Stepping from
                // an own or neutral tile onto a foreign tile adds 0.5, so routes prefer to stay on
                // friendly ground.
                if (edge.ConnectFrom.Tile.Player != this.Squad.Player
                    && (edge.ConnectTo.Tile.Player == this.Squad.Player || edge.ConnectTo.Tile.Player == CYE_PLAYER.NEUTRAL))
                {
                    cost -= 500 / 1000f;
                }
                else if (edge.ConnectTo.Tile.Player != this.Squad.Player)
                {
                    if (edge.ConnectFrom.Tile.Player == this.Squad.Player)
                    {
                        cost += 500 / 1000f;
                    }
                    else if (edge.ConnectFrom.Tile.Player == CYE_PLAYER.NEUTRAL)
                    {
                        cost += 500 / 1000f;
                    }

                }

                // Slow tiles are penalised at both ends of the edge. A MovementSpeedMultiplier of
                // 0.5 adds 10.5 per end, and values of 1 or more add nothing.
                cost += 21f * (1.0f - Mathf.Clamp01(edge.ConnectFrom.Tile.MovementSpeedMultiplier));
                cost += 21f * (1.0f - Mathf.Clamp01(edge.ConnectTo.Tile.MovementSpeedMultiplier));


                if (edge.ConnectTo.Tile.SquadsList.Count > 0)
                {
                    foreach (CYESquadController squad in edge.ConnectTo.Tile.SquadsList)
                    {

                        if (squad.People.Count <= 0)
                        {
                            continue;
                        }

                        // Adds 1 for each non-empty squad of the same type that stands on a tile
                        // not owned by this player and is within 3 units of this squad.
                        if (squad.SquadType == this.Squad.SquadType && squad.SquadTile.Player != this.Squad.Player)
                        {
                            if ((squad.transform.position - this.Squad.transform.position).magnitude <= 3.00f)
                            {
                                cost += 1.000f;
                            }
                        }
                    }
                }
            }

            // Adds 4 for each squad that belongs to another player, is not on the target tile and
            // blocks distant-attack targets. This loop runs even when AlwaysCanMoveOnAllTiles is
            // true.
            foreach (CYESquadController squad in edge.ConnectTo.Tile.SquadsWithDistantAttackList)
            {
                if (squad.Player != this.Squad.Player && squad.SquadTile != to.Tile && squad.HelperDistantAttacks.BlockDistantAttackTarget)
                {
                    cost += 4.00f;
                }
            }
        }

        // A negative total is replaced by the tie-breaker alone.
        if (cost < 0)
        {
            return tieBreaker;
        }

        return cost;
    }

}
