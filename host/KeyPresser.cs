using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace Host
{
    /// <summary>
    /// The host's hand on the TV's keyboard (--press): presses each key once, in order, a second after the
    /// scene of the level it names (KEY@Level) is the active one, or a second after the boot, as a developer
    /// at the TV would.
    /// </summary>
    public class KeyPresser : MonoBehaviour
    {
        private List<string> m_Keys;

        /// <summary>Puts the hand on the boot object, which stays across scene loads.</summary>
        public static void AddTo(Transform core, List<string> keys)
        {
            core.gameObject.AddComponent<KeyPresser>().m_Keys = keys;
        }

        private IEnumerator Start()
        {
            foreach (string press in m_Keys)
            {
                string[] keyAndLevel = press.Split('@');
                yield return new WaitUntil(() => keyAndLevel.Length == 1 || SceneManager.GetActiveScene().name == keyAndLevel[1] + "_server");
                yield return new WaitForSecondsRealtime(1f);
                Console.WriteLine("[Host] pressing " + keyAndLevel[0] + " on the keyboard");
                Engine.PressKey(keyAndLevel[0].ToLowerInvariant());
            }
        }
    }
}
