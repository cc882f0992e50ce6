// Stand-in for TextMesh Pro's TMP_FontAsset (TMPro): a font asset with its fallback fonts. The stand-in has no glyph
// tables: every font can draw every character.
using System.Collections.Generic;
using UnityEngine;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject
    {
        /// <summary>Fonts searched for a character this one lacks.</summary>
        public List<TMP_FontAsset> fallbackFontAssets = new List<TMP_FontAsset>();

        /// <summary>True when the font has a glyph for <paramref name="character"/> (always, here).</summary>
        public bool HasCharacter(char character)
        {
            return true;
        }
    }
}
