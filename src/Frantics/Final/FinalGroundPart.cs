using System.Collections;
using UnityEngine;
using GalvoNor;

namespace Frantics.Final
{
    /// <summary>
    /// One tile of the arena floor. An earthquake on the tile makes it fall after
    /// EarthquakeGroundPartTimeToFall; a game reset puts it back where it started.
    /// </summary>
    public class FinalGroundPart : BaseGameObject
    {
        #region Fields

        private Vector3 m_StartPosition;
        private Quaternion m_StartRotation;
        private Coroutine m_FallCoroutine;
        private bool m_IsFalling;

        #endregion

        #region Properties

        public bool IsFalling
        {
            get { return m_IsFalling; }
        }

        #endregion

        #region Lifecycle

        protected override void Awake()
        {
            base.Awake();

            m_StartPosition = cachedTransform.position;
            m_StartRotation = cachedTransform.rotation;

            KNEvents.Instance.AddListener<Final_EarthquakeOnGroundPartEvent>(OnEarthquakeOnGroundPart);
            KNEvents.Instance.AddListener<FinalGameState.ResetGameEvent>(OnResetGame);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            KNEvents.Instance.RemoveListener<Final_EarthquakeOnGroundPartEvent>(OnEarthquakeOnGroundPart);
            KNEvents.Instance.RemoveListener<FinalGameState.ResetGameEvent>(OnResetGame);
        }

        #endregion

        #region Falling

        private void OnEarthquakeOnGroundPart(Final_EarthquakeOnGroundPartEvent e)
        {
            // Every ground part hears every earthquake; only the one that was hit falls.
            if (e.GroundPart != this)
            {
                return;
            }

            Fall(FinalRules.Instance.EarthquakeGroundPartTimeToFall);
        }

        /// <summary>
        /// A part that is already falling keeps its first timer.
        /// </summary>
        public void Fall(float delay)
        {
            if (m_IsFalling)
            {
                return;
            }

            m_IsFalling = true;
            m_FallCoroutine = StartCoroutine(FallCR(delay));
        }

        private IEnumerator FallCR(float delay)
        {
            AudioHelper.PlayAudio(AudioList.Sounds.ICE_ICE_CRACK);

            yield return new WaitForSeconds(delay);

            // Physics takes over: the part drops under gravity until the reset puts it back.
            if (cachedRigidbody != null)
            {
                cachedRigidbody.isKinematic = false;
                cachedRigidbody.velocity = Vector3.zero;
            }

            m_FallCoroutine = null;
        }

        #endregion

        #region Reset

        private void OnResetGame(FinalGameState.ResetGameEvent e)
        {
            ResetPart();
        }

        public void ResetPart()
        {
            if (m_FallCoroutine != null)
            {
                StopCoroutine(m_FallCoroutine);
                m_FallCoroutine = null;
            }

            if (cachedRigidbody != null)
            {
                cachedRigidbody.velocity = Vector3.zero;
                cachedRigidbody.angularVelocity = Vector3.zero;
                cachedRigidbody.isKinematic = true;
            }

            cachedTransform.position = m_StartPosition;
            cachedTransform.rotation = m_StartRotation;
            cachedGameObject.SetActive(true);
            m_IsFalling = false;
        }

        #endregion
    }
}
