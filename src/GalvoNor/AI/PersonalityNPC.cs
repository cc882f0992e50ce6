/*
 * Serializable AI skill profile with a ReactionSpeed from 0 to 100.
 */
using System;
using UnityEngine;

namespace GalvoNor.AI
{
    [Serializable]
    public class PersonalityNPC
    {
        [Range(0, 100)]
        public int ReactionSpeed = 50;
        
        /// <summary>
        /// Inverted and scaled: a speed of 75 gives 0.25.
        /// </summary>
        public float ReactionSpeedNormalized { get { return ((100 - ReactionSpeed) / 100.0f); } }

        [ContextMenu("RandomizeSkills")]
        public void RandomizeSkills()
        {
            // The exclusive integer upper bound keeps the result within 0–100.
            ReactionSpeed = UnityEngine.Random.Range(0, 101);
        }
    }
}
