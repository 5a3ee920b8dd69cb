using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The meat and potatoes of all cat logic. Holds and manages turn state and pathing. Must be inherited to be used
/// </summary>
public class Cat : MonoBehaviour
{
    /// <summary>
    /// Work item for the flood fill, pairing a tile with the remaining steps allowed from it.
    /// </summary>
    private struct TileFillPair
    {
        public int m_fuel;
        public Vector2Int m_position;

        public TileFillPair(int fuel, Vector2Int position)
        {
            m_fuel = fuel;
            m_position = position;
        }
    }

    /// <summary>
    /// Pathfinding node. Calculates speerical distance with Dijkstras algorithm using manhatten distance
    /// </summary>
    private class Pathnode : IComparable<Pathnode> // Roughly represents the nodes created in A* algorithm
    {
        public Vector2Int m_position;
        /// <summary>
        /// Set to the start distance plus the Manhattan estimate, and moved with the start distance
        /// when a shorter path is found. Fcost then adds the start distance again, so the real
        /// distance counts twice in the ordering.
        /// </summary>
        public int m_selectionWeight;
        public int m_shortestDistance;
        public Pathnode m_parentNode;

        public int Fcost
        {
            get { return m_selectionWeight + m_shortestDistance; }
        }

        /// <summary>
        /// distanceToEnd is the Manhattan distance, which is exact on a 4-connected grid with no
        /// obstacles.
        /// </summary>
        public Pathnode(Vector2Int position, int distanceToStart, int distanceToEnd)
        {
            m_position = position;
            m_selectionWeight = distanceToStart + distanceToEnd;
            m_shortestDistance = distanceToStart;
            m_parentNode = null;
        }

        public int CompareTo(Pathnode other)
        {
            return Fcost.CompareTo(other.Fcost);
        }
    }

    protected bool m_pushed;
    public bool m_exhausted;
    public bool m_drowned;

    // sounds
    [SerializeField]
    protected AudioClip m_catDrownSound;
    [SerializeField]
    protected AudioClip m_grassStep;
    [SerializeField]
    protected AudioClip m_selectedSound;
    [SerializeField]
    protected AudioClip m_drowningSound;
    [SerializeField]
    protected AudioClip m_attackSound;

    protected AudioSource m_emitter;
    [SerializeField]
    protected int m_moveRange;
    [SerializeField]
    protected float m_moveFactor = 60f;
    protected Vector2Int m_position;
    protected List<Vector2Int> m_movePath;
    protected Vector2Int m_lastMoveTarget;
    protected Vector2Int m_moveTarget;
    protected bool m_isMovingBetweenTiles;
    protected SpriteRenderer m_renderer;
    
    protected CatTurnState m_scheduledTurnState = CatTurnState.Idle;
    protected CatTurnState m_turnState = CatTurnState.Idle;

    /// <summary>
    /// Gets the grid position
    /// </summary>
    public Vector2Int GridPosition
    {
        get
        {
            return m_position;
        }
    }

    /// <summary>
    /// Sets up the cat's game logic and gives it an emitter.
    /// </summary>
    protected void Awake()
    {
        m_emitter = this.GetComponent<AudioSource>();
        m_renderer = this.GetComponent<SpriteRenderer>();
    }

    /// <summary>
    /// Initial loads in state the cat is on and refers to tilemap to retrieve game data
    /// </summary>
    protected void Start()
    {
        Vector3Int pos = Find.s_theGrid.WorldToCell(transform.position);
        m_position = new Vector2Int(pos.x, pos.y);
        Find.s_theTileWorldData.SetTileStateFlagAt(m_position, TileStateFlag.OccupiedByCat, true);
    }

