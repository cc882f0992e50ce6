using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Frantics;
using Frantics.Cust;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;

namespace Host
{
    /// <summary>
    /// The host's hand on the pad in the lobby: once the selection screens show, it presses the
    /// buttons a player would press to play the games of `--pack` (select the item, then submit it):
    /// the fox's pick for a fox pick's id, a quick game for one name, a new custom pack for several.
    /// Runs once per program run.
    /// </summary>
    public class PackChooser : MonoBehaviour
    {
        /// <summary>The longest wait for a screen, in stand-in seconds, before the chooser gives up.</summary>
        private const float ScreenTimeout = 30f;

        private static bool s_Done;

        /// <summary>A program run ends when the engine resets (the tests boot several in one process).</summary>
        static PackChooser()
        {
            Engine.Resetting += () => s_Done = false;
        }

        private List<string> m_Games;
        private HostOptions m_Options;
        private SelScreenNavigator m_Navigator;

        /// <summary>Puts the chooser in the lobby being built when the command line asks for a pack.</summary>
        public static void AddTo(Transform sceneRoot, HostOptions options)
        {
            if (options.Pack.Count == 0 || s_Done)
            {
                return;
            }
            s_Done = true;
            var go = new GameObject("HostPackChooser");
            go.transform.SetParent(sceneRoot, false);
            PackChooser chooser = go.AddComponent<PackChooser>();
            chooser.m_Games = new List<string>(options.Pack);
            chooser.m_Options = options;
        }

        private void Start()
        {
            StartCoroutine(Choose());
        }

        private IEnumerator Choose()
        {
            CustSceneContext cust = GetComponentInParent<CustSceneContext>();
            yield return Until(() => cust.CustServerUI != null && cust.CustServerUI.IsPickerVisible, "the selection screens");
            m_Navigator = cust.CustServerUI.GetComponentInChildren<SelScreenNavigator>();
            var flow = Screen<SelFlowTypeController>();
            yield return Shown(flow);

            if (m_Games.Count == 1 && IsFoxPick(m_Games[0]))
            {
                // The game deals the fox picks out itself (the least played first), as it does for a player.
                Press(Item<SelMenuButton>(flow, "fox"), "fox pick (" + m_Games[0] + " asked for)");
            }
            else if (m_Games.Count == 1)
            {
                yield return QuickGame(flow, m_Games[0]);
            }
            else
            {
                yield return CustomPack(flow);
            }
        }

        private IEnumerator QuickGame(SelFlowTypeController flow, string game)
        {
            Press(Item<SelMenuButton>(flow, "quick"), "quick game");
            var quick = Screen<SelQuickgamePickerController>();
            yield return Shown(quick);
            Press(Game(quick, game), "minigame " + game);
        }

        /// <summary>custom → add → (add → the game) for each game → accept → the new pack's tile → play.</summary>
        private IEnumerator CustomPack(SelFlowTypeController flow)
        {
            Press(Item<SelMenuButton>(flow, "custom"), "custom session");
            var packs = Screen<SelGamePacksController>();
            yield return Shown(packs);
            Press(Item<SelMenuButton>(packs, "add"), "new pack");

            var custom = Screen<SelCustomFlowController>();
            var picker = Screen<SelMinigamePickerController>();
            foreach (string game in m_Games)
            {
                yield return Shown(custom);
                Press(Item<SelMenuButton>(custom, "add"), "add a game");
                yield return Shown(picker);
                Press(Game(picker, game), "minigame " + game);
            }
            yield return Shown(custom);
            SelMenuButton accept = Item<SelMenuButton>(custom, "accept");
            if (!accept.gameObject.activeInHierarchy)
            {
                Program.Refuse("--pack: the pack can't be accepted: the custom pack screen offers 'accept' from 4 games on, " + m_Games.Count + " given");
                yield break;
            }
            Press(accept, "accept");

            yield return Shown(packs);
            SelGamePackButton tile = packs.GetComponentsInChildren<SelGamePackButton>()
                .Where(t => t.GamePack != null && t.GamePack.IsCustom && t.GamePack.Games.SequenceEqual(m_Games))
                .OrderBy(t => t.GamePack.CustomId).LastOrDefault();
            if (tile == null)
            {
                Debug.LogError("[Host] no pack tile holds " + string.Join(",", m_Games));
                yield break;
            }
            Press(tile, "pack " + tile.GamePack.Title);

            var options = Screen<SelCustomOptionsController>();
            yield return Shown(options);
            // Each press steps the switch to its next mode, as a player cycles it.
            for (int i = 0; i < 3 && m_Options.Final != null && options.GameSelection.FinalMode != m_Options.Final; i++)
            {
                Press(options.transform.Find("FinalGameButton"), "final");
            }
            for (int i = 0; i < 3 && m_Options.Intermezzos != null && options.GameSelection.IntermezzoMode != m_Options.Intermezzos; i++)
            {
                Press(options.transform.Find("IntermezzoButton"), "intermezzos");
            }
            Press(options.FindDefaultSelectable().GetComponent<Component>(), "play");
        }

        /// <summary>Whether the name is a fox pick's id: a pack of the fox's picks in Rules/Packs.</summary>
        private static bool IsFoxPick(string name)
        {
            GameSelection pack = Resources.Load<GameSelection>("Rules/Packs/" + name);
            return pack != null && pack.Mode == GameSelection.GameMode.FOX_PICKS && pack.FoxPicksID == name;
        }

        private T Screen<T>() where T : SelBaseScreenController
        {
            return m_Navigator.GetComponentInChildren<T>(true);
        }

        private static T Item<T>(Component screen, string action) where T : SelMenuButton
        {
            T item = screen.GetComponentsInChildren<T>(true).FirstOrDefault(b => b.ActionInfo == action);
            if (item == null)
            {
                throw new InvalidOperationException("[Host] " + screen.name + " has no '" + action + "' item");
            }
            return item;
        }

        private static SelMinigameButton Game(Component screen, string levelName)
        {
            SelMinigameButton item = screen.GetComponentsInChildren<SelMinigameButton>().FirstOrDefault(b => b.Minigame.levelName == levelName);
            if (item == null)
            {
                Program.Refuse("--pack: " + screen.name + " offers no minigame " + levelName);
            }
            return item;
        }

        /// <summary>Moves the selection to the item and submits it, as the pad's cross button does.</summary>
        internal static void Press(Component item, string what)
        {
            Console.WriteLine("[Host] pressing " + what + " (" + item.name + ")");
            EventSystem.current.SetSelectedGameObject(item.gameObject);
            ExecuteEvents.Execute(item.gameObject, new BaseEventData(EventSystem.current), ExecuteEvents.submitHandler);
        }

        /// <summary>Waits until the screen is in front and its slide has ended.</summary>
        private IEnumerator Shown(SelBaseScreenController screen)
        {
            return Until(() => screen.IsActive && !screen.IsInTransititon, "screen " + screen.name);
        }

        private IEnumerator Until(Func<bool> condition, string what)
        {
            float end = Time.unscaledTime + ScreenTimeout;
            while (!condition())
            {
                if (Time.unscaledTime > end)
                {
                    throw new TimeoutException("[Host] waited " + ScreenTimeout + " s for " + what);
                }
                yield return null;
            }
        }
    }
}
