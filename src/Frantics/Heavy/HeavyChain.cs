/*
 * Builds a physics chain between two tracked transforms and draws it with stretched visual parts.
 * CreateChain stores the endpoints and color, then Recreate builds the chain once. It places two
 * kinematic anchors at the endpoints and spaces links evenly between them, joining anchor, links
 * and anchor in series with spring joints. FixedUpdate moves the anchors to wherever the tracked
 * transforms currently are, and physics drags the links after them. Update then aims and stretches
 * one visual part per gap so the rendered chain follows the simulated links.
 */
using System.Collections.Generic;
using UnityEngine;
using GalvoNor;

namespace Frantics.Heavy
{
    public class HeavyChain : BaseGameObject, IHeavySceneContextInjector
    {
        public HeavySceneContext HeavySceneContext { get; set; }

        [SerializeField]
        private HeavyChainLink m_ChainLinkPrefab = null;

        [SerializeField]
        private Transform m_ChainScaleablePartPrefab = null;

        /// <summary>
        /// Endpoints the anchors follow each physics step; the SetNew methods swap them without
        /// rebuilding the chain.
        /// </summary>
        private Transform m_TrackedPoint1 = null;
        private Transform m_TrackedPoint2 = null;

        private Color m_Color = Color.white;

        /// <summary>
        /// Set once by CreateChain and never cleared. FixedUpdate and Update check it so they don't
        /// touch anchors, links or parts before they exist.
        /// </summary>
        private bool b_ChainCreated = false;
        private Rigidbody m_ChainStartAnchor = null;
        private Rigidbody m_ChainEndAnchor = null;
        /// <summary>
        /// Ordered from start to end, so index i - 1 is the link nearer the start anchor.
        /// </summary>
        private List<HeavyChainLink> m_ChainLinks = new List<HeavyChainLink>();
        /// <summary>
        /// Holds one more entry than m_ChainLinks: part i belongs to link i, and the final extra
        /// part spans the last link to the end anchor.
        /// </summary>
        private List<Transform> m_ScaleableChainParts = new List<Transform>();

        protected override void Awake()
        {
            base.Awake();
            this.Inject(cachedGameObject);
        }

        /// <summary>
        /// Only the first call has any effect; later calls are ignored even if they pass other
        /// points or another color. Use the SetNew methods or Reset to change an existing chain.
        /// </summary>
        public void CreateChain(Transform point1, Transform point2, Color color)
        {
            if (b_ChainCreated)
                return;

            b_ChainCreated = true;

            m_TrackedPoint1 = point1;
            m_TrackedPoint2 = point2;

            m_Color = color;

            Recreate();
        }

        /// <summary>
        /// Only retargets the start anchor, which moves there on the next FixedUpdate through
        /// MovePosition; links stay where physics has them until the springs pull them along.
        /// </summary>
        public void SetNewStartPoint(Transform startPoint)
        {
            m_TrackedPoint1 = startPoint;
        }

        public void SetNewEndPoint(Transform endPoint)
        {
            m_TrackedPoint2 = endPoint;
        }

