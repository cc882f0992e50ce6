/*
 * Final-game boost of type Chu_Dynamite_FinalGame; beyond reporting that value it adds no
 * behaviour to BoostItem.
 */
using LansaRex;
using GalvoNor;
using Frantics.PlayerComponents;
using UnityEngine;
using Frantics.Core;


namespace Frantics.Boosts
{
    public class FinalChuDynamiteBoostItem : BoostItem
    {
        private bool m_Exploded;
       
        
        public override BoostType ItemType
        {
            get
            {
                return BoostType.Chu_Dynamite_FinalGame;
            }
        }
    }
}
