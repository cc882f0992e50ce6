using GalvoNor;
using UnityEngine;

namespace Frantics
{
    /// <summary>
    /// This handle the list of all the MinigameLoadingDefinitions, and make it always accessible.
    /// </summary>
    public class MinigameLoadingDefinitionsManager : BaseGameObject
    {
        /// <summary>
        /// The list of all games with thair loading screens properties.
        /// </summary>
        [SerializeField] private MinigameLoadingDefinitions m_Definitions;

        /// <summary>
        /// A static access to the instance.
        /// </summary>
        private static MinigameLoadingDefinitionsManager m_Instance;

        /// <summary>
        /// Each Awake replaces the static instance, so the last manager to wake is the one Instance
        /// returns.
        /// </summary>
        protected override void Awake()
        {
            base.Awake(); 

            // Set the static access.
            m_Instance = this;
        }

        /// <summary>
        /// Public singleton access.
        /// </summary>
        public static MinigameLoadingDefinitionsManager Instance
        {
            get { return m_Instance; }
        }

        /// <summary>
        /// Get minigame data from a name.
        /// If the name given is Final (scene name), it can be a final crown. 
        /// We need to get the same resources, but from another scene. 
        /// So we replace the name for GetDefinition by FinalCrowns if needed.
        /// </summary>
        /// <param name="minigameName">Name of the minigame</param>
        /// <returns>MinigameLoadingDefinition</returns>
        public MinigameLoadingDefinition GetDefinition(string minigameName)
        {
            // The final scene shares its name with the crown auction variant, so the name is
            // swapped to find the right definition.
            if (minigameName == "Final")
            {
                if (FlowManager.Instance.GameSelection.FinalMode == GameSelection.FinalGameMode.CrownAuction)
                {
                    minigameName = "FinalCrowns";
                }
                else if (FlowManager.Instance.GameSelection.FinalMode == GameSelection.FinalGameMode.Off)
                {
                    // With no final there is nothing to show, so null is returned without
                    // searching.
                    return null;
                }
            }
            return m_Definitions.GetDefinition(minigameName);
        }
    }
}
