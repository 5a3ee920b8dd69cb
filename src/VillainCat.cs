/*
 * Computer-controlled cat driven by the Cat turn-state machine. On entering Idle it picks a random
 * reachable cell and points an arrow at it. When its turn frees it, the first villain to find
 * Find.s_selectedCat empty claims it, so villains move one at a time. MoveUpdate walks the path,
 * starts drowning on the first water cell, slides on ice while pushed, and otherwise ends in
 * Attacking, which pushes one adjacent living hero two cells. After the drowning animation the cat
 * removes itself from Level, which is how the win check sees it gone.
 */
using System.Collections.Generic;
using UnityEngine;


public class VillainCat : Cat
{
    protected Vector2Int m_moveIntentTarget;
    [SerializeField] protected GameObject m_arrow;
    protected SpriteRenderer m_arrowSprite;
    protected Animator m_animator;

    /// <summary>
    /// Seconds of drowning animation left. Update counts it down by deltaTime and, at zero or
    /// below, marks the cat drowned, unregisters it and destroys it.
    /// </summary>
    protected float m_drownedTimer = 1.5f;

    /// <summary>
    /// m_tired drives the sleep visuals and is true between IdleStart and IdleEnd; m_drowning is
    /// set on reaching water and halts MoveUpdate.
    /// </summary>
    protected bool m_tired = false;
    protected bool m_drowning = false;

    private Cat m_pushedCat;
    private enum Directions
    {
        Right, UpRight, Up, UpLeft, Left, DownLeft, Down, DownRight,
    }
    private void Awake()
    {
        base.Awake();
        m_animator = GetComponent<Animator>();
    }

    // Start is called before the first frame update
    private void Start()
    {
        base.Start();
        m_arrowSprite = m_arrow.GetComponent<SpriteRenderer>();
        Find.s_theLevel.AddVillainCat(this);
        // Villains start exhausted and idle. The state is assigned directly and IdleStart is
        // called by hand, so the first target and arrow exist before the first player turn.
        m_exhausted = true;
        m_turnState = CatTurnState.Idle;
        IdleStart();

        m_sleepParticles = GetComponentInChildren<ParticleSystem>();
    }
    private ParticleSystem m_sleepParticles;
    // Update is called once per frame
    private void Update()
    {
        if (m_drowning)
        {
            //play anim
            m_animator.SetBool("drowned", true);
            m_drownedTimer -= Time.deltaTime;
            if (m_drownedTimer <= 0)
            {
                if (Find.s_selectedCat == this)
                    Find.s_selectedCat = null;
                
                m_drowned = true;
                Find.s_theLevel.RemoveVillainCat(this);
                Destroy(gameObject);
            }
        }
        // Sleep visuals show only while the villain is tired and the player is on turn; the
        // isPlaying check keeps the particles from restarting every frame.
        if (m_tired && Find.s_theLevel.PlayerTurn)
        {
            //Play sleep
            m_animator.SetBool("tired", true);
            if(!m_sleepParticles.isPlaying)
                m_sleepParticles.Play();

        }
        else
        {
            m_animator.SetBool("tired", false);
            m_sleepParticles.Stop();
        }

    }

    /// <summary>
    /// Picks uniformly among the cells GetValidTilesInRange reports; Random.Range with int bounds
    /// excludes the upper bound, so the index runs from 0 to Count-1. With no valid cell the
    /// villain targets its own cell.
    /// </summary>
    public Vector2Int SelectValidTargetPosition(Vector2Int start, TileWorldData data)
    {
        List<Vector2Int> validMoves = GetValidTilesInRange(data);
        if(validMoves.Count == 0)
        {
            return GridPosition;
        }
        int select = Random.Range(0, validMoves.Count);
        return validMoves[select];
    }

    public override void IdleStart()
    {
        // A drowned villain gets no new target and no sleep visuals.
        if (m_drowned)
        {
            m_tired = false;
            return;
        }

        m_tired = true;
        if (Find.s_selectedCat == this)
            Find.s_selectedCat = null;

        TileWorldData data = Find.s_theTileWorldData;

        // The target is chosen once per entry into Idle and kept until the move starts; IdleUpdate
        // re-aims the arrow from the current cell every frame.
        m_moveIntentTarget = SelectValidTargetPosition(m_position, data);
        m_arrowSprite.enabled = true;
    }

