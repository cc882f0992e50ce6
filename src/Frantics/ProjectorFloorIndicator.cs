/*
 * Draws a floor marker from child Projectors. Ring and arrow projectors, each with an outline
 * projector as its first child, get per-instance material copies and colours in Awake, and
 * OnDestroy destroys those materials. Each frame, while the first ring is on or far-clip fitting
 * is enabled, it raycasts down from the tracked transform onto the GameplayGround layer; the hit
 * scales every projector by ground distance through ScaleCurve and fits far clip planes to the hit
 * point. Ring 0 carries the player's colour, the other rings are feedback rings coloured through
 * SetRingColors, and EnableArrow swaps which single arrow is shown. Obsolete-API warnings (CS0618)
 * are silenced for the file.
 */
#pragma warning disable 0618

using Frantics.Core;
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;

namespace Frantics
{
    public class ProjectorFloorIndicator : BaseFloorIndicator
    {
        /// <summary>
        /// Arrow last shown by EnableArrow; EnableFirstRing shows or hides it together with ring 0.
        /// </summary>
        Projector m_CurrentArrow;
        [SerializeField]
        Transform m_TrackedTransform;

        /// <summary>
        /// Becomes true on the first SetForwardDirection call and is never cleared here, so until
        /// then Update leaves the rotation alone.
        /// </summary>
        bool b_RotationSetManually = false;
        /// <summary>
        /// Ground distance divided by MaxScaleDistance, which keeps it between 0 and 1 because the
        /// raycast stops at that distance; it keeps its last value on frames where the raycast
        /// misses.
        /// </summary>
        float m_NormalisedScaleLookup;
        bool b_FarClipPlaneAtFirstHit = false;

        [SerializeField]
        List<Texture2D> m_RingTextures = new List<Texture2D>();
        [SerializeField]
        List<Texture2D> m_RingOutlineTextures = new List<Texture2D>();
        [SerializeField]
        List<Texture2D> m_ArrowTextures = new List<Texture2D>();
        [SerializeField]
        List<Texture2D> m_ArrowOutlineTextures = new List<Texture2D>();
        [SerializeField]
        List<Projector> m_RingProjectors = new List<Projector>();
        [SerializeField]
        List<Projector> m_ArrowProjectors = new List<Projector>();
        [SerializeField]
        Color m_DefaultColor = Color.magenta;

        /// <summary>
        /// Starts true so distance-based scaling runs from the first frame.
        /// </summary>
        bool b_FirstRingEnabled = true;

        [SerializeField]
        float m_MaxScaleDistance = 10f;
        /// <summary>
        /// The default curve maps 0 to 1 and 1 to 0, so the marker shrinks as the ground gets
        /// farther away.
        /// </summary>
        [SerializeField]
        AnimationCurve m_ScaleCurve = AnimationCurve.Linear(0f, 1f, 1f, 0f);
        [SerializeField]
        float m_StartScale = 1.5f;

        Quaternion m_TargetRotation = Quaternion.identity;
        /// <summary>
        /// Degrees per second passed to RotateTowards in Update.
        /// </summary>
        float m_TargetRotationRate = 360f;
        /// <summary>
        /// Filled in Awake with every child Projector, inactive ones and outlines included; used
        /// for scaling, far clip fitting and material cleanup.
        /// </summary>
        List<Projector> m_AllProjectors = new List<Projector>();

        public override float StartScale
        {
            get
            {
                return m_StartScale;
            }

            // Applies an orthographic size of 1.0 right away rather than the new value; Update
            // recomputes sizes from StartScale on later frames while the first ring is enabled.
            set
            {
                m_StartScale = value;
                SetAllProjectorOrthoScale(1.0f);
            }
        }

        public float MaxScaleDistance
        {
            get
            {
                return m_MaxScaleDistance;
            }

            set
            {
                m_MaxScaleDistance = value;
            }
        }

