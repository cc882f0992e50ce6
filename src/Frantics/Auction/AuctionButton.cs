/*
 * Auction item button. Init stores the item index and boost type, calls the virtual ShowSprite to
 * draw the item, and colors any child PlayerColoredGraphic for the local player. A click sets the
 * animator's "Clicked" bool and passes this button to OnClicked subscribers.
 */
using System;
using Frantics.Boosts;
using Frantics.Core;
using Frantics.UI;
using GalvoNor;
using UnityEngine;
using UnityEngine.UI;

namespace Frantics.Auction
{
    [RequireComponent(typeof(Button))]
    public class AuctionButton : BaseGameObject
    {
        [SerializeField] private UnityEngine.UI.Image m_ItemImage;
        [SerializeField] private UnityEngine.UI.Image m_SelectionFrameImage;

        public int ItemIdx { get; protected set; }
        public BoostType BoostType { get; protected set; }

        Animator m_Animator;

        public event Action<AuctionButton> OnClicked;

        /// <summary>
        /// Looks up the Animator on first use and caches it; IsClicked reads and writes its
        /// "Clicked" parameter, so the clicked flag lives in the animator and not in a field.
        /// </summary>
        protected Animator CachedAnimator
        {
            get
            {
                if (m_Animator == null)
                {
                    m_Animator = GetComponent<Animator>();
                }

                return m_Animator;
            }
        }

        public bool IsClicked
        {
            get { return CachedAnimator.GetBool("Clicked"); }
            set
            {
                CachedAnimator.SetBool("Clicked", value);
            }
        }

        public void Init(int itemIdx, BoostType boostType)
        {
            // Both values are set before ShowSprite runs, so overrides such as the crown button
            // can read them.
            ItemIdx = itemIdx;
            BoostType = boostType;
            ShowSprite();
            var graphic = GetComponentInChildren<PlayerColoredGraphic>();
            if (graphic)
            {
                graphic.SetPlayer(PlayerData.LocalData);
            }
        }

        protected virtual void ShowSprite()
        {
            var boostSprite = BoostItemFactory.Instance.GetBoostSprite(BoostType);
            AtlasLoader.SetImageToSpriteFromAtlas(m_ItemImage, boostSprite);
        }

        public void OnClick()
        {
            IsClicked = true;
            OnClicked(this);
        }
    }
}
