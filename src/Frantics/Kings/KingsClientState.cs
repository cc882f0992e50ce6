/*
 * Client-side state for this level; it starts with the launcher action not interactable and reads
 * and writes only what the base class serializes.
 */
using UnityEngine;
using Frantics.Core;
using UnityEngine.Networking;
using Frantics.UIClient;


namespace Frantics.Kings 
{
    public class KingsClientState : BaseClientState
    {
        public KingsClientState()
        {
            ActionLauncherInteractable = false;
        }

        public override void Deserialize(NetworkReader reader)
        {
            base.Deserialize(reader);

        }

        public override void Serialize(NetworkWriter writer)
        {
            base.Serialize(writer);

        }

    }
}
