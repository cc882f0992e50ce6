/*
 * Pulls nearby rigidbodies on every physics step. In sphere mode it pulls them toward this object
 * with inverse-square strength; in box mode it pushes them along a fixed local axis inside a cube
 * in front of the object. Awake sizes a reusable collider buffer and caches that axis. FixedUpdate
 * queries overlaps into the buffer and calls AddForce on each hit's Rigidbody. OnDrawGizmos draws
 * the same query volume in the editor.
 */
using UnityEngine;

namespace Frantics.MiteMex
{
    public class GenericAttractionForce : GalvoNor.BaseGameObject
    {
        #region variables

        /// <summary>
        /// Chooses the query shape. This nested enum hides UnityEngine.ForceMode inside this class,
        /// so the AddForce calls here use their default mode.
        /// </summary>
        public enum ForceMode
        {
            SPHERE,
            BOX
        }

        public enum ForceDirection
        {
            UP,
            RIGHT,
            FORWARD
        }


        [SerializeField] ForceDirection m_ForceDirection = ForceDirection.FORWARD;
        [SerializeField] float m_AttractionForce = 1.0f;
        [SerializeField] ForceMode m_ForceMode;
        [SerializeField] float m_MaxTestDistance = 10.0f;
        /// <summary>
        /// Length of the non-alloc result buffer; colliders beyond this count in one step are not
        /// returned and get no force.
        /// </summary>
        [SerializeField] int m_MaxSimultanousObjects = 10;
        [SerializeField] LayerMask m_AttractionLayers;
        [SerializeField] QueryTriggerInteraction m_QueryTriggers;

        private Vector3 m_Direction;
        private Collider[] m_Colliders;
        private Vector3 m_CenterPosition;
        #endregion

        #region Functions
        protected override void Awake()
        {
            base.Awake();

            // Allocated once so the per-step overlap queries do not allocate; changing the size
            // after Awake has no effect.
            m_Colliders = new Collider[m_MaxSimultanousObjects];
            m_Direction = cachedTransform.forward;

            // The axis is read only here, so rotating the object later does not change the
            // box-mode force direction.
            switch (m_ForceDirection)
            {
                case ForceDirection.FORWARD:
                    m_Direction = cachedTransform.forward;
                    break;

                case ForceDirection.UP:
                    m_Direction = cachedTransform.up;
                    break;

                case ForceDirection.RIGHT:
                    m_Direction = cachedTransform.right;
                    break;
            }


        }
        private void FixedUpdate()
        {
            if (m_ForceMode == ForceMode.SPHERE)
            {
                int _numObjects = Physics.OverlapSphereNonAlloc(transform.position, m_MaxTestDistance, m_Colliders, m_AttractionLayers.value,m_QueryTriggers);

                for (int _j = 0; _j < _numObjects; _j++)
                {
                    Collider _col = m_Colliders[_j];
                    Rigidbody _rigidbody = _col.GetComponent<Rigidbody>();
                    if (_rigidbody == null || _col.gameObject == gameObject)
                        continue;

                    Vector3 _vectorBetweenObjects = transform.position - _col.transform.position;

                    Vector3 _dir = _vectorBetweenObjects.normalized;
                    float _distance = _vectorBetweenObjects.magnitude;

                    // The force points at this object's position and weakens with squared
                    // distance: a strength of 1 at distance 2 gives a magnitude of 0.25.
                    Vector3 _attractionForce = m_AttractionForce * _dir / (_distance * _distance);

                    _rigidbody.AddForce(_attractionForce);
                }
            }
            else //BOX
            {
                // The box is centred half the test distance along forward, with half extents of
                // half that distance. This gives a cube of side m_MaxTestDistance that starts at
                // this object and ignores transform scale.
                int _numObjects = Physics.OverlapBoxNonAlloc(cachedTransform.position + cachedTransform.forward * m_MaxTestDistance * 0.5f, new Vector3(m_MaxTestDistance * 0.5f, m_MaxTestDistance * 0.5f, m_MaxTestDistance * 0.5f), m_Colliders, cachedTransform.rotation, m_AttractionLayers.value,m_QueryTriggers);

                for (int _j = 0; _j < _numObjects; _j++)
                {
                    Collider _col = m_Colliders[_j];
                    Rigidbody _rigidbody = _col.GetComponent<Rigidbody>();
                    if (_rigidbody == null || _col.gameObject == gameObject)
                        continue;

                    Vector3 _attractionPosition = cachedTransform.InverseTransformPoint(_rigidbody.position);

                    // Local z sets the falloff. With a test distance of 10, z of 2.5 gives 0.75, z
                    // at or below 0 gives 1, and z of 10 or more gives 0.
                    float _distFactor = (1.0f - Mathf.Clamp01(_attractionPosition.z / m_MaxTestDistance));

                    Vector3 _attractionForce = m_AttractionForce * m_Direction * _distFactor;

                    _rigidbody.AddForce(_attractionForce);
                }
            }

        }

        private void OnDrawGizmos()
        {
            if (m_ForceMode == ForceMode.SPHERE)
            {
                Gizmos.color = Color.green;
                Gizmos.DrawWireSphere(cachedTransform.position, m_MaxTestDistance);
                Gizmos.color = Color.white;
            }
            else //BOX
            {
                Gizmos.color = Color.green;
                // Scale affects the wiresphere only it seems...
                Matrix4x4 _matrix = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one);
                // The matrix uses unit scale so the drawn cube matches the scale-free OverlapBox
                // volume.
                Gizmos.matrix = _matrix;
                Gizmos.DrawWireCube(Vector3.forward * m_MaxTestDistance * 0.5f, Vector3.one * m_MaxTestDistance);
                Gizmos.color = Color.white;
            }

        }

        #endregion
    }
}
