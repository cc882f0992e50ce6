using Frantics.PlayerComponents;
using UnityEngine;
using AudioList = global::AudioList;
using AudioHelper = global::AudioHelper;
using Frantics.Core;


namespace Frantics.Boosts
{
    /// <summary>
    /// Jog ninja dash boost item for the final round.
    /// </summary>
    public class FinalJogNinjaDashBoostItem : BoostItem
    {
        public override BoostType ItemType
        {
            get
            {
                return BoostType.Jog_Dash_FinalGame;
            }
        }
    }
}
