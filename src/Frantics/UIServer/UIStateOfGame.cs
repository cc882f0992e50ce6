using GalvoNor;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Frantics.Wrapper;

namespace Frantics.UIServer
{
    /// <summary>
    /// Row of icons, one per minigame in the current selection, marking which are done and which
    /// comes next.
    /// </summary>
    public class UIStateOfGame : BaseGameObject
    {
        [SerializeField] UIStateOfGameElement m_ElementTemplate = default;

        List<UIStateOfGameElement> m_Elements = new List<UIStateOfGameElement>();

        /// <summary>
        /// Safe to call again: the elements built by an earlier call are destroyed before the row
        /// is rebuilt. Does nothing if no game selection exists yet.
        /// </summary>
        public void Init()
        {
            if (FlowManager.Instance == null || FlowManager.Instance.GameSelection == null)
            {
                D.CoreError("GameSelection not available!");
                return;
            }

            //clear existing child elements before init
            foreach (var elem in m_Elements)
            {
                if (elem)
                {
                    Destroy(elem.gameObject);
                }
            }
            m_Elements.Clear();

            // Stays true until the upcoming game is reached, so every icon before it gets the
            // played colour and the icons from it on do not.
            var highlightNextMinigame = true;

            //get all minigames from gameselection filter out non minigames like wrapper (still contains subwrappers of SINTRO)
            var curRunningGame = FlowManager.Instance.GetNextNonItermezzoLevel(true).Minigame;
            var minigamesPlayed = FlowManager.Instance.MinigamesPlayed;
            var games = FlowManager.Instance.GameSelection.Games;
            if (FlowManager.Instance.GameSelection.FinalMode != GameSelection.FinalGameMode.Off)
            {
                // Games is a copy of the selection's list, so the final added here shows as the last
                // icon and the selection itself is left unchanged.
                games.Add(EssentialSceneNames.SCENE_FINAL);
            }

            // The wrapper scene is dropped by name, then anything that is not a minigame or the
            // final, such as intermezzos, is filtered out by type.
            var minigames = games.Where(x => x != EssentialSceneNames.SCENE_WRAPPER).Select(x => EnabledGames.Instance.GetMinigame(x)).Where(x => x.GameType == GameType.Minigame || x.GameType == GameType.Final).ToArray();

            //init each minigame element
            for (int i = 0; i < minigames.Length; i++)
            {
                var minigame = minigames[i];
                // A game counts as upcoming only if it is the next level and its position equals
                // the number of minigames played. This keeps a game that appears twice from being
                // highlighted at its earlier slot.
                var isUpcomingMinigame = curRunningGame.levelName == minigame.levelName && minigamesPlayed == i;

                if (isUpcomingMinigame)
                {
                    highlightNextMinigame = false;
                }

                // The template is cloned under its own parent so the layout lays out the copies.
                // The template itself is expected to stay inactive.
                var element = Instantiate(m_ElementTemplate, m_ElementTemplate.transform.parent);
                element.gameObject.SetActive(true);
                // The last element hides its connector, so no line trails after the final icon.
                element.Init(minigame, i == (minigames.Length - 1), isUpcomingMinigame, highlightNextMinigame);
                m_Elements.Add(element);
            }
        }
    }
}
