/*
 * Moves a squad across the tile map and keeps its people and health totals consistent while doing
 * so. Each movement entry point refuses to act when the squad has inactive people, is blocked by a
 * distant attack, or shares its tile with a squad it may not stand beside. Otherwise it caps
 * PeopleToSend, fills the shared Path list and hands off to a MoveAlongPath overload, which may
 * return a split-off squad. StopMovement clears that state again. TransferPeople takes health from
 * the inactive list before the active list, splitting persons when needed. TeleportToTile stops
 * movement and relocates the squad, its people, flag and clickable mesh onto a tile.
 */
using System.Collections.Generic;
using System.Linq;
using CYEAISquadHelper;
using UnityEngine;

public partial class CYESquadController : MonoBehaviour
{
    /// <summary>
    /// Joins the pathfinding results between each pair of consecutive waypoints into Path, for
    /// example FindPath(A,B) then FindPath(B,C), so B is stored once. With fewer than two waypoints
    /// Path stays empty. Any refusal returns without a message except the inactive-people case.
    /// </summary>
    public void MoveWithPathFinding(Vector2[] tileIndexes, float amount)
    {
        if (InactivePeople.Count > 0)
        {
            Debug.Log("Trying to MoveWithPathFinding with InactivePeople in squad!");
            return;
        }
        if (IsBlockedByDistantAttack)
        {
            return;
        }
        // Any other squad at this position whose player is not NONE stops the move, whichever
        // player owns it.
        List<CYESquadController> SquadList = CYEWorldController.Get().GetSquadAt(gameObject.transform.position);
        if (SquadList != null)
        {
            for (int i = 0; i < SquadList.Count; i++)
            {
                if (SquadList[i] != this && SquadList[i].Player != CYE_PLAYER.NONE)
                {
                    return;
                }
            }
        }
        // The amount sent is capped by the squad's active health, so asking for 5 with PeopleHPSum
        // 3.4 sends 3.4.
        PeopleToSend = Mathf.Min(amount, PeopleHPSum);
        IsDuringControll = false;

        Path.Clear();
        for (int PathNode = 0; PathNode < tileIndexes.Length - 1; PathNode++)
        {
            List<CYEPathVertex> PathFindingPath = CYEWorldController.Get().WalkingGraph.FindPath(tileIndexes[PathNode], tileIndexes[PathNode + 1], Player);
            for (int PathFindingNode = 0; PathFindingNode < PathFindingPath.Count; PathFindingNode++)
            {
                CYEPathVertex v = PathFindingPath[PathFindingNode];
                // Contains checks the whole list, so a position reached again later in the route
                // is dropped, not only back-to-back repeats.
                if (!Path.Contains(v.Vertex.Position))
                {
                    Path.Add(v.Vertex.Position);
                }
            }
        }

        MoveAlongPath();

        RefreshDestinationTile();
    }
    /// <summary>
    /// Copies a ready-made vertex path instead of searching, and passes true plus the task on to
    /// the overload that StartMovement calls with overrideTask. Unlike MoveWithPathFinding, a squad
    /// sharing the tile blocks only if it belongs to another player, or to the same player while
    /// neither squad is a dragon.
    /// </summary>
    public void MoveAlongPath(List<CYEPathVertex> path, float amount, TASK task)
    {
        if (InactivePeople.Count > 0)
        {
            return;
        }
        if (IsBlockedByDistantAttack)
        {
            return;
        }
        List<CYESquadController> SquadList = CYEWorldController.Get().GetSquadAt(gameObject.transform.position);
        if (SquadList != null)
        {
            for (int i = 0; i < SquadList.Count; i++)
            {
                if (SquadList[i] != this && SquadList[i].Player != CYE_PLAYER.NONE && (SquadList[i].Player != Player || (!SquadList[i].ThisIsDragon && !ThisIsDragon)))
                {
                    return;
                }
            }
        }

        PeopleToSend = Mathf.Min(amount, PeopleHPSum);
        IsDuringControll = false;

        Path.Clear();
        for (int PathNode = 0; PathNode < path.Count; PathNode++)
        {
            CYEPathVertex v = path[PathNode];
            if (!Path.Contains(v.Vertex.Position))
            {
                Path.Add(v.Vertex.Position);
            }
        }

        MoveAlongPath(true, task);
    }

