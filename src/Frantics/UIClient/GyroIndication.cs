/*
 * Places a sprite on the edge of a rectangle sized by the main camera's orthographic view and
 * centered on the world origin, in the direction of the latest gyro gravity reading. The sprite is
 * also scaled and faded by the reading's length. OnGyroUpdate stores the X and Y gravity values
 * from each GyroDataUpdated event. Update casts a segment from the origin along that vector, tests
 * it against the rectangle's four sides with IntersectsLine, and moves the sprite to the hit point
 * at a fixed depth.
 */
using UnityEngine;
using GalvoNor;

namespace Frantics.UIClient
{
    public partial class GyroIndication : MonoBehaviour
    {
        #region Member Variables
        Vector3 m_StartPos;
        Vector3 m_StartScale;
        SpriteRenderer m_sprite;
        [SerializeField]
        float m_DepthValue = 105f;
        [SerializeField]
        float m_Size = 2f;
        #endregion

        #region Methods
        void Start()
        {
            KNEvents.Instance.AddListener<GenericGyroEvents.GyroDataUpdated>(OnGyroUpdate);
            GetComponent<SpriteRenderer>().size = new Vector2(m_Size, m_Size);
        }

        void OnDestroy()
        {
            KNEvents.Instance.RemoveListener<GenericGyroEvents.GyroDataUpdated>(OnGyroUpdate);
        }

        protected void Awake()
        {
            m_StartPos = transform.position;
            m_StartScale = transform.localScale;
            m_sprite = GetComponent<SpriteRenderer>();
        }

        void Update()
        {
            Vector2 raycastOrigin = Vector2.zero;
			// Scaling by Screen.height lengthens the segment: a reading of length 0.05 on a
			// 1080-pixel-high screen gives a 54-unit segment.
			Vector2 intersection = m_gyroInput * Screen.height;
			// The four segments run along the sides of a rectangle spanning x from -aspect*size to
			// aspect*size and y from -size to size. With size 5 and aspect 2, that is x in [-10,
			// 10] and y in [-5, 5].
			Vector2 edgeBottomleftTop = new Vector2(-Camera.main.aspect * Camera.main.orthographicSize, -Camera.main.orthographicSize);
            Vector2 edgeBottomRightTop = edgeBottomleftTop + new Vector2(0, Camera.main.orthographicSize * 2);
			
			Vector2 edgeTopLeftLeft = new Vector2(-Camera.main.aspect * Camera.main.orthographicSize, Camera.main.orthographicSize);
            Vector2 edgeTopRightLeft = edgeTopLeftLeft + new Vector2(Camera.main.aspect * Camera.main.orthographicSize * 2, 0);
			
			Vector2 edgeTopLeftRight = new Vector2(Camera.main.aspect * Camera.main.orthographicSize, -Camera.main.orthographicSize);
            Vector2 edgeTopRightRight = edgeTopLeftRight + new Vector2(0, Camera.main.orthographicSize * 2);
			
			Vector2 edgeTopLeftBottom = new Vector2(-Camera.main.aspect * Camera.main.orthographicSize, -Camera.main.orthographicSize);
            Vector2 edgeTopRightBottom = edgeTopLeftBottom + new Vector2(Camera.main.aspect * Camera.main.orthographicSize * 2, 0);

            Vector2 raycastTop = IntersectsLine(edgeBottomleftTop, edgeBottomRightTop - edgeBottomleftTop, raycastOrigin, intersection);
            // A zero result means no hit, and each later side that hits overwrites the position.
            // At a corner the last tested side wins, and with no hit the sprite stays where it
            // was.
            if (raycastTop != Vector2.zero) 
			{
                transform.position = new Vector3(raycastTop.x, raycastTop.y, m_DepthValue);                
            }
			
			Vector2 raycastLeft = IntersectsLine(edgeTopLeftLeft, edgeTopRightLeft - edgeTopLeftLeft, raycastOrigin, intersection);
            if (raycastLeft != Vector2.zero) 
			{
                transform.position = new Vector3(raycastLeft.x, raycastLeft.y, m_DepthValue);                
            }
			
			Vector2 raycastRight = IntersectsLine(edgeTopLeftRight, edgeTopRightRight - edgeTopLeftRight, raycastOrigin, intersection);
            if (raycastRight != Vector2.zero) 
			{
                transform.position = new Vector3(raycastRight.x, raycastRight.y, m_DepthValue);                
            }
			
			Vector2 raycastBottom = IntersectsLine(edgeTopLeftBottom, edgeTopRightBottom - edgeTopLeftBottom, raycastOrigin, intersection);
            if (raycastBottom != Vector2.zero) 
			{
                transform.position = new Vector3(raycastBottom.x, raycastBottom.y, m_DepthValue);                
            }
			
            // Mathf.Lerp clamps its factor to 0..1, so readings longer than 1 use the upper ends
            // of the scale and alpha ranges.
            transform.localScale = m_StartScale * Mathf.Lerp(scaleRange.x, scaleRange.y, m_gyroInput.magnitude);
            m_sprite.color = new Color(m_sprite.color.r, m_sprite.color.g, m_sprite.color.b, Mathf.Lerp(alphaRange.x, alphaRange.y, m_gyroInput.magnitude));
		}
		
		Vector2 IntersectsLine(Vector2 start1, Vector2 end1, Vector2 start2, Vector2 end2)
        {
			// These are the parameters along the two segments. The result start1 + t * end1 is
			// returned only when both lie within 0..1, and Vector2.zero otherwise, so callers
			// treat zero as no hit.
			float s = (((start2 - start1).Cross(end1)) / end1.Cross(end2));
			float t = (((start2 - start1).Cross(end2)) / end1.Cross(end2));
			
			if ((end1.Cross(end2) == 0.0f) && ((start2 - start1).Cross(end1) != 0.0f))
			{
				return Vector2.zero; //Parrelel!!
			}
			if (end1.Cross(end2) != 0.0f && (t >= 0.0f && t <= 1.0f && s >= 0.0f && s <= 1.0f))
			{
				// Intersection 
				return start1 + (t * end1);
			}
			return Vector2.zero;
        }

        void OnGyroUpdate(GenericGyroEvents.GyroDataUpdated e)
        {
            m_gyroInput = new Vector2(e.gyroAxis.gravityX, e.gyroAxis.gravityY);
        }
        #endregion
    }
}
