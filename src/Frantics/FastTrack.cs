/*
 * A trigger zone that drives bike boosts. A collider on the "GamePlayer" layer entering the zone
 * plays one of two sounds, picked by m_Reversed. Any collider carrying a BikePlayer gets
 * StartBoost on every physics step it stays inside, and ExitBoost when it leaves. CanBoost gates
 * all three callbacks and shows or hides the active visuals.
 */
using UnityEngine;
using GalvoNor;
using Frantics.Bike;

namespace Frantics
{
    public class FastTrack : BaseGameObject
    {
        #region Editor Interface
        [SerializeField]
        private float m_BoostMagnitude;
        [SerializeField]
        private GameObject m_ActiveVisuals;
        #endregion Editor Interface
        private Coroutine m_EnableCoroutine;
        private bool m_CanBoost = true;

        [SerializeField]
        private bool m_Reversed;

        private bool m_Enabled = true;

        private void OnTriggerEnter(Collider other)
        {
            if (!CanBoost)
            {
                return;
            }

            if (!IsPlayer(other))
            {
                return;
            }

            // Entering only plays audio; the boost itself starts from OnTriggerStay.
            if (m_Reversed)
            {
                AudioHelper.PlayAudio(AudioList.Sounds.GEN_REVERSED_ROAD_BOOST);
            }
            else
            {
                AudioHelper.PlayAudio(AudioList.Sounds.GEN_SPEEDER);
            }

        }

        private bool IsPlayer(Collider other)
        {
            bool result = false;

            if (!m_CanBoost)
                return false;

            result = other.gameObject.layer == LayerMask.NameToLayer("GamePlayer");

            return result;
        }

        private void OnTriggerStay(Collider other)
        {
            if (!CanBoost)
            {
                return;
            }
            // The layer test is not applied here, so any collider with a BikePlayer component is
            // boosted.
            var player = other.gameObject.GetComponent<BikePlayer>();
            if (player != null)
            {
                player.StartBoost();
            }
        }

        private void OnTriggerExit(Collider other)
        {

            if (!CanBoost)
            {
                return;
            }
            var player = other.gameObject.GetComponent<BikePlayer>();
            if (player != null)
            {
                player.ExitBoost();
            }
        }

        public bool CanBoost
        { 
            get { return m_CanBoost; }
            // Also toggles m_ActiveVisuals, which must be assigned or the setter throws.
            set 
            {
                m_CanBoost = value;
                m_ActiveVisuals.SetActive(value);
            }
        }
    }
}