    //correct position
    public void RunAfterSpawnOrTypeChange(List<CYESquadPersonController> peopleList, bool randomDirection = false)
    {
        List<CYETileController> possibleDirections = new List<CYETileController>();
        int directionI = 0;
        for (int dirY = 1; dirY >= -1; dirY--)
        {
            for (int dirX = 2; dirX >= 0; dirX--)
            {
                int xx = 0;
                if (dirX == 0)
                {
                    xx = 0;
                }
                else if (dirX == 1)
                {
                    xx = -1;
                }
                else if (dirX == 2)
                {
                    xx = 1;
                }

                if (xx == 0 && dirY == 0)
                {
                    continue;
                }

                // Neighbours are looked up one world unit away from the squad's own position.
                Vector3 localVec = transform.position + new Vector3(xx, dirY);
                CYETileController t = CYEWorldController.Get().GetTileControllerAt(localVec);
                if (t && t.Enterable)
                {
                    // The visit index adds 0.1 per enterable tile, so among equal scores the
                    // later-visited tile wins the descending sort. For example, a tile at index 2
                    // owned like MyTile, with no building, squad or resource and not in combat,
                    // scores 0.2+1+1+1.5+1+2 = 6.7.
                    t.FreeDirPoints = directionI * 0.1f;
                    if (t.Player == MyTile.Player)
                    {
                        t.FreeDirPoints += 1;
                    }
                    else if (t.Player == CYE_PLAYER.NONE)
                    {
                        t.FreeDirPoints += 0.5f;
                    }
                    else if (t.Player == CYE_PLAYER.NEUTRAL)
                    {
                        t.FreeDirPoints += 0.25f;
                    }
                    if (!t.BuildingOnTile)
                    {
                        t.FreeDirPoints += 1;
                    }
                    if (t.SquadsList.Count <= 0)
                    {
                        t.FreeDirPoints += 1.5f;
                    }
                    if (t.ResourceOnTile == null)
                    {
                        t.FreeDirPoints += 1;
                    }
                    if (!t.DuringCombat)
                    {
                        t.FreeDirPoints += 2;
                    }
                    possibleDirections.Add(t);

                    directionI++;
                }
            }
        }

        // If no neighbour is enterable, people shift downward.
        Vector3 vec = new Vector3(0, -1, 0);
        if (possibleDirections.Count > 0)
        {
            possibleDirections.Sort(delegate (CYETileController a, CYETileController b)
            {
                // Sorts in descending order of score. The difference is scaled by 100 before the
                // int cast, so gaps smaller than 0.01 count as equal.
                return (int)(100 * (b.FreeDirPoints - a.FreeDirPoints));
            }
            );

            vec = possibleDirections[0].transform.position - MyTile.transform.position;
        }

        // Scaling by 0.75 places people three quarters of a unit toward the chosen neighbour.
        vec *= 0.75f;

        foreach (CYESquadPersonController person in peopleList)
        {
            Vector3 pos = person.transform.position;
            // When SquadTile is set, people standing outside the half-unit square around
            // CurrentPosition are left where they are.
            if (SquadTile && (pos.x < CurrentPosition.x - 0.5f || pos.x > CurrentPosition.x + 0.5f || pos.y < CurrentPosition.y - 0.5f || pos.y > CurrentPosition.y + 0.5f))
            {
                continue;
            }

            if (possibleDirections.Count > 0 && randomDirection)
            {
                // Squaring Random.value skews picks toward the best-ranked tiles, and the index
                // stays within the first 75% of the list. For example, with 8 tiles and r = 0.25
                // the index is floor(8*0.75*0.25) = 1. The clamp covers a single tile, where the
                // index is always 0.
                float r = Mathf.Pow(Random.value, 2);
                int i = Mathf.FloorToInt(possibleDirections.Count * 0.75f * r);
                i = Mathf.Clamp(i, 0, possibleDirections.Count - 1);
                vec = possibleDirections[i].transform.position - MyTile.transform.position;
                vec *= 0.75f;
            }

            if (vec.x != 0 && vec.y != 0)
            {
                // A diagonal offset is cut to the length of a straight step, for every person
                // alike. For example, (0.75, 0.75) becomes about (0.53, 0.53).
                vec = vec.normalized * 0.75f;
            }

            // A straight offset fixes one axis and jitters the other by up to 0.2. For a diagonal,
            // the second branch overwrites y exactly, so only x ends up jittered.
            if (vec.x != 0)
            {
                pos.x = vec.x + transform.position.x;
                pos.y += Random.Range(-0.2f, 0.2f);
            }
            if (vec.y != 0)
            {
                pos.y = vec.y + transform.position.y;
                pos.x += Random.Range(-0.2f, 0.2f);
            }

            person.BeginMoveWithoutActivationChange(pos, 1f, 1f, 1f, false, true);
        }
    }
    //Returns new squad if cannot move whole squad
    public CYESquadController StartMovement(List<Vector3> path, float peopleToSend, bool overrideTask = false, TASK newTask = default(TASK))
    {
        CYESquadController splittedSquad = null;
        // The comparison uses exact float equality on x and y only.
        while (path.Count > 0 && (transform.position.x == path[0].x && transform.position.y == path[0].y))
        {
            path.RemoveAt(0);
        }

        // A squad with no active people counts as heading on only when its first remaining step
        // goes back to PreviousPosition.
        bool headingToOpponent = true;
        if (People.Count == 0)
        {
            headingToOpponent = false;
            if (path.Count > 0)
            {
                Vector3 v = path[0];
                if (v.x == PreviousPosition.x && v.y == PreviousPosition.y)
                {
                    headingToOpponent = true;
                }
            }
        }

        // In this branch the path and line are stored, but MoveAlongPath runs only when the squad
        // is under blocking or stands on a tile owned by another player. A squad that is merely
        // not heading on keeps its path without starting.
        if (!headingToOpponent || IsUnderBlocking() || MyTile.Player != Player)
        {
            WaitForTileSeizure = false;
            IsDuringControll = false;

            Path.Clear();
            foreach (Vector3 v in path)
            {
                Path.Add(v);
            }

            DrawPath.Clear();

            CYELineDrawer.PathVertex startVertex = null;
            // The start vertex is added only when there is somewhere to go, so an empty path gives
            // an empty line.
            if (Path.Count > 0)
            {
                startVertex = new CYELineDrawer.PathVertex();
                startVertex.Position = transform.position;
                startVertex.Correct = true;
                DrawPath.Add(startVertex);
            }
            for (int i = 0; i < Path.Count; i++)
            {
                CYELineDrawer.PathVertex vertex = new CYELineDrawer.PathVertex();
                vertex.Position = Path[i];
                // Each drawn point takes the squad's z so the line lies in the squad's plane.
                vertex.Position.z = transform.position.z;
                vertex.Correct = true;
                if (startVertex != null)
                {
                    // Path points within 0.01 of the squad's own position are left out, so the
                    // line does not repeat its start.
                    if ((vertex.Position - startVertex.Position).magnitude <= 0.01f)
                    {
                        continue;
                    }
                }

                DrawPath.Add(vertex);
            }

            PeopleToSend = peopleToSend;
            DuringMovement = true;

            if (LineDrawer)
            {
                LineDrawer.SetPath(DrawPath);
            }

            if (IsUnderBlocking() || MyTile.Player != Player)
            {
                splittedSquad = MoveAlongPath(overrideTask, newTask);
            }
        }
        else
        {
            IsDuringControll = false;

            Path.Clear();
            foreach (Vector3 v in path)
            {
                Path.Add(v);
            }

            DrawPath.Clear();
            // Here the start vertex is always present and movement always starts.
            CYELineDrawer.PathVertex startVertex = new CYELineDrawer.PathVertex();
            startVertex.Position = transform.position;
            startVertex.Correct = true;
            DrawPath.Add(startVertex);
            for (int i = 0; i < Path.Count; i++)
            {
                CYELineDrawer.PathVertex vertex = new CYELineDrawer.PathVertex();
                vertex.Position = Path[i];
                vertex.Position.z = transform.position.z;
                vertex.Correct = true;
                if (startVertex != null)
                {
                    if ((vertex.Position - startVertex.Position).magnitude <= 0.01f)
                    {
                        continue;
                    }
                }
                DrawPath.Add(vertex);
            }
            if (LineDrawer && DrawPath.Count > 0)
            {
                LineDrawer.SetPath(DrawPath);
            }

            PeopleToSend = peopleToSend;
            DuringMovement = true;

            splittedSquad = MoveAlongPath(overrideTask, newTask);
        }

        RefreshDestinationTile();

        return splittedSquad;
    }
    /// <summary>
    /// Sends up to amount of health straight toward one destination. Any refusal returns this squad
    /// unchanged, and success returns the split-off squad if MoveAlongPath produced one.
    /// forceToSplit skips only the shared-tile check. An exhausted dragon that stops while
    /// regenerating stays put.
    /// </summary>
    public CYESquadController StartMovement(Vector3 destination, float amount, bool forceToSplit = false)
    {
        if (InactivePeople.Count > 0)
        {
            Debug.Log("Trying to MoveWithPathFinding with InactivePeople in squad!");
            return this;
        }
        if (ThisIsDragon && ThisDragon.StopMovementDuringRegeneration && ThisDragon.IsExhausted)
        {
            return this;
        }
        if (IsBlockedByDistantAttack)
        {
            return this;
        }
        List<CYESquadController> SquadList = CYEWorldController.Get().GetSquadAt(gameObject.transform.position);
        if (!forceToSplit && SquadList != null)
        {
            for (int i = 0; i < SquadList.Count; i++)
            {
                if (SquadList[i] != this && SquadList[i].Player != CYE_PLAYER.NONE)
                {
                    return this;
                }
            }
        }

        PeopleToSend = Mathf.Min(amount, PeopleHPSum);
        IsDuringControll = false;

        Path.Clear();
        Path.Add(destination);

        CYESquadController splittedSquad = MoveAlongPath();

        RefreshDestinationTile();

        if (splittedSquad)
        {
            return splittedSquad;
        }
        return this;
    }
    /// <summary>
    /// Resets the movement flags and empties both path lists. The empty DrawPath is handed to the
    /// line drawer, so the drawn route is replaced by nothing.
    /// </summary>
    public void StopMovement()
    {
        DuringMovement = false;
        PathByPathFinding = false;
        IsDuringControll = false;

        Path.Clear();
        DrawPath.Clear();
        if (LineDrawer)
        {
            LineDrawer.SetPath(DrawPath);
        }

        RemoveTargetFlag();

        RefreshDestinationTile();
    }

