using System;
using System.Collections;
using GalvoNor;
using UnityEngine;
using UnityEngine.StandIn;

namespace Host
{
    /// <summary>
    /// The host's hand on the pad where the TV waits for the cross button (the end's "play again?"):
    /// while the TV shows that it asks, it presses the cross once a second, as a player at the TV
    /// would until something happens.
    /// </summary>
    public class PadPresser : MonoBehaviour
    {
        private string m_What;
        private Func<bool> m_Asking;

        /// <summary>Puts a hand in the scene being built; asking tells what the TV shows.</summary>
        public static void AddTo(Transform sceneRoot, string what, Func<bool> asking)
        {
            PadPresser presser = new GameObject("HostPadPresser").AddComponent<PadPresser>();
            presser.transform.SetParent(sceneRoot, false);
            presser.m_What = what;
            presser.m_Asking = asking;
        }

        private IEnumerator Start()
        {
            while (true)
            {
                yield return new WaitUntil(m_Asking);
                Console.WriteLine("[Host] pressing cross (" + m_What + ")");
                Engine.PressKey(PS4ControllerMap.BUTTON_X);
                yield return new WaitForSecondsRealtime(1f);
            }
        }
    }
}
