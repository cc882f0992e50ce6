/*
 * Ice-level client UI that adds nothing to its base class.
 */
namespace Frantics.Ice
{
    using GalvoNor;
    using TMPro;
    using UIClient;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.Networking;

    public class IceClientUI : UIClientGameSpecific
    {
    }
}