    protected void SetArrowRotation(float degrees)
    {
        // The arrow's z angle is degrees − 90, so SetArrowRotation(180) gives 90°.
        m_arrow.transform.rotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, degrees - 90));
    }
 
    public override void IdleUpdate()
    {
        base.IdleUpdate(); 
        // A direction along one axis picks one of four angles, and a direction with both
        // components non-zero picks a diagonal by sign: a target (2,1) cells away gives 45. A zero
        // direction leaves the arrow as it was.
        Vector2Int direction = m_moveIntentTarget - GridPosition;
        if (direction.y == 0)
        {
            if (direction.x > 0)
            {
                SetArrowRotation(180);
            }
            else if (direction.x < 0)
            {
                SetArrowRotation(0);
            }
        }
        else if (direction.x == 0)
        {
            if (direction.y > 0)
            {
                SetArrowRotation(270);
            }
            else if (direction.y < 0)
            {
                SetArrowRotation(90);
            }
        }
        if (direction.x > 0 && direction.y > 0)
        {
            SetArrowRotation(45);
        }
        if (direction.x < 0 && direction.y > 0)
        {
            SetArrowRotation(135);
        }
        if (direction.x < 0 && direction.y < 0)
        {
            SetArrowRotation(225);
        }
        if (direction.x > 0 && direction.y < 0)
        {
            SetArrowRotation(315);
        }


        // Leaves Idle for PollInput only after StartNextTurn clears m_exhausted at the start of
        // the villains' turn.
        if (!m_exhausted)
            SetTurnState(CatTurnState.PollInput);
    }

    public override void IdleEnd()
    {
        base.IdleEnd();
        m_arrowSprite.enabled = false;
        m_tired = false;
    }

    public override void PollInputUpdate()
    {
        // Check for input.
        if (m_exhausted)
            return;

        TileWorldData data = Find.s_theTileWorldData;
        // first come first serve - villains take turns one after the next
        if (Find.s_selectedCat == null && !m_exhausted)
        {
            Find.s_selectedCat = this;
            // If the path can't start, the turn is spent at once and the cat goes back to Idle
            // exhausted.
            if (!StartMoveWithPathing(m_moveIntentTarget, data, true))
            {
                m_exhausted = true;
                SetTurnState(CatTurnState.Idle);
            }
        }
    }

    public override void MoveUpdate()
    {
        // While drowning the cat stays put; Update runs the timer and the removal.
        if (m_drowning)
        {
            return;
        }

        bool done = base.UpdateMoveTo(m_moveTarget);
        TileWorldData data = Find.s_theTileWorldData;
        if (done)
        {
            // Water is checked at each reached waypoint before the next one is taken, so a path
            // that crosses water ends on the first water cell, whose occupied flag is cleared.
            if (data.GetTileTypeAt(GridPosition) == TileType.Water)
            {
                m_emitter.PlayOneShot(m_drowningSound);
                m_emitter.PlayOneShot(m_catDrownSound);
                data.SetTileStateFlagAt(GridPosition, TileStateFlag.OccupiedByCat, false);
                m_drowning = true;
                return;
            }
            else if (m_movePath.Count > 0)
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
                // Uses the same ice rule as the hero: a pushed villain that ends a straight step
                // on ice, with the next cell free of cats, is pushed again by that step.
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
                Find.s_selectedCat = null;
                if (m_pushed)
                {
                    //If we have been pushed, turn the push flag off and move into idle.
                    m_pushed = false;
                    SetTurnState(CatTurnState.Idle);
                }
                else
                {
                    // The villain's own move always ends in Attacking, even with no hero adjacent;
                    // AttackUpdate then exhausts it at once.
                    SetTurnState(CatTurnState.Attacking);        
                }
            }
        }
    }

    /// <summary>
    /// Pushes the first living hero, in list order, that stands orthogonally next to this villain,
    /// moving it two cells away: with this villain just above a hero, the hero is pushed by (0,-2).
    /// At most one hero is pushed.
    /// </summary>
    public override void AttackStart()
    {
        base.AttackStart();
        List<Cat> heroes = Find.s_theLevel.GetHeroCats();
        m_pushedCat = null;
        foreach (Cat cat in heroes)
        {
            if(cat.m_drowned)
                continue;

            // N, S, E, W
            Vector2Int gridPos = cat.GridPosition;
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
    /// The villain's turn ends when nothing was pushed, or once the pushed hero is back in Idle,
    /// which HeroCat.MoveUpdate sets when the push ends or the hero drowns.
    /// </summary>
    public override void AttackUpdate()
    {
        base.AttackUpdate();
        if (m_pushedCat == null)
        {
            m_exhausted = true;
            SetTurnState(CatTurnState.Idle);
            return;
        }

        if (m_pushedCat.GetTurnState() == CatTurnState.Idle)
        {
            m_exhausted = true;
            SetTurnState(CatTurnState.Idle);
        }
    }
}
