using UnityEngine;

/// <summary>
/// The level's end screens: both stay hidden until the level is won or lost.
/// </summary>
public class UIscript : MonoBehaviour
{
    [SerializeField] private GameObject m_endScreen;
    [SerializeField] private GameObject m_loseScreen;

    private void Start()
    {
        m_endScreen.SetActive(false);
        m_loseScreen.SetActive(false);
    }

    public void EndScreenVisible()
    {
        m_endScreen.SetActive(true);
    }

    public void LoseScreenVisible()
    {
        m_loseScreen.SetActive(true);
    }
}
