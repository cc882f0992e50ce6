/*
 * Runs the assemble phase of the rocket scene on the server: it places players at spawn points
 * chosen by player count, carries each gift part on a physics sign, and moves avatars between
 * their vehicles and a gifting seat. PresentGiftPart is the first stage. It waits for the fox to
 * stop talking, spawns the part on the sign, moves the sign down, flies the avatar to the gifting
 * seat and calls GiveGiftPart. MoveGiftPartToPlayer follows. It waits until m_PartSignRoutine is
 * null, drops and destroys the part, swaps the player's part after a poof, and moves the sign
 * above the player, where a callback seats the avatar again. m_CurrentGiftPart, m_CurrentItem and
 * m_ActivePlayer carry state between the two stages, and the drone audio handle is released
 * whenever a sign move starts or ends.
 */
using GalvoNor;
using System.Collections;
using System.Collections.Generic;
using Frantics;
using Frantics.Avatars;
using Frantics.PlayerComponents;
using TMPro;
using UnityEngine;
using Frantics.TheFox;
using Frantics.UIClient;
using static ParticleList;
using GalvoNor.Audio;

namespace Frantics.Rocket
{
    /// <summary>
    /// Reads Rocket for the player manager, camera controller and part manager, so Rocket must be
    /// set in Awake before any other method runs.
    /// </summary>
    public class RocketAssembleManager : BaseGameObject, IRocketSceneContextInjector
    {
        [Header("Player Spawners")]
        [SerializeField]
        private SpawnManager m_3PlayerSpawn;
        [SerializeField]
        private SpawnManager m_4PlayerSpawn;
        [SerializeField]
        private Transform m_GiftingPlayerPos;
        [SerializeField]
        private float m_PartSignRaisedHeight = 3f;
        [SerializeField]
        private float m_HoverOverPlayerY = -1f;

        [Header("Sign")]
        [SerializeField]
        private Animator m_SignAnimator;
        [SerializeField]
        private GameObject m_PartSign;
        [SerializeField]
        private Rigidbody m_PartSignBody;
        [SerializeField]
        private Transform m_PartSignPartAttachPoint;
        [SerializeField]
        private TMP_Text m_CurrentPartNameText;
        [SerializeField]
        private Transform m_SignInitialPos;

        [SerializeField]
        private ParticleSystems m_PoofParticleId = ParticleSystems.PRT_IMP_WHITEPUFF_LARGE;
        [SerializeField]
        private ParticleSystems m_SmallPoofParticleId = ParticleSystems.PRT_IMP_WHITEPUFF_SMALL;

        [Header("Fox")]
        [SerializeField]
        private FoxDramaController m_FoxDrama;
        [SerializeField]
        private Animator m_BathtubAnimator;
        [SerializeField]
        private Animator m_BathtubSpringAnim;

        /// <summary>
        /// Non-null while an AnimateMovePartSign run is in progress. The coroutine clears it on
        /// completion, and MoveGiftPartToPlayer polls it to wait for the sign.
        /// </summary>
        private Coroutine m_PartSignRoutine;
        private AudioClipHandle m_ChainAudioSource;
        private RocketAssemblePart m_CurrentItem;
        private RocketPlayer m_ActivePlayer;
        private RocketPartGift m_CurrentGiftPart;
        /// <summary>
        /// Cleared when AnimateZoomOnNewPart starts and set by HoverGiftPartOverPlayer. If it is
        /// still false three seconds into the zoom, the camera falls back to the assemble module.
        /// </summary>
        private bool m_HasMovedToPlayer;
        private AudioClipHandle m_DroneMotorAudioSource;

        private int m_PlayersCount = -1;

        #region IRocketSceneContextInjector
        public RocketServerSceneContext Rocket { get; set; }

        protected override void Awake()
        {
            base.Awake();

            // Runs in Awake so Rocket is available by Start, which already calls into the fox and
            // the sign.
            this.Inject(gameObject);
        }
        #endregion

