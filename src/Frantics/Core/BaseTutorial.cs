/*
 * Drives a server-side tutorial flow. When the scene config marks the level as a tutorial, it
 * listens for game start, phone tutorial loop and gyro calibration events. It also offers
 * coroutines that subclasses chain to show how-to-win, sabotage, control and specific tutorial
 * animations and hints. The display paths built on DisplayTutorialAnimation and the one-argument
 * DisplayTutorialAnimationAndWait set m_IsPlayingAnyAnimation as a one-at-a-time lock that later
 * requests wait on, and HideAnyTutorialAnimation clears it. Around each animation the code hides
 * the score and avatar panels, blurs the camera and slows time through TimeManager, then undoes
 * these steps later in the same coroutine. Client-side effects are applied by writing fields on
 * each player's BaseClientState.
 */
namespace Frantics.Core
{
    using UnityEngine;
    using GalvoNor;
    using System.Collections;
    using Frantics.PlayerComponents;
    using Frantics.UI;
    using Frantics.UIClient;
    using Frantics.UIServer;
    using Frantics.Common;
    using Frantics.PELLERIXGameAnalytics;

    /// <summary>
    /// Subclasses override StartGame, StartTutorial and SpecificActionAfterCalibration and run the
    /// protected coroutines. SceneContext is filled by Inject in Awake before anything else reads
    /// it.
    /// </summary>
    public class BaseTutorial : FiniteStateMachine, ISceneContextInjector
    {
        public ServerSceneContext SceneContext { get; set; }
        protected UIServerSettings m_Settings;

        protected override void Awake()
        {
            base.Awake();
            this.Inject(gameObject);

            // In a non-tutorial level the component disables itself before subscribing, so none of
            // the handlers below run there.
            if (!SceneContext.Config.IsTutorial)
            {
                this.enabled = false;
                return;
            }

            m_Settings = SceneContext.ServerUI.Setting;

            // StartGameEvent is filtered by LevelId in its handler. The phone loop event unblocks
            // PhoneTutorialAnimation, and calibration ends the blur and slow-mo.
            KNEvents.Instance.AddListener<SceneLoader.StartGameEvent>(OnStartLevelInternal);
            KNEvents.Instance.AddListener<TutorialPhoneStartLoopEvent>(OnPhoneTutorialStartLoop);
            KNEvents.Instance.AddListener<AllPlayersGyroCalibratedEvent>(OnPlayersCalibrated);
        }

        #region START STUFF
        private void OnStartLevelInternal(SceneLoader.StartGameEvent e)
        {
            if (e.LevelId != SceneContext.LevelId)
            {
                return;
            }

            StartGame();
        }

        /// <summary>
        /// Single-animation lock: it is set when an animation goes on screen and cleared by
        /// HideAnyTutorialAnimation or when a waited animation ends. Display coroutines wait while
        /// it is true.
        /// </summary>
        private bool m_IsPlayingAnyAnimation = false;
        public bool IsPlayingAnyAnimation { get { return m_IsPlayingAnyAnimation; } }

        private bool m_CanResumeMovementTutorial = false;
        private bool m_CanResumeControlTutorial = false;

        private bool m_CanResumeSpecificTutorial = false;
        #endregion

        #region COUNTDOWN
        private CountdownUI m_Countdown;

        /// <summary>
        /// The countdown UI
        /// </summary>
        protected CountdownUI Coutdown
        {
            // The countdown is looked up from ServerUI on first use and then cached in
            // m_Countdown.
            get
            {
                if (m_Countdown == null)
                {
                    m_Countdown = SceneContext.ServerUI.GetCountdown();
                }

                return m_Countdown;
            }
        }
        #endregion

        #region EVENTS
        /// <summary>
        /// Sets the flag that PhoneTutorialAnimation waits on after showing its animation, so
        /// playback continues only once this event arrives.
        /// </summary>
        private void OnPhoneTutorialStartLoop(TutorialPhoneStartLoopEvent e)
        {
            m_CanResumeControlTutorial = true;
        }

        private void OnPlayersCalibrated(AllPlayersGyroCalibratedEvent e)
        {
            // Unsubscribes on the first call, so the blur reset, slow-mo stop and subclass hook
            // run once per component.
            KNEvents.Instance.RemoveListener<AllPlayersGyroCalibratedEvent>(OnPlayersCalibrated);
            SetBlur(false);
            StopSlowMo();

            SpecificActionAfterCalibration();
        }

