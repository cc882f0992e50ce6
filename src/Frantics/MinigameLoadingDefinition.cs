using Frantics.UIServer;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Frantics
{
    /// <summary>
    /// Loading-screen assets for one minigame, looked up by Name.
    /// </summary>
    [System.Serializable]
    public class MinigameLoadingDefinition
    {
        public string Name;
        public Sprite ServerGameIcon;
        public Sprite MenuScreenshot;

        public TutorialAnimationSetup LoadingAnimation = null;
    }

    // Scriptable Object pour sotcker les MinigameLoadingDefinition
    [CreateAssetMenu(menuName = "Game rules/MinigameLoadingDefinitions")]
    public class MinigameLoadingDefinitions : ScriptableObject
    {
        [SerializeField] private List<MinigameLoadingDefinition> m_Definitions;

        /// <summary>
        /// Get minigame data from a name.
        /// </summary>
        /// <param name="minigameName">Name of the minigame</param>
        /// <returns>MinigameLoadingDefinition</returns>
        public MinigameLoadingDefinition GetDefinition(string minigameName)
        {
            // Returns null when no definition matches; if names repeat, the first one wins.
            return m_Definitions.FirstOrDefault(d => d.Name == minigameName);
        }
    }
}