        protected override void Start()
        {
            base.Start();

            m_FoxDrama.TriggerMainLayer("Sitting", FoxState.Sitting);
            // Lifts the whole sign rig m_PartSignRaisedHeight above its initial position without
            // physics, so it starts out of view of the assemble area.
            StartCoroutine(MovePartSignWithoutPhysics(m_SignInitialPos.position + Vector3.up * m_PartSignRaisedHeight));
        }

        #region Events

        public void InitAssemble(List<ServerPlayer> players)
        {
            m_PartSign.SetActive(true);
            m_CurrentPartNameText.SetNapText(string.Empty);

            m_PlayersCount = players.Count;
            // The loop index is the spawn point index, so player order in the list decides who
            // stands where.
            for (int i = 0; i < players.Count; i++)
            {
                var player = (RocketPlayer)players[i];
                SetPlayerPos(player, i);
            }
            // Raises the sign again after it is reactivated, in case it moved or fell while
            // inactive.
            StartCoroutine(MovePartSignWithoutPhysics(m_SignInitialPos.position + Vector3.up * m_PartSignRaisedHeight));
        }

        public void PrepareDriveToRace(List<ServerPlayer> players)
        {
            if (m_BathtubAnimator)
            {
                m_BathtubAnimator.SetTrigger("RollAway");
            }

            // Hides the sign and cuts the drone loop, which would otherwise keep playing from the
            // last sign move.
            m_PartSign.SetActive(false);
            StopDroneAudio();
        }

        public void HoverGiftPartOverPlayer(RocketPlayer player)
        {
            // Takes x and z from the player's spawn point and sets y relative to the sign's start
            // height. With the default m_HoverOverPlayerY of -1, the goal is one unit below the
            // initial sign height.
            var goalPos = GetPointPosition(player.PlayerID);
            goalPos.y = m_SignInitialPos.position.y + m_HoverOverPlayerY;
            // Stops any running move first, so only one coroutine drives the sign body at a time.
            StopHoverGift();
            m_PartSignRoutine = StartCoroutine(AnimateMovePartSign(goalPos));
            m_HasMovedToPlayer = true;
            ((RocketCameraController)Rocket.CameraController).SwitchToPartOverPlayerCamera(0.5f);
        }

        public void StopHoverGift()
        {
            if (m_PartSignRoutine != null)
            {
                m_ChainAudioSource = AudioClipHandle.ReleaseHandle(m_ChainAudioSource);
                // A stopped coroutine never reaches the end of AnimateMovePartSign, so its
                // callback and "Stop" trigger never run; m_PartSignRoutine is cleared here instead.
                StopCoroutine(m_PartSignRoutine);
                m_PartSignRoutine = null;
            }
        }


        public void ToggleBathtubWithFox(bool state)
        {
            if (m_BathtubAnimator != null)
            {
                if (m_BathtubAnimator)
                {
                    m_BathtubAnimator.SetTrigger("Reset");
                }

                // A false state only resets the bathtub; the fox is put back to sitting only when
                // state is true.
                if (state)
                {
                    m_FoxDrama.TriggerMainLayer("Sitting", FoxState.Sitting);
                }
            }
        }
        #endregion

        #region Helpers

        public void SetPlayerPos(RocketPlayer player, int idx)
        {
            // Adds VehicleSpawnOverGroundHeight so the vehicle is placed above the spawn point
            // rather than at ground level.
            player.transform.position = GetPointPosition(idx) + Vector3.up * RocketRules.Instance.VehicleSpawnOverGroundHeight;
        }

        private Vector3 GetPointPosition(int idx)
        {
            SpawnManager spawns = null;
            // The spawn set follows the live player count, not m_PlayersCount. Up to three players
            // use m_3PlayerSpawn and exactly four use m_4PlayerSpawn. Callers pass either a loop
            // index or a PlayerID as idx.
            if (Rocket.PlayerManager.PlayerCount <= 3)
            {
                spawns = m_3PlayerSpawn;
            }
            else if (Rocket.PlayerManager.PlayerCount == 4)
            {
                spawns = m_4PlayerSpawn;
            }

            return spawns.GetNextSpawnPoint(idx).position;
        }

