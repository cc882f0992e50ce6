/*
 * Client state for the End scene that starts with the action button, the action launcher and gyro
 * input all disabled; serialization adds nothing beyond the base state.
 */
using Frantics.UIClient;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Frantics.End
{
    public class EndClientState : BaseClientState
    {
        public EndClientState() : base ()
        {
            ActionButtonInteractable = false;
            ActionLauncherInteractable = false;
            GyroInputEnabled = false;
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
