/*
 * Sets up one icon of the game-progress strip from the minigame's loading definition. The icon
 * sprite comes from the atlas, and the background and connector are tinted with the played colour
 * when hasBeenPlayed is set. The connector is hidden on the last icon, and the highlight ring
 * shows only for the upcoming game.
 */
using GalvoNor;
using Frantics;
using UnityEngine;
using UnityEngine.UI;

namespace Frantics.UIServer
{
    public class UIStateOfGameElement : BaseGameObject
    {
        [SerializeField] Image m_BackgroundImg = default;
        [SerializeField] Image m_MinigameImg = default;
        [SerializeField] Image m_ConnectorImg = default;
        [SerializeField] Image m_HighlightRingImg = default;
        [SerializeField] Color m_HasBeenPlayedColor = Color.gray;

        public void Init(MiniGame minigame, bool isLastGame, bool isUpcomingGame, bool hasBeenPlayed)
        {
            var definition = MinigameLoadingDefinitionsManager.Instance.GetDefinition(minigame.levelName);
            // A missing definition logs an error and returns before any image is touched, so the
            // element keeps the look of the template it was cloned from.
            if(definition == null)
            {
                D.CoreError("definition for minigame " + minigame.levelName + " does not exits!!!");
                return;
            }

            m_BackgroundImg.color = hasBeenPlayed ? m_HasBeenPlayedColor : Color.white;
            m_ConnectorImg.color = hasBeenPlayed ? m_HasBeenPlayedColor : Color.white;

            AtlasLoader.SetImageToSpriteFromAtlas(m_MinigameImg, definition.ServerGameIcon);
            m_ConnectorImg.gameObject.SetActive(!isLastGame);
            m_HighlightRingImg.gameObject.SetActive(isUpcomingGame);
        }
    }
}
