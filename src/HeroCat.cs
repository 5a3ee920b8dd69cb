/*
 * Player-controlled cat driven by the Cat turn-state machine. A touch on the cat claims the shared
 * Find.s_selectedCat and spawns green squares on reachable cells and red squares on orthogonally
 * adjacent villains. A later tap on a green cell starts a pathed move, a tap on a red cell starts
 * an attack, and a tap on its own cell cancels. MoveUpdate walks the path, keeps sliding on ice
 * while pushed, drowns on water, and then offers an attack or ends the turn. An attack pushes the
 * villain two cells and waits for it to settle before FinishTurn marks this cat exhausted.
 */
using System.Collections.Generic;
using UnityEngine;

public class HeroCat : Cat
{
    private Collider2D m_collider;
    private List<GameObject> m_attackHighlights;
    private List<GameObject> m_highlightedObjects;
    /// <summary>
    /// m_highlightedObjectsLocations holds the reachable cells behind the green squares and
    /// m_attackLocations the villain cells behind the red ones; move and attack taps are accepted
    /// only on cells in these lists.
    /// </summary>
    private List<Vector2Int> m_highlightedObjectsLocations;
    private List<Vector2Int> m_attackLocations;
    private ParticleSystem m_sleepParticles;
    /// <summary>
    /// Set once a move ends next to a villain, so the re-selection that follows offers only
    /// attacks; cleared by FinishTurn and by Level at the start of the player turn.
    /// </summary>
    public bool m_moveExhausted;

    /// <summary>
    /// Cell of the villain chosen by touch; AttackStart pushes only a villain standing exactly on
    /// this cell.
    /// </summary>
    private Vector2Int m_attackIntendedLocation;

    /// <summary>
    /// Villain pushed by the current attack, or null when none was found; AttackUpdate watches its
    /// turn state.
    /// </summary>
    private Cat m_pushedCat;
    
    // Start is called before the first frame update
    private void Start()
    {
        // Runs the base Cat setup first; the lists are created here because the input and
        // highlight code uses them from the first PollInput frame.
        base.Start();
        m_moveExhausted = false;
        m_attackLocations = new List<Vector2Int>();
        m_attackHighlights = new List<GameObject>();
        m_highlightedObjects = new List<GameObject>();
        m_highlightedObjectsLocations = new List<Vector2Int>();
        m_sleepParticles = GetComponentInChildren<ParticleSystem>();

        // Registering with the level lets UpdatePlayState tick this cat and lets the turn-over and
        // lose checks count it.
        Find.s_theLevel.AddHeroCat(this);

        m_collider = GetComponent<Collider2D>();
        SetTurnState(CatTurnState.PollInput);
    }

    // Update is called once per frame
    private void Update()
    {
        // A drowned cat keeps only its drowned animation; its sleep particles stop and the sleep
        // handling below is skipped so they are never restarted.
        if (m_drowned)
        {
            GetComponent<Animator>().SetBool("drowned", true);
            m_sleepParticles.Stop();
            return;
        }
        if (m_exhausted)
        {
            //Play sleep
            GetComponent<Animator>().SetBool("exhausted", true);
            // The isPlaying check keeps the sleep particles from restarting on every frame while
            // the cat stays exhausted.
            if (!m_sleepParticles.isPlaying)
                m_sleepParticles.Play();

        }
        else
        {
            GetComponent<Animator>().SetBool("exhausted", false);
            m_sleepParticles.Stop();
        }
    }

    public override void IdleUpdate()
    {
        base.IdleUpdate();
        // Returns to input polling only after Level.StartNextTurn has cleared m_exhausted; an
        // exhausted hero stays in Idle.
        if (!m_exhausted)
            SetTurnState(CatTurnState.PollInput);
    }

