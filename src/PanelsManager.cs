/*
 * Switches UI panels on and off. The options, high-score and credits handlers each toggle their
 * own panel and close the other two when opening it, so at most one of the three is shown. The
 * remaining methods switch GameManager between the menu, in-game score and after-game panels.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelsManager : MonoBehaviour
{
    public GameObject menuPanel;
    public GameObject optionsPanel;
    public GameObject hsPanel;
    public GameObject creditsPanel;

    public GameObject inGameScorePanel;
    public GameObject afterGamePanel;

    public InputField nameInputLabel;
    public Text highScoreText;

    public void HandleOptionsPanel()
    {
        if (optionsPanel.activeSelf)
        {
            optionsPanel.SetActive(false);
        }
        else
        {
            optionsPanel.SetActive(true);
            hsPanel.SetActive(false);
            creditsPanel.SetActive(false);
        }
    }

    public void HandleHSPanel()
    {
        if (hsPanel.activeSelf)
        {
            hsPanel.SetActive(false);
        }
        else
        {
            hsPanel.SetActive(true);
            optionsPanel.SetActive(false);
            creditsPanel.SetActive(false);
        }
    }

    public void HandleCreditsPanel()
    {
        if (creditsPanel.activeSelf)
        {
            creditsPanel.SetActive(false);
        }
        else
        {
            creditsPanel.SetActive(true);
            optionsPanel.SetActive(false);
            hsPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Hides every menu panel and shows only the in-game score.
    /// </summary>
    public void ShowInGamePanel()
    {
        creditsPanel.SetActive(false);
        optionsPanel.SetActive(false);
        hsPanel.SetActive(false);
        menuPanel.SetActive(false);
        inGameScorePanel.SetActive(true);
    }

    public void ShowAfterGamePanel(string input)
    {
        // Because of this guard, the score text is written only when the panel first opens; later
        // calls while it is visible leave the text unchanged.
        if (!afterGamePanel.activeSelf)
        {
            inGameScorePanel.SetActive(false);
            afterGamePanel.SetActive(true);
            highScoreText.text = input;
        }
    }

    public void HideAfterGamePanel()
    {
        afterGamePanel.SetActive(false);
        inGameScorePanel.SetActive(true);
    }

    public void ShowMenuPanel()
    {
        afterGamePanel.SetActive(false);
        inGameScorePanel.SetActive(false);
        optionsPanel.SetActive(false);
        hsPanel.SetActive(false);

        menuPanel.SetActive(true);
    }

}
