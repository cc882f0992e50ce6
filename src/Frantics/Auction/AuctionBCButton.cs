/*
 * Crown-style auction button that replaces the base item sprite with crown images and a colored
 * pillow. ShowSprite runs from the base Init after ItemIdx and BoostType are set. It enables
 * exactly one crown image, chosen from the boost type, and colors the pillow from m_PillowColors
 * by item index. An unmatched boost type or index only logs an error and leaves that part as it
 * was.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Frantics.Auction
{
    [RequireComponent(typeof(Button))]
    public class AuctionBCButton : AuctionButton
    {
        [SerializeField] List<UnityEngine.UI.Image> m_CrownImages;
        [SerializeField] UnityEngine.UI.Image m_PillowImage;

        [SerializeField] List<Color> m_PillowColors;

        protected override void ShowSprite()
        {
            int crownIdx = -1;
            switch (BoostType)
            {
                case Boosts.BoostType.Crown_1_FinalGame:
                    crownIdx = 0;
                    break;

                case Boosts.BoostType.Crown_2_FinalGame:
                    crownIdx = 1;
                    break;

                case Boosts.BoostType.Crown_3_FinalGame:
                    crownIdx = 2;
                    break;

                case Boosts.BoostType.Crown:
                    crownIdx = 0;
                    break;

                case Boosts.BoostType.DoubleCrown:
                    crownIdx = 1;
                    break;
                default:
                    crownIdx = -1;
                    break;
            }

            // Example: DoubleCrown with three crown images gives index 1, so image 1 is shown and
            // images 0 and 2 are hidden; with only one image the index is out of range and nothing
            // is toggled.
            if (crownIdx >= m_CrownImages.Count || crownIdx == -1)
            {
                global::D.CoreError("Invalid crown idx found for BoostType " + BoostType, null);
            }
            else
            {
                for (var i = 0; i < m_CrownImages.Count; i++)
                {
                    m_CrownImages[i].gameObject.SetActive(i == crownIdx);
                }
            }

            if (ItemIdx >= m_PillowColors.Count || ItemIdx == -1)
            {
                global::D.CoreError("Invalid ItemIdx found for coloring pillow: " + ItemIdx, null);
            }
            else
            {
                m_PillowImage.color = m_PillowColors[ItemIdx];
            }
        }
    }
}