        private void SpawnGiftPart(RocketPartGift giftPart, Transform parent)
        {
            // Stored here so PresentGiftPart, ReplacePlayerPart and MoveGiftPartToPlayer later
            // read the same gift.
            m_CurrentGiftPart = giftPart;

            var part = giftPart.Part;
            var position = giftPart.Position;

            // Clear previous item
            if (m_CurrentItem != null)
            {
                Destroy(m_CurrentItem.gameObject);
            }

            var partPrefab = Rocket.PartManager.GetAssemblePart(part);
            // The instance is parented to the sign's attach point and zeroed locally, so it rides
            // along with every later sign move.
            m_CurrentItem = Instantiate(partPrefab, parent);
            m_CurrentItem.transform.localPosition = Vector3.zero;

            var partName = RocketRules.Instance.GetPartGiftName(part, position);
            m_CurrentPartNameText.SetNapText(partName);
        }

        /// <summary>
        /// Returns the Type enum name of the matching concrete part class. Any other part class
        /// yields an empty key, so the fox drama name becomes just "Describe_".
        /// </summary>
        private string GetVehiclePartKey(RocketPartGift giftPart)
        {
            var part = giftPart.Part;
            var key = string.Empty;
            if (part is RocketFrame)
            {
                key = ((RocketFrame)part).Type.ToString();
            }
            else if (part is RocketBooster)
            {
                key = ((RocketBooster)part).Type.ToString();
            }
            else if (part is RocketSpecial)
            {
                key = ((RocketSpecial)part).Type.ToString();
            }
            else if (part is RocketBoostItem)
            {
                key = ((RocketBoostItem)part).Type.ToString();
            }

            return key;
        }

        protected override void OnDisable()
        {
            StopDroneAudio();
            base.OnDisable();
        }

        #endregion

        #region Coroutines

        private IEnumerator MoveAvatar(RocketPlayer player, Transform goalTransform, System.Action onMovedAction = null)
        {
            var goalPos = goalTransform.position;

            // Move Avatar Up
            player.AvatarView.transform.SetParent(null);
            var moveDuration = RocketRules.Instance.AvatarMoveDuration;
            var startPos = player.AvatarView.transform.position;
            var newPos = startPos;
            var endPos = startPos + Vector3.up * RocketRules.Instance.AvatarMoveHeight;
            var moveEndTime = Time.time + moveDuration;

            player.AvatarView.TriggerAnimation("Start Fall");

            while (Time.time < moveEndTime)
            {
                // Normalised progress: with a 1 s duration and 0.25 s remaining, t = 1 - 0.25 =
                // 0.75. The loop exits before t reaches 1, which is why the position is snapped to
                // goalPos afterwards.
                var t = 1f - ((moveEndTime - Time.time) / moveDuration);
                newPos = Vector3.Lerp(startPos, endPos, t);
                player.AvatarView.transform.position = newPos;
                yield return null;
            }

            // Move Avatar Down
            startPos = goalPos + Vector3.up * RocketRules.Instance.AvatarMoveHeight;
            newPos = startPos;
            endPos = goalPos;
            moveEndTime = Time.time + moveDuration;

            // Face forward on the way
            player.AvatarView.transform.rotation = goalTransform.rotation;

            while (Time.time < moveEndTime)
            {
                var t = 1f - ((moveEndTime - Time.time) / moveDuration);
                newPos = Vector3.Lerp(startPos, endPos, t);
                player.AvatarView.transform.position = newPos;
                yield return null;
            }

            player.AvatarView.transform.position = goalPos;

            player.AvatarView.TriggerAnimation("Fall Land");

            // Lets the "Fall Land" trigger take effect for a frame before the callback reparents
            // or re-animates the avatar.
            yield return null;

            // Continue
            if (onMovedAction != null)
            {
                onMovedAction.Invoke();
            }
        }

        private void StopDroneAudio()
        {
            m_DroneMotorAudioSource = AudioClipHandle.ReleaseHandle(m_DroneMotorAudioSource);
        }