        protected virtual void SpecificActionAfterCalibration()
        {
        }
        #endregion

        #region VIRTUAL
        /// <summary>
        /// Where it puts the characters at the start of the level
        /// </summary>
        public virtual void StartGame() { }

        /// <summary>
        /// Calles when the tutorial is to be started
        /// </summary>
        public virtual void StartTutorial() { }
        #endregion

        #region HOW TO WIN
        private bool m_ShownHowToWinTutorial = false;
        public bool ShownHowToWinTutorial { get { return m_ShownHowToWinTutorial; } }

        /// <summary>
        /// Plays the how to win animation
        /// </summary>
        /// <returns></returns>
        public IEnumerator PlayHowToWinTutorialAnimation()
        {
            // Marked as shown at the start, so ShownHowToWinTutorial is already true while the
            // animation plays, and also when the prefab is missing.
            m_ShownHowToWinTutorial = true;

            // Clients are switched to LOOK_AT_TV even when no animation follows.
            SetClientUIStates(UIClientStates.LOOK_AT_TV);

            if (m_Settings.HowToWinTutorial.AnimationItemPrefab != null)
            {
                // Duration is left at -1, so this waits for the UI to finish the animation rather
                // than for a fixed time, with the 0.005 slow-mo factor applied throughout.
                yield return DisplayTutorialAnimationAndWait(m_Settings.HowToWinTutorial, true, 0.005f);
            }

            // WaitForSeconds counts scaled game time, unlike the realtime waits used elsewhere in
            // this class.
            yield return new WaitForSeconds(0.5f);
        }
        #endregion

        #region SABOTAGE TUTORIAL

        private bool m_ShownSabotageTutorial = false;
        private bool m_IsShowningSabotageTutorial = false;

        public bool ShownSabotageTutorial { get { return m_ShownSabotageTutorial; } }
        public bool IsShowingSabotageTutorial { get { return m_IsShowningSabotageTutorial; } }

        public virtual bool CanPlaySabotageTutorial { get { return true; } }

        /// <summary>
        /// Plays the initial sabotage control animation
        /// </summary>
        /// <returns></returns>
        public IEnumerator PlaySabotageAnimation()
        {
            // Waits for any other tutorial animation to finish before deciding whether to play.
            if (m_IsPlayingAnyAnimation)
            {
                yield return new WaitWhile(() => m_IsPlayingAnyAnimation);
            }

            // Checked after the wait, so a caller that was queued behind the lock also returns
            // once an earlier sabotage tutorial has started or finished.
            if (m_ShownSabotageTutorial || m_IsShowningSabotageTutorial || !CanPlaySabotageTutorial)
            {
                yield break;
            }

            // Set before the delay so that overlapping calls hit the check above and return.
            // StopSabotageTutorial clears it during the delay to cancel playback.
            m_IsShowningSabotageTutorial = true;
            yield return new WaitForSeconds(FranticsSettings.FlowConfig.SabotageTutorialDelay);

            // Plays only if the game is still in ROUND after the delay and nothing has cancelled
            // it; otherwise the else branch resets the flags.
            if (SceneContext.GameState.CurrentState == GameStateBase.EGenericGameStates.ROUND && m_IsShowningSabotageTutorial)
            {
                SetSwipeEnable(false);
                // If the tutorial was already played in this pack, the factor is 1, so
                // PhoneTutorialAnimation stops slow-mo, and the last argument skips the blur, the
                // wait for the phone event and the countdown. Otherwise factor 0.005 runs the full
                // version.
                yield return PhoneTutorialAnimation(m_Settings.SabotageTutorial, FranticsSettings.FlowConfig.SabotageTutorialDuration, FlowManager.Instance.HasPlayedSabotageTutorialInCurrentPack ? 1f : 0.005f, () =>
                {
                    // This callback runs after the full-screen part and before the hold. It
                    // re-enables sabotages on every client, restores swipe, records the tutorial
                    // as shown for this pack and brings back the score table.
                    SceneContext.GenericServersideClientStateManager.UpdateAllClients<BaseClientState>(s => s.SabotagesDisabled = false);
                    SetSwipeEnable(true);

                    m_ShownSabotageTutorial = true;
                    m_IsShowningSabotageTutorial = false;

                    SceneContext.ServerUI.ScoreTableVisible = true;

                    SceneContext.PlayerManager.ForEach((ServerPlayer p) =>
                    {
                        p.BaseClientState.SabotagesDisabled = false;

                        // The game state can have changed since the ROUND check above; dead
                        // players in ROUND_RESULT are moved to the sabotage timer screen.
                        if (!p.IsAlive && SceneContext.GameState.CurrentState.GetStateRawValue() == (int)GameStateBase.EGenericGameStates.ROUND_RESULT)
                        {
                            p.BaseClientState.UIState = UIClientStates.SABOTAGE_TIMER;
                        }
                    });

                    //Flag player so it doesn't plays this tutorial again on the next pack
                    FlowManager.Instance.HasPlayedSabotageTutorialInCurrentPack = true;
                }, true, true, FlowManager.Instance.HasPlayedSabotageTutorialInCurrentPack);
            }
            else
            {
                m_IsPlayingAnyAnimation = false;
                m_IsShowningSabotageTutorial = false;
            }

        }

