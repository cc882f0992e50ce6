/*
 * Drops pooled trail segments behind a bike: once the object is more than m_SpawnDistance from the
 * last anchor, a segment is placed midway between them, aligned with the movement and tagged with
 * the owner's player ID. Changing Active or calling ResetTrail returns every segment to the pool
 * and restarts the trail at the current position.
 */
using GalvoNor;
using UnityEngine;
namespace Frantics.Bike
{
    //============================================================================
    public class BikeTrailSpawner : BaseGameObject
    {
        //========================================================================
        [SerializeField]
        ObjectPool m_Pool;

        BikePlayer m_Player;

        [SerializeField]
        private float m_SpawnDistance = 2f;

        Vector3 lastSpawnPosition = Vector3.zero;
        private bool m_Active = true;
        public bool Active
        {
            get
            {
                return m_Active;
            }
            set
            {
                // The trail is reset only on an actual change, so setting the same value keeps
                // existing segments.
                if (value != m_Active)
                {
                    ResetTrail();
                }
                m_Active = value;

            }

        }
        protected override void Awake()
        {
            base.Awake();
            ResetTrail();
            m_Player = this.GetComponent<BikePlayer>();

        }

        protected void Update()
        {
            if (!m_Active)
            {
                return;
            }

            float hightestDist = Vector3.Distance(cachedTransform.position, lastSpawnPosition);

            if (hightestDist > m_SpawnDistance)
            {
                Vector3 dir = (cachedTransform.position - lastSpawnPosition).normalized;
                // The midpoint becomes the next anchor, so segments overlap: anchor 0 and bike at
                // 2.5 put the segment and the new anchor at 1.25.
                Vector3 rent = (cachedTransform.position + lastSpawnPosition) * 0.5f;

				BikeTrailPart part = m_Pool.RentObject().GetComponent<BikeTrailPart>();
                part.transform.position = rent;
                part.transform.right = dir;
				part.PlayerID = m_Player.PlayerID;

                lastSpawnPosition = rent;
            }
        }

        public void ResetTrail()
        {
            lastSpawnPosition = cachedTransform.position;
            m_Pool.ReturnAll();
        }
    }
}
