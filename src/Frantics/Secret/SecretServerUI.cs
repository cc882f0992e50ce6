/*
 * Server-side UI for the Secret level that shows a phone icon over a player receiving a call.
 * Awake hides the icon. ShowPhoneIcon makes the icon follow the player and tints it in that
 * player's colour, and HidePhoneIcon turns it off again.
 */
using GalvoNor;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Frantics.UIServer;
using Frantics.PlayerComponents;

namespace Frantics.Secret
{
    public class SecretServerUI : UIServerGameSpecific
    {
        public enum EServerUIState
        {
            CUSTOM = 2,
        }

        private FSMState m_CustomState;

        [SerializeField]
        private GameObject m_PhoneIcon;

        [SerializeField]
        private Image m_PlayerColoredImage;

        private UIFollower m_PhoneUIFollower;

        protected override void Awake()
        {
            base.Awake();

            // The entry handler of the CUSTOM state does nothing.
            m_CustomState = CreateState( EServerUIState.CUSTOM, null, OnEnterCustomToGame );

            // m_PhoneIcon must carry a UIFollower, or ShowPhoneIcon fails on a null follower.
            m_PhoneUIFollower = m_PhoneIcon.GetComponent<UIFollower>();

            HidePhoneIcon();
        }

        private void OnEnterCustomToGame( FSMState fromState )
        {

        }

        public void ShowPhoneIcon( ServerPlayer receivingPlayer )
        {
            m_PhoneIcon.SetActive( true );
            m_PhoneUIFollower.GameObjectToFollow = receivingPlayer.cachedTransform;
            // Only the coloured image takes the player's UI colour.
            m_PlayerColoredImage.color = receivingPlayer.PlayerData.UIColor;
        }

        public void HidePhoneIcon()
        {
            m_PhoneIcon.SetActive( false );
        }
    }
}