    /// <summary>
    /// Calculates paths between current and next points, returns true when it gets to next point
    /// </summary>
    /// <param name="newPos"></param>
    /// <returns></returns>
    protected bool UpdateMoveTo(Vector2Int newPos)
    {
        TileWorldData data = Find.s_theTileWorldData;
        Vector2 startPos = transform.position;
        // Grid cell n maps to the world centre 2n+1, so cells are two world units wide and cell
        // (1,2) lands at (3,5).
        Vector2 endPos = ((Vector2)newPos * 2) + new Vector2(1f, 1f); // Positions are locked to mapped movements
        // The step covers a fraction of the remaining gap, capped at the whole gap, which gives an
        // ease-out. At 60 fps and a factor of 60 the cap is hit and the cat snaps within one
        // frame.
        Vector2 displacement = (endPos - startPos) * Mathf.Min(1f, m_moveFactor * Time.deltaTime);

        if ((endPos - startPos).magnitude < 0.05f)
        {
            // Cat has reached its next tile position
            data.SetTileStateFlagAt(m_position, TileStateFlag.OccupiedByCat, false);
            transform.position = endPos;
            m_position = newPos;
            data.SetTileStateFlagAt(m_position, TileStateFlag.OccupiedByCat, true);

            return true; // Return we are done specifically in moving between tiles
        }
        else
        {
            // Cat has not reached next target tile, move closer
            gameObject.transform.Translate(displacement);
        }

        return false;
    }

    /// <summary>
    /// Pushes a cat, must make it so it can not be controlled and moving on its own.
    /// </summary>
    /// <param name="direction"></param>
    /// <param name="distance"></param>
    /// <param name="data"></param>
    /// <returns></returns>
    protected bool StartPush(Vector2Int direction, int distance, TileWorldData data)
    {

        // The first path entry is the tile one step away, not the start tile, so it becomes the
        // first target directly.
        m_movePath = PushFind(m_position, direction, distance, data);

        if (m_movePath.Count > 0)
        {
            m_emitter.PlayOneShot(m_attackSound);
            m_pushed = true;

            SetTurnState(CatTurnState.Moving);
            m_lastMoveTarget = m_position; // The push starts from the tile the cat stands on
            m_moveTarget = m_movePath[0]; // Get a target to start with
            m_movePath.RemoveAt(0); // Remove the path made for

            return true;
        }

        // A slide that is blocked at once ends the push, as reaching the end of its path does.
        if (m_pushed)
        {
            SetTurnState(CatTurnState.Idle);
        }
        m_pushed = false;
        return false;
    }

    /// <summary>
    /// Starts moving with pathfinding until it is told to stop, then picks up where it left off
    /// </summary>
    /// <param name="newPos"></param>
    /// <param name="data"></param>
    /// <param name="avoidWater"></param>
    /// <returns></returns>
    protected bool StartMoveWithPathing(Vector2Int newPos, TileWorldData data, bool avoidWater = true)
    {

        m_movePath = Pathfind(m_position, newPos, data, avoidWater);

        // A found path includes the start tile, so the first target is the current tile. It
        // completes at once and then moves on to the next step.
        if (m_movePath == null)
        {
            return false;
        }

        SetTurnState(CatTurnState.Moving);
        m_moveTarget = m_movePath[0];
        m_movePath.RemoveAt(0);

        return true;
    }

    /// <summary>
    /// Gets the turn state of the cat.
    /// </summary>
    /// <returns></returns>
    public CatTurnState GetTurnState()
    {
        // Returns the scheduled state, which can differ from the running state until the next
        // OnUpdate.
        return m_scheduledTurnState;
    }

    /// <summary>
    /// Sets the state of the cat for next execution of state.
    /// </summary>
    /// <param name="state"></param>
    public void SetTurnState(CatTurnState state)
    {
        m_scheduledTurnState = state;
    }

    /// <summary>
    /// The turn manager turn delegate, drives the states of the cat that are actively
    /// taking turns.
    /// </summary>
    public virtual void OnUpdate()
    {
        /// Perform our bookkeeping for the scheduled execution part of the state logic
        if (m_scheduledTurnState != m_turnState)
        {
            EndTurn();
            m_turnState = m_scheduledTurnState;
            StartTurn();
        }

        /// Perform main state update
        UpdateTurn();
    }