    public override void PollInputUpdate()
    {
        // Check for input.
        if (m_exhausted || m_drowned)
            return;

        Camera camera = Find.s_theCamera;
        // JustTouched yields null on frames without a new touch, so nothing below runs on those
        // frames.
        TouchInputData touchData = Find.s_touchInput.JustTouched();
        if (touchData != null)
        {
            Vector2 wp = camera.ScreenToWorldPoint(touchData.m_touch.position);
            // When selected, a touch is read as a target cell. When not selected, only a touch on
            // this cat's own collider matters, and only while no other cat holds the selection.
            if (Find.s_selectedCat == this)
            {
                // WorldToCell returns a 3D cell; the cast drops z so it can be compared with
                // m_position and the stored highlight cells.
                Vector2Int pos = (Vector2Int)Find.s_theGrid.WorldToCell(wp);
                // Tapping the cat's own cell cancels the selection and removes both kinds of
                // highlight.
                if (pos == m_position)
                {
                    Find.s_selectedCat = null;
                    DeHighlightSurroundingSquares(m_highlightedObjects);
                    DeHighlightAttackableTiles();
                    return;
                }
                else if (m_attackLocations.Contains(pos))
                {
                    // Tapping a red square clears all highlights, switches to Attacking and
                    // records that villain's cell as the attack target.
                    DeHighlightAttackableTiles();
                    DeHighlightSurroundingSquares(m_highlightedObjects);
                    //Attack!
                    SetTurnState(CatTurnState.Attacking);
                    m_attackIntendedLocation = pos;
                }

                // A move is allowed only onto a cell highlighted as reachable and only while no
                // move has been spent this turn; if the path can't start, the selection is
                // dropped.
                if (m_highlightedObjectsLocations.Contains(pos) && !m_moveExhausted)
                {
                    DeHighlightSurroundingSquares(m_highlightedObjects);
                    DeHighlightAttackableTiles();
                    if (!StartMoveWithPathing(pos, Find.s_theTileWorldData, true))
                        Find.s_selectedCat = null;
                }
            }
            else
            {
                // OverlapPoint tests the touch's world point against this cat's collider, so taps
                // anywhere else are ignored while the cat is unselected.
                bool touched = m_collider.OverlapPoint(wp);

                if (Find.s_selectedCat == null)
                {
                    if (touched)
                    {
                        // Claiming the shared selection keeps other heroes from reacting to
                        // touches until it is released.
                        Find.s_selectedCat = this;
                        AudioManager.instance.PlaySFX("CatMeow2");
                        //highlight attackable tiles
                        if (CheckAttackableTiles())
                            HighlightAttackableTiles();

                        // Green move squares are offered only while this turn's move is unspent.
                        if (!m_moveExhausted)
                            m_highlightedObjects = HighlightSurroundingSquares(transform.position, Find.s_greenHighlightedTile);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Recomputes the reachable cells into m_highlightedObjectsLocations, which later validates
    /// move taps, and spawns one unparented copy of the given prefab on each of those cells.
    /// </summary>
    private List<GameObject> HighlightSurroundingSquares(Vector3 rootLocationTransform, GameObject highlightedSquare)
    {
        List<GameObject> highlightedSquares = new List<GameObject>();

        int i = 0;
        m_highlightedObjectsLocations = GetValidTilesInRange(Find.s_theTileWorldData);

        foreach (Vector2Int tilePos in m_highlightedObjectsLocations)
        {
            highlightedSquares.Add(Instantiate(highlightedSquare, null));
            // Maps a cell to world space: cell (3,4) becomes (3·2+1, 4·2+1) = (7,9), with z at 0.
            highlightedSquares[i].transform.position =new Vector3(tilePos.x, tilePos.y) *2 + new Vector3(1,1);
            i++;
        }

        return highlightedSquares;
    }

    /// <summary>
    /// Uses the same cell-to-world mapping for a single cell; the prefab parameter is reassigned to
    /// the spawned copy, which is returned.
    /// </summary>
    private GameObject HighlightSingleSurroundingSquare(Vector3 highlightLocationTransform, GameObject highlightedSquare)
    {
        highlightedSquare = Instantiate(highlightedSquare, null);
        highlightedSquare.transform.position = new Vector3(highlightLocationTransform.x, highlightLocationTransform.y) * 2 + new Vector3(1, 1);
        return highlightedSquare;

    }

    /// <summary>
    /// Destroys the squares but does not clear the list; HighlightSurroundingSquares replaces the
    /// list on the next selection.
    /// </summary>
    private void DeHighlightSurroundingSquares(List<GameObject> squares)
    {
        foreach (GameObject square in squares)
        {
            Destroy(square);
        }
    }

    /// <summary>
    /// UpdateMoveTo returns true once the current waypoint is reached. The rest of the path then
    /// supplies the next waypoint, and m_lastMoveTarget is kept so the direction of the final step
    /// can be worked out.
    /// </summary>
    public override void MoveUpdate()
    {
        bool done = base.UpdateMoveTo(m_moveTarget);
        TileWorldData data = Find.s_theTileWorldData;
        if (done)
        {
            if (m_movePath.Count > 0)
            {
                //Play step sfx
                m_emitter.PlayOneShot(m_grassStep);
                m_lastMoveTarget = m_moveTarget;
                m_moveTarget = m_movePath[0];
                m_movePath.RemoveAt(0);
            }
            else
            {
                //We have arrived at our destination!
                Vector2Int direction = m_moveTarget - m_lastMoveTarget;
                // The cat slides only when it ends on ice, the cell one step further along isn't
                // held by a cat, the step is straight, and this move is a push. Example: a last
                // step from (4,3) to (4,2) gives direction (0,-1), so while (4,1) is free the cat
                // is pushed by (0,-1) again.
                if (data.GetTileTypeAt(GridPosition) == TileType.Ice && !data.GetTileStateFlagAt(GridPosition + direction, TileStateFlag.OccupiedByCat))
                {
                    if (direction.x == 0 || direction.y == 0)
                    {
                        if (m_pushed)
                        {
                            Push(direction);
                            return;
                        }
                    }
                }
                
                // The selection is released before the follow-up is chosen and is claimed again
                // below if an attack is on offer.
                Find.s_selectedCat = null;

                if (m_pushed)
                {
                    //If we have been pushed but we reach here, turn the push flag off and move into idle.
                    m_pushed = false;
                    // The attacker's AttackUpdate waits for this Idle state before its own turn
                    // ends.
                    SetTurnState(CatTurnState.Idle);
                }
                else if (CheckAttackableTiles())
                {
                    // Ending next to a villain spends the move and re-selects this cat, so the
                    // player can tap a red square or its own cell; only attack highlights are
                    // shown.
                    m_moveExhausted = true;
                    Find.s_selectedCat = this;
                    HighlightAttackableTiles();
                    if (!m_moveExhausted)
                        m_highlightedObjects = HighlightSurroundingSquares(transform.position, Find.s_greenHighlightedTile);
                    SetTurnState(CatTurnState.PollInput);
                }
                else
                {
                    // With no villain adjacent, this cat's turn ends right after the move.
                    FinishTurn();
                }          
            }

            //we drown if we have ended up on water (could've slid onto it)
            if (data.GetTileTypeAt(this.GridPosition) == TileType.Water)
            {
                // This check runs at every reached waypoint, after the branches above, so it
                // overrides any state they set. The cell's occupied flag is cleared, the renderer
                // is hidden and m_drowned feeds Level's lose check.
                m_drowned = true;
                m_renderer.enabled = false;
                data.SetTileStateFlagAt(GridPosition, TileStateFlag.OccupiedByCat, false);
                m_emitter.PlayOneShot(m_drowningSound);
                m_emitter.PlayOneShot(m_catDrownSound);
                SetTurnState(CatTurnState.Idle);
            }
        }
    }



    /// <summary>
    /// Destroys the red squares and empties the list, so later highlight calls start with none.
    /// </summary>
    private void DeHighlightAttackableTiles()
    {
        foreach (GameObject square in m_attackHighlights)
        {
            Destroy(square);
        }
        m_attackHighlights.Clear();
    }

    /// <summary>
    /// Spawns a red square on each living villain orthogonally next to this cat and plays an angry
    /// meow for each; the squares are appended to m_attackHighlights.
    /// </summary>
    private void HighlightAttackableTiles()
    {
        List<Cat> villains = Find.s_theLevel.GetVillainCats();

        foreach (Cat cat in villains)
        { 
            if (cat.m_drowned)
                continue;

            // N, S, E, W
            Vector2Int gridPos = cat.GridPosition;
            Vector2Int N = Vector2Int.up + gridPos;
            Vector2Int E = Vector2Int.right + gridPos;
            Vector2Int W = Vector2Int.left + gridPos;
            Vector2Int S = Vector2Int.down + gridPos;

            // N, E, W and S are the villain's neighbours, so N == GridPosition means this cat is
            // directly above it; the four cells differ, so each villain adds at most one square.
            if (N == GridPosition)
            {
                m_attackHighlights.Add(HighlightSingleSurroundingSquare(new Vector3(gridPos.x, gridPos.y), Find.s_redHighlightedTile));
                AudioManager.instance.PlaySFX("AngryCatMeow1");
            }
            if (W == GridPosition)
            {
                m_attackHighlights.Add(HighlightSingleSurroundingSquare(new Vector3(gridPos.x, gridPos.y), Find.s_redHighlightedTile));
                AudioManager.instance.PlaySFX("AngryCatMeow1");
            }
            if (E == GridPosition)
            {
                m_attackHighlights.Add(HighlightSingleSurroundingSquare(new Vector3(gridPos.x, gridPos.y), Find.s_redHighlightedTile));
                AudioManager.instance.PlaySFX("AngryCatMeow1");
            }
            if (S == GridPosition)
            {
                m_attackHighlights.Add(HighlightSingleSurroundingSquare(new Vector3(gridPos.x, gridPos.y), Find.s_redHighlightedTile));
                AudioManager.instance.PlaySFX("AngryCatMeow1");
            }
        }
    }

    /// <summary>
    /// Fills m_attackLocations with the cells of living villains orthogonally next to this cat,
    /// replacing the cells found at an earlier position.
    /// </summary>
    private bool CheckAttackableTiles()
    {
        List<Cat> villains = Find.s_theLevel.GetVillainCats();
        // The result is true when at least one villain was recorded; villains on a diagonal never
        // count.
        bool hasValidMove = false;
        m_attackLocations.Clear();

        foreach (Cat cat in villains)
        {
            if (cat.m_drowned)
                continue;
            // N, S, E, W
            Vector2Int gridPos = cat.GridPosition;
            Vector2Int N = Vector2Int.up + gridPos;
            Vector2Int E = Vector2Int.right + gridPos;
            Vector2Int W = Vector2Int.left + gridPos;
            Vector2Int S = Vector2Int.down + gridPos;

            if (N == GridPosition)
            {       
                m_attackLocations.Add(cat.GridPosition);
                hasValidMove = true;
            }
            if (W == GridPosition)
            {
                m_attackLocations.Add(cat.GridPosition);
                hasValidMove = true;
            }
            if (E == GridPosition)
            {
                m_attackLocations.Add(cat.GridPosition);
                hasValidMove = true;
            }
            if (S == GridPosition)
            {
                m_attackLocations.Add(cat.GridPosition);
                hasValidMove = true;
            }
        }
        return hasValidMove;
    }

    /// <summary>
    /// Finds the villain on the chosen cell and pushes it two cells straight away from this cat:
    /// standing on its north neighbour pushes it by (0,-2). If no villain is on that cell,
    /// m_pushedCat stays null.
    /// </summary>
    public override void AttackStart()
    {
        base.AttackStart();
        List<Cat> villains = Find.s_theLevel.GetVillainCats();
        m_pushedCat = null;
        foreach (Cat cat in villains)
        {
            Vector2Int gridPos = cat.GridPosition;
            if (gridPos != m_attackIntendedLocation)
                continue;
            // N, S, E, W
            AudioManager.instance.PlaySFX("CatHiss1");

            Vector2Int N = Vector2Int.up + gridPos;
            Vector2Int E = Vector2Int.right + gridPos;
            Vector2Int W = Vector2Int.left + gridPos;
            Vector2Int S = Vector2Int.down + gridPos;

            if (N == GridPosition)
            {
                m_pushedCat = cat;
                cat.Push(Vector2Int.down * 2);
                return;
            }

            if (W == GridPosition)
            {
                m_pushedCat = cat;
                cat.Push(Vector2Int.right * 2);
                return;
            }

            if (E == GridPosition)
            {
                m_pushedCat = cat;
                cat.Push(Vector2Int.left * 2);
                return;
            }

            if (S == GridPosition)
            {
                m_pushedCat = cat;
                cat.Push(Vector2Int.up * 2);
                return;
            }
        }
    }

    /// <summary>
    /// Ends this cat's turn at once when nothing was pushed; otherwise checks each frame until the
    /// pushed villain is back in Idle after its slide.
    /// </summary>
    public override void AttackUpdate()
    {
        base.AttackUpdate();
        if (m_pushedCat == null)
        {
            FinishTurn();
            return;
        }

        if(m_pushedCat.GetTurnState() == CatTurnState.Idle)
        {
            FinishTurn();
        }
    }


    /// <summary>
    /// Clears the per-turn move and attack data, releases the selection if this cat holds it,
    /// removes every highlight and sets m_exhausted. That flag keeps IdleUpdate from returning to
    /// input and lets Level.IsTurnOver count this cat as done. Level also calls this for every hero
    /// when the turn is ended early.
    /// </summary>
    public void FinishTurn()
    {
        m_moveExhausted = false;
        m_pushedCat = null;
        m_exhausted = true;
        m_attackLocations.Clear();
        if (Find.s_selectedCat == this)
            Find.s_selectedCat = null;
        DeHighlightAttackableTiles();
        DeHighlightSurroundingSquares(m_highlightedObjects);
        SetTurnState(CatTurnState.Idle);
    }
}
