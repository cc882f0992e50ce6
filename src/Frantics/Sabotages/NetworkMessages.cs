using Frantics.Boosts;
using GalvoNor;

namespace Frantics.Sabotages
{
    /// <summary>
    /// Event carrying a sabotage of the selected type aimed at the target player.
    /// </summary>
    public class Sabotage_SendSabotage : KNBaseEvent
    {
        /// <summary>
        /// Identifies the player by guid so the target can be resolved on every peer.
        /// </summary>
        public string TargetPlayerGuid;
        public Boosts.BoostType SelectedSabotageType;
    }
    /// <summary>
    /// Event that resets the sabotage images.
    /// </summary>
    public class Sabotage_ResetSabotageImages : KNBaseEvent { }
}
