/*
 * Serializable entry for one how-to-play input hint: a prefab, an optional sprite, and a label
 * key.
 */
using System;
using Frantics.UI;
using UnityEngine;

namespace Frantics.UIClient
{
    [Serializable]
    public class HowToPlayInputInstruction
    {
        public InputInstructionUI Prefab;
        public Sprite CustomSprite;
        public string LabelLocalizationKey;
    }
}