        /// <summary>
        /// This only has an effect while PlaySabotageAnimation is in its delay. Once
        /// PhoneTutorialAnimation has started, the animation runs to the end and the callback
        /// clears the flag anyway.
        /// </summary>
        public void StopSabotageTutorial()
        {
            m_IsShowningSabotageTutorial = false;
        }

        #endregion

        #region ANIMATION PLAYBACK
        /// <summary>
        /// Plays the control animation built for slow speed since the user is not playing
        /// </summary>
        /// <returns></returns>
        protected IEnumerator PlayControlAnimation(string identifier, float duration = -1f)
        {
            // The identifier is kept in m_ControlIdentifier for subclasses and used to fetch the
            // animation from settings. A positive duration shows it for that many real seconds;
            // otherwise the code waits for the UI to finish.
            m_ControlIdentifier = identifier;

            TutorialAnimationSetup anim = m_Settings.GetControlTutorialAnimation(m_ControlIdentifier);

            yield return DisplayTutorialAnimationAndWait(anim, true, 0.1f, duration);
        }

        /// <summary>
        /// Plays the control animation built for slow speed since the user is not playing
        /// It will have higher priority than the initial animation
        /// </summary>
        /// <returns></returns>
        protected IEnumerator PlaySecundaryControlAnimation(string identifier, float durationHold, System.Action action = null, bool stopSloMo = true, bool changeActionButton = true)
        {
            // Unlike PlayControlAnimation, this goes through PhoneTutorialAnimation, so it blocks
            // until the phone loop event, disables action buttons by default and can run an action
            // afterwards.
            m_ControlIdentifier = identifier;
            TutorialAnimationSetup anim = m_Settings.GetControlTutorialAnimation(m_ControlIdentifier);

            yield return PhoneTutorialAnimation(anim, durationHold, 0.1f, action, stopSloMo, changeActionButton);
        }

