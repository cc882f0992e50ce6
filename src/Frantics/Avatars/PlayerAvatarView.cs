/*
 * Drives one spawned avatar: animator parameters and triggers, per-section renderer visibility,
 * material tinting, skeleton bone lookup, a stack of crowns on the head, and randomising the
 * customization. Bone transforms are cached in Awake and looked up again lazily whenever a cached
 * reference is null. The crown stack in m_SpawnedCrowns runs bottom to top. The first crown is
 * parented to the head bone at the current hat offset and angles, and each later crown is a
 * physics object jointed to the one below it. SetHatParameters changes where the next bottom crown
 * sits and hides the Hat section while a hat item is attached.
 */
using Frantics.Core;
using LansaRex;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Frantics.Avatars
{
    public class PlayerAvatarView : GalvoNor.BaseGameObject
    {
        [SerializeField]
        private Animator m_animator;
        [SerializeField]
        private SkinnedMeshRenderer m_MainBodyRenderer;
        #region Crown stuff
        [SerializeField]
        private GameObject m_CrownPrefab;
        [SerializeField]
        private GameObject m_PhysicsCrownPrefab;
        [SerializeField]
        private GameObject m_CrownSpawnParticlesPrefab;
        /// <summary>
        /// Ordered bottom to top; the last element is the crown that new physics crowns hang from
        /// and the one DetachAndRemoveTopCrown takes.
        /// </summary>
        private List<GameObject> m_SpawnedCrowns = new List<GameObject>();
        #endregion
        [SerializeField]
        public float m_HueShiftToGreen;
        /// <summary>
        /// Default offset for hats. Also see NoHatCrownOffset, which is an override (as last resort)
        /// </summary>
        public static readonly Vector3 DefaultHatOffset = new Vector3(-0.009f, 0, 0);
        public static readonly Vector3 DefaultHatAngles = new Vector3(0, 0, 90);
        /// <summary>
        /// Position and angles used for the bottom crown; set in Awake from HatOffset and HatAngles
        /// and replaced by SetHatParameters.
        /// </summary>
        private Vector3 m_HatOffset;
        private Vector3 m_HatAngles;
        [SerializeField]
        public Vector3 NoHatCrownOffset = Vector3.zero;

        [SerializeField]
        public Transform TopPoint;

        [System.Serializable]
        private class AnimalParts
        {
            public AnimalSection Section = AnimalSection.Sack;
            public List<Renderer> Renderers = new List<Renderer>();
        }
        /// <summary>
        /// Maps sections to renderers. A section may appear in several entries, but
        /// SetAnimalSectionVisible hides only the renderers of the first entry for a hidden
        /// section.
        /// </summary>
        [SerializeField]
        private List<AnimalParts> m_SectionRenderers;

        public enum AnimalSection
        {
            Sack = 1,
            Chair = 2,
            HeadBag = 3,
            Hat = 4,
            LongHotCar = 5,
            Final_Chair = 6,
            FaceMask = 7
        }

        /// <summary>
        /// Sections currently hidden; each appears at most once because SetAnimalSectionVisible
        /// checks Contains before adding.
        /// </summary>
        private List<AnimalSection> m_HiddenAnimalSections = new List<AnimalSection>();

        public Animator Animator
        {
            get
            {
                return m_animator;
            }
            set
            {
                m_animator = value;
            }
        }

        public Vector3 HatOffset
        {
            get
            {
                if (NoHatCrownOffset != Vector3.zero)
                {
                    return NoHatCrownOffset;
                }

                return DefaultHatOffset;
            }
        }
        public Vector3 HatAngles
        {
            get
            {
                return DefaultHatAngles;
            }
        }

        private AvatarCustomizerMK2 m_Customizer;
        public AvatarCustomizerMK2 Customizer
        {
            get
            {
                return m_Customizer;
            }
            set
            {
                m_Customizer = value;
            }
        }      

        private AvatarHandOrganizer m_HandOrganizer;
        public AvatarHandOrganizer HandOrganizer
        {
            get
            {
                return m_HandOrganizer;
            }
            set
            {
                m_HandOrganizer = value;
            }
        }

        private Transform m_LeftHandTopTransform;
        public Transform LeftHandTop
        {
            get
            {
                // The lookup repeats whenever the cached reference is null, which includes a
                // destroyed bone, because destroyed objects compare equal to null. If the lookup
                // itself yields null, it is repeated on every access.
                if (m_LeftHandTopTransform == null)
                {
                    m_LeftHandTopTransform = AvatarSkeletonInfo.GetBoneInCharacter(this.cachedTransform, AvatarSkeletonInfo.SkeletonBones.HAND_TOP_L);
                }
                return m_LeftHandTopTransform;
            }
        }
        private Transform m_RightHandTopTransform;
        public Transform RightHandTop
        {
            get
            {
                if (m_RightHandTopTransform == null)
                {
                    m_RightHandTopTransform = AvatarSkeletonInfo.GetBoneInCharacter(this.cachedTransform, AvatarSkeletonInfo.SkeletonBones.HAND_TOP_R);
                }
                return m_RightHandTopTransform;
            }
        }

        private Transform m_SpineTransform01;
        /// <summary>
        /// CacheCommonBones does not fill this one, so the first access does the lookup.
        /// </summary>
        public Transform Spine01
        {
            get
            {
                if (m_SpineTransform01 == null)
                {
                    m_SpineTransform01 = AvatarSkeletonInfo.GetBoneInCharacter(this.cachedTransform, AvatarSkeletonInfo.SkeletonBones.SPINE01);
                }
                return m_SpineTransform01;
            }
        }

        private Transform m_HeadBone;
        public Transform HeadBone
        {
            get
            {
                if (m_HeadBone == null)
                {
                    m_HeadBone = AvatarSkeletonInfo.GetBoneInCharacter(this.cachedTransform, AvatarSkeletonInfo.SkeletonBones.HEAD);
                }
                return m_HeadBone;
            }
        }

        private AvatarInfo m_AvatarInfo;
        public AvatarInfo AvatarInfo
        {
            get
            {
                return m_AvatarInfo;
            }
            set
            {
                m_AvatarInfo = value;
            }
        }

        public string PlayerGUID;
        /// <summary>
        /// Fetched from the network manager on every access; null when PlayerGUID is unset, which
        /// makes RandomizeCustomization return false.
        /// </summary>
        private Frantics.Core.PlayerData PlayerData
        {
            get
            {
                return string.IsNullOrEmpty(PlayerGUID) ? null : Frantics.Core.MyNetworkManager.Instance.GetPlayerData(PlayerGUID);
            }
        }

        protected override void Awake()
        {
            base.Awake();
            // Reads HatOffset before any hat is attached, so the bottom crown uses the override or
            // default offset until SetHatParameters runs.
            m_HatOffset = HatOffset;
            m_HatAngles = HatAngles;
            CacheCommonBones();
        }

        /// <summary>
        /// Updates the hidden set, then turns on every renderer of every section and turns off
        /// those of each hidden section. The result therefore depends only on the hidden set, not
        /// on earlier renderer states, and section renderers switched off by EnableAllRenderers
        /// come back on. For example, hiding Hat, then FaceMask, then showing Hat leaves only
        /// FaceMask's renderers off. A section with no entry is logged and leaves the hidden set
        /// unchanged.
        /// </summary>
        public void SetAnimalSectionVisible(AnimalSection section, bool visible)
        {
            if (m_SectionRenderers == null || !m_SectionRenderers.Any(r => r.Section == section))
            {
                D.CoreLog("No section " + section + " found in " + AvatarInfo.name);
                return;
            }

            // Ensure monitoring sections that are hidden
            if (!visible && !m_HiddenAnimalSections.Contains(section))
            {
                m_HiddenAnimalSections.Add(section);
            }
            else if(visible && m_HiddenAnimalSections.Contains(section))
            {
                m_HiddenAnimalSections.Remove(section);
            }

            foreach (var s in m_SectionRenderers)
            {
                foreach(var r in s.Renderers)
                {
                    if (r != null)
                    {
                        r.enabled = true;
                    }
                }
            }

            foreach (var hiddenSection in m_HiddenAnimalSections)
            {
                foreach (var r in m_SectionRenderers.First(r => r.Section == hiddenSection).Renderers)
                {
                    if(r != null)
                    {
                        r.enabled = false;
                    }
                }
            }
        }

        void CacheCommonBones()
        {
            m_LeftHandTopTransform = AvatarSkeletonInfo.GetBoneInCharacter(this.cachedTransform, AvatarSkeletonInfo.SkeletonBones.HAND_TOP_L);
            m_RightHandTopTransform = AvatarSkeletonInfo.GetBoneInCharacter(this.cachedTransform, AvatarSkeletonInfo.SkeletonBones.HAND_TOP_R);
            m_HeadBone = AvatarSkeletonInfo.GetBoneInCharacter(this.cachedTransform, AvatarSkeletonInfo.SkeletonBones.HEAD);
        }

        /// <summary>
        /// Gets the mecanim bone of specified type.
        /// </summary>
        /// <param name="bone">The bone to find</param>
        public Transform GetBoneTransform(AvatarSkeletonInfo.SkeletonBones bone)
        {
            // Unlike the cached bone properties, this runs the lookup on every call.
            return AvatarSkeletonInfo.GetBoneInCharacter(this.cachedTransform, bone);
        }

        [ContextMenu("Give crown")]
        public void GiveCrown()
        {
            GiveCrown(0, true, 1f);
        }
        /// <summary>
        /// Adds one crown on top of the stack. The first crown uses m_CrownPrefab at the head bone,
        /// and later crowns use m_PhysicsCrownPrefab jointed to the current top crown.
        /// </summary>
        public void GiveCrown(float yOffsetUp = 0.0f, bool showAnimation = true, float localScale = 1f)
        {
            GameObject spawnedCrown = null;

            if (this.m_SpawnedCrowns.Count == 0)
            {
                spawnedCrown = Instantiate(m_CrownPrefab, this.HeadBone.position, this.HeadBone.rotation);

                // Applying localScale while the crown is under the avatar root, before moving it
                // under the head bone with world transform kept, makes the scale relative to the
                // avatar, so the head bone's own scale does not change the crown's size.
                spawnedCrown.transform.SetParent(this.cachedTransform, true);
                spawnedCrown.transform.localScale = Vector3.one * localScale;

                spawnedCrown.transform.SetParent(this.HeadBone, worldPositionStays: true);
                
                // Set after reparenting, so the offset and angles are in head bone space.
                spawnedCrown.transform.localPosition = m_HatOffset;
                spawnedCrown.transform.localEulerAngles = m_HatAngles;
            }
            else
            {
                Transform lastCrown = this.m_SpawnedCrowns[m_SpawnedCrowns.Count - 1].transform;

                spawnedCrown = Instantiate(m_PhysicsCrownPrefab);

                // Starts 0.25 units up the lower crown's local Y axis, measured in that crown's
                // space including its scale, and takes its rotation.
                spawnedCrown.transform.position = lastCrown.TransformPoint(new Vector3(0, 0.25f, 0));
                spawnedCrown.transform.rotation = lastCrown.rotation;
                spawnedCrown.transform.SetParent(this.cachedTransform, worldPositionStays: true);

                // Ensure consistent scale
                spawnedCrown.transform.SetWorldScale(lastCrown.lossyScale);
                spawnedCrown.transform.localScale = Vector3.one * localScale;
                // A random spin about local Y so stacked crowns do not line up.
                spawnedCrown.transform.localRotation = Quaternion.Euler(0, Random.value * 360, 0);

                // Both the joint link here and the mass read below need a Rigidbody on the crown
                // underneath, including the bottom crown made from m_CrownPrefab.
                spawnedCrown.GetComponent<Joint>().connectedBody = lastCrown.GetComponent<Rigidbody>();
                
                // Crowns on bottom are heavier
                spawnedCrown.GetComponent<Rigidbody>().mass = lastCrown.GetComponent<Rigidbody>().mass * 0.8f;
            }

            Animator anim = spawnedCrown.GetComponent<Animator>();

			if (anim != null)
            {
                if (showAnimation)
                {
                    anim.SetTrigger("Spawn");
                }
                else
                {
                    anim.ResetTrigger("Spawn");
                }
                // Advancing the animator by a negligible step applies the trigger state right
                // away. With showAnimation false, the trigger has just been reset, so Spawn is not
                // entered.
                anim.Update(float.Epsilon);
            }

            this.m_SpawnedCrowns.Add(spawnedCrown);
        }
        /// <summary>
        /// Places a particle effect where the next crown would go. With an empty stack it goes
        /// under the head bone at the same literal offset as DefaultHatOffset; otherwise it goes,
        /// unparented, 0.25 units above the top crown. The effect is destroyed after two seconds.
        /// </summary>
        void SpawnCrownParticles()
        {
            GameObject spawnedParticles = Instantiate(this.m_CrownSpawnParticlesPrefab);

            if (this.m_SpawnedCrowns.Count == 0)
            {
                spawnedParticles.transform.SetParent(this.HeadBone, worldPositionStays: false);
                spawnedParticles.transform.localPosition = new Vector3(-0.009f, 0, 0);
            }
            else
            {
                Transform lastCrown = this.m_SpawnedCrowns[m_SpawnedCrowns.Count - 1].transform;
                spawnedParticles.transform.position = lastCrown.TransformPoint(new Vector3(0, 0.25f, 0));
            }

            Destroy(spawnedParticles, 2f);
        }
        /// <summary>
        /// Destroy is deferred to the end of the frame, but the list is emptied at once, so the
        /// next GiveCrown starts a new bottom crown.
        /// </summary>
        public void RemoveAllCrowns()
        {
            this.m_SpawnedCrowns.ForEach(g => Destroy(g));
            this.m_SpawnedCrowns.Clear();
        }
        public int GetAmountCrowns()
        {
            return this.m_SpawnedCrowns.Count();
        }
        /// <summary>
        /// Pops the top crown and turns it into a free object that is not simulated: the joint is
        /// unlinked, the Rigidbody made kinematic, the collider disabled, and the crown unparented.
        /// The caller then owns it. Returns null when the stack is empty.
        /// </summary>
        public GameObject DetachAndRemoveTopCrown()
        {
            if (this.m_SpawnedCrowns.Count() == 0)
            {
                return null;
            }

            var spawnedCrown = m_SpawnedCrowns[this.m_SpawnedCrowns.Count() - 1];
            this.m_SpawnedCrowns.RemoveAt(this.m_SpawnedCrowns.Count() - 1);

            var joint = spawnedCrown.GetComponent<Joint>();
            if (joint)
            {
                joint.connectedBody = null;
            }

            var rb = spawnedCrown.GetComponent<Rigidbody>();
            if (rb)
            {
                rb.isKinematic = true;
            }

            var collider = spawnedCrown.GetComponent<Collider>();
            if (collider)
            {
                collider.enabled = false;
            }

            spawnedCrown.transform.parent = null;
            return spawnedCrown;
        }
        public void GiveCrowns(int count, bool showAnimation = true, float localScale = 1f)
        {
            // A count of zero or less adds nothing; every crown uses the same scale and animation
            // flag.
            for (int i = 0; i < count; i++)
            {
                GiveCrown(0, showAnimation, localScale);
            }
        }
        #region Animator video functions
        /// <summary>
        /// Sets a layer's weight at runtime. It's best to set the weight to 1.0f if you want to make 
        /// sure that all the states of the layer are properly updated.
        /// If you don't want to empty all the states into the layer, you can try to set it to 0.001f instead.
        /// </summary>
        /// <param name="layerIndex">Layer index to modify.</param>
        /// <param name="weight">Value to set the layer weight to.</param>
        public void SetLayerWeight(int layerIndex, float weight)
        {
            m_animator.SetLayerWeight(layerIndex, weight);
        }
        public void SetColorAllRenderers(Color color)
        {
            D.CoreLog("Setting all colors for avatar: " + gameObject.name + ": " + color);
            SetChildrenMaterialColorRecursive(this.transform, color);
        }
        void SetChildrenMaterialColorRecursive(Transform obj, Color color)
        {
            Renderer rend = obj.gameObject.GetComponent<Renderer>();

            if (rend != null)
            {
                // Renderer.material gives this renderer its own material instance, so the tint
                // does not change the shared asset. Only the first material slot is tinted, and
                // the recursion walks transforms directly, so inactive children are included.
                Material m = obj.gameObject.GetComponent<Renderer>().material;
                if (m != null)
                {
                    m.SetColor("_BaseColorTint", color);
                }
            }

            for (int i = 0; i < obj.childCount; i++)
            {
                SetChildrenMaterialColorRecursive(obj.GetChild(i), color);
            }
        }

        /// <summary>
        /// Trigger animation.
        /// </summary>
        /// <param name="trigger">The trigger to activate.</param>
        public void TriggerAnimation(string trigger, float delay)
        {
            // Runs as a coroutine on this component, so deactivating or destroying the game object
            // before the delay ends drops the trigger.
            StartCoroutine(TriggerAnimationLater(trigger, delay));
        }

        IEnumerator TriggerAnimationLater(string trigger, float delay)
        {
            yield return new WaitForSeconds(delay);

            // Resolves to the single-string overload, so no RandomOffset is set on this path.
            TriggerAnimation(trigger);
        }

        /// <summary>
        /// Sets RandomOffset to a value between 0 and 1, and optionally another float parameter,
        /// before firing the trigger. These parameters are set even when the trigger name is empty
        /// and the trigger itself is skipped.
        /// </summary>
        public void TriggerAnimation(string trigger, bool randomOffset = true,
            string randomAnimParam = null, float randomAnimParamValue = 0f)
        {
            if (randomOffset)
            {
                SetParameter("RandomOffset", Random.value);
            }

            if (randomAnimParam != null)
            {
                SetParameter(randomAnimParam, randomAnimParamValue);
            }

            TriggerAnimation(trigger);
        }

        /// <summary>
        /// Trigger animation.
        /// </summary>
        /// <param name="trigger">The trigger to activate.</param>
        public void TriggerAnimation(string trigger)
        {
            // Empty names and a missing animator are ignored; among the animator helpers here,
            // only this overload checks for a missing animator.
            if (string.IsNullOrEmpty(trigger))
            {
                return;
            }

            if (m_animator == null)
            {
                return;
            }

            m_animator.SetTrigger(trigger);
        }
        /// <summary>
        /// Trigger animation using int to reduce runtime cost
        /// </summary>
        /// <param name="id">The trigger id to activate.</param>
        public void TriggerAnimation(int id)
        {
            m_animator.SetTrigger(id);
        }

        /// <summary>
        /// Sets animation parameter.
        /// </summary>
        /// <param name="paramName">The paramName to set.</param>
        /// <param name="val"> New value of param.</param>
        public void SetParameter(string paramName, int val)
        {
            if (string.IsNullOrEmpty(paramName))
            {
                return;
            }

            m_animator.SetInteger(paramName, val);
        }

        public void SetParameter(int id, int val)
        {
            m_animator.SetInteger(id, val);
        }

        /// <summary>
        /// Sets animation parameter.
        /// </summary>
        /// <param name="paramName">The paramName to set.</param>
        /// <param name="val"> New value of param.</param>
        public void SetParameter(string paramName, float val)
        {
            if (string.IsNullOrEmpty(paramName))
            {
                return;
            }

            m_animator.SetFloat(paramName, val);
        }
        public void SetParameter(int id, float val)
        {
            m_animator.SetFloat(id, val);
        }
        /// <summary>
        /// Sets animation parameter.
        /// </summary>
        /// <param name="paramName">The paramName to set.</param>
        /// <param name="val"> New value of param.</param>
        public void SetParameter(string paramName, bool val)
        {
            if (string.IsNullOrEmpty(paramName))
            {
                return;
            }

            m_animator.SetBool(paramName, val);
        }
        public void SetParameter(int id, bool val)
        {
            m_animator.SetBool(id, val);
        }

        /// <summary>
        /// Resets a trigger that got set by TriggerAnimation.
        /// </summary>
        /// <param name="trigger">The trigger to reset.</param>
        public void ResetAnimationTrigger(string trigger)
        {
            if (string.IsNullOrEmpty(trigger))
            {
                return;
            }

            m_animator.ResetTrigger(trigger);
        }
        /// <summary>
        /// Resets a trigger that got set by TriggerAnimation.
        /// </summary>
        /// <param name="id">The trigger id to reset.</param>
        public void ResetAnimationTrigger(int id)
        {
            m_animator.ResetTrigger(id);
        }
        /// <summary>
        /// Sets the animation controller.
        /// </summary>
        public void SetAnimationController(RuntimeAnimatorController animationController)
        {
            // A null controller is logged and ignored, so the animator keeps its current
            // controller.
            if (animationController == null)
            {
                D.CoreError("Trying to set null animation controller!");
                return;
            }

            m_animator.runtimeAnimatorController = animationController;
        }

        /// <summary>
        /// Unlike TriggerAnimation with a delay, the caller must start this coroutine, and it does
        /// not check for an empty name.
        /// </summary>
        public IEnumerator DelayTrigger(string trigger, float delay)
        {
            yield return new WaitForSeconds(delay);
            m_animator.SetTrigger(trigger);
        }

        public bool IsInAnimation(string animationName)
        {
            // Looks only at layer 0 and its current state, so during a transition it reports the
            // state being left.
            return m_animator.GetCurrentAnimatorStateInfo(0).IsName(animationName);
        }
        #endregion

        #region Customisation
        [ContextMenu("RandomiseCustomisation")]
        public bool RandomizeCustomization()
        {
            // Returns false with nothing changed when there is no customizer or player data, or
            // when the customizer reports failure.
            if(m_Customizer == null || PlayerData == null)
            {
                return false;
            }

            if (!m_Customizer.Randomize())
	        {
                return false;
	        }

            // Stores the new options in the player data so a later InstantiatePlayerAvatar for
            // this player passes them to the customizer.
            PlayerData.CustomizationValues = m_Customizer.CurrentOptions;
            return true;
        }
        #endregion

        public SkinnedMeshRenderer GetMainBodyRenderer()
        {
            return m_MainBodyRenderer;
        }

        public void EnableAllRenderers(bool enable)
        {
            // GetComponentsInChildren skips inactive objects by default, so renderers under
            // inactive children are left as they are.
            var allrenderers = GetComponentsInChildren<Renderer>();
            foreach (var rend in allrenderers)
            {
                if(rend == null)
                {
                    continue;
                }

                rend.enabled = enable;
            }
        }

        public void SetHatParameters(AvatarItemAttacher hatItem)
        {
            // A null hat item restores the override or default offset and shows the Hat section. A
            // hat item supplies its own crown offset and angles and hides that section. Only
            // crowns placed afterwards use the new values.
            m_HatOffset = hatItem != null ? hatItem.Config.HatOffset : HatOffset;
            m_HatAngles = hatItem != null ? hatItem.Config.HatAngles : HatAngles;
            SetAnimalSectionVisible(AnimalSection.Hat, hatItem == null);
        }
    }
}
