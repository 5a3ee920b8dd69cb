/*
 * Scene controller for a turn-based board. Awake builds the tile data and publishes scene
 * references through Find, where the cats' Start methods read them to register themselves. Update
 * runs a three-state machine: SetLevelState only schedules a state, and the End/Start pair runs at
 * the top of the next frame. Play ticks every cat and moves to Transition when IsTurnOver fires;
 * when the panel finishes, StartNextTurn hands control to the other side and returns to Play. Each
 * frame also checks for a loss (every hero drowned) and a win (no villains left), after which the
 * machine stops.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

public class Level : MonoBehaviour
{
    [Header("Game Reference Settings")]
    [SerializeField] private Camera activeCamera;
    [SerializeField] private Grid activeGrid;
    [SerializeField] protected GameObject m_greenHighlightedTile;
    [SerializeField] protected GameObject m_redHighlightedTile;
    [SerializeField] protected Tilemap levelTilemap;
    /// <summary>
    /// True while the heroes act; only StartNextTurn flips it.
    /// </summary>
    [SerializeField] protected bool m_isPlayerTurn = true;
    [SerializeField] protected GameObject m_finishTurnButton;

    protected TileWorldData m_tileData;
    protected List<Cat> m_heroCats = new List<Cat>();
    protected List<Cat> m_villainCats = new List<Cat>();
    /// <summary>
    /// Set by ScheduleNextTurn; while set, UpdatePlayState finishes every hero once no cat is
    /// moving. StartNextTurn resets it.
    /// </summary>
    protected bool m_nextTurnScheduled = false;
    protected LevelState m_levelState;
    /// <summary>
    /// m_levelState is the running state and m_scheduledLevelState the requested one, which is
    /// applied at the top of Update.
    /// </summary>
    protected LevelState m_scheduledLevelState;

    [SerializeField] protected float scale;

    [SerializeField] protected float transitionSpeedInSeconds = 1.0f;

    public bool PlayerTurn 
    {
        get { return m_isPlayerTurn; }
    }
    private void Awake()
    {
        m_tileData = new TileWorldData(levelTilemap);
        Find.s_theLevel = this;
        Find.s_theTileWorldData = m_tileData;
        Find.s_theCamera = activeCamera;
        Find.s_theGrid = activeGrid;

        Find.s_greenHighlightedTile = m_greenHighlightedTile;
        Find.s_redHighlightedTile = m_redHighlightedTile;
    }

    [SerializeField] protected GameObject ui;
    [SerializeField] protected Sprite puncherExhausted;

    [SerializeField] protected TurnChangeNotification m_turnChangerPanel;
    [SerializeField] protected Sprite yourTurn;
    [SerializeField] protected Sprite enemyTurn;

    [SerializeField] protected Text turnCounterText;
    
    protected int turnCounter;

    protected float m_transitionAlpha;

    public void AddHeroCat(Cat cat) { m_heroCats.Add(cat); }
    public void AddVillainCat(Cat cat) { m_villainCats.Add(cat); }

    public void RemoveVillainCat(Cat cat) { m_villainCats.Remove(cat); }

    

    /// <summary>
    /// Only records the request: a request made during a state update takes effect next frame, and
    /// asking for the current state does nothing.
    /// </summary>
    public void SetLevelState(LevelState state)
    {
        m_scheduledLevelState = state;
    }

    private void StartLevelState()
    {
        switch (m_levelState)
        {
            case LevelState.Play:
                StartPlayState();
                break;
            case LevelState.Transition:
                StartTransitionState();
                break;
            case LevelState.Pause:
                StartPauseState();
                break;
        }
    }
    private void UpdateLevelState()
    {
        switch (m_levelState)
        {
            case LevelState.Play:
                UpdatePlayState();
                break;
            case LevelState.Transition:
                UpdateTransitionState();
                break;
            case LevelState.Pause:
                UpdatePauseState();
                break;
        }
    }
    private void EndLevelState()
    {
        switch (m_levelState)
        {
            case LevelState.Play:
                EndPlayState();
                break;
            case LevelState.Transition:
                EndTransitionState();
                break;
            case LevelState.Pause:
                EndPauseState();
                break;
        }
    }


    public void StartTransitionState()
    {
        // Shows the sprite for the side about to play; !m_isPlayerTurn is that incoming side
        // because the flag flips only later, in StartNextTurn.
        m_turnChangerPanel.SetTurnSprite(!m_isPlayerTurn);

        m_turnChangerPanel.SetRunning(true);
        if(m_isPlayerTurn)
            m_finishTurnButton.SetActive(false);

        // Counts transitions from zero, so the first one shows "Turn: 1".
        turnCounter += 1;
        turnCounterText.text = "Turn: " + turnCounter.ToString();
    }

    public void UpdateTransitionState()
    {
        // Waits for the turn-change panel to stop running before handing the turn over.
        if(!m_turnChangerPanel.IsRunning())
        {
            StartNextTurn();
        }
    }

    public void EndTransitionState()
    {
    }
    public void StartPauseState()
    {
    }
    public void UpdatePauseState()
    {
    }

    public void EndPauseState()
    {
    }
    public void StartPlayState()
    {
    }
    public void UpdatePlayState()
    {
        // Every registered cat is ticked each frame, whichever side is on turn; catsDoneMoving
        // stays true only if no cat is in Moving.
        bool catsDoneMoving = true;
        foreach (Cat cat in m_heroCats)
        {
            cat.OnUpdate();
            if(cat.GetTurnState() == CatTurnState.Moving)
                catsDoneMoving = false;
        }

        foreach (Cat cat in m_villainCats)
        {
            cat.OnUpdate();
            if(cat.GetTurnState() == CatTurnState.Moving)
                catsDoneMoving = false;
        }
        
        if (catsDoneMoving && m_nextTurnScheduled)
        {
            // Ending the turn early waits until no cat is mid-move; the HeroCat cast requires
            // m_heroCats to hold only HeroCat instances.
            foreach (HeroCat cat in m_heroCats)
            {
                cat.FinishTurn();
            }
        }

        // IsTurnOver reports true one frame after every cat of the active side is exhausted or
        // drowned.
        if (IsTurnOver())
        {
            SetLevelState(LevelState.Transition);
        }
    }
    public void EndPlayState()
    {
    }
    public List<Cat> GetHeroCats()
    {
        return m_heroCats;
    }

    public List<Cat> GetVillainCats()
    {
        return m_villainCats;
    }

    /// <summary>
    /// Hides the finish-turn button at once; the heroes themselves are finished in UpdatePlayState.
    /// </summary>
    public void ScheduleNextTurn()
    {
        m_nextTurnScheduled = true;
        m_finishTurnButton.SetActive(false);
    }

    public void OnTouched()
    {
        Find.s_touchInput.OnTouched();
    }
    // Update is called once per frame
    
    protected bool m_levelIsDone = false;

    private bool m_LastFrameOver;
    private void Update()
    {
        // m_levelIsDone freezes the state machine and the win and lose checks after GameOver or
        // LoseGame, while touch frames keep ending.
        if (!m_levelIsDone)
        {
            if (m_scheduledLevelState != m_levelState)
            {
                EndLevelState();
                m_levelState = m_scheduledLevelState;
                StartLevelState();
            }
            UpdateLevelState();
            // An empty hero list counts as a loss, because lose starts true and only a living hero
            // clears it.
            bool lose = true;
            foreach (Cat cat in m_heroCats)
            {
                if (!cat.m_drowned)
                    lose = false;
            }
            // A win depends on VillainCat removing itself from this list after it drowns.
            bool win = (m_villainCats.Count == 0);

            if (lose)
                LoseGame();
            if (win)
                GameOver();
        }
        // EndFrame runs after every cat has read JustTouched during this Update.
        Find.s_touchInput.EndFrame();
    }

    public void HeroTurnTransition()
    {

    }

    public void VillainTurnTransition()
    {

    }
    
    /// <summary>
    /// Works over two calls. The call that finds every cat of the active side exhausted or drowned
    /// only stores m_LastFrameOver and returns false; the next call returns true and clears it
    /// without checking again. Example: if the last hero becomes exhausted during frame 10's cat
    /// updates, this returns true on frame 11. An empty side counts as done.
    /// </summary>
    public bool IsTurnOver()
    {

        if (m_LastFrameOver)
        {
            m_LastFrameOver = false;
            return true;
        }

        if (m_isPlayerTurn)
        {
            bool done = true;
            foreach (Cat cat in m_heroCats)
            {
                if (!cat.m_exhausted && !cat.m_drowned)
                    done = false;
            }
            m_LastFrameOver = done;
            return false;
            
        }
        else
        {
            bool done = true;
            foreach (Cat cat in m_villainCats)
            {
                if (!cat.m_exhausted && !cat.m_drowned)
                    done = false;
            }

            m_LastFrameOver = done;
            return false;
        }
    }

    protected void StartNextTurn()
    {
        // Going to the player: heroes regain their turn unless drowned, and every villain is
        // marked exhausted. Going to the villains: living villains are freed, and every hero is
        // exhausted and forced into Idle. Either way the flag flips and Play is requested again.
        Find.s_selectedCat = null;
        if (!m_isPlayerTurn)
        {

            foreach (HeroCat cat in m_heroCats)
            {
                if (!cat.m_drowned)
                {
                    cat.m_exhausted = false;
                    cat.m_moveExhausted = false;
                }
            }
            foreach (Cat cat in m_villainCats)
            {
                cat.m_exhausted = true;
            }

            m_isPlayerTurn = true;
            m_finishTurnButton.SetActive(true);
        }
        else
        {
            foreach (Cat cat in m_villainCats)
            {
                if (!cat.m_drowned)
                    cat.m_exhausted = false;
            }
            foreach (Cat cat in m_heroCats)
            {
                cat.m_exhausted = true;
                cat.SetTurnState(CatTurnState.Idle);
            }
            m_isPlayerTurn = false;
        }
        m_nextTurnScheduled = false;
        SetLevelState(LevelState.Play);
    }

    /// <summary>
    /// Win path: shows the end screen and sets m_levelIsDone so Update stops the state machine.
    /// </summary>
    public void GameOver()
    {
        ui.GetComponent<UIscript>().EndScreenVisible();
        AudioManager.instance.PlaySFX("BellRing1");
        m_levelIsDone = true;
        m_finishTurnButton.SetActive(false);
    }

    /// <summary>
    /// Loss path, the same as GameOver but with the lose screen.
    /// </summary>
    public void LoseGame()
    {
        ui.GetComponent<UIscript>().LoseScreenVisible();
        AudioManager.instance.PlaySFX("BellRing1");
        m_levelIsDone = true;
        m_finishTurnButton.SetActive(false);
    }
}
