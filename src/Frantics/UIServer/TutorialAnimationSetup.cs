/*
 * Serializable settings record for one tutorial animation. It groups the prefab and animator
 * overrides to play, the texts to show, the looping and countdown options, and sprite replacements
 * matched by GameObject name. It holds data only and has no logic.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Frantics.UIServer
{
    [Serializable]
    public class TutorialAnimationSetup
    {

        public string Identifier;
        /// <summary>
        /// This is an auto-property, so Unity does not serialize it; it stays false unless code
        /// sets it.
        /// </summary>
        public bool SkipPastFullScreen { get; set; }
        public UITutorialAnimationItem AnimationItemPrefab;
        /// <summary>
        /// Sets up what animations to play
        /// </summary>
        public AnimatorOverrideController OverrideController;
        public string HeaderText;
        public string MessageText;
        [Tooltip("Show a countdown after this tutorial")]
        public bool HasCountdown;
        [Tooltip("Triggers Repeat on animation controller to loop over animation")]
        public bool HasManualRepeat;
        [Tooltip("Amount of times it will loop if manual repeat is used - (-1 == always looping)")]
        public int ManualRepeatCount = -1;
        public bool UseBlur;

        [Tooltip("Add names of gameObjects (containing Images) which should have their sprites changed")]
        public List<SpriteChange> SpriteChangeList;

        public AudioList.Sounds StartVO;

        /// <summary>
        /// Pairs the name of a GameObject with the sprite to give that object's Image.
        /// </summary>
        [Serializable]
        public class SpriteChange
        {
            public string ImageGameObjectName;
            public Sprite Sprite;
        }
    }
}
