/*
 * Server-side UI for the Hot mode. It hides the gifting hint by raising an event, supplies widget
 * layout positions for the assembly and start-line screens, and shows or hides the part
 * description panel. The panel's title, text and sprite are filled from the HotRules definitions
 * of the gifted part.
 */
using GalvoNor;
using UnityEngine;
using UnityEngine.Events;
using Frantics.Core;
using System.Collections.Generic;
using System.Linq;
using Frantics.UIServer;
using TMPro;
using Frantics.UI;
using UnityEngine.UI;

namespace Frantics.Hot {
    public class HotServerUI : UIServerGameSpecific
    { 
        public void HidePlayerGifting(){
            KNEvents.Instance.Raise(new UIServerMessageWidget.HideHintEvent());
        }

        /// <summary>
        /// Exactly 3 players selects the three-player layout, and every other count uses the
        /// four-player layout. Init is called with the count before the points are read. The
        /// returned positions are local to each point's parent, not world positions.
        /// </summary>
        public List<Vector3> GetAssembleWidgetPositions(int playerCount)
        {
            SpawnToFreeChildPoint spawnPoint = playerCount == 3 ? m_AssembleAvatarWidgetSpawn3Players : m_AssembleAvatarWidgetSpawn4Players;
            spawnPoint.Init(playerCount);
            List<Transform> transforms = spawnPoint.GetAllSpawnPoints();
            return transforms.Select(x => x.localPosition).ToList();
        }

        public List<Vector3> GetStartLineWidgetPositions(int playerCount)
        {
            SpawnToFreeChildPoint spawnPoint = playerCount == 3 ? m_StartLineAvatarWidgetSpawn3Players : m_StartLineAvatarWidgetSpawn4Players;
            spawnPoint.Init(playerCount);
            List<Transform> transforms = spawnPoint.GetAllSpawnPoints();
            return transforms.Select(x => x.localPosition).ToList();
        }

        public void ShowPartDescription(HotVehicleGiftPart partPos, HotPlayer player)
        {
            // The animator trigger drives the panel's visibility. The content below is filled in
            // during the same call.
            m_PartPanelAnimator.SetTrigger("Show");

            HotRules.PartDefinition definition = HotRules.Instance.GetDefintionFromPart(partPos.Part);

            // The title uses the position-aware gift name, so wheel parts read as front or rear.
            // The description is localized from the part's definition, and the sprite is loaded
            // from an atlas.
            m_PartPanelTitleText.SetNapText(HotRules.Instance.GetPartGiftName(partPos.Part, partPos.Position));
            m_PartPanelDescriptionText.SetNapText(definition.Description.NapLocalized());
            m_PartPanelPartImage.SetImageToSpriteFromAtlas(definition.UISprite);

            // The panel header is set from the gifting player's data.
            m_PartPanelHeaderImg.SetPlayer(player.PlayerData);
        }

        public void HidePartDescription(){
            m_PartPanelAnimator.SetTrigger("Hide");
        }

        [SerializeField] Image m_GiftItemPanel;
        [SerializeField] Text m_GiftItemText;
        [SerializeField] SpawnToFreeChildPoint m_AssembleAvatarWidgetSpawn3Players;
        [SerializeField] SpawnToFreeChildPoint m_StartLineAvatarWidgetSpawn3Players;
        [SerializeField] SpawnToFreeChildPoint m_AssembleAvatarWidgetSpawn4Players;
        [SerializeField] SpawnToFreeChildPoint m_StartLineAvatarWidgetSpawn4Players;

        [SerializeField] Animator m_PartPanelAnimator;
        [SerializeField] TMP_Text m_PartPanelTitleText;
        [SerializeField] TMP_Text m_PartPanelDescriptionText;
        [SerializeField] Image m_PartPanelPartImage;
        [SerializeField] PlayerColoredImage m_PartPanelHeaderImg;
    }
}