    /// <summary>
    /// Pushes the character based on collision with a tile
    /// </summary>
    /// <param name="direction"></param>
    public void Push(Vector2Int direction)
    {
        TileWorldData data = Find.s_theTileWorldData;

        // Clamp the direction to single tile steps
        Vector2Int normalizedDir = direction;
        normalizedDir.Clamp(new Vector2Int(-1, -1), new Vector2Int(1, 1));

        // Start the push with that direction and distance on ice
        StartPush(normalizedDir, (int)direction.magnitude, data);
    }

    /// <summary>
    /// Spreads out from the pushed target until the tile travel queue is empty or we reach the max move distance
    /// then will return the list of valid tiles, the points that we are going to travel at.
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    protected List<Vector2Int> GetValidTilesInRange(TileWorldData data)
    {
        List<Vector2Int> validTilesInRange = new List<Vector2Int>();
        Queue<TileFillPair> travelQueue = new Queue<TileFillPair>();

        // Breadth first from the cat's tile. A tile is kept only while fuel is above zero, so a
        // range of 3 reaches tiles up to 2 steps away.
        travelQueue.Enqueue(new TileFillPair(m_moveRange, m_position));

        while (travelQueue.Count > 0)
        {
            TileFillPair fillPair = travelQueue.Dequeue();

            Vector2Int pos = fillPair.m_position;
            int fuel = fillPair.m_fuel;

            // A tile is recorded at its first dequeue. Breadth-first order means that first visit
            // has the most fuel left.
            if (fuel > 0 && !validTilesInRange.Contains(pos))
            {
                validTilesInRange.Add(fillPair.m_position);

                if (data.IsWalkable(fillPair.m_position + Vector2Int.down))
                {
                    travelQueue.Enqueue(new TileFillPair(fuel - 1, fillPair.m_position + Vector2Int.down));
                }
                if (data.IsWalkable(fillPair.m_position + Vector2Int.right))
                {
                    travelQueue.Enqueue(new TileFillPair(fuel - 1, fillPair.m_position + Vector2Int.right));
                }
                if (data.IsWalkable(fillPair.m_position + Vector2Int.left))
                {
                    travelQueue.Enqueue(new TileFillPair(fuel - 1, fillPair.m_position + Vector2Int.left));
                }
                if (data.IsWalkable(fillPair.m_position + Vector2Int.up))
                {
                    travelQueue.Enqueue(new TileFillPair(fuel - 1, fillPair.m_position + Vector2Int.up));
                }
            }
        }

        // The cat's own tile is never a move option.
        validTilesInRange.Remove(m_position);

        return validTilesInRange;
    }

    
    private void CheckAvailableTiles(Vector2Int currPos, TileWorldData data)
    {
        int maxMove = 3;
        List<Vector2Int> TileRadius = new List<Vector2Int>();
        for (int i = 0; i < maxMove; i++)
        {
            Vector2Int nextPos = new Vector2Int(currPos.x, currPos.y + i);
            TileRadius.Add(nextPos);
        }

        TileType tile = data.GetTileTypeAt(currPos);
    }


    /// <summary>
    /// Finds a pushable tile from an origin point.
    /// </summary>
    /// <param name="startPos"></param>
    /// <param name="direction"></param>
    /// <param name="distance"></param>
    /// <param name="data"></param>
    /// <returns></returns>
    protected List<Vector2Int> PushFind(Vector2Int startPos, Vector2Int direction, int distance, TileWorldData data)
    {
        List<Vector2Int> path = new List<Vector2Int>();

        // The walk starts one tile past the origin. The origin's own tile is never included.
        int distTraveled = 1;
        Vector2Int traveller = startPos + (direction * distTraveled);

        // Stop traveling if we run into a wall, run into an object, hit max distance or enter the water.
        while ((data.IsWalkable(traveller) || data.GetTileTypeAt(traveller) == TileType.Water) &&
               !data.GetTileStateFlagAt(traveller, TileStateFlag.OccupiedByCat) &&
               distTraveled <= distance)
        {
            path.Add(traveller);

            // Handles the affects of the ice
            if (data.GetTileTypeAt(traveller) == TileType.Ice)
            {
                // Each ice tile passed adds one tile to the allowed distance, so a cat keeps
                // sliding until it leaves the ice.
                distance++;
            }

            distTraveled++;
            traveller = startPos + (direction * distTraveled);
        }

        return path;
    }