        /// <summary>
        /// Tears down everything a previous build made, then rebuilds from the current tracked
        /// positions. The null checks skip entries Unity has already destroyed. Destroy is deferred
        /// to the end of the frame, so the lists are cleared right away and the new objects go into
        /// empty lists.
        /// </summary>
        private void Recreate()
        {
            if (m_ChainStartAnchor != null)
            {
                Destroy(m_ChainStartAnchor.gameObject);
            }

            if (m_ChainEndAnchor != null)
            {
                Destroy(m_ChainEndAnchor.gameObject);
            }

            for (int i = 0; i < m_ChainLinks.Count; i++)
            {
                if (m_ChainLinks[i] != null)
                {
                    Destroy(m_ChainLinks[i].cachedGameObject);
                }
            }
            m_ChainLinks.Clear();

            for (int i = 0; i < m_ScaleableChainParts.Count; i++)
            {
                if (m_ScaleableChainParts[i] != null)
                {
                    Destroy(m_ScaleableChainParts[i].gameObject);
                }
            }
            m_ScaleableChainParts.Clear();

            m_ChainStartAnchor = CreateAnchor("ChainStartAnchor", m_TrackedPoint1.position);
            m_ChainEndAnchor = CreateAnchor("ChainEndAnchor", m_TrackedPoint2.position);

            // The direction is measured before it is normalized so its length can give the chain
            // length.
            Vector3 rootVector = m_TrackedPoint2.position - m_TrackedPoint1.position;
            float chainLength = rootVector.magnitude;

            // The count + 1 gaps make the links fill the span with an even gap before the end
            // point. Example: endpoints 10 apart with ChainLinkCount 4 give a link length of 10 /
            // 5 = 2, so links sit at 2, 4, 6 and 8 and leave a gap of 2 to the end anchor.
            float denominator = HeavyRules.Instance.ChainLinkCount + 1f;
            float linkLength = chainLength / denominator;

            rootVector.Normalize();

            Vector3 anchorNewPoint = m_TrackedPoint1.position;

            // Each link is placed one linkLength beyond the previous one, starting from the start
            // point, and is colored and parented under this object.
            for (int i = 0; i < HeavyRules.Instance.ChainLinkCount; i++)
            {
                Vector3 linkPosition = anchorNewPoint + rootVector * linkLength;

                HeavyChainLink link = Instantiate(m_ChainLinkPrefab, linkPosition, Quaternion.identity);
                link.transform.parent = cachedTransform;
                link.SetColor(m_Color);

                anchorNewPoint = linkPosition;

                // The first link hangs from the start anchor and each later link from the link
                // before it. The joint component is added to that earlier body, so a link's own
                // SpringJoint points at the next link.
                if (i == 0)
                {
                    CreateSpringJoint(m_ChainStartAnchor, link.cachedRigidbody);
                }
                else
                {
                    HeavyChainLink prevLink = m_ChainLinks[m_ChainLinks.Count - 1];
                    CreateSpringJoint(prevLink.cachedRigidbody, link.cachedRigidbody);
                }

                // Adds the visual part for the gap between this link and the previous node; Update
                // sizes it later.
                CreateScaleablePart();

                m_ChainLinks.Add(link);
            }

            // Closes the chain by joining the last link to the end anchor and adding the extra
            // visual part for that gap. This indexes the last link, so at least one link is
            // expected.
            CreateSpringJoint(m_ChainLinks[m_ChainLinks.Count - 1].cachedRigidbody, m_ChainEndAnchor);
            CreateScaleablePart();
        }

        /// <summary>
        /// The anchor is kinematic so joints and gravity don't move it; only MovePosition in
        /// FixedUpdate places it.
        /// </summary>
        private Rigidbody CreateAnchor(string name, Vector3 position)
        {
            GameObject go = new GameObject(name);
            go.transform.position = position;
            go.transform.parent = cachedTransform;
            Rigidbody anchor = go.AddComponent<Rigidbody>();
            anchor.isKinematic = true;

            return anchor;
        }

        /// <summary>
        /// Adds the joint to the first body's GameObject. Both anchors are zeroed and
        /// auto-configuration is off, so the spring acts between the two bodies' origins. Spring,
        /// damper, distance limits and tolerance all come from HeavyRules.
        /// </summary>
        private void CreateSpringJoint(Rigidbody anchor, Rigidbody connectedBody)
        {
            SpringJoint springJoint = anchor.gameObject.AddComponent<SpringJoint>();
            springJoint.connectedBody = connectedBody;
            springJoint.anchor = Vector3.zero;
            springJoint.autoConfigureConnectedAnchor = false;
            springJoint.connectedAnchor = Vector3.zero;

            springJoint.spring = HeavyRules.Instance.ChainSpring;
            springJoint.damper = HeavyRules.Instance.ChainDamper;
            springJoint.minDistance = HeavyRules.Instance.ChainMinDistance;
            springJoint.maxDistance = HeavyRules.Instance.ChainMaxDistance;
            springJoint.tolerance = HeavyRules.Instance.ChainTolerance;
        }

