using System;
using Frantics.Core;
using TMPro;
using UnityEngine;
using UnityEngine.Profiling;

namespace Frantics
{
    [Serializable]
    public struct MiniGame
    {
        public string levelName;

        public string displayName;

        public Frantics.Core.GameRules gameRules;

        public bool disabled; //Will get picked if part of the preset

        public bool UsesAuctions; //Can be added by auctions and cannot be called when using auction server

        public bool UsesHandOff; /// IF this game will use a HandOff phase at the start (DEPRECATED)

        public GameType GameType; //See GameType.cs

        public bool RequiresReadyToStart;

        public bool UsesMultipleGameModes;

        public bool UseGyro;

        public string Description;

        public int Difficulty;

        public AudioList.Sounds MusicAudioID;
        public AudioList.Sounds AmbientAudioID;

        public Color UIColor;

        /// <summary>
        /// A default-constructed MiniGame, as returned for a failed lookup, has no levelName and so
        /// is not valid.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return !string.IsNullOrEmpty(levelName);
            }
        }

        public bool InstructionsDisabled;

        public bool HasInstructions
        {
            get
            {
                if (InstructionsDisabled)
                {
                    return false;
                }

                // Requires a loading definition that has an animation. This throws if the
                // definitions manager has not woken yet.
                return MinigameLoadingDefinitionsManager.Instance.GetDefinition(levelName) != null && MinigameLoadingDefinitionsManager.Instance.GetDefinition(levelName).LoadingAnimation != null;
            }
        }
    }
}
