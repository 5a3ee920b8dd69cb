using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The notice shown when the turn passes: it shows whose turn comes next for a set time, then
/// hides itself.
/// </summary>
public class TurnChangeNotification : MonoBehaviour
{
    [SerializeField] private Image m_image;
    [SerializeField] private Sprite m_yourTurnSprite;
    [SerializeField] private Sprite m_enemyTurnSprite;
    [SerializeField] private float m_showTime = 1.0f;

    private bool m_running;
    private float m_timeLeft;

    public void SetTurnSprite(bool playerTurn)
    {
        m_image.sprite = playerTurn ? m_yourTurnSprite : m_enemyTurnSprite;
    }

    /// <summary>
    /// Running shows the notice and starts its time; stopping hides it.
    /// </summary>
    public void SetRunning(bool running)
    {
        m_running = running;
        m_timeLeft = m_showTime;
        gameObject.SetActive(running);
    }

    public bool IsRunning()
    {
        return m_running;
    }

    private void Update()
    {
        if (m_running)
        {
            m_timeLeft -= Time.deltaTime;
            if (m_timeLeft <= 0)
            {
                SetRunning(false);
            }
        }
    }
}
