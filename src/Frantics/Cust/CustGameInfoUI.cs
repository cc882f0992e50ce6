/*
 * Shows the chosen game mode and an optional message on the Cust game info panel.
 */
using LansaRex;
using TMPro;
using UnityEngine;

namespace Frantics.Cust
{
    public class CustGameInfoUI : MonoBehaviour
    {
        [SerializeField] private TMP_Text m_GameSelectionText;
        [SerializeField] private RectTransform m_MessagePanel;
        [SerializeField] private TMP_Text m_MessageText;

        public void SetGameSelection(GameSelection selection)
        {
            switch (selection.Mode)
            {
                // Each mode sets the localised text. Any other mode leaves the previous text
                // unchanged.
                case GameSelection.GameMode.FOX_PICKS:
                    m_GameSelectionText.SetNapText("GEN_FoxPick_A".NapLocalized().HTMLCapitalized());
                    break;
                case GameSelection.GameMode.QUICK_GAME:
                    // For a quick game the first mini game's display name is shown.
                    var miniGame = selection.GetMiniGameAtIndex(0);
                    m_GameSelectionText.SetNapText(miniGame.displayName.NapLocalized().HTMLCapitalized());
                    break;
                case GameSelection.GameMode.CUSTOM_SESSION:
                    m_GameSelectionText.SetNapText("GEN_CustomSession".NapLocalized().HTMLCapitalized());
                    break;
            }
        }

        public void SetMessage(string message)
        {
            // A null or empty message hides the panel instead of showing blank text.
            if (!string.IsNullOrEmpty(message))
            {
                m_MessagePanel.gameObject.SetActive(true);
                m_MessageText.SetNapText(message);
            }
            else
            {
                m_MessagePanel.gameObject.SetActive(false);
            }           
        }
    }
}