    /// <summary>
    /// Finds a valid path between two target locations, used for movement.
    /// </summary>
    /// <param name="startPos"></param>
    /// <param name="endPos"></param>
    /// <param name="data"></param>
    /// <param name="avoidWater"></param>
    /// <returns></returns>
    protected List<Vector2Int> Pathfind(Vector2Int startPos, Vector2Int endPos, TileWorldData data, bool avoidWater = true)
    {
        // Openlist are the poeople we consider places to path
        List<Pathnode> openSet = new List<Pathnode>();

        // Closed list represent the last place we travelled
        List<Pathnode> closedSet = new List<Pathnode>();

        // Add the start
        openSet.Add(new Pathnode(startPos, 0, (Mathf.Abs(endPos.x - startPos.x) + Mathf.Abs(endPos.y - startPos.y))));

        /// While we have not checked all possiblities
        while (openSet.Count != 0)
        {
            // Sort by the nodes with the shortest travel distance first, increases odds of early success
            openSet.Sort();
            // Sorting the whole list on every pass costs O(n log n) per step. It is fine on small
            // grids but grows quickly with the size of the map.
            Pathnode travelNode = openSet[0];
            openSet.RemoveAt(0);

            /// If we found it collect the path backwards and send it out
            if (travelNode.m_position == endPos)
            {
                List<Vector2Int> path = new List<Vector2Int>();

                // The chain of parents is followed back to the start. The start tile is added as
                // well, so the returned path begins with the current tile.
                while (travelNode.m_position != startPos)
                {
                    path.Add(travelNode.m_position);
                    travelNode = travelNode.m_parentNode;
                }
                path.Add(startPos);
                path.Reverse();

                return path;
            }

            // otherwise mark the current node off as visited
            closedSet.Add(travelNode);

            // Add its neighbors, if they have not already been marked as visited
            AddNeighbor(data, travelNode, travelNode.m_position + Vector2Int.left, openSet, closedSet, endPos, avoidWater);
            AddNeighbor(data, travelNode, travelNode.m_position + Vector2Int.right, openSet, closedSet, endPos, avoidWater);
            AddNeighbor(data, travelNode, travelNode.m_position + Vector2Int.up, openSet, closedSet, endPos, avoidWater);
            AddNeighbor(data, travelNode, travelNode.m_position + Vector2Int.down, openSet, closedSet, endPos, avoidWater);
        }

        /// We went over all possible options and nothing was found, should be segregated from other
        /// occupied spaces, like our selected cat so they don't get lost.
        return null;
    }

    private void AddNeighbor(TileWorldData data, Pathnode currentNode, Vector2Int neighborPos, 
                             List<Pathnode> openList, List<Pathnode> closedList, 
                             Vector2Int endPos, bool avoidWater)
    {
        // Check if the tile has been visited already, if so do nothing
        if (closedList.Exists((Pathnode node) => { return node.m_position == neighborPos; }))
        {
            return;
        }

        TileType neighborType = data.GetTileTypeAt(neighborPos);

        // Check if its a wall or occupied tile, if so dp nothing
        if (Find.s_theTileWorldData.GetTileStateFlagAt(neighborPos, TileStateFlag.OccupiedByCat) ||
            neighborType == TileType.Wall || neighborType == TileType.None ||
            neighborType == TileType.Water && avoidWater)
        {
            return;
        }

        int cost = currentNode.m_shortestDistance + 1;

        Pathnode unknownNode = openList.Find((Pathnode node) => { return node.m_position == neighborPos; });

        // Add our neighbor to the openlist or update it if a shorter path was found
        if (unknownNode == null || cost < unknownNode.m_shortestDistance)
        {
            if (unknownNode == null)
            {
                unknownNode = new Pathnode(neighborPos, cost, (Mathf.Abs(endPos.x - neighborPos.x) + Mathf.Abs(endPos.y - neighborPos.y)));

                openList.Add(unknownNode);
            }

            // The parent is updated only when the new path is shorter, and the selection weight
            // drops by the same amount as the start distance.
            unknownNode.m_selectionWeight += cost - unknownNode.m_shortestDistance;
            unknownNode.m_parentNode = currentNode;
            unknownNode.m_shortestDistance = cost;
        }
    }