        /// <summary>
        /// Sequence: optionally lock the action buttons, blur, set slow-mo, show the animation,
        /// wait for the phone loop event and run the optional countdown. Then it undoes those
        /// steps, runs the action, holds for durationHold scaled seconds and hides the animation.
        /// With skipFullScreenPart true there is no blur, no wait and no countdown.
        /// </summary>
        protected IEnumerator PhoneTutorialAnimation(TutorialAnimationSetup anim, float durationHold, float slowMoFactor, System.Action action = null, bool stopSloMo = true, bool changeActionButton = true, bool skipFullScreenPart = false)
        {
            if (changeActionButton)
            {
                SetActionButtonEnable(false);
            }

            SetBlur(!skipFullScreenPart);
            anim.SkipPastFullScreen = skipFullScreenPart;

            // The actual tutorial (animation) has a slow speed, so the device can react and send inputs for the specific animation
            if (slowMoFactor >= 0 && slowMoFactor < 1f)
            {
                StartSlowMo(slowMoFactor);
            }
            else
            {
                StopSlowMo();
            }

            // Cleared before display so that an event received earlier cannot satisfy the wait
            // below.
            m_CanResumeControlTutorial = false;
            DisplayTutorialAnimation(anim);

            if (!skipFullScreenPart)
            {
                // Wait for the client to receive Slow Motion so the animation can resume
                yield return new WaitUntil(() => m_CanResumeControlTutorial);
            }

            // Cleared again so that a later call starts from false.
            m_CanResumeControlTutorial = false;

            // The countdown lasts 3 real seconds and is also given the slow-mo factor.
            if (anim.HasCountdown && !skipFullScreenPart)
            {
                //coutdown with defeault values
                yield return Coutdown.ShowCountdownWithRealtimeSeconds(3f, slowMoFactor);
            }

            if (changeActionButton)
            {
                SetActionButtonEnable(true);
            }

            if (stopSloMo)
            {
                StopSlowMo();
            }

            SetBlur(false);
            // The panels were hidden by DisplayTutorialAnimation; they come back here even though
            // the animation stays on screen during the hold.
            RestorePanelState();

            if (action != null)
            {
                action();
            }

            // The action has already run, so its effects are live while the tutorial is still
            // visible during this hold.
            yield return new WaitForSeconds(durationHold);

            // ForceHideTutorial leaves panel state alone, and the panels were already restored
            // above, so the lock flag is cleared by hand.
            if (m_IsPlayingAnyAnimation)
            {
                ForceHideTutorial();
                m_IsPlayingAnyAnimation = false;
            }
        }

        protected string m_ControlIdentifier = string.Empty;

        /// <summary>
        /// Plays the not so important animation animation
        /// </summary>
        /// <returns></returns>
        protected IEnumerator PlaySpecificAnimation(string Identifier, float duration = -1f)
        {
            // The near-zero slow-mo factor nearly freezes play while the animation shows. This
            // overload wraps the wait in StartCoroutine and always blurs.
            m_SpecificIdentifier = Identifier;
            TutorialAnimationSetup anim = m_Settings.GetSpecificTutorialAnimation(m_SpecificIdentifier);

            yield return StartCoroutine(DisplayTutorialAnimationAndWait(anim, true, 0.0000001f, duration));
        }

        /// <summary>
        /// Uses the same lookup and factor as the overload above, with blur and hold time chosen by
        /// the caller.
        /// </summary>
        protected IEnumerator PlaySpecificAnimation(string Identifier, float duration = -1f, bool blur = true, float durationHold = -1f)
        {
            m_SpecificIdentifier = Identifier;
            TutorialAnimationSetup anim = m_Settings.GetSpecificTutorialAnimation(m_SpecificIdentifier);

            yield return DisplayTutorialAnimationAndWait(anim, blur, 0.0000001f, duration, durationHold);
        }

        protected string m_SpecificIdentifier = string.Empty;

        /// <summary>
        /// Handles common logic between when an animation needs to be displayed and blur should be set
        /// and the fact that we need to wait until the animiation ends to run some other code before proceeding
        /// </summary>
        /// <param name="anim"></param>
        /// <returns></returns>
        private IEnumerator DisplayTutorialAnimationAndWait(TutorialAnimationSetup tutorial, bool showBlur = false, float slowMoFactor = 1f, float duration = -1f, float holdDuration = -1)
        {
            // Waits for the lock but does not take it; the display method called below sets it.
            if (m_IsPlayingAnyAnimation)
            {
                yield return new WaitWhile(() => m_IsPlayingAnyAnimation);
            }

            // Sabotage UI stays hidden for the whole sequence, including the countdown and the
            // hold, until the last line.
            SetSabotagesVisible(false);

            if (showBlur)
            {
                SetBlur(true);
            }

            // A factor of exactly 1 leaves time untouched here and also skips the StopSlowMo call
            // below.
            if (slowMoFactor != 1f)
            {
                StartSlowMo(slowMoFactor);
            }
            // A positive duration shows the animation for that many real seconds. Otherwise the
            // one-argument overload waits for the UI to finish and releases the lock and panels
            // itself.
            if (duration > 0)
            {
                DisplayTutorialAnimation(tutorial);
                yield return new WaitForPlatypusRealtime(duration);
            }
            else
            {
                yield return DisplayTutorialAnimationAndWait(tutorial);
            }

            // Without a hold, the animation is hidden before the countdown; after the waiting
            // overload the lock is already false, so this call does nothing. With a positive
            // duration and holdDuration 2, the animation stays on screen through the countdown and
            // for 2 real seconds after the blur is removed.
            if (holdDuration <= 0) HideAnyTutorialAnimation();
            if (tutorial.HasCountdown)
            {
                yield return Coutdown.ShowCountdownWithRealtimeSeconds(3f, slowMoFactor);
            }

            if (slowMoFactor != 1f)
            {
                StopSlowMo();
            }

            if (showBlur)
            {
                SetBlur(false);
            }

            if (holdDuration > 0)
            {
                yield return new WaitForPlatypusRealtime(holdDuration);
                HideAnyTutorialAnimation();
            }

            SetSabotagesVisible(true);
        }

