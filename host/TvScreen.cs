using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The TV's screen, as text: what the engine would draw of the UI's texts. A few times a second it
    /// prints each text that shows (its object active, the text not empty) and has changed since it was
    /// last printed, named after the screen part that holds it: "[TV] UIServerGameTimer: 0:59".
    /// </summary>
    public class TvScreen : MonoBehaviour
    {
        private const float Interval = 0.2f;

        private readonly Dictionary<Component, string> m_Shown = new Dictionary<Component, string>();
        private float m_Next;

        /// <summary>Puts the screen on the boot object, which stays across scene loads.</summary>
        public static void AddTo(Transform core)
        {
            core.gameObject.AddComponent<TvScreen>();
        }

        private void LateUpdate()
        {
            if (Time.unscaledTime < m_Next)
            {
                return;
            }
            m_Next = Time.unscaledTime + Interval;

            foreach (UnityEngine.UI.Graphic graphic in FindObjectsOfType<UnityEngine.UI.Graphic>())
            {
                string text = graphic is TMPro.TMP_Text tmp ? tmp.text : graphic is UnityEngine.UI.Text label ? label.text : null;
                if (string.IsNullOrEmpty(text) || !graphic.isActiveAndEnabled || (m_Shown.TryGetValue(graphic, out string shown) && shown == text))
                {
                    continue;
                }
                m_Shown[graphic] = text;
                Console.WriteLine("[TV] " + Part(graphic.transform) + ": " + text);
            }
        }

        /// <summary>The name of the game's screen part (a component of the game's own, the Frantics' first) that holds the text.</summary>
        private static string Part(Transform transform)
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                MonoBehaviour[] scripts = Array.FindAll(t.GetComponents<MonoBehaviour>(), s => s.GetType().Assembly.GetName().Name == "Game");
                MonoBehaviour part = Array.Find(scripts, s => (s.GetType().Namespace ?? string.Empty).StartsWith("Frantics")) ?? (scripts.Length > 0 ? scripts[0] : null);
                if (part != null)
                {
                    return part.GetType().Name;
                }
            }
            return transform.name;
        }
    }
}
