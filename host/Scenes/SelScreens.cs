using Frantics;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    /// <summary>
    /// The selection screens' prefab that the lobby's TV UI opens (CustServerUI.m_MinigamePickerPrefab):
    /// a navigator on a canvas with the message panel and one screen per step (flow type, packs, custom
    /// pack editor, minigame picker, quick game picker, options), each screen's scroll view holding its
    /// menu items, and the screens linked as the scene links them.
    /// </summary>
    public static class SelScreens
    {
        public static SelScreenNavigator BuildNavigator(GameObject buttonsPrefab)
        {
            SelScreenNavigator navigator = SceneKit.Template<SelScreenNavigator>("MinigamePicker");
            Transform root = navigator.transform;
            SceneKit.Ui<SelMessagePanel>("Messages", root).Fill();

            var flow = SceneKit.Ui<SelFlowTypeController>("FlowType", root);
            var packs = SceneKit.Ui<SelGamePacksController>("GamePacks", root);
            var custom = SceneKit.Ui<SelCustomFlowController>("CustomFlow", root);
            var picker = SceneKit.Ui<SelMinigamePickerController>("MinigamePicker", root);
            var quick = SceneKit.Ui<SelQuickgamePickerController>("QuickgamePicker", root);
            var options = SceneKit.Ui<SelCustomOptionsController>("CustomOptions", root);

            SelScrollView flowScroll = Scroll(flow);
            flow.Set("m_TopScroll", flowScroll)
                .Set("m_FoxPicksButton", Item<SelMenuButton>(flowScroll, "fox"))
                .Set("m_CustomSessionButton", Item<SelMenuButton>(flowScroll, "custom"))
                .Set("m_QuickGameButton", Item<SelMenuButton>(flowScroll, "quick"))
                .Set("m_GamePacksScreenController", packs)
                .Set("m_QuickgamePickerController", quick)
                .Set("m_CustomOptionsController", options)
                .Fill();

            // The add tile is the first child of the packs' scroll: the pack tiles follow it in list order.
            SelScrollView packScroll = Scroll(packs);
            packs.Set("m_TopScroll", packScroll)
                .Set("m_AddPackButton", Item<SelMenuButton>(packScroll, "add"))
                .Set("m_GamePackButtonPrefab", SceneKit.Prefab<SelGamePackButton>("GamePackButton").gameObject)
                .Set("m_BackController", flow)
                .Set("m_AddPackScreenController", custom)
                .Set("m_CustomOptionsController", options)
                .Fill();

            // The games of the new pack come before the add and accept entries.
            SelScrollView customScroll = Scroll(custom);
            custom.Set("m_TopScroll", customScroll)
                .Set("m_AddMinigameButton", Item<SelMenuButton>(customScroll, "add"))
                .Set("m_AcceptButton", Item<SelMenuButton>(customScroll, "accept"))
                .Set("m_CustomButtonPrefab", MinigameButton())
                .Set("m_BackController", packs)
                .Set("m_MinigamePicker", picker)
                .Set("m_PackListController", packs)
                .Fill();

            picker.Set("m_TopScroll", Scroll(picker))
                .Set("m_TopButtonPrefab", MinigameButton())
                .Set("m_BackController", custom)
                .Set("m_CustomFlowController", custom)
                .Fill();

            quick.Set("m_TopScroll", Scroll(quick))
                .Set("m_TopButtonPrefab", MinigameButton())
                .Set("m_BackController", flow)
                .Set("m_CustomOptionsController", options)
                .Fill();

            options.Set("m_FinalGameButton", SwitchButton("FinalGameButton", options.transform))
                .Set("m_IntermezzoButton", SwitchButton("IntermezzoButton", options.transform))
                .Set("m_PlayButton", SceneKit.Make<Button>("PlayButton", options.transform))
                .Set("m_PackListController", packs)
                .Fill();

            return navigator.Set("m_UIButtonsAvailablePrefab", buttonsPrefab).Set("m_FirstController", flow).Fill();
        }

        /// <summary>A screen's scroll view: a ScrollRect whose content holds the items.</summary>
        private static SelScrollView Scroll(Component screen)
        {
            ScrollRect scrollRect = SceneKit.Ui<ScrollRect>("TopScroll", screen.transform);
            scrollRect.content = SceneKit.Make("Content", scrollRect.transform).AddComponent<RectTransform>();
            return scrollRect.gameObject.AddComponent<SelScrollView>();
        }

        /// <summary>A menu item (with its Button) in a scroll view, its action named as the screen's code reads it.</summary>
        private static T Item<T>(SelScrollView scroll, string action) where T : SelMenuButton
        {
            T item = SceneKit.Ui<T>(action, scroll.GetComponent<ScrollRect>().content).Fill();
            item.ActionInfo = action;
            return item;
        }

        private static GameObject MinigameButton()
        {
            return SceneKit.Prefab<SelMinigameButton>("MinigameButton").gameObject;
        }

        private static Button SwitchButton(string name, Transform parent)
        {
            Button button = SceneKit.Make<Button>(name, parent);
            button.gameObject.AddComponent<SelSwitchButton>().Fill();
            return button;
        }
    }
}
