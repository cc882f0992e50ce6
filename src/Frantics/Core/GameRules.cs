/*
 * Holds tuned match rules as a serializable asset and answers queries on them: which winning
 * condition and which auction entry apply to a game mode, and whether a round is the last. Lookups
 * try entries for the exact game mode first, then entries tagged EGameMode.NONE as defaults. Timed
 * auction entries carry a TimeActivated flag that GetRulesForTimedAuction sets as it hands each
 * one out, so ResetTimedAuction must run before those entries can be returned again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Frantics.Boosts;
using UnityEngine;

namespace Frantics.Core
{
    [Serializable]
    public abstract class GameRules : ReactiveScriptableObject
    {
        [Header("Rounds setup")]
        public float RoundResultDuration;
        /// <summary>
        /// Searched by GetWinningCondition: the first entry for a game mode is used, and an entry
        /// with GameMode NONE acts as the default for modes without their own.
        /// </summary>
        public List<WinningCondition> WinningConditions = new List<WinningCondition>();

        [Header("Fox Favourite")]
        [Range(0f, 1f), Tooltip("Chance of getting the game specific as first option for fox favourite")]
        public float GameSpecificChance = 1f;
        [Range(0f, 1f), Tooltip("Chance of getting the animal specific if game specific failed")]
        public float AnimalSpecificChance = 0.05f;

        [Header("Auction setup")]
        public EAuctionMode AuctionMode;
        /// <summary>
        /// Holds both ROUND and TIMED entries; round lookups match on Round, timed lookups on Time
        /// and the TimeActivated flag.
        /// </summary>
        public List<AuctionItemsRules> AuctionInRounds = new List<AuctionItemsRules>();

        [Header("Sabotages")]
        public SabotageRules Sabotage = new SabotageRules();

        [Header("Score Screen Announcements")]
        public ScoreAnnouncements[] ScoreScreenAnnouncements;
        [Tooltip("Makes the point-amount decide on which announments to show, instead of the player-placement (probably only going to be used for Chairs)")]
        public bool IsPointsDecidingAnnouncements;

        [Header("Game Controls Mode")]
        public EGameControlsMode GameControlsMode;

        [Header("Debug")]
        public GenericDebugRules Debug = new GenericDebugRules();

        [Header("Tutorial")]
        public bool FoxAfterTutorial = true;
        public bool PauseCoinSpawnersInTutorial = true;
        public bool RemoveFoxAtStartTutorial;

        protected GameRules()
        {
        }

        public enum EAuctionMode
        {
            ROUND,
            TIMED
        }

        /// <summary>
        /// False when the list is null or empty, so leaving the sabotage list unset turns sabotages
        /// off.
        /// </summary>
        public bool SabotagesEnabled => Sabotage.AvailableSabotages != null && Sabotage.AvailableSabotages.Count > 0;

        /// <summary>
        /// Example: with entries for NONE and for mode X, asking for X returns X's first entry and
        /// asking for Y returns the NONE entry; with neither, a new fixed one-round condition is
        /// built on each call.
        /// </summary>
        public WinningCondition GetWinningCondition(EGameMode gameMode)
        {
            if ((WinningConditions.Exists(c => c.GameMode == gameMode)))
            {
                return WinningConditions.Where(c => c.GameMode == gameMode).FirstOrDefault();
            }
            if ((WinningConditions.Exists(c => c.GameMode == EGameMode.NONE)))
            {
                return WinningConditions.Where(c => c.GameMode == EGameMode.NONE).FirstOrDefault();
            }

            return new WinningCondition() { GameMode = EGameMode.NONE, FixedRoundsCount = true, RoundCount = 1 };
        }

        /// <summary>
        /// Returns null when neither the mode nor NONE has an entry for that round; the entry's
        /// AuctionMode is not checked, so a TIMED entry with a matching Round is returned too.
        /// </summary>
        public AuctionItemsRules GetRulesForRoundAuction(EGameMode gameMode, int round)
        {
            if ((AuctionInRounds.Exists(c => c.GameMode == gameMode && c.Round == round)))
            {
                return AuctionInRounds.Where(c => c.GameMode == gameMode && c.Round == round).FirstOrDefault();
            }

            if ((AuctionInRounds.Exists(c => c.GameMode == EGameMode.NONE && c.Round == round)))
            {
                return AuctionInRounds.Where(c => c.GameMode == EGameMode.NONE && c.Round == round).FirstOrDefault();
            }

            return null;
        }

        public AuctionItemsRules GetRulesForTimedAuction(EGameMode gameMode, float time)
        {
            // Once any entry for the mode has passed its Time, the NONE entries are not consulted,
            // even if every passed entry is already activated and null comes back.
            if ((AuctionInRounds.Exists(c => c.GameMode == gameMode && c.AuctionMode == EAuctionMode.TIMED && c.Time < time)))
            {
                // Takes the last passed entry not yet activated and marks it so it is not returned
                // again. Example: entries at 10, 30 and 60 in that order with time 35 return the
                // 30 entry; a later call at 40 returns the 10 entry, then null until
                // ResetTimedAuction.
                var i = AuctionInRounds.Where(c => c.GameMode == gameMode && c.AuctionMode == EAuctionMode.TIMED && c.Time < time && !c.TimeActivated).LastOrDefault();
                if (i != null)
                {
                    i.TimeActivated = true;
                }
                return i;
            }

            if ((AuctionInRounds.Exists(c => c.GameMode == EGameMode.NONE && c.AuctionMode == EAuctionMode.TIMED && c.Time < time)))
            {
                var i = AuctionInRounds.Where(c => c.GameMode == EGameMode.NONE && c.AuctionMode == EAuctionMode.TIMED && c.Time < time && !c.TimeActivated).LastOrDefault();
                if (i != null)
                {
                    i.TimeActivated = true;
                }
                return i;
            }

            // Reached only when no entry for the mode or for NONE has passed its Time; returns the
            // mode's first timed entry without marking it, or null.
            return AuctionInRounds.Where(c => c.GameMode == gameMode && c.AuctionMode == EAuctionMode.TIMED).FirstOrDefault();
        }

        /// <summary>
        /// Matches the exact game mode only, with no NONE fallback; ROUND entries match on Round,
        /// TIMED entries on a passed Time not yet activated.
        /// </summary>
        public bool HasRulesForAuction(EGameMode gameMode, EAuctionMode auctionMode, int round, float time)
        {
            return AuctionInRounds.Exists(c => c.GameMode == gameMode && c.AuctionMode == auctionMode && (c.AuctionMode == EAuctionMode.ROUND ? c.Round == round : (c.Time < time && !c.TimeActivated)));
        }

        public bool IsLastRound(EGameMode gameMode, int round, float timeLeft, bool timeStarted)
        {
            var condition = GetWinningCondition(gameMode);
            // Reading IsTimeLimitGame throws when both game and round limits are set. In a timed
            // game RoundCount is a floor: from that round on, a round is last once the time left
            // is within the flow config's minimum and the timer has started.
            if(condition.IsTimeLimitGame == true && round >= condition.RoundCount)
            {
                return timeLeft <= FranticsSettings.FlowConfig.MinimumSecondsForLastRound && timeStarted;
            }
            // Only the round equal to RoundCount counts; with RoundCount 3, round 3 gives true and
            // rounds 2 and 4 give false.
            if (condition.FixedRoundsCount == true && round == condition.RoundCount)
            {
                return true;
            }

            return false;
        }

        public bool IsFixedRoundsCount(EGameMode gameMode)
        {
            var condition = GetWinningCondition(gameMode);
            // A game-wide time limit overrides FixedRoundsCount; a per-round limit does not.
            if (condition.FixedRoundsCount == true && condition.TimeLimitForGame == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Clears the flag on every entry, round entries included, so timed entries can be handed
        /// out again.
        /// </summary>
        public void ResetTimedAuction()
        {
            for (int i = 0; i < AuctionInRounds.Count; i++)
            {
                AuctionInRounds[i].TimeActivated = false;
            }
        }

        [Serializable]
        public class WinningCondition
        {
            public EGameMode GameMode;
            public bool FixedRoundsCount = true;
            /// <summary>
            /// With fixed rounds, the number of the last round; in a timed game, the earliest round
            /// that may be the last.
            /// </summary>
            public int RoundCount;
            public int PointsToWin;
            public bool StartGameTimerManually;
            public bool SkipIntroInFirstRound;
            /// <summary>
            /// Zero means no limit; this and TimeLimitForRound must not both be positive, or both
            /// properties below throw.
            /// </summary>
            public int TimeLimitForGame;
            public int TimeLimitForRound;
            public bool CalibrateGyroOnIntroToFirstRound = true;
            public bool CalibrateGyroOnIntroToEveryRound;
            public bool CalibrateGyroOnIntroToGame;

            public bool IsTimeLimitGame
            {
                get
                {
                    if (TimeLimitForGame > 0 && TimeLimitForRound > 0)
                    {
                        throw new Exception("Cannot have time limit on both rounds and whole game!!!");
                    }
                    return TimeLimitForGame > 0;
                }
            }
            public bool IsTimeLimitRounds
            {
                get
                {
                    if (TimeLimitForGame > 0 && TimeLimitForRound > 0)
                    {
                        throw new Exception("Cannot have time limit on both rounds and whole game!!!");
                    }
                    return TimeLimitForRound > 0;
                }
            }

            public override string ToString()
            {
                return ($"[GameMode: {GameMode}] FixedRoundsCount = {FixedRoundsCount}, RoundCount = {RoundCount}, PointsToWin = {PointsToWin}, TimeLimitForGame = {TimeLimitForGame}, TimeLimitForRound: {TimeLimitForRound}");
            }
        }

        [Serializable]
        public class AuctionItemsRules
        {
            public EGameMode GameMode;
            public EAuctionMode AuctionMode;
            public int Round;
            public float Time;
            public int ItemsCountInAuction = 3;
            /// <summary>
            /// Runtime flag set by GetRulesForTimedAuction and cleared by ResetTimedAuction; it is
            /// stored on the asset's entry, not kept per game.
            /// </summary>
            public bool TimeActivated;
            public bool AssignUnsoldItems;
            public AudioList.Sounds ItemsFoxVO;
            public List<BoostType> Items = new List<BoostType>();
            public List<LevelNameToItem> LevelNamesToItemMap = new List<LevelNameToItem>();
            public bool PickItemsBasedOnHistory;
        }

        [Serializable]
        public class SabotageRules
        {
            public List<BoostType> AvailableSabotages;
            public bool Randomize;
            public bool LoopItems = true;
            public bool ResetToFirstItemOnRoundEnd = true;
            public Vector3 PopUpOffset = Vector3.up * 2;
            public AnimationCurve PopUpCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
            public float PopUpScale = 2;
            public float PopUpDuration = 2f;

            public float NormalCooldown = 3f;
            public float TutorialCooldown = 3f;
        }

        [Serializable]
        public class GenericDebugRules
        {
            public bool ShowPlayerDebugInfo = true;
        }

        [Serializable]
        public struct LevelNameToItem
        {
            public string LevelName;
            public BoostType Item;
        }

        [Serializable]
        public class ScoreAnnouncements
        {
            public string[] Options;
        }
    }
}
