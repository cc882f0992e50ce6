using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

namespace Host
{
    /// <summary>
    /// The TV's screen, as text: what the engine would draw of the UI's texts. Each frame it prints each
    /// text that the UI rebuilt, shows (its object active, the text not empty) and has changed since it was
    /// last printed, named after the screen part that holds it: "[TV] UIServerGameTimer: 0:59".
    /// </summary>
    public static class TvScreen
    {
        private static readonly Dictionary<Component, string> s_Shown = new Dictionary<Component, string>();

        public static void Install()
        {
            Engine.GraphicsRebuilt = Show;
        }

        private static void Show(UnityEngine.UI.Graphic[] rebuilt)
        {
            foreach (UnityEngine.UI.Graphic graphic in rebuilt)
            {
                string text = graphic is TMPro.TMP_Text tmp ? tmp.text : graphic is UnityEngine.UI.Text label ? label.text : null;
                if (graphic == null || string.IsNullOrEmpty(text) || !graphic.isActiveAndEnabled || (s_Shown.TryGetValue(graphic, out string shown) && shown == text))
                {
                    continue;
                }
                s_Shown[graphic] = text;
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