        /// <summary>
        /// Displays the tutorial animation of a Control Type or a Specific Type
        /// </summary>
        /// <param name="tutorial"></param>
        private void DisplayTutorialAnimation(TutorialAnimationSetup tutorial)
        {
            // Hiding any current animation first restores the panels to their real state, so the
            // save below does not record them as already hidden.
            HideAnyTutorialAnimation();
            SavePanelStateAndHide();
            m_IsPlayingAnyAnimation = true;
            SceneContext.ServerUI.DisplayTutorialAnimation(tutorial);

            // Each display passes the tutorial's identifier to WWSGAHelper.SendTutorial.
            WWSGAHelper.SendTutorial(tutorial.Identifier);
        }

        /// <summary>
        /// Hides current tutorial animation (if any on screen)
        /// </summary>
        protected void ForceHideTutorial(bool destroyInmediatly = false)
        {
            // Hides the animation unconditionally and leaves the lock and panel state alone,
            // unlike HideAnyTutorialAnimation.
            SceneContext.ServerUI.HideAnyTutorialAnimation(destroyInmediatly);
        }

        /// <summary>
        /// Hides current tutorial animation (if any on screen)
        /// </summary>
        protected void HideAnyTutorialAnimation(bool destroyInmediatly = false)
        {
            // Does nothing when no animation holds the lock, so calling it twice hides the
            // animation and restores the panels only once.
            if (m_IsPlayingAnyAnimation)
            {
                SceneContext.ServerUI.HideAnyTutorialAnimation(destroyInmediatly);
                RestorePanelState();
                m_IsPlayingAnyAnimation = false;
            }

        }

        /// <summary>
        /// Blocking variant: it takes the lock and hides the panels, yields until ServerUI's own
        /// DisplayTutorialAnimationAndWait completes, then restores the panels and releases the
        /// lock.
        /// </summary>
        private IEnumerator DisplayTutorialAnimationAndWait(TutorialAnimationSetup tutorial)
        {
            if (m_IsPlayingAnyAnimation)
            {
                yield return new WaitWhile(() => m_IsPlayingAnyAnimation);
            }

            HideAnyTutorialAnimation();
            SavePanelStateAndHide();
            m_IsPlayingAnyAnimation = true;
            yield return SceneContext.ServerUI.DisplayTutorialAnimationAndWait(tutorial);
            RestorePanelState();
            m_IsPlayingAnyAnimation = false;
        }
        #endregion

        #region UTILS

        /// <summary>
        /// Sets the blur on the guiCamera
        /// </summary>
        /// <param name="enabled"></param>
        private void SetBlur(bool enabled)
        {
            SceneContext.CameraEffectsController.BlurEnabled = enabled;
        }

        private void PlayAudio(AudioList.Sounds s)
        {
            AudioHelper.PlayAudio(s);
        }

        /// <summary>
        /// StopSlowMo runs before every StartSlowMo, and a duration of -1 is passed unchanged to
        /// TimeManager.
        /// </summary>
        protected void StartSlowMo(float scaleFactor, float duration = -1f)
        {
            TimeManager.Instance.StopSlowMo();
            TimeManager.Instance.StartSlowMo(scaleFactor, duration);
        }

        protected void StopSlowMo()
        {
            TimeManager.Instance.StopSlowMo();
        }

        private void SetSabotagesVisible(bool show)
        {
            SceneContext.ServerUI.SetSabotagesVisible(show);
        }
        #endregion

