/*
 * Moves a segment's left and right edge objects to the player movement X bound for this game,
 * widening them when enough players are present.
 */
using GalvoNor;
using UnityEngine;

namespace Frantics.Chu
{
    public class ChuSegmentWidthScaler : BaseGameObject, IChuSceneContextInjector
    {
        public ChuServerSceneContext ChuSceneContext { get; set; }

        [SerializeField]
        private GameObject m_LeftObject;
        [SerializeField]
        private GameObject m_RightObject;

        protected override void Awake()
        {
            base.Awake();

            // Injecting in Awake sets ChuSceneContext before Start reads its player manager.
            this.Inject(gameObject);
        }

        protected override void Start()
        {
            base.Start();

            float xBound = ChuSceneContext.PlayerManager.PlayerCount >= ChuRules.Instance.MinPlayersForWideLevel ? ChuRules.Instance.PlayerLocalXBoundWide : ChuRules.Instance.PlayerLocalXBound;

            if (m_LeftObject != null)
            {
                // Assigning the whole vector also zeroes local Y and Z.
                m_LeftObject.transform.localPosition = Vector3.left * xBound;
            }

            if (m_RightObject != null)
            {
                m_RightObject.transform.localPosition = Vector3.right * xBound;
            }
        }
    }
}