        private IEnumerator AnimateMovePartSign(Vector3 goalPos, System.Action onMovedAction = null)
        {
            AudioHelper.PlayAudio(AudioList.Sounds.HOT_CLAW_PICKUP);

            if (m_PartSignBody != null)
            {
                var startPos = m_PartSignBody.position;
                var newPos = startPos;
                if (m_SignAnimator != null)
                {
                    m_SignAnimator.SetTrigger("Move");
                }

                StopDroneAudio();
                m_DroneMotorAudioSource = AudioHelper.PlayAudio(AudioList.Sounds.ROCKET_DRONE);

                var signSpeed = RocketRules.Instance.AssembleSignStartSpeed;
                // Ends only once the position equals goalPos exactly, which MoveTowards reaches as
                // soon as the remaining distance is within one step. It always waits one step, so a
                // sign already at goalPos does not finish inside StartCoroutine, before its caller
                // stores m_PartSignRoutine.
                do
                {
                    // signSpeed is a distance per fixed step, growing by acceleration times
                    // fixedDeltaTime and clamped to [0, max]. For example, a start speed of 0.1,
                    // acceleration of 1 and fixedDeltaTime of 0.02 give 0.12 on the first step.
                    signSpeed = Mathf.Clamp(signSpeed + RocketRules.Instance.AssembleSignAcceleration * Time.fixedDeltaTime, 0, RocketRules.Instance.AssembleSignMaxSpeed);
                    newPos = Vector3.MoveTowards(newPos, goalPos, signSpeed);
                    m_PartSignBody.MovePosition(newPos);

                    yield return new WaitForFixedUpdate();
                } while (newPos != goalPos);

                m_PartSignBody.MovePosition(goalPos);

                if (m_SignAnimator != null)
                {
                    m_SignAnimator.SetTrigger("Stop");
                }
            }

            // Cleared before the callback, so a callback that starts a new sign move can store its
            // own routine without it being overwritten.
            m_PartSignRoutine = null;
            StopDroneAudio();

            // Continue
            if (onMovedAction != null)
            {
                onMovedAction.Invoke();
            }
        }

        private IEnumerator ReplacePlayerPart(RocketPlayer player, RocketPartGift part)
        {
            // Puts the vehicle back on the spawn point indexed by its PlayerID before the poof
            // plays there.
            SetPlayerPos(player, player.PlayerID);

            // PLAY PARTICLE AND SOUND
            AudioHelper.PlayAudio(AudioList.Sounds.ROCKET_DRONE_DROPITEM);
            ParticleHelper.PlayParticleSystem(m_PoofParticleId, player.Frame.transform.position, Vector3.up);

            yield return new WaitForSeconds(RocketRules.Instance.AssembleDelayBetweenPoofAndReplacingPart);

            // Actually replace part
            if (m_CurrentGiftPart.Position == RocketPartPosition.SPECIAL)
            {
                player.AddPartAtPosition(m_CurrentGiftPart.Position, m_CurrentGiftPart.Part);
            }
            else
            {
                player.ReplacePartAtPosition(m_CurrentGiftPart.Position, m_CurrentGiftPart.Part);
            }
        }

        private IEnumerator MovePartSignWithoutPhysics(Vector3 pos)
        {
            // Move sign to start position
            if (m_PartSignBody != null)
            {
                // The offset is measured on the sign body but applied to the whole container, so
                // all linked bodies keep their relative layout.
                var posOffset = pos - m_PartSignBody.position;

                var signContainer = m_PartSignBody.transform.parent;
                if (signContainer != null)
                {
                    var signRigidbodies = signContainer.GetComponentsInChildren<Rigidbody>();

                    foreach (var rb in signRigidbodies)
                    {
                        // Kinematic bodies ignore forces while teleported, so joints do not yank
                        // the rig during the jump.
                        rb.isKinematic = true;
                    }

                    signContainer.transform.position += posOffset;

                    // Waits one physics step so the new positions are registered before the bodies
                    // become dynamic again.
                    yield return new WaitForFixedUpdate();

                    // This is a super specific programming fix for the fact that Hinge joints don't teleport along with their game object: we teleport the connected anchor
                    var partSignHinge = m_PartSignBody.GetComponent<HingeJoint>();
                    if (partSignHinge != null)
                    {
                        partSignHinge.connectedAnchor = m_SignInitialPos.position + Vector3.up * m_PartSignRaisedHeight;
                    }

                    foreach (var rb in signRigidbodies)
                    {
                        rb.isKinematic = false;
                    }
                }
            }
        }
        #endregion