        #region SHOW HINT
        /// <summary>
        /// Nearly freezes play and blurs, shows the hint through ShowHintEvent for hintDuration
        /// real seconds, then unblurs, stops slow-mo and raises HideHintEvent. It neither checks
        /// nor takes the animation lock.
        /// </summary>
        protected IEnumerator ShowHint(string hintText, float hintDuration, HintSetup.HintPosition hintPosition, AudioList.Sounds sound = AudioList.Sounds.NONE, string title = null)
        {
            // Sound plays only when a value other than NONE is given; the hint is told the same value.
            bool playSound = sound != AudioList.Sounds.NONE;

            StartSlowMo((float)0.0000001);
            SetBlur(true);

            if (playSound)
            {
                PlayAudio(sound);
            }

            KNEvents.Instance.Raise(new UIServerMessageWidget.ShowHintEvent()
            {
                m_setup = new HintSetup()
                {
                    titleText = title,
                    hintText = hintText,
                    hintPosition = hintPosition,
                    stayOnScreenTime = hintDuration,
                    playSound = playSound
                }
            });

            // The same hintDuration is given to the hint as stayOnScreenTime and used for this
            // wait before the hide event.
            yield return new WaitForPlatypusRealtime(hintDuration);

            SetBlur(false);
            StopSlowMo();
            KNEvents.Instance.Raise(new UIServerMessageWidget.HideHintEvent());
        }
        #endregion

        #region CLIENT CONTROLS
        /// <summary>
        /// The action button and action launcher are always set together, to the same value, on
        /// every player's client state.
        /// </summary>
        protected void SetActionButtonEnable(bool enabled)
        {
            SceneContext.PlayerManager.ForEach((ServerPlayer p) =>
            {
                p.BaseClientState.ActionButtonInteractable = p.BaseClientState.ActionLauncherInteractable = enabled;
            });
        }

        protected void SetSwipeEnable(bool enabled)
        {
            // Only two states are used: every direction or none. The value is chosen once and
            // written to all players.
            GenericSwipeInput.SwipeDirections direction = enabled ? GenericSwipeInput.SwipeDirections.All : GenericSwipeInput.SwipeDirections.None;
            SceneContext.PlayerManager.ForEach((ServerPlayer p) =>
            {
                p.BaseClientState.SwipeEnabledDirections = direction;
            });
        }

        protected void SetGyroEnable(bool enabled)
        {
            SceneContext.PlayerManager.ForEach((ServerPlayer p) =>
            {
                p.BaseClientState.GyroInputEnabled = enabled;
            });
        }

        protected void SetClientUIStates(UIClientStates targetState)
        {
            SceneContext.PlayerManager.ForEach((ServerPlayer p) =>
            {
                p.BaseClientState.UIState = targetState;
            });
        }

        protected void SetPlayersState(System.Enum targetState)
        {
            SceneContext.PlayerManager.ChangeAllPlayerState(targetState);
        }
        #endregion

        #region HIDE PANELS
        /// <summary>
        /// Both default to true, so a RestorePanelState before any save makes both panels visible.
        /// </summary>
        bool m_ScoreTableVisible = true;
        bool m_AvatarTableVisible = true;

        /// <summary>
        /// Must be paired with RestorePanelState. A second save while the panels are hidden would
        /// record false and keep them hidden after the restore.
        /// </summary>
        protected void SavePanelStateAndHide()
        {
            m_ScoreTableVisible = SceneContext.ServerUI.ScoreTableVisible;
            SceneContext.ServerUI.ScoreTableVisible = false;

            m_AvatarTableVisible = SceneContext.ServerUI.AvatarPanelVisible;
            SceneContext.ServerUI.AvatarPanelVisible = false;
        }

        protected void RestorePanelState()
        {
            SceneContext.ServerUI.ScoreTableVisible = m_ScoreTableVisible;
            // The score table is refreshed only when it is being shown again.
            if (m_ScoreTableVisible)
            {
                SceneContext.ServerUI.RoundScoreScreen.UpdateScoreTable();
            }
            SceneContext.ServerUI.AvatarPanelVisible = m_AvatarTableVisible;
        }

        /// <summary>
        /// Only forwards the identifier to ServerUI. It does not take the lock, hide panels or call
        /// WWSGAHelper.SendTutorial as the TutorialAnimationSetup overload does.
        /// </summary>
        protected void DisplayTutorialAnimation(string tutorial)
        {
            SceneContext.ServerUI.DisplayTutorialAnimation(tutorial);
        }
        #endregion
    }
}
