/*
 * Applies one of the player's avatar sprites, chosen by the serialized TextureSelection, to every
 * Image and RawImage under this object, inactive ones included. Images receive the sprite through
 * AtlasLoader, and RawImages receive the sprite's texture. A player whose Avatar tests false is
 * skipped without change, while a null chosen sprite throws.
 */
using System;
using Frantics.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Frantics.UI
{
    public class PlayerTexturedImage : MonoBehaviour, IPlayerColored
    {
        public enum TextureSelection
        {
            AnimalRingSprite,
            AnimalSticker,
            TEMPStaticAnimal,
            TextMessageSticker,
        }

        [SerializeField]
        TextureSelection m_TextureSelection;

        public void SetPlayer(PlayerData player)
        {
            // Returns without any change when player.Avatar converts to false, for example when it
            // is null.
            if (!player.Avatar)
            {
                return;
            }

            Sprite targetSprite = null;

            switch (m_TextureSelection)
            {
                case TextureSelection.AnimalRingSprite:
                    targetSprite = player.Avatar.AvatarRingSprite;
                    break;
                case TextureSelection.AnimalSticker:
                    targetSprite = player.Avatar.AvatarAnimalSticker;
                    break;
                case TextureSelection.TEMPStaticAnimal:
                    targetSprite = player.Avatar.TEMPStaticClientAnimal;
                    break;
                case TextureSelection.TextMessageSticker:
                    targetSprite = player.Avatar.TextMessageAnimalSticker;
                    break;
            }

            if (targetSprite != null)
            {
                // Passing true also reaches inactive children.
                Image[] images = GetComponentsInChildren<Image>(true);
                foreach (var image in images)
                {
                    AtlasLoader.SetImageToSpriteFromAtlas(image, targetSprite);
                }

                RawImage[] rawImages = GetComponentsInChildren<RawImage>(true);
                foreach (var rawImage in rawImages)
                {
                    // Uses the sprite's whole texture rather than its rect, so a sprite that
                    // covers only part of its texture shows the entire texture here.
                    rawImage.texture = targetSprite.texture;
                }
            }
            else
            {
                // Reached when the selected avatar field is null. It is also reached when
                // m_TextureSelection holds a value outside the four enum members, because
                // targetSprite then stays null.
                throw new System.Exception("sprite == null!");
            }
        }
    }
}
