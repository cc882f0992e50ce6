/*
 * Draws a rising smoke trail with a LineRenderer. Point 0 is pinned to the transform every frame.
 * Each m_UpdateSpeed tick shifts every point back one slot, taking its predecessor's position and
 * drift direction, and gives the head a new random direction. Every frame, points after the head
 * move along their directions. The point count grows by one per tick up to m_NumberOfPoints; the
 * width follows a curve over m_Duration, after which the object deactivates until Reset restarts
 * it.
 */
using UnityEngine;

namespace Frantics
{
    [RequireComponent(typeof(LineRenderer))]
    public class SmokeTrail : GalvoNor.BaseGameObject
    {        
        [SerializeField]
        private AnimationCurve m_WidthMultiplierCurve;

        [SerializeField]
        private int m_NumberOfPoints = 10;
        [SerializeField]
        private float m_UpdateSpeed = 0.25f;
        [SerializeField]
        private float m_RiseSpeed = 0.25f;
        [SerializeField]
        private float m_Spread = 0.2f;
        [SerializeField]
        private float m_Duration = 3;

        /// <summary>
        /// Starting at 2 gives the line a head and one trailing point right away.
        /// </summary>
        private int currentNumberOfPoints = 2;

        private LineRenderer line;
        private Transform tr;
        private Vector3[] positions;
        private Vector3[] directions;

        private int i;
        private float timeSinceUpdate;

        private Material lineMaterial;
        private float lineSegment;
        private bool allPointsAdded;

        private float startTime;
        private float deathTime;
        private float startWidthMultiplier;
        
        private Vector3 tempVec;        
        protected override void Awake()
        {
            base.Awake();
            tr = transform;
            line = GetComponent<LineRenderer>();
            lineMaterial = line.material;
            // Share of the texture covered by one point, used for scrolling. For example, 10
            // points gives 0.1.
            lineSegment = 1f / m_NumberOfPoints;

            positions = new Vector3[m_NumberOfPoints];
            directions = new Vector3[m_NumberOfPoints];
            line.positionCount = currentNumberOfPoints;
            startWidthMultiplier = line.widthMultiplier;
            Reset();
        }

        private void Update()
        {
            timeSinceUpdate += Time.deltaTime;
            if (timeSinceUpdate > m_UpdateSpeed)
            {
                timeSinceUpdate -= m_UpdateSpeed;

                // While the trail is still growing, each tick adds one point, up to the size of
                // the arrays.
                if (!allPointsAdded)
                {
                    currentNumberOfPoints++;
                    line.positionCount = currentNumberOfPoints;
                    tempVec = getSmokeVec();
                    directions[0] = tempVec;
                    positions[0] = tr.position;
                    line.SetPosition(0, positions[0]);
                }

                if(!allPointsAdded && currentNumberOfPoints == m_NumberOfPoints)
                {
                    allPointsAdded = true;
                }

                //Set proper position and direction to each line segment
                for (i = currentNumberOfPoints - 1; i > 0; i--)
                {
                    tempVec = positions[i - 1];
                    positions[i] = tempVec;
                    tempVec = directions[i - 1];
                    directions[i] = tempVec;
                }

                tempVec = getSmokeVec();
                directions[0] = tempVec;
            }
                       
            // Starts at 1 because point 0 follows the transform instead of drifting.
            for (i = 1; i < currentNumberOfPoints; i++)
            {
                tempVec = positions[i];
                tempVec += directions[i] * Time.deltaTime;
                positions[i] = tempVec;
                line.SetPosition(i, positions[i]);
            }

                positions[0] = tr.position;
                line.SetPosition(0, tr.position);

            // The texture scrolls only once the trail is full, moving from 0 to lineSegment across
            // each tick. For example, with 10 points, halfway through a tick the offset is 0.05.
            if (allPointsAdded && lineMaterial != null && lineMaterial.HasProperty("_MainTex") && lineMaterial.mainTexture != null)
            {
                Vector2 offset = lineMaterial.mainTextureOffset;
                offset.x = lineSegment * (timeSinceUpdate / m_UpdateSpeed);
                lineMaterial.mainTextureOffset = offset;
            }

            // Fraction of the lifetime elapsed, from 0 at Reset to 1 at deathTime, used as the
            // curve input.
            float widthMultiplierLerp = (Time.time - startTime) / m_Duration;

            if (Time.time < deathTime)
            {
                line.widthMultiplier = startWidthMultiplier * m_WidthMultiplierCurve.Evaluate(widthMultiplierLerp);
            } else
            {
                // The object stays inactive until it is enabled again; Reset must be called to
                // restart its lifetime.
                gameObject.SetActive(false);
            }            
        }

        /// <summary>
        /// Collapses the current points onto the transform with fresh directions, restarts the
        /// lifetime and restores the starting width. The point count is not reduced. Awake calls it
        /// only after the arrays and the line exist.
        /// </summary>
        public void Reset()
        {
            for(i = 0; i < currentNumberOfPoints; i++)
            {
                tempVec = getSmokeVec();
                directions[i] = tempVec;
                positions[i] = tr.position;
                line.SetPosition(i, positions[i]);
            }
            
            startTime = Time.time;
            deathTime = Time.time + m_Duration;
            line.widthMultiplier = startWidthMultiplier;
        }

        /// <summary>
        /// Adds a random direction with non-negative y, scaled to m_Spread, to the transform's
        /// forward times m_RiseSpeed. For example, with spread 0.2 and rise 0.25, the drift speed
        /// ranges from 0.05 to 0.45.
        /// </summary>
        private Vector3 getSmokeVec()
        {
            Vector3 tmp = Vector3.zero;
            tmp.x = Random.Range(-1f, 1f);
            tmp.y = Random.Range(0f, 1f);
            tmp.z = Random.Range(-1f, 1f);
            tmp.Normalize();
            tmp *= m_Spread;
            tmp += transform.forward * m_RiseSpeed;
            return tmp;
        }
    }
}
