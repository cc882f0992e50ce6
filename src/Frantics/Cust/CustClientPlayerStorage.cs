/*
 * Keeps one scene-wide instance holding the photo and name captured locally, and reports how far
 * customisation has got.
 */
using GalvoNor;
using UnityEngine;

namespace Frantics.Cust
{
    /// <summary>
    /// Local storage for the player avatar photo and name.
    /// </summary>
    public class CustClientPlayerStorage : BaseGameObject
    {
        /// <summary>
        /// Set in Awake, so the most recently woken instance wins, and it is null before any
        /// instance wakes.
        /// </summary>
        private static CustClientPlayerStorage m_Instance; public static CustClientPlayerStorage Instance { get { return m_Instance; } }

        public Texture2D PlayerPhoto;
        public string PlayerName;

        /// <summary>
        /// Fully customised needs both a photo and a non-empty name.
        /// </summary>
        public bool IsFullyCustomized => IsPhotoTaken && !string.IsNullOrEmpty(PlayerName);
        public bool IsPhotoTaken => PlayerPhoto != null;

        protected override void Awake()
        {
            base.Awake();
            m_Instance = this;
        }

        public void Clear()
        {
            PlayerPhoto = null;
            PlayerName = null;
        }
    }
}
