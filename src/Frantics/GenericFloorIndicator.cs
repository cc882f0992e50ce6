/*
 * Places a player-colored ground marker under a tracked transform and shows stack information with
 * extra rings and a single arrow. Each frame, while the first ring is enabled, a downward raycast
 * onto the "GameplayGround" layer drops the marker onto the ground and shrinks it through a curve
 * as the tracked object rises. A manual forward direction turns the marker at a fixed rate. Ring 0
 * carries the avatar color and rings from index 1 show stack colors. At most one arrow, picked by
 * the number of stack colors and remembered in m_CurrentArrow, is turned on by EnableArrow.
 */
using System.Collections.Generic;
using UnityEngine;
using Frantics.Core;
using GalvoNor;

namespace Frantics
{
    public class GenericFloorIndicator : BaseFloorIndicator
    {
        /// <summary>
        /// The arrow currently shown. EnableArrow hides it before showing another, and
        /// EnableFirstRing toggles it together with ring 0.
        /// </summary>
        private SpriteRenderer m_CurrentArrow;

        [SerializeField]
        private Transform m_TrackedTransform;

        [SerializeField]
        private List<SpriteRenderer> m_Rings = new List<SpriteRenderer>();

        [SerializeField]
        private List<SpriteRenderer> m_Arrows = new List<SpriteRenderer>();

        [SerializeField]
        private Color m_DefaultColor = Color.magenta;

        /// <summary>
        /// While false, Update stops moving and scaling the marker. It is set through
        /// EnableFirstRing.
        /// </summary>
        private bool b_FirstRingEnabled = true;

        /// <summary>
        /// Set by SetForwardDirection. Until then Update leaves the rotation alone.
        /// </summary>
        private bool b_RotationSetManually;

        [SerializeField]
        private float m_MaxScaleDistance = 10f;

        [SerializeField]
        private AnimationCurve m_ScaleCurve = AnimationCurve.Linear(0.0f, 1.0f, 1.0f, 0.0f);

        [SerializeField]
        private float m_VerticalOffsetFromArena = 0.1f;


        /// <summary>
        /// Taken from localScale.x in Awake, so the prefab's x scale becomes the full-size scale
        /// used on all three axes.
        /// </summary>
        private float m_StartScale = 1f;

        public override float StartScale { get { return m_StartScale; } set { m_StartScale = value; } }

        private Quaternion m_TargetRotation = Quaternion.identity;

        /// <summary>
        /// Degrees per second, so a 90 degree turn takes 0.25 s.
        /// </summary>
        private float m_TargetRotationRate = 360f;

        public float MaxScaleDistance { get { return m_MaxScaleDistance; } set { m_MaxScaleDistance = value; } }
        public AnimationCurve ScaleCurve { get { return m_ScaleCurve; } set { m_ScaleCurve = value; } }

        protected override void Awake()
        {
            base.Awake();
            SetDefaultColor(m_DefaultColor);
            StartScale = transform.localScale.x;
            // DisableArrows runs before DisableStackRings, so after the latter calls
            // EnableArrow(0) only arrow 0 is active.
            DisableArrows();
            DisableStackRings();
        }

        /// <summary>
        /// Recolors every ring and arrow. SetPlayer later overrides ring 0 and the arrows with the
        /// avatar color.
        /// </summary>
        private void SetDefaultColor(Color defaultColor, bool setAllToDefault = true)
        {
            m_DefaultColor = defaultColor;
            for (int i = 0; i < m_Rings.Count; i++)
            {
                SetColorForRing(m_DefaultColor, i);
            }
            for (int i = 0; i < m_Arrows.Count; i++)
            {
                SetColorForArrow(m_DefaultColor, i);
            }
        }

        private void Update()
        {
            if (b_FirstRingEnabled)
            {
                RaycastHit hit;
                float normalizedDist = 1f;
                if (m_TrackedTransform != null)
                {
                    // The ray starts 0.1 above the tracked position so it still hits ground the
                    // object stands on, and hit.distance includes that 0.1.
                    if (Physics.Raycast(m_TrackedTransform.position + 0.1f * Vector3.up, Vector3.down, out hit, MaxScaleDistance, 1 << LayerMask.NameToLayer("GameplayGround")))
                    {
                        // Example: a MaxScaleDistance of 10 and a hit 2.5 away give 0.25, which
                        // the default curve turns into 0.75 of StartScale.
                        normalizedDist = hit.distance / MaxScaleDistance;
                        transform.position = hit.point + Vector3.up * m_VerticalOffsetFromArena;
                    }

                    // With no hit the ratio stays 1 and the position is left as it was, so the
                    // default curve scales the marker to zero.
                    transform.localScale = Vector3.one * StartScale * ScaleCurve.Evaluate(normalizedDist); 
                }
            }

            if(b_RotationSetManually)
            {
                // RotateTowards caps each step at rate times frame time and never overshoots the
                // target.
                transform.rotation = Quaternion.RotateTowards(transform.rotation, m_TargetRotation, m_TargetRotationRate * Time.deltaTime);
            }
        }

        public override void SetPlayer(PlayerData playerData, Transform playerTransform)
        {
            m_TrackedTransform = playerTransform;
            SetColorForRing(playerData.AvatarColor, 0);
            for(int i = 0; i < m_Arrows.Count; i++)
            {
                SetColorForArrow(playerData.AvatarColor, i);
            }
        }

