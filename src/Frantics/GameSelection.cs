/*
 * Describes one session pack: an ordered list of minigame level names plus settings for the game
 * mode, intermezzos, the final, how-to-win animations and secret missions. Callers change the list
 * only through AddGame, RemoveGame and ReplaceGame, because Games hands out a copy. IsPlayable and
 * IsValid check the list against a FlowConfig's selectable minigames and look entries up in
 * EnabledGames.Instance. ToJson and FromJson carry only CustomId, Title, FinalMode, IntermezzoMode
 * and the games, so every other field falls back to its default after a round trip.
 */
using System.Collections.Generic;
using System.Linq;
using Frantics.Core;
using Frantics.Wrapper;
using UnityEngine;

namespace Frantics
{
    [System.Serializable]
    [CreateAssetMenu(menuName = "Frantics/Game Selection")]
    public class GameSelection : ScriptableObject
    {
        /// <summary>
        /// Sentinel for CustomId. While CustomId equals it, IsCustom is false and the localized
        /// title and description come from Title and Description.
        /// </summary>
        public const int NO_ID = -1;
        [SerializeField] private List<string> m_Games = new List<string>();
    
        [HideInInspector] public int CustomId = NO_ID;

        [HideInInspector] public bool IsQuickGame;

        public string Title = "UNNAMED PACK";
        
        public string Description;

        [System.Serializable]
        public enum GameMode
        {
            FOX_PICKS,
            QUICK_GAME,
            CUSTOM_SESSION,
            DEBUG_SESSION
        }
        
        public GameMode Mode;

        public string FoxPicksID = "UNIQUE ID FOR FOX PICKS";
        
        /// <summary>
        /// How the intermezzos will work
        /// </summary>
        [System.Serializable]
        public enum IntermezzosMode
        {
            Off,
            On,
            Auto,
            Highest
        }

        public IntermezzosMode IntermezzoMode = IntermezzosMode.Auto;
        
        
        /// <summary>
        /// How the final will work
        /// </summary>
        [System.Serializable]
        public enum FinalGameMode : byte
        {
            Off,
            On,
            CrownAuction,
            Highest
        }

        /// <summary>
        /// On the selection process for fox's picks
        /// </summary>
        public bool FoxFavoritesEnabled = true;

        /// <summary>
        /// Wich mode is the game going to take.
        /// </summary>
        public FinalGameMode FinalMode = FinalGameMode.Off;

        /// <summary>
        /// Selected minigames must be exactly in the order defined on the flow config (still possibitlity of being empty)
        /// </summary>
        public bool ExactFlow = false;

        /// <summary>
        /// Must the game have a how to win section. If false, it can.
        /// </summary>
        public bool CanPlayGameHowToWin = true;

        /// <summary>
        /// Basically defines where the how to win animation will be used. Leave empty to disable feature
        /// </summary>
        public List<HowToWinDefinition> CustomHowToWinDefinitions;

        /// <summary>
        /// Defines which secret missions are available for this session
        /// </summary>
        public List<SecretMissionManager.SecretMissionTypes> SecretAvailableMissions =
            new List<SecretMissionManager.SecretMissionTypes>()
            {
                SecretMissionManager.SecretMissionTypes.FINISH_3RD,
                SecretMissionManager.SecretMissionTypes.GAME_SPECIFIC,
                SecretMissionManager.SecretMissionTypes.GET_MOST_COINS,
                SecretMissionManager.SecretMissionTypes.MAKE_OTHER_NOT_WIN,
                SecretMissionManager.SecretMissionTypes.MAKE_OTHER_WIN
            };

        /// <summary>
        /// Returns a new list on each call, so editing the result leaves the pack unchanged.
        /// </summary>
        public List<string> Games                                                  { get { return m_Games.ToList(); } }

        /// <summary>
        /// An index of -1 appends. Any other index inserts there and shifts later games back;
        /// List.Insert throws for an index outside 0..Count. Duplicate names are accepted.
        /// </summary>
        public void AddGame(string game, int index = -1)
        {
            if (index == -1)
            {
                m_Games.Add(game);
            }
            else
            {
                m_Games.Insert(index, game);
            }
        }

        public void RemoveGame(int index)
        {
            m_Games.RemoveAt(index);
        }

        public void ReplaceGame(int index, string newGame)
        {
            m_Games[index] = newGame;
        }