        private void CreateScaleablePart()
        {
            // Spawned at the origin because Update sets its position, direction and scale every
            // frame.
            Transform part = Instantiate(m_ChainScaleablePartPrefab, Vector3.zero, Quaternion.identity);
            part.parent = cachedTransform;
            m_ScaleableChainParts.Add(part);

            // The color component is optional on the part prefab; without it the part keeps its
            // prefab colors.
            HeavySetRenderersPlayerColor setColorOnRenderers = part.gameObject.GetComponent<HeavySetRenderersPlayerColor>();
            if (setColorOnRenderers != null)
            {
                setColorOnRenderers.SetColor(m_Color);
            }
        }

        /// <summary>
        /// Runs in the physics step so the kinematic anchors are moved by MovePosition along with
        /// the rest of the simulation.
        /// </summary>
        private void FixedUpdate()
        {
            if (b_ChainCreated)
            {
                m_ChainStartAnchor.MovePosition(m_TrackedPoint1.position);
                m_ChainEndAnchor.MovePosition(m_TrackedPoint2.position);
            }
        }

        /// <summary>
        /// For each link i, part i is placed at the link, aimed at the previous node (the start
        /// anchor when i is 0), and its local z scale is set to the gap length. Example: link 2
        /// lying 1.5 units from link 1 gets a z scale of 1.5 and faces link 1. The final part is
        /// handled after the loop and aims at the end anchor.
        /// </summary>
        private void Update()
        {
            if (b_ChainCreated)
            {
                Vector3 direction = Vector3.zero;
                float distance = 0f;

                for (int i = 0; i < m_ChainLinks.Count; i++)
                {
                    if (i == 0)
                    {
                        // Uses the anchor Rigidbody's position, which MovePosition updates in the
                        // physics step.
                        direction = m_ChainStartAnchor.position - m_ChainLinks[i].cachedTransform.position;
                        distance = direction.magnitude;

                        m_ScaleableChainParts[i].position = m_ChainLinks[i].cachedTransform.position;
                        m_ScaleableChainParts[i].forward = direction.normalized;
                        m_ScaleableChainParts[i].localScale = new Vector3(1f, 1f, distance);
                    }
                    else
                    {
                        direction = m_ChainLinks[i - 1].cachedTransform.position - m_ChainLinks[i].cachedTransform.position;
                        distance = direction.magnitude;

                        m_ScaleableChainParts[i].position = m_ChainLinks[i].cachedTransform.position;
                        m_ScaleableChainParts[i].forward = direction.normalized;
                        m_ScaleableChainParts[i].localScale = new Vector3(1f, 1f, distance);
                    }
                }

                // The last part sits at the last link and faces the end anchor; its index equals
                // ChainLinkCount.
                direction = m_ChainEndAnchor.position - m_ChainLinks[m_ChainLinks.Count - 1].cachedTransform.position;
                distance = direction.magnitude;

                // Last
                m_ScaleableChainParts[m_ScaleableChainParts.Count - 1].position = m_ChainLinks[m_ChainLinks.Count - 1].cachedTransform.position;
                m_ScaleableChainParts[m_ScaleableChainParts.Count - 1].forward = direction.normalized;
                m_ScaleableChainParts[m_ScaleableChainParts.Count - 1].localScale = new Vector3(1f, 1f, distance);
            }
        }

        /// <summary>
        /// Rebuilds with the stored tracked points and color. Unlike CreateChain it is not gated,
        /// so each call replaces the whole chain.
        /// </summary>
        public void Reset()
        {
            Recreate();
        }
    }
}