    public void RemoveTargetFlag()
    {
        // The flag returns to the pool when a pool manager exists; otherwise it falls back to
        // Destroy.
        if (MovementTargetSquadFlag)
        {
            if (CYEPoolManager.Get())
            {
                CYEPoolManager.Get().Push(MovementTargetSquadFlag.gameObject, CYEPoolManager.ObjectType.SQUAD_FLAG);
            }
            else
            {
                Destroy(MovementTargetSquadFlag);
            }
            MovementTargetSquadFlag = null;
        }
        ClearTargetFlagTextElements();
    }

    /// <summary>
    /// Estimates a health total by assuming every person holds DefaultHPFracture except the last,
    /// whose real value replaces one default. For example, with 3 people, a default of 1 and a last
    /// value of 0.4, the result is 3 - 1 + 0.4 = 2.4.
    /// </summary>
    public float UpdateSum(LinkedList<CYESquadPersonController> list)
    {
        float s = list.Count * CYEMainConfig.Get().GameplaySettings.DefaultHPFracture;
        if (People.Count > 0)
        {
            s += (-CYEMainConfig.Get().GameplaySettings.DefaultHPFracture) + list.Last.Value.HPFracture;
        }
        return s;
    }
    public float UpdateSum(List<CYESquadPersonController> list)
    {
        float s = list.Count * CYEMainConfig.Get().GameplaySettings.DefaultHPFracture;
        if (People.Count > 0)
        {
            s += (-CYEMainConfig.Get().GameplaySettings.DefaultHPFracture) + list[list.Count - 1].HPFracture;
        }
        return s;
    }
    /// <summary>
    /// Rebuilds both sums from each person's HPFracture, so earlier incremental changes to them are
    /// overwritten.
    /// </summary>
    public void UpdateHPSum()
    {
        PeopleHPSum = 0;
        foreach (CYESquadPersonController p in People)
        {
            PeopleHPSum += p.HPFracture;
        }
        InactivePeopleHPSum = 0;
        foreach (CYESquadPersonController p in InactivePeople)
        {
            InactivePeopleHPSum += p.HPFracture;
        }
        UpdateHPSumFractureBeforeRound();
    }
    /// <summary>
    /// Records the combined total only when it differs from the head count, meaning some person
    /// holds a fraction. For example, 3 people summing 2.5 store 2.5, while a sum of exactly 3.0
    /// leaves the previous value.
    /// </summary>
    public void UpdateHPSumFractureBeforeRound()
    {
        float cSum = PeopleHPSum + InactivePeopleHPSum;
        float count = People.Count + InactivePeople.Count;
        if (Mathf.Ceil(cSum) != count || cSum != count)
        {
            HPSumFractureBeforeRound = (cSum);
        }
    }
    /// <summary>
    /// Removes peopleToTransfer worth of health from this squad and returns the persons carrying
    /// it, taking inactive people first and then active ones, front to back. A person fully
    /// consumed is moved whole. Otherwise a new person takes the partial amount and the original
    /// keeps the rest. For example, with HP [1, 1, 0.5] and 1.5 requested, the first person moves
    /// and the second splits into 0.5 and 0.5. Inverted puts whole persons at the front, but new
    /// partial persons are always appended.
    /// </summary>
    public List<CYESquadPersonController> TransferPeople(float peopleToTransfer, bool Inverted = false)
    {
        List<CYESquadPersonController> _transferedPeople = new List<CYESquadPersonController>();

        int PeopleLeft = 0;
        LinkedListNode<CYESquadPersonController> inactiveNode = InactivePeople.First;
        LinkedListNode<CYESquadPersonController> next = inactiveNode;
        // The next node is saved before the current one may be removed, so the walk continues past
        // a removal.
        while (next != null)
        {
            inactiveNode = next;
            next = next.Next;
            CYESquadPersonController p = inactiveNode.Value;
            if (peopleToTransfer <= 0)
            {
                break;
            }

            float amount = Mathf.Min(p.HPFracture, peopleToTransfer);
            peopleToTransfer -= amount;
            InactivePeopleHPSum -= amount;

            // The 0.0001 tolerance treats a rounding-level leftover as fully used.
            if (p.HPFracture - amount <= 0.0001f)
            {
                InactivePeople.Remove(p.LLNode);
                if (Inverted)
                {
                    _transferedPeople.Insert(0, p);
                }
                else
                {
                    _transferedPeople.Add(p);
                }
            }
            else
            {
                GameObject g = InstantiateNewPerson(p.gameObject.transform.position, p.gameObject.transform.rotation);
                CYESquadPersonController sp = g.GetComponent<CYESquadPersonController>();
                sp.IsActive = p.IsActive;
                sp.HPFracture = amount;
                sp.SetPlayer(Player);
                // The new partial person is assigned to this squad, even though it is handed to
                // the caller.
                sp.MySquad = this;
                sp.IsNewPerson = true;
                // By the end of this loop the new person holds the position and MoveOffset of the
                // last node in the list, and PeopleLeft is back at 0.
                for (int i = PeopleLeft; i < InactivePeople.Count; i++)
                {
                    sp.transform.position = InactivePeople.ElementAt(i).transform.position;
                    sp.MoveOffset = InactivePeople.ElementAt(i).MoveOffset;
                    PeopleLeft = i;
                    if (PeopleLeft >= InactivePeople.Count - 1)
                    {
                        PeopleLeft = 0;
                    }
                }
                _transferedPeople.Add(sp);

                p.HPFracture -= amount;
            }
        }

        PeopleLeft = 0;
        LinkedListNode<CYESquadPersonController> node = People.First;
        next = node;
        while (next != null)
        {
            node = next;
            next = next.Next;
            CYESquadPersonController p = node.Value;
            if (peopleToTransfer <= 0)
            {
                break;
            }

            float amount = Mathf.Min(p.HPFracture, peopleToTransfer);
            peopleToTransfer -= amount;
            PeopleHPSum -= amount;

            if (p.HPFracture - amount <= 0.0001f)
            {
                People.Remove(node);
                if (Inverted)
                {
                    _transferedPeople.Insert(0, p);
                }
                else
                {
                    _transferedPeople.Add(p);
                }
            }
            else
            {
                GameObject g = InstantiateNewPerson(p.transform.position, p.transform.rotation);
                CYESquadPersonController sp = g.GetComponent<CYESquadPersonController>();
                sp.IsActive = p.IsActive;
                sp.HPFracture = amount;
                sp.SetPlayer(Player);
                sp.MySquad = this;
                sp.IsNewPerson = true;
                for (int i = PeopleLeft; i < People.Count; i++)
                {
                    sp.transform.position = People.ElementAt(i).transform.position;
                    sp.MoveOffset = People.ElementAt(i).MoveOffset;
                    PeopleLeft = i;
                    if (PeopleLeft >= People.Count - 1)
                    {
                        PeopleLeft = 0;
                    }
                }
                _transferedPeople.Add(sp);

                p.HPFracture -= amount;
            }
        }

        CleanListOfPeople(People);

        UpdateHPSum();

        // Any amount left over means the squad held less than requested, which triggers
        // reorganisation.
        if (peopleToTransfer > 0)
        {
            ReorganizeSquadDuringBattle();
        }

        return _transferedPeople;
    }
    /// <summary>
    /// Relocates the squad onto destTile and returns the squad that ends up there. forceReposition
    /// sets MyTile and the position directly. Otherwise StartMovement is called with the squad's
    /// full health and forceToSplit, and its result is stopped at once. People, flag and mesh are
    /// teleported only when forced or when a different squad came back.
    /// </summary>
    public CYESquadController TeleportToTile(CYETileController destTile, bool forceReposition = false)
    {
        StopMovement();

        Vector3 SquadFlagOffset = Vector3.zero;
        if (SquadFlag)
        {
            // The flag's offset from the squad is kept so it can be restored beside the
            // destination tile.
            SquadFlagOffset = SquadFlag.transform.position - transform.position;
        }

        CYESquadController _returnSquad = this;
        // The game object stays inactive from here until the end of the method.
        this.gameObject.SetActive(false);
        if (forceReposition)
        {
            MyTile = destTile;
            Vector3 v = destTile.transform.position;
            v.z = transform.position.z;
            transform.position = v;
            RefreshDestinationTile();
        }
        else if (!forceReposition)
        {
            _returnSquad = StartMovement(destTile.transform.position, (InactivePeopleHPSum + PeopleHPSum), true);
        }
        if (_returnSquad)
        {
            _returnSquad.StopMovement();
            if (forceReposition || _returnSquad != this)
            {
                foreach (CYESquadPersonController person in _returnSquad.People)
                {
                    person.TeleportToTile(destTile);
                }
                foreach (CYESquadPersonController person in _returnSquad.InactivePeople)
                {
                    person.TeleportToTile(destTile);
                }
                // PreviousPosition is what StartMovement compares the first path step against.
                _returnSquad.PreviousPosition.x = destTile.transform.position.x;
                _returnSquad.PreviousPosition.y = destTile.transform.position.y;
                _returnSquad.PreviousTile = destTile;
                _returnSquad.CalculateAvargePeoplePosition(true);
                if (_returnSquad.ClickableMesh)
                {
                    // The clickable mesh is moved to the people's average position only when no
                    // StoryMapController exists, but its mover is stopped either way.
                    if (!CYEWorldController.Get().StoryMapController)
                        _returnSquad.ClickableMesh.transform.position = _returnSquad.AvargePeoplePosition;
                    CYESimpleMover clickableMover = _returnSquad.ClickableMesh.GetComponent<CYESimpleMover>();
                    if (clickableMover)
                    {
                        // Start and destination are both set to the current position, so the mover
                        // stays still.
                        clickableMover.StartPos = _returnSquad.ClickableMesh.transform.position;
                        clickableMover.DestPos = _returnSquad.ClickableMesh.transform.position;
                        clickableMover.IsDuringMovement = false;
                    }
                }
                if (_returnSquad.SquadFlag)
                {
                    _returnSquad.SquadFlag.transform.position = destTile.transform.position + SquadFlagOffset;
                    CYEFlagController flagController = _returnSquad.SquadFlag.GetComponent<CYEFlagController>();
                    if (flagController)
                    {
                        flagController.TileUnder = destTile;
                    }
                    CYESimpleMover flagMover = _returnSquad.SquadFlag.GetComponent<CYESimpleMover>();
                    if (flagMover)
                    {
                        flagMover.StartPos = flagMover.DestPos = _returnSquad.SquadFlag.transform.position;
                    }
                }
            }
        }
        else
        {
            // Only reached when the returned object tests false, for example a destroyed squad,
            // and this squad is then returned.
            _returnSquad = this;
        }
        this.gameObject.SetActive(true);

        return _returnSquad;
    }
}