        #region Public Coroutines

        /// <summary>
        /// Coroutine that presents a gift part to a player, moves their avatar to the gifting position
        /// and hands the part over after a short wait.
        /// </summary>
        public IEnumerator PresentGiftPart(RocketPartGift giftPart, RocketPlayer player)
        {
            // Wait for Fox to stop talking
            while (m_FoxDrama.IsPlayingDrama)
            {
                yield return null;
            }

            var avatar = player.AvatarView;
            m_ActivePlayer = player;
            // Not awaited: the camera timing runs alongside the rest of this coroutine.
            StartCoroutine(AnimateZoomOnNewPart());

            var partKey = GetVehiclePartKey(giftPart);
            m_FoxDrama.PlayFoxDrama("Describe_" + partKey);

            // Move sign up and stay visible
            yield return StartCoroutine(MovePartSignWithoutPhysics(m_SignInitialPos.position + Vector3.up * m_PartSignRaisedHeight));

            // Zoom in on part and move items camera
            ((RocketPlayerManager)Rocket.PlayerManager).EnableAllPlayerWidgets(false);
            ((RocketCameraController)Rocket.CameraController).SwitchToItemCamera();
            SpawnGiftPart(giftPart, m_PartSignPartAttachPoint);
            // Starts the sign's descent from the raised height to its initial position with the
            // new part attached. Storing the routine makes MoveGiftPartToPlayer wait until the
            // sign arrives.
            m_PartSignRoutine = StartCoroutine(AnimateMovePartSign(m_SignInitialPos.position, () =>
            {
                // noop
            }));

            // Move avatar to pilot seat
            yield return StartCoroutine(MoveAvatar(player, m_GiftingPlayerPos, () =>
            {
                ParticleHelper.PlayParticleSystem(m_SmallPoofParticleId, avatar.transform.position, Vector3.up);
            }));
            avatar.transform.rotation = m_GiftingPlayerPos.rotation; // Rotate in gifting position
            avatar.transform.SetParent(m_GiftingPlayerPos);

            avatar.TriggerAnimation("Gifting");

            // A fixed two-second pause in the gifting pose before the part is handed over.
            yield return new WaitForSeconds(2);

            // m_CurrentGiftPart was set from giftPart by SpawnGiftPart above.
            player.GiveGiftPart(m_CurrentGiftPart.Part, m_CurrentGiftPart.Position);
        }