        public override void SetForwardDirection(Vector3 forward)
        {
            b_RotationSetManually = true;
            // The sprite's forward axis points down at the ground and its up axis along the given
            // direction, so the top of the sprite faces forward.
            m_TargetRotation = Quaternion.LookRotation(Vector3.down, forward);
        }

        public override void SetTrackObject(Transform obj)
        {
            m_TrackedTransform = obj;
            // Hides all arrows but leaves m_CurrentArrow set, so a later EnableFirstRing(true)
            // shows that arrow again.
            DisableArrows();
        }

        public override void SetOffsetFromGround(float offset)
        {
            m_VerticalOffsetFromArena = offset;
        }

        [ContextMenu("EnableAllRings")]
        private void DebugEnableAllRings()
        {
            // Makes one random, fully saturated, full-brightness color for each stack ring, which
            // is every ring but the first.
            List<Color> tempList = new List<Color>();
            for(int i = 0; i < m_Rings.Count - 1; i++)
            {
                tempList.Add(UnityEngine.Random.ColorHSV(0f, 1f, 1f, 1f));
            }
            SetRingColors(tempList);
        }

        public override void EnableFirstRing(bool enable)
        {
            b_FirstRingEnabled = enable;
            if (m_Rings.Count > 0)
            {
                m_Rings[0].gameObject.SetActive(enable);
            }
            if (m_CurrentArrow != null)
            {
                m_CurrentArrow.gameObject.SetActive(enable);
            }
        }

        [ContextMenu("DisableStackRings")]
        public override void DisableStackRings()
        {
            // Starts at 1 so ring 0, the avatar ring, stays as it is. Arrow 0 then stands for an
            // empty stack.
            for (int i = 1; i < m_Rings.Count; i++)
            {
                m_Rings[i].gameObject.SetActive(false);
            }
            EnableArrow(0);
        }

        public override void SetTrackedTransform(Transform trans)
        {
            m_TrackedTransform = trans;
        }

        public override void EnableArrow(int i)
        {
            SpriteRenderer tempOld = m_CurrentArrow;
            // An index at or past the arrow count gives null. In that case the old arrow stays
            // current and visible.
            m_CurrentArrow = GetArrowFromID(i);
            if (m_CurrentArrow != null)
            {
                if (tempOld != null)
                {
                    tempOld.gameObject.SetActive(false);
                }
                m_CurrentArrow.gameObject.SetActive(true);
            }
            else
            {
                m_CurrentArrow = tempOld;
            }
        }

        public override void DisableArrows()
        {
            for (int i = 0; i < m_Arrows.Count; i++)
            {
                m_Arrows[i].gameObject.SetActive(false);
            }
        }

        #region Stack Size Stuff

        public override void SetRingColors(List<Color> colors)
        {
            SpriteRenderer ring = null;

            //skip 1st ring, we set it through the avatar color
            for (int i = 1; i < m_Rings.Count; i++)
            {
                ring = m_Rings[i];
                ring.gameObject.SetActive(false);
                // Ring i shows colors[i-1]. Example: four rings and two colors show rings 1 and 2,
                // hide ring 3, then call EnableArrow(2). Extra colors are ignored, but the arrow
                // index still follows colors.Count.
                if (i - 1 < colors.Count)
                {
                    SetColorForSprite(colors[i - 1], ring);
                    ring.gameObject.SetActive(true);
                }
            }

            EnableArrow(colors.Count);
        }

		public override void SetRingColorsNoSkipNoArrow(List<Color> colors)
		{
			SpriteRenderer ring = null;

			// Unlike SetRingColors, ring 0 also takes a color here, which overwrites the avatar
			// color, and the current arrow is left untouched.
			for (int i = 0; i < m_Rings.Count; i++)
			{
				ring = m_Rings[i];
				ring.gameObject.SetActive(false);
				if (i < colors.Count)
				{
					SetColorForSprite(colors[i], ring);
					ring.gameObject.SetActive(true);
				}
			}
		}

		#endregion

		#region Helper Methods

		private SpriteRenderer GetRingFromID(int ringID)
        {
            if(ringID < m_Rings.Count)
            {
                return m_Rings[ringID];
            }
            return null;
        }

        private SpriteRenderer GetArrowFromID(int arrowID)
        {
            if(arrowID < m_Arrows.Count)
            {
                return m_Arrows[arrowID];
            }
            return null;
        }

        private void SetColorForSprite(Color col, SpriteRenderer sprite)
        {
            if(sprite != null)
            {
                // In Unity, Renderer.material gives this renderer its own material copy, so the
                // color doesn't spread to other renderers sharing the asset.
                sprite.material.color = col;
            }
        }

        private void SetColorForRing(Color col, int ringID)
        {
            SpriteRenderer sprite = GetRingFromID(ringID);
            if(sprite != null)
            {
                SetColorForSprite(col, sprite);
            }
        }

        private void SetColorForArrow(Color col, int arrowID)
        {
            SpriteRenderer sprite = GetArrowFromID(arrowID);
            if(sprite != null)
            {
                SetColorForSprite(col, sprite);
            }
        }

        #endregion
    }
}