    /// <summary>
    /// abstract Cat mehtod to determine what states to take immeidate action at
    /// </summary>
    protected virtual void UpdateTurn()
    {
        switch (m_turnState)
        {
            case CatTurnState.PollInput:
                PollInputUpdate();
                break;
            case CatTurnState.Moving:
                MoveUpdate();
                break;
            case CatTurnState.Attacking:
                AttackUpdate();
                break;
            case CatTurnState.Idle:
                IdleUpdate();
                break;
        }
    }

    /// <summary>
    /// abstract cat method for things to happen after update
    /// </summary>
    protected virtual void StartTurn()
    {
        switch (m_turnState)
        {
            case CatTurnState.PollInput:
                PollInputStart();
                break;
            case CatTurnState.Moving:
                MoveStart();
                break;
            case CatTurnState.Attacking:
                AttackStart();
                break;
            case CatTurnState.Idle:
                IdleStart();
                break;
        }
    }

    /// <summary>
    /// abstract cat method for contents to finish
    /// </summary>
    protected virtual void EndTurn()
    {
        switch (m_turnState)
        {
            case CatTurnState.PollInput:
                PollInputEnd();
                break;
            case CatTurnState.Moving:
                MoveEnd();
                break;
            case CatTurnState.Attacking:
                AttackEnd();
                break;
            case CatTurnState.Idle:
                IdleEnd();
                break;
        }
    }

    /// <summary>
    /// Describes during the turn what cats should be doing while taking their turn
    /// </summary>
    public virtual void PollInputUpdate()
    {
        
    }

    public virtual void MoveUpdate()
    {
        bool isDone = UpdateMoveTo(m_moveTarget);
        TileWorldData data = Find.s_theTileWorldData;

        if (isDone)
        {
            if (m_movePath.Count != 0)
            {
                m_emitter.PlayOneShot(m_grassStep);
                m_lastMoveTarget = m_moveTarget; // The last target is actually where we came from
                m_moveTarget = m_movePath[0]; // Get a target to start with
                m_movePath.RemoveAt(0); // Remove the path made to the targeted tile
            }
            else
            {
                // The direction of the last step is used to carry on a slide.
                Vector2Int lastTargetDirection = m_moveTarget - m_lastMoveTarget;

                // Check if we are on ice, then slide if thats the case
                if ((data.GetTileTypeAt(GridPosition) == TileType.Ice) && !data.GetTileStateFlagAt(GridPosition + lastTargetDirection, TileStateFlag.OccupiedByCat) && m_pushed)
                {
                    Push(lastTargetDirection);
                }
                // If not, we want to select the next part of our turn
                else
                {
                    // The selection is cleared even when this cat is not the selected one.
                    Find.s_selectedCat = null;

                    // Done being pushed, cats are not starting out pushed to begin with so we can
                    // use a state they don't have
                    if (m_pushed)
                    {
                        m_pushed = false;
                        SetTurnState(CatTurnState.Idle);
                    }
                    else
                    {
                        SetTurnState(CatTurnState.Attacking);
                    }

                }
            }

            // Handle the case where the cat is set in water
            if (data.GetTileTypeAt(GridPosition) == TileType.Water)
            {
                m_drowned = true;
                m_renderer.enabled = false;
                SetTurnState(CatTurnState.Idle);
            }
        }
    }

    public virtual void AttackUpdate()
    {
        
    }

    public virtual void IdleUpdate()
    {
        
    }

    public virtual void PollInputStart()
    {
        
    }

    public virtual void MoveStart()
    {
        
    }

    public virtual void AttackStart()
    {
        
    }

    public virtual void IdleStart()
    {
        
    }

    public virtual void PollInputEnd()
    {
        
    }

    public virtual void MoveEnd()
    {
        
    }

    public virtual void AttackEnd()
    {
        
    }

    public virtual void IdleEnd()
    {
        
    }
}
