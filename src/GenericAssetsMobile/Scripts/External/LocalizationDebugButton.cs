/*
 * Keeps a hidden debug button's label showing the current localization language, refreshing it
 * every half second.
 */
using QuameVio.Frameworks.Localization;
using UnityEngine;
using UnityEngine.UI;

public class LocalizationDebugButton : MonoBehaviour
{
    [SerializeField] private Button m_localizationDebugButton;
    [SerializeField] private Text m_localizedButtonText;

    private float m_timer;

    private void Start()
    {
        m_localizationDebugButton.gameObject.SetActive(false);


    }

    private void Update()
    {
        // The timer starts at 0, so the label is refreshed on the first frame and again each time
        // another 0.5 s has passed.
        m_timer -= Time.deltaTime;
        if (m_timer < 0)
        {
            m_timer = 0.5f; // twice a second.
            UpdateLocalizationButton();
        }
    }

    private void OnDestroy()
    {

    }

    private void HandleLocalizationDebugClicked()
    {
    }
    private void UpdateLocalizationButton()
    {
        m_localizedButtonText.text = "Localization Debug - " + Localization.GetLanguage();
    }


}
