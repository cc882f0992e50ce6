/*
 * Plays named fox performances. Each FoxClip bundles a start delay, an animator trigger, timed
 * item toggles, extra FoxState flags and a voice line with lip sync. PlayFoxDrama and the
 * PlayFoxClip overloads find a clip by name, wind down any running clip, and start the FoxClip
 * coroutine. That coroutine adds the clip's flags, speaks, waits for the audio, then removes the
 * flags again. All flag changes pass through SetAdditiveStates, which ORs in the start flags and
 * sets Talking only from m_IsTalking.
 */
using GalvoNor;
using GalvoNor.Audio;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Frantics.TheFox
{
    public class FoxDramaController : GalvoNor.BaseGameObject
    {
        [SerializeField]
        private Animator m_FoxAnimator;

        [SerializeField]
        private string m_FoxStartAnimation;
        [SerializeField]
        private FoxState m_FoxStartAddativeState;
        [SerializeField]
        private GameObject m_FoxTail;
        
        [SerializeField]
        private Material[] m_Skins;
        [SerializeField]
        private Renderer m_Skinrenderer;
        /// <summary>
        /// -1 makes Awake pick a random skin.
        /// </summary>
        private int m_SkinNumber = -1;

        [SerializeField]
        private List<FoxClip> m_FoxClips;

        /// <summary>
        /// Set in Start. While it is false, TriggerMainLayer logs a warning but still fires the
        /// trigger.
        /// </summary>
        private bool m_FoxDramaStarted = false;

        /// <summary>
        /// The only source of the Talking flag: SetAdditiveStates strips Talking from its argument
        /// and adds it back only while this is true.
        /// </summary>
        private bool m_IsTalking = false;

        private LipSync m_LipSync;
        private AudioClipHandle m_CurrentSpeakHandle;

        private FoxAdditiveController m_FoxAdditiveController;

        private Coroutine m_DramaRoutine;
        private FoxClip m_CurrentClip;
        public bool IsPlayingDrama { get { return this.m_DramaRoutine != null; } }

        #region Serialized classes

        [Serializable]
        public class FoxClip
        {
            public string ClipName;
            /// <summary>
            /// PlayFoxDrama skips a PlayOnce clip after its first play until a round reset clears
            /// Played. The PlayFoxClip overloads ignore both fields.
            /// </summary>
            public bool PlayOnce;
            public bool ShowTailWhileSitting = false;

            // private field, to proper reset value
            private bool m_Played;

            public bool Played
            {
                get { return this.m_Played; }
                set { this.m_Played = value; }
            }


            [Header("Animations")]
            public string AnimationTrigger;
            public string AnimationAfterTalk;

            [Header("Items")]
            public ItemController[] ItemControllers;

            /// <summary>
            /// Kept in an array, so HandleClipItems can write HasTriggered straight into the
            /// element. A local copy of the struct would lose that write.
            /// </summary>
            [Serializable]
            public struct ItemController
            {
                public string ItemId;
                public bool Enable;
                /// <summary>
                /// Seconds counted from the end of the clip's StartDelay. The toggle fires on the
                /// first frame whose elapsed time is strictly greater.
                /// </summary>
                public float Delay;

                [HideInInspector]
                public bool HasTriggered;
            }

            [Header("Sounds")]
            public AudioList.Sounds SoundId;

            [Header("Delay setup")]
            public float StartDelay;
            public float DelayForAudio;

            [Tooltip("Additional states except Talking (that one is handled). States will be turned off when fox finishes this clip.")]
            [BitMask(typeof(FoxState))]
            public FoxState AdditiveStates;
        }

        #endregion

        #region Unity methods

        /// <summary>
        /// Looks up LipSync and the additive controller in children, applies the start flags, picks
        /// a skin and subscribes to round resets. A missing component is logged, and the null
        /// checks elsewhere skip the work that needs it.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            this.m_LipSync = this.GetComponentInChildren<LipSync>();
            if (this.m_LipSync == null)
            {
                D.FoxError("Could not find LipSync!");
            }

            this.m_FoxAdditiveController = this.GetComponentInChildren<FoxAdditiveController>();
            if (this.m_FoxAdditiveController == null)
            {
                D.FoxError("Could not find fox additive controller!");
            }
            else
            {
                this.m_FoxAdditiveController.SetFoxState(this.m_FoxStartAddativeState);
            }
            if (this.m_SkinNumber == -1)
            {
                this.ChangeSkin();
            }
            GalvoNor.KNEvents.Instance.AddListener< GameplayRoundResetEvent >( this.OnRoundResetEvent );

            if (this.m_FoxTail)
            {
                this.m_FoxTail.SetActive(true);
            }
        }

        /// <summary>
        /// An index below zero or past the end picks a random skin. With three skins, ChangeSkin(5)
        /// uses Random.Range(0, 3), giving 0, 1 or 2. An empty skin array changes nothing.
        /// </summary>
        public void ChangeSkin(int index = -1)
        {
            if (this.m_Skins.Length <= 0)
            {
                return;
            }
            if (index < 0 || index >= this.m_Skins.Length)
            {
                index = UnityEngine.Random.Range(0, this.m_Skins.Length);
            }

            this.m_Skinrenderer.sharedMaterial = this.m_Skins[index];
        }

        void SetFoxTailEnabled(bool enable)
        {
            if (this.m_FoxTail != null)
            {
                // Both calls follow the argument.
                this.m_FoxTail.GetComponent<Renderer>().enabled = enable;
                this.m_FoxTail.SetActive(enable);
            }
        }

        protected override void Start()
        {
            base.Start();

            this.m_FoxDramaStarted = true;

            // The tail is hidden only when the start flags are exactly Sitting and the start
            // animation is not GENERAL_sitIdleOnSwing. Any other combination shows it.
            this.SetFoxTailEnabled(this.m_FoxStartAddativeState == FoxState.Sitting && this.m_FoxStartAnimation != "GENERAL_sitIdleOnSwing" ? false : true);
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            if (!string.IsNullOrEmpty(this.m_FoxStartAnimation))
            {
                D.FoxLog("Starting " + this.m_FoxStartAnimation + " (m_FoxStartAnimation). Time: " + Time.time);
                // Runs on every enable, so the start trigger and start flags are applied again
                // each time.
                this.TriggerMainLayer(this.m_FoxStartAnimation, this.m_FoxStartAddativeState);
            }

            this.SetFoxTailEnabled(this.m_FoxStartAddativeState == FoxState.Sitting && this.m_FoxStartAnimation != "GENERAL_sitIdleOnSwing" ? false : true );
        }

        private void OnRoundResetEvent(GameplayRoundResetEvent e)
        {
            // Lets PlayOnce clips play again in the new round.
            this.m_FoxClips.ForEach(c => c.Played = false);
        }
        
        #endregion

        #region Play drama

        /// <summary>
        /// Does nothing on an inactive object and warns on an unknown name. The clip is marked
        /// played before it starts, so an interrupted PlayOnce clip still counts as played.
        /// </summary>
        public void PlayFoxDrama(string clipName)
        {
            if (!this.gameObject.activeSelf)
            {
                return;
            }

            FoxClip clip = this.m_FoxClips.Where(c => c.ClipName == clipName).FirstOrDefault();

            if (clip == null)
            {
                D.FoxWarning("Missing FoxClip: " + clipName);
                return;
            }

            if (clip.PlayOnce && clip.Played)
            {
                return;
            }

            clip.Played = true;

            if (this.m_DramaRoutine != null && this.m_CurrentClip != null)
            {
                this.SetSpeakingState(false);
                // Clears the old clip's flags. With current flags A|B and clip flags B|C, the AND
                // gives B and the subtraction leaves A. SetAdditiveStates then adds the start
                // flags back.
                this.SetAdditiveStates((FoxState)(this.AdditiveStates - (this.AdditiveStates & this.m_CurrentClip.AdditiveStates)));
            }
            // Stops every coroutine on this component, including running HandleClipItems timers,
            // not only the drama routine.
            this.StopAllCoroutines();
            this.m_DramaRoutine = this.StartCoroutine(this.PlayFoxClip(clip));
        }
        
        public bool HasClip(string clipName)
        {
            return this.m_FoxClips.Any(c => c.ClipName == clipName);
        }

        /// <summary>
        /// Resolves the next level's name when none is given, turns it into an intro sound, and
        /// plays clipName with that sound. For Final, CrownAuction and On each use a fixed final
        /// sound. Any other FinalMode ends without playing.
        /// </summary>
        public IEnumerator PlayNextGameVO(string clipName, string nextGameName = null)
        {
            if (nextGameName == null)
            {
                // get the name of the next level
                nextGameName = FlowManager.Instance.GetNextNonItermezzoLevel(false).LevelName;
            }

            D.FoxLog("nextGameName: " + nextGameName);

            // get the vo path for the next game
            AudioList.Sounds nextGameVO = AudioHelper.ReplaceDummy(AudioList.Sounds.WALK_FOX_INTRO_DUMMY, nextGameName);
            D.FoxLog("nextGameVO: " + nextGameVO);
            if (nextGameVO.Equals(AudioList.Sounds.NONE))
            {
                yield break;
            }

            // The NONE check above runs first, so Final also needs a dummy replacement that is not
            // NONE.
            if (nextGameName == "Final")
            {
                if (FlowManager.Instance.GameSelection.FinalMode == GameSelection.FinalGameMode.CrownAuction)
                    yield return this.StartCoroutine(this.PlayFoxClip(clipName: clipName, overrideAudio: AudioList.Sounds.WALK_FOX_INTRO_FINAL_CROWN, avatarId: -1));
                else if (FlowManager.Instance.GameSelection.FinalMode == GameSelection.FinalGameMode.On)
                    yield return this.StartCoroutine(this.PlayFoxClip(clipName: clipName, overrideAudio: AudioList.Sounds.WALK_FOX_INTRO_FINAL, avatarId: -1));
                else
                    yield break;
            }
            else
            {
                yield return this.StartCoroutine(this.PlayFoxClip(clipName: clipName, overrideAudio: nextGameVO, avatarId: -1));
            }
        }

        public IEnumerator PlayFoxClip(string clipName, int avatarId)
        {
            yield return this.StartCoroutine(this.PlayFoxClip(clipName, AudioList.Sounds.NONE, avatarId));
        }

        /// <summary>
        /// Unlike PlayFoxDrama, it neither warns on an unknown name nor honours PlayOnce. It also
        /// stops only the running drama coroutine, so item timers keep going.
        /// </summary>
        public IEnumerator PlayFoxClip(string clipName, AudioList.Sounds overrideAudio = AudioList.Sounds.NONE, int avatarId = -1)
        {
            var clip = this.m_FoxClips.Where(c => c.ClipName == clipName).FirstOrDefault();

            if (clip == null)
            {
                yield break;
            }

            if (!overrideAudio.Equals(AudioList.Sounds.NONE))
            {
                clip.SoundId = overrideAudio;
            }

            if (this.m_DramaRoutine != null)
            {
                StopCoroutine(this.m_DramaRoutine);
                if (this.m_CurrentClip != null)
                {
                    this.SetSpeakingState(false);
                    this.SetAdditiveStates((FoxState)(this.AdditiveStates - (this.AdditiveStates & this.m_CurrentClip.AdditiveStates)));
                }
            }

            // Stored so a later clip can stop it. Yielding it makes this caller wait until the
            // clip finishes.
            this.m_DramaRoutine = StartCoroutine(this.PlayFoxClip(clip, avatarId));
            yield return this.m_DramaRoutine;
        }
                

        /// <summary>
        /// Makes the clip current and releases the previous voice handle before the start delay.
        /// The item timer then runs alongside, and the clip's flags are ORed into the current ones
        /// rather than replacing them.
        /// </summary>
        public IEnumerator PlayFoxClip(FoxClip clip, int avatarId = -1)
        {
            this.m_CurrentClip = clip;
            this.m_CurrentSpeakHandle = AudioClipHandle.ReleaseHandle(this.m_CurrentSpeakHandle);

            yield return new WaitForSeconds(clip.StartDelay);
            
            if (clip.ItemControllers != null && clip.ItemControllers.Length > 0)
            {
                this.StartCoroutine(this.HandleClipItems(clip));
            }

            if (!string.IsNullOrEmpty(clip.AnimationTrigger))
            {
                this.m_FoxAnimator.SetTrigger(clip.AnimationTrigger);
            }

            this.SetAdditiveStates(this.AdditiveStates | clip.AdditiveStates);

            // The tail is hidden while sitting unless the clip asks to show it.
            this.SetFoxTailEnabled(!clip.ShowTailWhileSitting && clip.AdditiveStates == FoxState.Sitting && this.m_FoxStartAnimation != "GENERAL_sitIdleOnSwing" ? false : true );
            

            yield return new WaitForSeconds(clip.DelayForAudio);

            this.SetSpeakingState(true);

            // Decided by the sound's enum name: any name containing Dummy, in any case, counts. A
            // dummy with an avatar id plays the avatar variant. A dummy with avatarId -1 goes
            // through PlayAudio like any other sound.
            bool isDummyClip = clip.SoundId.ToString().IndexOf("Dummy", StringComparison.OrdinalIgnoreCase) >= 0;

            if (isDummyClip && avatarId != -1)
            {
                this.m_CurrentSpeakHandle = AudioHelper.PlayAvatarAudio(clip.SoundId, avatarId, false);
            }
            else if (!clip.SoundId.Equals(AudioList.Sounds.NONE))
            {
                this.m_CurrentSpeakHandle = AudioHelper.PlayAudio(clip.SoundId);
            }

            // Without a handle the Talking state set above is cleared right away.
            if (this.m_CurrentSpeakHandle != null)
            {
                this.LipSync(this.m_CurrentSpeakHandle.UnsafeAudioSource);

                // Waits the full sound length. AnimationAfterTalk fires only when a sound actually
                // played.
                yield return new WaitForSeconds(this.m_CurrentSpeakHandle.ClipLength);
                this.SetSpeakingState(false);

                if (!string.IsNullOrEmpty(clip.AnimationAfterTalk))
                {
                    this.m_FoxAnimator.SetTrigger(clip.AnimationAfterTalk);
                }
            }
            else
            {
                this.SetSpeakingState(false);
            }

            // The same bit clear as in PlayFoxDrama, using this clip's flags.
            this.SetAdditiveStates((FoxState)(this.AdditiveStates - (this.AdditiveStates & clip.AdditiveStates)));

            this.m_DramaRoutine = null;
        }

        /// <summary>
        /// Stores the flag, then re-applies the current flags so SetAdditiveStates adds or drops
        /// Talking. Lip sync is stopped only when speaking ends.
        /// </summary>
        private void SetSpeakingState(bool speaking)
        {
            this.m_IsTalking = speaking;

            if (this.m_FoxAdditiveController != null)
            {
                this.SetAdditiveStates(this.m_FoxAdditiveController.FoxStates);
            }

            if (this.m_LipSync != null && !speaking)
            {
                this.m_LipSync.Stop();
            }
        }

        /// <summary>
        /// Checks every frame and toggles each item once its Delay has passed. With delays 0.5 and
        /// 2, items toggle on the first frames past 0.5 s and past 2 s. A frame that fires a toggle
        /// still counts as not done, so the loop ends one frame after the last toggle.
        /// </summary>
        private IEnumerator HandleClipItems(FoxClip clip)
        {
            FoxItemsAttacher foxItemAttacher = base.cachedGameObject.GetComponentInChildren<FoxItemsAttacher>();

            for (int i = 0; i < clip.ItemControllers.Length; i++)
            {
                // Reset first, so a clip played again toggles its items again.
                clip.ItemControllers[i].HasTriggered = false;
            }

            float startTime = Time.time;
            while (true)
            {
                float passedTime = Time.time - startTime;

                bool allHasTriggered = true;

                for (int i = 0; i < clip.ItemControllers.Length; i++)
                {
                    if (!clip.ItemControllers[i].HasTriggered)
                    {
                        if (passedTime > clip.ItemControllers[i].Delay)
                        {
                            if (clip.ItemControllers[i].Enable)
                            {
                                foxItemAttacher.EnableItem(clip.ItemControllers[i].ItemId);
                            }
                            else
                            {
                                foxItemAttacher.DisableItem(clip.ItemControllers[i].ItemId);
                            }

                            clip.ItemControllers[i].HasTriggered = true;
                        }

                        allHasTriggered = false;
                    }
                }

                if (allHasTriggered)
                {
                    yield break;
                }

                yield return null;
            }
        }
        
        public AudioList.Sounds GetRandomExclamation()
        {
            return AudioList.Sounds.GEN_FOX_RANDOM;
        }

        private void LipSync(AudioSource audioSource)
        {
            if (this.m_LipSync)
            {
                this.m_LipSync.LipSyncAudioSource(audioSource);
            }
        }

        private FoxState AdditiveStates
        {
            get { return this.m_FoxAdditiveController != null ? this.m_FoxAdditiveController.FoxStates : FoxState.None; }
        }

        public Animator FoxAnimator { get { return this.m_FoxAnimator; } set { this.m_FoxAnimator = value; } }

        /// <summary>
        /// Inspector context-menu shortcuts. They pass through SetAdditiveStates, so the start
        /// flags and Talking still apply.
        /// </summary>
        [ContextMenu("Stand")]
        private void SetIdleState()
        {
            this.SetAdditiveStates(FoxState.Idle);
        }

        [ContextMenu("Sit")]
        private void SetSittingState()
        {
            this.SetAdditiveStates(FoxState.Sitting);
        }

        [ContextMenu("Hold Gun")]
        private void SetHoldGunState()
        {
            this.SetAdditiveStates(FoxState.HoldingGun);
        }

        /// <summary>
        /// Sets the controller to start flags | state | Talking-if-m_IsTalking. With start flags
        /// Sitting, passing HoldingGun|Talking while not talking gives Sitting|HoldingGun. The
        /// start flags cannot be removed this way.
        /// </summary>
        public void SetAdditiveStates(FoxState state)
        {
            if (this.m_FoxAdditiveController != null)
            {
                D.FoxLog("Talking: " + m_IsTalking);
                if ((state & FoxState.Talking) != 0)
                {
                    state &= ~FoxState.Talking;
                }

                this.m_FoxAdditiveController.SetFoxState(this.m_FoxStartAddativeState | state | (this.m_IsTalking ? FoxState.Talking : FoxState.None));
            }
        }

        /// <summary>
        /// Replaces the additive flags instead of merging, so the default None leaves only the
        /// start flags and Talking.
        /// </summary>
        public void TriggerMainLayer(string triggerName, FoxState additiveStates = FoxState.None)
        {
            D.FoxLog("Trigerring main layer: " + triggerName);

            if (!this.m_FoxDramaStarted)
            {
                D.FoxWarning("Trying to start an main layer animation before this script have even started. Time: " + Time.time);
            }

            if (!string.IsNullOrEmpty(triggerName))
            {
                this.m_FoxAnimator.SetTrigger(triggerName);
            }

            this.SetAdditiveStates(additiveStates);
        }

        /// <summary>
        /// Stops the Animator from driving the pose and adds a Rigidbody plus a capsule. Each call
        /// adds another pair of components.
        /// </summary>
        public void MakeRigidbody()
        {
            this.FoxAnimator.enabled = false;
            Rigidbody rigid = this.FoxAnimator.gameObject.AddComponent<Rigidbody>();
            CapsuleCollider collider = this.FoxAnimator.gameObject.AddComponent<CapsuleCollider>();
            // Direction 2 is the Z axis, so the capsule, 1.2 long with radius 0.3, lies along the
            // forward axis and is centred 0.5 ahead of the pivot.
            collider.direction = 2;
            collider.height = 1.2f;
            collider.radius = 0.3f;
            collider.center = new Vector3(0f, 0f, 0.5f);
        }
        
        #endregion

        #region Destroy

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Lets go of the voice handle held for the current clip.
            this.m_CurrentSpeakHandle = AudioClipHandle.ReleaseHandle(this.m_CurrentSpeakHandle);
        }
        #endregion
    }
}