        /// <summary>
        /// ExactFlow skips the membership check; otherwise every game must appear in
        /// c.SelectableMinigames, and an empty list passes All. Only FinalGameMode.On also requires
        /// the final scene's entry to be enabled; CrownAuction does not check it.
        /// </summary>
        public bool IsPlayable(FlowConfig c)
        {
            bool playable = ExactFlow || m_Games.All(g => c.SelectableMinigames.Contains(g));

            if (FinalMode == FinalGameMode.On)
            {
                // GetGameByLevelName yields a default MiniGame for an unknown name, and its
                // disabled is false, so a missing final entry does not make the pack unplayable.
                playable = playable && !EnabledGames.Instance.GetGameByLevelName(EssentialSceneNames.SCENE_FINAL).disabled;
            }

            return playable;
        }
        
        /// <summary>
        /// IsPlayable accepts an empty list, so the Count check is what rejects packs without
        /// games.
        /// </summary>
        public bool IsValid(FlowConfig c)
        {
            return IsPlayable(c) && m_Games.Count > 0;
        }

        public bool IsCustom
        {
            get { return CustomId != NO_ID; }
        }

        /// <summary>
        /// Counts 4 per game plus 4 when the final is On. For example, 5 games with FinalMode On
        /// gives 5*4 + 4 = 24.
        /// </summary>
        public int EstimatedDuration                                               { get { return m_Games.Count*4 + (FinalMode == FinalGameMode.On ? 4 : 0); } }
        
        public MiniGame GetMiniGameAtIndex(int index)
        {
            return EnabledGames.Instance.GetGameByLevelName(m_Games[index]);
        }

        /// <summary>
        /// Builds the same name sequence as ToString, with the final scene appended only in On
        /// mode, and resolves each name through EnabledGames; unknown names become default MiniGame
        /// values.
        /// </summary>
        private List<MiniGame> GetAllMinigames()
        {
            var names = m_Games.ToList();

            if (FinalMode == FinalGameMode.On)
            {
                names.Add(EssentialSceneNames.SCENE_FINAL);
            }

            return names.Select(n => EnabledGames.Instance.GetGameByLevelName(n)).ToList();
        }

        /// <summary>
        /// For example, games A and B with FinalMode On give "A, B, " followed by the final scene
        /// name.
        /// </summary>
        public override string ToString()
        {
            var names = m_Games.ToList();

            if (FinalMode == FinalGameMode.On)
            {
                names.Add(EssentialSceneNames.SCENE_FINAL);
            }

            return string.Join(", ", names.ToArray());
        }

        [System.Serializable]
        public enum TutorialMode
        {
            Off,
            On,
            Auto,
            Highest
        }

        /// <summary>
        /// Helper class for Json serialization.
        /// </summary>
        [System.Serializable]
        public class GameSelectionJSONHelper
        {
            public int              CustomId;
            public string           Title;
            public FinalGameMode    FinalMode;
            public int              Intermezzos;
            public List<string>     Games = new List<string>();
        }

        /// <summary>
        /// The Intermezzos integer is cast to the enum without a range check. Fields missing from
        /// the helper (Mode, Description, ExactFlow and the rest) keep their declared defaults on
        /// the new instance.
        /// </summary>
        public static GameSelection FromJson(GameSelectionJSONHelper h)
        {
            GameSelection tmp = CreateInstance<GameSelection>();
            tmp.CustomId = h.CustomId;
            tmp.Title = h.Title;
            tmp.IntermezzoMode = (IntermezzosMode) h.Intermezzos;
            tmp.FinalMode = h.FinalMode;
            tmp.m_Games = h.Games;
            return tmp;
        }

        /// <summary>
        /// Games returns a copy, so the helper's list is independent of this pack.
        /// </summary>
        public GameSelectionJSONHelper ToJson()
        {
            return new GameSelectionJSONHelper
            {
                CustomId = CustomId,
                Title = Title,
                Intermezzos = (int) IntermezzoMode,
                FinalMode = FinalMode,
                Games = Games
            };
        }

        [System.Serializable]
        public class HowToWinDefinition
        {
            public string WalkAnimationId;
            /// <summary>
            /// One-based position in the pack after which the walk animation plays; it defaults to
            /// after the first minigame.
            /// </summary>
            public int PlayAfterMinigameNumber = 1;
        }

        /// <summary>
        /// Custom packs share one localization key and pass CustomId as text; other packs use Title
        /// itself as the key.
        /// </summary>
        public string LocalizedTitle
        {
            get { return IsCustom ? "GEN_CustomPack".NapLocalized(string.Empty + CustomId) : Title.NapLocalized(); }
        }

        public string LocalizedDescription
        {
            get { return IsCustom ? "GEN_CustomPack_Desc".NapLocalized() : Description.NapLocalized(); }
        }
    }
}
