/*
 * Drives the Hot level's camera by switching the modular camera between serialized modules
 * (assembly, start line, race, tutorial, results, fox), with each LoadModule call blending over a
 * given duration. Awake records the start-line and race modules' world transforms so later
 * switches can restore them, and it subscribes to the focus, finish, focus-trigger and track
 * events. During the race, the relative-tracking race module follows the player avatars.
 * UpdateTrackedPlayers fades each avatar's weight by how far it trails the closest tracked one.
 * Finish and breakaway events drop an avatar after a delay. Focus events build a new fixed module
 * aimed at a single player.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalvoNor;
using LansaRex;
using LansaRex.CameraSystem;
using Frantics.Core;
using Frantics.PlayerComponents;

namespace Frantics.Hot
{
    public class HotCameraController : BaseGameCameraController, IHotSceneContextInjector
    {
        [SerializeField]
        private BaseCameraModule m_AssembleModule;

        [SerializeField]
        private BaseCameraModule m_PrepareRaceModule;

        [SerializeField]
        private BaseCameraModule m_StartLineModule;

        [SerializeField]
        private BaseCameraModule m_RaceResultCamera;

        [SerializeField]
        private BaseCameraModule m_TutorialDriveModule;

        [SerializeField]
        private BaseCameraModule m_FoxAssembleModule;

        [SerializeField]
        private RelativeTrackingCameraModule m_RaceModule;

        /// <summary>
        /// World position and rotation of the start-line module, captured in Awake.
        /// SwitchToStartLineCamera resets the module to them before each use, which undoes any
        /// earlier move.
        /// </summary>
        private TransformValues m_StartLineDefaultValues;

        /// <summary>
        /// Race module's world transform from Awake. Only its rotation is reused, because
        /// SwitchToRacingCamera places the module at the given start position.
        /// </summary>
        private TransformValues m_RaceDefaultValues;

        /// <summary>
        /// Subtracted from the look-at target's position when a POI module is aimed, so the default
        /// (0,1,0) aims one meter below the target's pivot.
        /// </summary>
        [SerializeField]
        private Vector3 m_POILookatOffset = new Vector3(0, 1 /* meter */, 0);
        private List<BaseCameraModule> m_PlayerLookatModules = new List<BaseCameraModule>();

        [SerializeField]
        private Vector3 m_RaceResultsFinalOffset = new Vector3(18f, 10f, -5.5f);

        public HotSceneContext HotSceneContext { get; set; }

        private bool b_BreakawayFocus;

        private Vector3 m_AssembleStartPos = Vector3.zero;
        private Quaternion m_AssembleStartRot = Quaternion.identity;

        #region Unity

        /// <summary>
        /// The default transforms are read here, before any switch or handler can move the
        /// start-line or race modules.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            this.Inject(this.gameObject);

            KNEvents.Instance.AddListener<Hot_FocusOnPlayer>(OnFocusOnPlayer);
            KNEvents.Instance.AddListener<Hot_FocusOnAllPlayers>(OnFocusOnAll);
            KNEvents.Instance.AddListener<Hot_PlayerFinished>(OnPlayerFinished);
            KNEvents.Instance.AddListener<HotPlayerFocusTrigger.PlayerEnterFocusTrigger>(OnPlayerEnterFocusTrigger);
            this.m_StartLineDefaultValues = this.m_StartLineModule.transform.WorldTransformValues();
            this.m_RaceDefaultValues = this.m_RaceModule.transform.WorldTransformValues();
            KNEvents.Instance.AddListener<CameraEvents.TrackGameObject>(OnTrack);
            KNEvents.Instance.AddListener<CameraEvents.UntrackGameObject>(OnUntrack);
        }
        /// <summary>
        /// Any object announced by a TrackGameObject event joins the race module's tracked set at
        /// weight 1, the same weight players get when the race camera starts.
        /// </summary>
        private void OnTrack(CameraEvents.TrackGameObject e)
        {
            this.m_RaceModule.AddTrackedObject(e.ObjectToTrack, 1.0f);
        }

        private void OnUntrack(CameraEvents.UntrackGameObject e)
        {
            this.m_RaceModule.RemoveTrackedObject(e.ObjectToTrack);
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                this.LoadModule(m_AssembleModule, 0.0f);
            }
            if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                this.LoadModule(m_StartLineModule, 0.0f);
            }
        }

        /// <summary>
        /// The player's transform is passed both as aim target and as position anchor, so the
        /// camera sits at the player's position plus m_POIOffset and looks back at them. The blend
        /// eases in and out over the rules' assembly duration.
        /// </summary>
        private void OnFocusOnPlayer(Hot_FocusOnPlayer e)
        {
            var pm = CreatePOIModule(e.Player.gameObject.transform, e.Player.gameObject.transform);
            this.LoadModule(pm, HotRules.Instance.AssemblyCameraInterpolationDuration, AnimationCurve.EaseInOut(0, 0, 1.0f, 1.0f));
        }

        private void OnFocusOnAll(Hot_FocusOnAllPlayers e)
        {
            RestorePositionModule();
        }

        /// <summary>
        /// A breakaway trigger removes the player from race tracking only after the rules'
        /// breakaway delay, and only if the race camera is still current or pending at that time.
        /// </summary>
        private void OnPlayerEnterFocusTrigger(HotPlayerFocusTrigger.PlayerEnterFocusTrigger e)
        {
            this.StartCoroutine(this.DelayedRemovePlayerTracking(e.player, HotRules.Instance.RaceCameraDelayRemoveTrackingForBreakaway));
        }

        public void RemoveTrackedPlayer(HotPlayer player)
        {
            this.m_RaceModule.RemoveTrackedObject(player.AvatarView.gameObject);
        }

        private void RestoreRaceCamera()
        {
            this.LoadModule(m_RaceModule, 1.0f);
        }

        /// <summary>
        /// The finished player is looked up by GUID and must be a HotPlayer for the cast to
        /// succeed. Tracking is dropped after the rules' finish delay.
        /// </summary>
        private void OnPlayerFinished(Hot_PlayerFinished e)
        {
            Shake(0.3f, 0.5f);
            var p = (HotPlayer)this.HotSceneContext.PlayerManager.GetPlayerFromGuid(e.PlayerGuid);
            this.StartCoroutine(this.DelayedRemovePlayerTracking(p, HotRules.Instance.RaceCameraDelayRemoveTracking));
        }

        /// <summary>
        /// NextOrCurrentModule is checked after the wait. If the camera has moved away from the
        /// race module during the delay, the avatar is left in the tracked set.
        /// </summary>
        private IEnumerator DelayedRemovePlayerTracking(HotPlayer player, float delay)
        {
            yield return new WaitForSeconds(delay);
            if (this.NextOrCurrentModule == m_RaceModule)
            {
                this.m_RaceModule.RemoveTrackedObject(player.AvatarView.gameObject);
            }
        }

        private void RestorePositionModule()
        {
            this.LoadModule(m_AssembleModule, HotRules.Instance.AssemblyCameraInterpolationDuration, AnimationCurve.EaseInOut(0, 0, 1.0f, 1.0f));
        }

        /// <summary>
        /// Builds a new GameObject with a FixedCameraModule and places it at playerPosition plus
        /// m_POIOffset. It copies the live camera's field of view so the blend does not change
        /// zoom, then rotates the module to face lookAt minus m_POILookatOffset.
        /// </summary>
        private FixedCameraModule CreatePOIModule(Transform lookAt, Transform playerPosition)
        {
            GameObject moduleGO = new GameObject();
            moduleGO.name = "POIFixedModule" + lookAt.gameObject.name;
            FixedCameraModule poiModule = moduleGO.AddComponent<FixedCameraModule>();

            var offset = playerPosition.position + m_POIOffset;
            poiModule.transform.position = offset;
            poiModule.GetComponent<Camera>().fieldOfView = this.ModularCamera.GetComponent<Camera>().fieldOfView;
            poiModule.transform.rotation = Quaternion.LookRotation((lookAt.position - m_POILookatOffset - offset).normalized);

            return poiModule;
        }

        /// <summary>
        /// Finds the tracked player nearest to finishPos: ordering descending by negated distance
        /// is the same as an ascending sort by distance. closestDistance holds that distance
        /// negated, and stays 0 when no listed player is tracked.
        /// </summary>
        public void UpdateTrackedPlayers(List<ServerPlayer> players, Vector3 finishPos)
        {
            float closestDistance = 0.0f;
            var closestPlayer = players.Where(p => p.AvatarView != null && this.m_RaceModule.IsTrackingObject(p.AvatarView.gameObject)).OrderByDescending(p => -Vector3.Distance(finishPos, p.AvatarView.transform.position)).FirstOrDefault();
            if (closestPlayer)
            {
                closestDistance = -Vector3.Distance(finishPos, closestPlayer.AvatarView.transform.position);
            }
            // Weight = 1 - clamp01((d - nearest - RaceCameraMaxDistanceForFullWeight) /
            // RaceCameraRemovePlayerDistance), where d is this player's distance to finishPos.
            // Example: nearest 10 m, d 30 m, max 5, remove 20 gives (30-10-5)/20 = 0.75, so the
            // weight is 0.25. Players within max of the leader keep weight 1, and those at least
            // max plus remove behind reach 0. Players without an avatar are skipped, and every
            // entry is cast to HotPlayer.
            for (int i = 0; i < players.Count; ++i)
            {
                HotPlayer p = (HotPlayer)players[i];
                if (p.AvatarView == null)
                {
                    continue;
                }
                // calculate weight
                float newWeight = 1.0f - Mathf.Clamp01((closestDistance - HotRules.Instance.RaceCameraMaxDistanceForFullWeight + Vector3.Distance(finishPos, p.AvatarView.transform.position)) / HotRules.Instance.RaceCameraRemovePlayerDistance);
                this.m_RaceModule.UpdateTrackedObjectWeight(p.AvatarView.gameObject, newWeight);
            }
        }

        /// <summary>
        /// Discards the previous set before building one tracking module per given player, so
        /// repeated calls do not pile up entries in the list.
        /// </summary>
        public void CreatePlayerLookAtModules(List<ServerPlayer> players)
        {
            for (int i = 0; i < this.m_PlayerLookatModules.Count; ++i)
            {
                GameObject.Destroy(this.m_PlayerLookatModules[i]);
            }
            m_PlayerLookatModules.Clear();

            foreach (var p in players)
            {
                this.CreateLookAtModuleForPlayer(p);
            }
        }

        /// <summary>
        /// The new module starts at the race module's current position, tracks only this player's
        /// avatar and takes the race module's current settings. Unlike UpdateTrackedPlayers, this
        /// needs player.AvatarView to be set.
        /// </summary>
        private void CreateLookAtModuleForPlayer(ServerPlayer player)
        {
            // create a module with the same settings as the race module
            GameObject moduleGO = new GameObject();
            moduleGO.name = "Player" + player.PlayerID + "LookAtModule";
            RelativeTrackingCameraModule mod = moduleGO.AddComponent<RelativeTrackingCameraModule>();
            var pos = this.m_RaceModule.transform.position;
            mod.transform.position = pos;
            mod.Initialise(pos, Quaternion.identity, new List<GameObject>() { player.AvatarView.gameObject });
            RelativeTrackingCameraModuleSettings settings = (RelativeTrackingCameraModuleSettings)this.m_RaceModule.GetCurrentSettings();
            mod.LoadSettings(settings);
            this.m_PlayerLookatModules.Add(mod);
        }

        #endregion

        #region Overrides

        public Vector3 GetTutorialCameraPosition()
        {
            return m_TutorialDriveModule.GetPosition();
        }

        public void SwitchToTutorialCamera()
        {
            this.LoadModule(m_TutorialDriveModule, 0.0f);
        }

        /// <summary>
        /// Does nothing unless the tutorial module has an Animator. When it does, this fires the
        /// TutorialCam trigger and points the camera-effects focus at the module's first child,
        /// which must exist.
        /// </summary>
        public void PlayAnimationOnTutorialCamera()
        {
            var anim = this.m_TutorialDriveModule.GetComponent<Animator>();
            if (anim != null)
            {
                anim.SetTrigger("TutorialCam");
                this.HotSceneContext.CameraEffectsController.FocusOnTarget(this.m_TutorialDriveModule.transform.GetChild(0), -1);
            }
        }

        public void EnableIdleMovement(bool enable)
        {
            this.m_StartAdditiveModule.enabled = enable;
        }

        public void SwitchToStartLineCamera(Vector3 startPos, float duration = 0.0f)
        {
            this.m_StartLineModule.SetPosAndRot(this.m_StartLineDefaultValues.Position, this.m_StartLineDefaultValues.Rotation);
            this.LoadModule(m_StartLineModule, duration);
            this.b_BreakawayFocus = false;
        }

        /// <summary>
        /// Animator state names count from one, so round 0 plays Track1. Update with float.Epsilon
        /// makes the animator enter that state now, so the clip info read next describes the new
        /// clip. The return value is that clip's length in seconds, or 0 when no clip is found.
        /// </summary>
        public float PlayStartLineCameraAnimation(int roundNumber)
        {
            D.GameLog($"PlayStartLineCameraAnimation - roundNumber: {roundNumber}");
            var anim = this.m_StartLineModule.GetComponent<Animator>();
            anim.Play($"Track{roundNumber + 1}");
            anim.Update(float.Epsilon);
            var currentClipInfo = anim.GetCurrentAnimatorClipInfo(0).FirstOrDefault();
            return currentClipInfo.clip != null ? currentClipInfo.clip.length : 0;
        }

        /// <summary>
        /// Clears any camera-effects focus, places the race module at startPos with its Awake
        /// rotation, and adds every player's avatar at weight 1 before loading it. This way
        /// tracking is already filled when the blend starts.
        /// </summary>
        public void SwitchToRacingCamera(Vector3 startPos, float duration = 0.0f)
        {
            this.HotSceneContext.CameraEffectsController.FocusOnTarget(null, -1);
            this.m_RaceModule.SetPosAndRot(startPos, this.m_RaceDefaultValues.Rotation);
            this.HotSceneContext.PlayerManager.Players.ForEach(p => this.m_RaceModule.AddTrackedObject(p.AvatarView.gameObject, 1.0f));
            this.LoadModule(m_RaceModule, duration);
            this.b_BreakawayFocus = false;
        }

        public void SwitchToPrepareRaceCamera(float duration = 0.0f)
        {
            this.LoadModule(m_PrepareRaceModule, 0.0f);
        }

        /// <summary>
        /// The results camera is placed at pos plus m_RaceResultsFinalOffset; for example, a finish
        /// at the origin puts it at (18, 10, -5.5). It then blends over the rules' results
        /// duration.
        /// </summary>
        public void SwitchToRaceFinishCamera(Vector3 pos)
        {
            this.m_RaceResultCamera.transform.position = pos + this.m_RaceResultsFinalOffset;
            this.LoadModule(m_RaceResultCamera, HotRules.Instance.RaceResultsCameraTransitionDuration);
        }

        public void SwitchToAssembleCamera(float duration = 0.0f)
        {
            this.LoadModule(m_AssembleModule, duration);
        }

        public void SwitchToFoxCamera(float duration = 0.0f)
        {
            this.LoadModule(m_FoxAssembleModule, duration);
        }

        #endregion
    }
}
