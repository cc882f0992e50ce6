/*
 * Trigger volume that calls TriggerFalling on a ChairPlayer whose collider enters it; objects
 * without a ChairPlayer component are ignored.
 */
using UnityEngine;
using GalvoNor;
using Frantics.Core;

namespace Frantics.Chair
{
    public class ChairFallTrigger: BaseGameObject
    {
        protected override void Start()
        {
            base.Start();
        }

        void OnTriggerEnter(Collider col)
        {
            ChairPlayer player = col.gameObject.GetComponent<ChairPlayer>();
            if (player != null)
            {
                player.TriggerFalling();
            }
        }
    }
}