        public IEnumerator MoveGiftPartToPlayer(RocketPlayer player)
        {
            // Wait for part to be released from sign
            while (m_PartSignRoutine != null)
            {
                yield return null;
            }

            // Second part will animate this part sign down to the player point

            var targetPos = GetPointPosition(player.PlayerID);
            player.ReceivingPart();

            // The "PlayerPicked" line is skipped entirely if another drama is still playing; it is
            // not queued.
            if (!m_FoxDrama.IsPlayingDrama)
            {
                m_FoxDrama.PlayFoxDrama("PlayerPicked");
            }

            // Open Hook
            var openClawCoroutine = OpenClaw();
            StartCoroutine(openClawCoroutine);

            // Let part fall off
            var goalPos = m_CurrentItem.transform.position - RocketRules.Instance.AssebleFallingPartFallDistance * Vector3.up;
            var newPos = m_CurrentItem.transform.position;

            var speed = RocketRules.Instance.AssembleFallingPartStartSpeed;
            // MoveTowards returns exactly goalPos once the remaining distance is within one step,
            // so the equality check ends the loop. Speed is applied per rendered frame here, while
            // acceleration is scaled by fixedDeltaTime.
            while (newPos != goalPos)
            {
                newPos = Vector3.MoveTowards(newPos, goalPos, speed);

                speed = Mathf.Clamp(speed + RocketRules.Instance.AssembleFallingPartAcceleration * Time.fixedDeltaTime, 0, RocketRules.Instance.AssembleFallingPartMaxSpeed);

                m_CurrentItem.transform.position = newPos;

                yield return null;
            }

            Destroy(m_CurrentItem.gameObject);


            // Runs in parallel: the poof and part swap happen while the sign travels toward the
            // player.
            StartCoroutine(ReplacePlayerPart(player, m_CurrentGiftPart));

            // Animate part to player
            var raisedPos = targetPos;
            // The sign travels at raised height above the player's spawn point, not down to it.
            raisedPos.y = m_SignInitialPos.position.y + m_PartSignRaisedHeight;
            // The callback runs when the sign reaches the player: it springs the bathtub, seats
            // the avatar and resets the claw.
            m_PartSignRoutine = StartCoroutine(AnimateMovePartSign(raisedPos, () =>
            {
                if (m_BathtubSpringAnim)
                {
                    m_BathtubSpringAnim.SetTrigger("SpringUp");
                }
                AudioHelper.PlayAudio(AudioList.Sounds.GEN_MOTOR_SPRING);

                // Copies m_ActivePlayer when the callback runs, so the nested callback keeps its
                // player even if another gift changes the field.
                var playerToMove = m_ActivePlayer;
                // Move avatar to new part
                StartCoroutine(MoveAvatar(playerToMove, playerToMove.Frame.PilotSeatPos, () =>
                {
                    playerToMove.Frame.AttachAvatar(playerToMove.AvatarView);
                    playerToMove.AvatarView.TriggerAnimation("Seated");
                }));

                // The claw may still be opening if the sign arrives first, so the animation is
                // stopped before the value is reset to 0.
                StopCoroutine(openClawCoroutine); // Stop opening the claw

                // GO BACK TO IDLE ANIM
                m_SignAnimator.SetFloat("Open", 0);
            }));

            yield return null;
        }

        /// <summary>
        /// Drives the "Open" parameter from 0 to at least 1. With an AssembleHookOpeningSpeed of 2,
        /// this takes about half a second.
        /// </summary>
        private IEnumerator OpenClaw()
        {
            float animProgress = 0;
            m_SignAnimator.SetFloat("Open", animProgress);
            while (animProgress < 1)
            {
                animProgress += Time.deltaTime * RocketRules.Instance.AssembleHookOpeningSpeed;
                m_SignAnimator.SetFloat("Open", animProgress);

                yield return null;
            }
        }
        #endregion

        #region Utilities

        // This is a hacky solution to deal with the fact that when multiple players pick a part at one time, we don't yet have a queue system
        private IEnumerator AnimateZoomOnNewPart(System.Action onZoomedAction = null)
        {
            // Timeline: the item camera is shown at once, the callback fires at 0.5 s, the
            // fallback zoom check happens at 3 s, and widgets return at 3.5 s.
            m_HasMovedToPlayer = false;

            ((RocketPlayerManager)Rocket.PlayerManager).EnableAllPlayerWidgets(false);
            ((RocketCameraController)Rocket.CameraController).SwitchToItemCamera();

            // Zoom after some time
            yield return new WaitForSeconds(0.5f);

            if (onZoomedAction != null)
            {
                onZoomedAction.Invoke();
            }

            yield return new WaitForSeconds(2.5f);

            // Check if part has been collected
            if (!m_HasMovedToPlayer)
            {
                // Do zoom if not
                ((RocketCameraController)Rocket.CameraController).SwitchToAssembleModule(0.5f);
            }

            yield return new WaitForSeconds(0.5f);

            // Enable all player widgets again
            ((RocketPlayerManager)Rocket.PlayerManager).EnableAllPlayerWidgets(true);
        }

        #endregion
    }
}
