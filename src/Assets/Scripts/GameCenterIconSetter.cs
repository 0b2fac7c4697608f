/*
 * On start, hides both store icons and then shows only the Google Play one, leaving the Game
 * Center icon hidden.
 */
using UnityEngine;

public class GameCenterIconSetter : MonoBehaviour
{
    [SerializeField] private GameObject m_gameCenterIcon;
    [SerializeField] private GameObject m_googlePlayIcon;

    private void Start()
    {
        m_gameCenterIcon.SetActive(false);
        m_googlePlayIcon.SetActive(false);
        m_googlePlayIcon.SetActive(true);
    }

    private void Update()
    {

    }
}