        public AnimationCurve ScaleCurve
        {
            get
            {
                return m_ScaleCurve;
            }

            set
            {
                m_ScaleCurve = value;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            // All rings except ring 0, and all arrows, start hidden.
            DisableArrows();
            DisableStackRings();

            //Get starter objects for the attachment ring
            var allProjectors = GetComponentsInChildren<Projector>(true);
            foreach (var proj in allProjectors)
            {
                m_AllProjectors.Add(proj);
                proj.material.color = Color.white;
            }

            //Each of the rings has a corresponding outline projector, child of it.
            for (int i = 0; i < m_RingProjectors.Count; i++)
            {
                // The texture lists are read by the same index, so m_RingTextures and
                // m_RingOutlineTextures need at least as many entries as m_RingProjectors, and
                // each ring needs a Projector on its first child. The copies made by
                // SetProjectorTexture inherit the white colour set just above.
                var ring = m_RingProjectors[i];
                var outline = ring.transform.GetChild(0).GetComponent<Projector>();
                SetProjectorTexture(ring, m_RingTextures[i]);
                SetProjectorTexture(outline, m_RingOutlineTextures[i]);
            }
            for (int i = 0; i < m_ArrowProjectors.Count; i++)
            {
                // Arrow textures follow the same index rule as the rings.
                var arrow = m_ArrowProjectors[i];
                var outline = arrow.transform.GetChild(0).GetComponent<Projector>();
                SetProjectorTexture(arrow, m_ArrowTextures[i]);
                SetProjectorTexture(outline, m_ArrowOutlineTextures[i]);
            }

            // Runs after the textures are set, so the colour lands on the per-instance copies
            // rather than on the materials they were copied from.
            SetDefaultColor(m_DefaultColor);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            //To avoid memory leaks, destroy generated materials
            if (m_AllProjectors != null && m_AllProjectors.Count > 0)
            {
                // Destroys the current material of every gathered projector; for rings, arrows and
                // outlines this is the copy made in SetProjectorTexture.
                for (int i = 0; i < m_AllProjectors.Count; i++)
                {
                    if (m_AllProjectors[i] != null && m_AllProjectors[i].material != null)
                    {
                        Destroy(m_AllProjectors[i].material);
                        m_AllProjectors[i].material = null;
                    }
                }
            }
        }

        void SetProjectorTexture(Projector proj, Texture2D tex)
        {
            //This instantiates a new copy of the material each time the texture is changed, which is a bit ugly, but 
            //it stops all the instances of this prefab from sharing the same material, which isn't appropriate in this case.
            Material newMat = new Material(proj.material);
            // Only the copy's _ShadowTex changes; colour and all other properties come from the
            // copied material.
            newMat.SetTexture("_ShadowTex", tex);
            proj.material = newMat;
        }

        void SetDefaultColor(Color defaultColor, bool setAllToDefault = true)
        {
            // The colour goes to every ring and arrow by index; outline projectors keep their own
            // colour.
            m_DefaultColor = defaultColor;
            for (int i = 0; i < m_RingProjectors.Count; i++)
            {
                SetColorForRing(m_DefaultColor, i);
            }
            for (int i = 0; i < m_ArrowProjectors.Count; i++)
            {
                SetColorForArrow(m_DefaultColor, i);
            }
        }

        void Update()
        {
            // Skips the raycast entirely when neither distance scaling nor far clip fitting is
            // needed.
            if (b_FirstRingEnabled || b_FarClipPlaneAtFirstHit)
            {
                if (m_TrackedTransform != null)
                {
                    RaycastHit hit;

                    // The ray starts 0.1 above the tracked position so that a transform resting
                    // exactly on the ground still hits it; it reaches at most MaxScaleDistance and
                    // tests only the GameplayGround layer.
                    if (Physics.Raycast(m_TrackedTransform.position + (0.1f * Vector3.up), Vector3.down, out hit, MaxScaleDistance, 1 << LayerMask.NameToLayer("GameplayGround")))
                    {
                        if (b_FirstRingEnabled)
                        {
                            m_NormalisedScaleLookup = hit.distance / MaxScaleDistance;
                        }
                        if (b_FarClipPlaneAtFirstHit)
                        {
                            //Set the far clip plane to the distance of each projector to the ground point.
                            for (int i = 0; i < m_AllProjectors.Count; i++)
                            {
                                float mag = (m_AllProjectors[i].transform.position - hit.point).magnitude;
                                // Each far clip plane ends 0.1 past the hit point as seen from
                                // that projector, so surfaces lower than the hit point are not
                                // projected onto.
                                m_AllProjectors[i].farClipPlane = mag + 0.1f;
                            }
                        }
                    }
                    if (b_FirstRingEnabled)
                    {
                        // Runs even when the raycast missed, reusing the last lookup. Example:
                        // ground 5 units below the ray start, with MaxScaleDistance 10, gives a
                        // lookup of 0.5. The default curve turns that into 0.5, for an
                        // orthographic size of 1.5 × 0.5 = 0.75.
                        SetAllProjectorOrthoScale(StartScale * ScaleCurve.Evaluate(m_NormalisedScaleLookup));
                    }
                }
            }
            if (b_RotationSetManually)
            {
                // Turns at most m_TargetRotationRate degrees per second, so a 180° change takes
                // half a second at the default 360.
                transform.rotation = Quaternion.RotateTowards(transform.rotation, m_TargetRotation, m_TargetRotationRate * Time.deltaTime);
            }
        }

        void SetAllProjectorOrthoScale(float scale)
        {
            foreach (var proj in m_AllProjectors)
            {
                // Kept at 0.1 or more, so a curve value of 0 (such as at MaxScaleDistance with the
                // default curve) never collapses the projection.
                proj.orthographicSize = Mathf.Max(0.1f, scale);
            }
        }

        public override void SetPlayer(PlayerData playerData, Transform playerTransform)
        {
            // Position is set once, one unit above the player; Update never moves the indicator
            // and only reads the tracked position for its raycast.
            m_TrackedTransform = playerTransform;
            transform.position = (playerTransform.position + Vector3.up);

            // With null playerData the tracking still changes but colours stay as they were;
            // otherwise ring 0 and every arrow take the avatar colour.
            if (playerData != null)
            {
                SetColorForRing(playerData.AvatarColor, 0);

                for (int i = 0; i < m_ArrowProjectors.Count; i++)
                {
                    SetColorForArrow(playerData.AvatarColor, i);
                }
            }
        }

        public void SetAllProjectorsYOffset(float yOffset)
        {
            // Moves each direct child to the given local height and keeps its x and z.
            for (int i = 0; i < cachedTransform.childCount; i++)
            {
                Transform current = cachedTransform.GetChild(i);
                current.localPosition = new Vector3(current.localPosition.x, yOffset, current.localPosition.z); //Updates height
            }
        }

        public void ToggleSetFarClipPlaneAtFirstHit(bool on)
        {
            b_FarClipPlaneAtFirstHit = on;
        }

        public override void SetForwardDirection(Vector3 forward)
        {
            // Turns on rotation in Update, which then turns toward this direction gradually.
            b_RotationSetManually = true;
            m_TargetRotation = Quaternion.LookRotation(forward);
        }
        public override void SetTrackObject(Transform obj)
        {
            m_TrackedTransform = obj;
            // Tracks the object as SetTrackedTransform does and also hides all arrows, without
            // clearing m_CurrentArrow, so EnableFirstRing(true) can show that arrow again.
            transform.position = (obj.position + Vector3.up);
            DisableArrows();
        }

        [ContextMenu("EnableAllRings")]
        void DebugEnableAllRings()
        {
            List<Color> cols = new List<Color>();
            // One random, fully saturated colour for each ring except ring 0, matching
            // SetRingColors, which skips ring 0.
            for (int i = 0; i < m_RingProjectors.Count - 1; i++)
            {
                cols.Add(Random.ColorHSV(0f, 1f, 1f, 1f));
            }

            SetRingColors(cols);
        }

        public override void EnableFirstRing(bool enable)
        {
            // Turning this off also stops Update's distance scaling, while far clip fitting can
            // still run.
            b_FirstRingEnabled = enable;
            if (m_RingProjectors.Count > 0)
            {
                m_RingProjectors[0].gameObject.SetActive(enable);
            }
            if (m_CurrentArrow != null)
            {
                m_CurrentArrow.gameObject.SetActive(enable);
            }
        }

        [ContextMenu("DisableStackRings")]
        public override void DisableStackRings()
        {
            // Starts at 1, leaving ring 0 as it is.
            for (int i = 1; i < m_RingProjectors.Count; i++)
            {
                m_RingProjectors[i].gameObject.SetActive(false);
            }
        }

        public override void SetTrackedTransform(Transform trans)
        {
            m_TrackedTransform = trans;
            transform.position = (trans.position + Vector3.up);
        }


        public override void EnableArrow(int i)
        {
            // Expects a non-negative id. An id at or beyond the arrow count keeps the current
            // arrow, and passing the current id hides and reshows it, so it stays visible.
            // Example: with arrows A and B and A shown, EnableArrow(1) hides A and shows B, while
            // EnableArrow(5) leaves A shown.
            Projector oldArrow = m_CurrentArrow;
            m_CurrentArrow = GetArrowFromID(i);
            if(m_CurrentArrow != null)
            {
                if(oldArrow != null)
                {
                    oldArrow.gameObject.SetActive(false);
                }
                m_CurrentArrow.gameObject.SetActive(true);
            }
            else
            {
                m_CurrentArrow = oldArrow;
            }
        }

        public override void DisableArrows()
        {
            for (int i = 0; i < m_ArrowProjectors.Count; i++)
            {
                m_ArrowProjectors[i].gameObject.SetActive(false);
            }
        }

        public override void SetRingColors(List<Color> colors)
        {
            Projector proj = null;
            for (int i = 1; i < m_RingProjectors.Count; i++) //Skip first ring, other one's are for feedback and don't need to be enabled yet
            {
                proj = m_RingProjectors[i];
                proj.gameObject.SetActive(false);
                // colors[k] goes to ring k + 1. Example: with four rings and two colours, rings 1
                // and 2 are shown, ring 3 is hidden and ring 0 is untouched.
                if (i - 1 < colors.Count)
                {
                    SetColorForProjector(colors[i - 1], proj);
                    proj.gameObject.SetActive(true);
                }
            }
        }

        public override void SetRingColorsNoSkipNoArrow(List<Color> colors)
        {
            Projector proj = null;
            // Same mapping without the offset: colors[k] goes to ring k, so an empty list hides
            // every ring, ring 0 included; arrows are not touched.
            for (int i = 0; i < m_RingProjectors.Count; i++)
            {
                proj = m_RingProjectors[i];
                proj.gameObject.SetActive(false);
                if (i < colors.Count)
                {
                    SetColorForProjector(colors[i], proj);
                    proj.gameObject.SetActive(true);
                }
            }
        }

        Projector GetRingFromID(int ringID)
        {
            if (ringID < m_RingProjectors.Count)
            {
                return m_RingProjectors[ringID];
            }
            else
            {
                return null;
            }
        }

        Projector GetArrowFromID(int arrowID)
        {
            if (arrowID < m_ArrowProjectors.Count)
            {
                return m_ArrowProjectors[arrowID];
            }
            else
            {
                return null;
            }
        }

        void SetColorForProjector(Color col, Projector projector)
        {
            if (projector != null)
            {
                // Sets the colour on the projector's current material, which after Awake is its
                // own copy, so other instances are unaffected.
                projector.material.color = col;
            }
        }

        void SetColorForRing(Color col, int ringID)
        {
            Projector proj = GetRingFromID(ringID);
            if (proj != null)
            {
                SetColorForProjector(col, proj);
            }
        }

        void SetColorForArrow(Color col, int arrowID)
        {
            Projector proj = GetArrowFromID(arrowID);
            if (proj != null)
            {
                SetColorForProjector(col, proj);
            }
        }

        /// <summary>
        /// Empty override: this indicator ignores the requested ground offset.
        /// </summary>
        public override void SetOffsetFromGround(float dist)
        {
        }
    }
}
