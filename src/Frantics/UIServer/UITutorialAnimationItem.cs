/*
 * Drives one tutorial animation together with its hint text and voice-over. The Animator calls
 * back into it through animation events such as Pause and ChangeMessageText. ShowAnimation resets
 * state and parameters, sends header and message to the server message widget, and then either
 * sets Show or, for manual-repeat setups, jumps to the clip's pause point. Later calls pause until
 * ContinueFromPause, queue or play voice-over by trigger name, swap hint texts, count loop ends
 * for repeats and the played-once callback, and hold playback until all players finish gyro
 * calibration. HideAnimation clears the hint and destroys the object.
 */
using GalvoNor;
using GalvoNor.Audio;
using Frantics.Core;
using Frantics.UI;
using LansaRex;
using System;
using System.Collections;
using System.Linq;
using TMPro;
using UnityEngine;

namespace Frantics.UIServer
{
    [RequireComponent(typeof(Animator))]
    public class UITutorialAnimationItem : MonoBehaviour
    {
        [SerializeField] TMP_Text m_HeaderText = default;
        [SerializeField] TMP_Text m_MessageText = default;

        TutorialAnimationSetup m_Setup = null;
        UIServerMessageWidget m_Widget = null;
        Action m_WhenPlayedOnce = null;
        /// <summary>
        /// Counts SetEnd calls since the last ShowAnimation. It sets the repeat limit and the
        /// one-time callback, and once above zero it blocks new voice-over triggers.
        /// </summary>
        int m_AnimationEndedCount = 0;
        /// <summary>
        /// True from TriggerClientGyroCalibration until the all-players-calibrated event arrives;
        /// PauseWhileCalibrating reads it to hold speed at 0.
        /// </summary>
        bool m_WaitingForCalibration;
        /// <summary>
        /// Becomes true on ContinueFromPause, after which Pause events no longer stop the animation
        /// until the next ShowAnimation.
        /// </summary>
        bool m_CanContinue = false;
        bool m_Paused = false;
        bool m_AudioEnabled = true;
        bool m_AllowPause;

        AudioClipHandle m_AudioHandle = null;
        Animator m_Anim;

        /// <summary>
        /// Trigger name held back, either while paused or while earlier voice-over is still
        /// playing; it is cleared whenever PlayVOTrigger starts a line.
        /// </summary>
        string m_PendingAudioTrigger;
        Coroutine m_NextDelayedVO = null;

        public Animator Anim
        {
            get
            {
                if (m_Anim == null)
                {
                    m_Anim = GetComponent<Animator>();
                }
                return m_Anim;
            }
        }

        void OnDestroy()
        {
            // Removing the calibration listener here covers an item destroyed while still waiting
            // for calibration.
            KNEvents.Instance.RemoveListener<AllPlayersGyroCalibratedEvent>(OnAllPlayersGyroCalibrated);
            AudioClipHandle.ReleaseHandle(m_AudioHandle);
        }

        public void ShowAnimation(TutorialAnimationSetup setup, UIServerMessageWidget widget, Action whenPlayedOnce, bool allowPause, bool audioEnabled)
        {
            m_AudioEnabled = audioEnabled;
            m_Setup = setup;
            m_AnimationEndedCount = 0;
            m_WhenPlayedOnce = whenPlayedOnce;
            m_CanContinue = false;
            m_Paused = false;
            Anim.speed = 1;
            m_PendingAudioTrigger = null;
            m_NextDelayedVO = this.StopCoroutineSafely(m_NextDelayedVO);
            m_AllowPause = allowPause;
            // Bools, floats and ints return to their defaults and triggers are cleared on the
            // controller present at this point, before any override controller is assigned.
            ResetAnimParameters();
            if (setup.OverrideController) Anim.runtimeAnimatorController = setup.OverrideController;

            m_Widget = widget;

            // The hint appears at once with the setup's texts. The two Change calls below send the
            // same values again, and later animation events replace one of the two.
            m_Widget.ShowHint(new HintSetup()
            {
                hintPosition = HintSetup.HintPosition.TOP_CENTER,
                titleText = setup.HeaderText,
                hintText = setup.MessageText,
                blurEnabled = setup.UseBlur,
            });

            ChangeMessageText(setup.MessageText);
            ChangeHeaderText(setup.HeaderText);

            // A Show parameter takes precedence: the manual-repeat branch only runs for
            // controllers that lack Show.
            if (Anim.parameters.Any(x => x.name == "Show"))
            {
                //Check if the currect Animation contains a "SkipPastFullScreen" param.
                //If not, we still want to show our Animation.
                if (Anim.parameters.Any(x => x.name == "SkipPastFullScreen"))
                {
                    Anim.SetBool("SkipPastFullScreen", setup.SkipPastFullScreen);
                }
                Anim.SetBool("Show", true);
            }
            else if (m_Setup.HasManualRepeat)
            {
                float startTimeFactor = 0;
                //Trying to update the animation to the next message if this was previously called / animation was already playing before it was called
                // This is the case when there are multiple texts in one animation controller, one after another and the player advances even before the UIServerTutorialAnimationWidget is set up to show the corresponding one
                if (m_AllowPause)
                {
                    // Needs a clip playing on layer 0, because the first clip info is indexed
                    // directly.
                    var loadedClip = Anim.GetCurrentAnimatorClipInfo(0)[0].clip;
                    var nextMessageTextEvent = loadedClip.events.FirstOrDefault(p => p.functionName == "ChangeMessageText");
                    var pauseAnimEvent = loadedClip.events.FirstOrDefault(p => p.functionName == "Pause");
                    if (pauseAnimEvent != null)
                    {
                        var pauseEventTime = pauseAnimEvent.time;
                        // Example: a Pause event at 2 s in a 4 s clip gives 0.5, so the current
                        // state restarts half-way through, at the pause point; a clip with no
                        // Pause event restarts from 0.
                        startTimeFactor = pauseEventTime / loadedClip.length;
                    }
                    //Force a change message / header text event, if the animation was already paused before the message was reached.
                    var state = Anim.GetCurrentAnimatorStateInfo(0);
                    Anim.Play(state.fullPathHash, 0, startTimeFactor);

                    if (nextMessageTextEvent != null)
                    {
                        D.UILog("ForceCalled first event during loading with function name 'ChangeMessageText' and parameter: " + nextMessageTextEvent.stringParameter);
                        // The text of the clip's first ChangeMessageText event is applied
                        // directly, so the hint matches the point the state was moved to.
                        ChangeMessageText(nextMessageTextEvent.stringParameter);
                    }
                }
            }

            // Each entry looks up a descendant by name and sets its Image from the atlas; names
            // that are not found or have no Image are skipped.
            foreach (var spriteChange in setup.SpriteChangeList)
            {
                var go = transform.FindRecursive(spriteChange.ImageGameObjectName);
                if (go && go.GetComponent<UnityEngine.UI.Image>())
                {
                    AtlasLoader.SetImageToSpriteFromAtlas(go.GetComponent<UnityEngine.UI.Image>(), spriteChange.Sprite);
                }
            }
        }

        public void PlaySoundByTriggerName(string triggerName)
        {
            if(!m_AudioEnabled)
            {
                return;
            }

            // While paused, the trigger is only stored so that ContinueFromPause can play it; a
            // second trigger in the same pause overwrites the first.
            if (m_Paused)
            {
                m_PendingAudioTrigger = triggerName;
                return;
            }

            // Dirty solution for animation timing issue with tutorials
            if (m_AnimationEndedCount > 0)
                return;

            // If voice-over is still playing, the trigger is queued and a coroutine waits out the
            // remaining clip time. For example, 1.2 s left means the new line starts 1.2 s later,
            // and a newer trigger in that window replaces both the queued name and the coroutine.
            if (m_AudioHandle != null && m_AudioHandle.IsPlaying)
            {
                m_PendingAudioTrigger = triggerName;
                //play as soon as current audio full finished
                float delay = m_AudioHandle.ClipDurationToEnd;
                m_NextDelayedVO = this.StopCoroutineSafely(m_NextDelayedVO);
                m_NextDelayedVO = StartCoroutine(PlayFollowingVO(delay));
            }
            else
            {
                PlayVOTrigger(triggerName);
            }
        }

        void PlayVOTrigger(string name)
        {
            // Both overloads release the previous handle before taking a new one, and clear the
            // pending trigger because it has now been played.
            m_AudioHandle = AudioClipHandle.ReleaseHandle(m_AudioHandle);
            m_AudioHandle = AudioHelper.PlayAudio(name);
            m_PendingAudioTrigger = null;
        }

        void PlayVOTrigger(AudioList.Sounds sound)
        {
            m_AudioHandle = AudioClipHandle.ReleaseHandle(m_AudioHandle);
            m_AudioHandle = AudioHelper.PlayAudio(sound);
            m_PendingAudioTrigger = null;
        }

        private IEnumerator PlayFollowingVO(float delay)
        {
            yield return new WaitForSeconds(delay);

            // A pending trigger cleared in the meantime, for example by ContinueFromPause playing
            // it, leaves nothing to play here.
            if (!string.IsNullOrEmpty(m_PendingAudioTrigger))
            {
                PlayVOTrigger(m_PendingAudioTrigger);
            }
        }

        public void PlaySound(AudioList.Sounds audioID)
        {
            // Only logs an error; no audio is played.
            D.GameError("This should not be called anymore, check in currently playing tutorial animation!");
        }

        /// <summary>
        /// Called via animation event
        /// </summary>
        public void Pause()
        {
            // Pausing works only before the first ContinueFromPause and only if ShowAnimation was
            // allowed to pause; speed 0 freezes the Animator at the event's frame.
            if (!m_CanContinue && m_AllowPause)
            {
                Anim.speed = 0;
                m_Paused = true;
            }
        }

        public void ContinueFromPause()
        {
            m_CanContinue = true;
            Anim.speed = 1;
            m_Paused = false;

            // A trigger that arrived during the pause plays now, replacing any current line.
            if (!string.IsNullOrEmpty(m_PendingAudioTrigger))
            {
                PlayVOTrigger(m_PendingAudioTrigger);
            }
        }

        public void SetEnd()
        {
            m_AnimationEndedCount += 1;

            if (m_Setup != null && m_Setup.HasManualRepeat && m_Anim != null)
            {
                // A ManualRepeatCount of -1 repeats without end. Otherwise, with 3 for example,
                // the first and second ends fire Repeat and the third does not, so the animation
                // plays three times. m_Anim is already cached here, because ShowAnimation reads
                // Anim.
                if (m_Setup.ManualRepeatCount == -1)
                {
                    //infinity loop
                    m_Anim.SetTrigger("Repeat");
                }
                else
                {
                    if (m_AnimationEndedCount < m_Setup.ManualRepeatCount)
                    {
                        m_Anim.SetTrigger("Repeat");
                    }
                }
            }

            // The played-once callback runs only on the first end, even while repeats go on.
            if (m_AnimationEndedCount == 1 && m_WhenPlayedOnce != null)
            {
                m_WhenPlayedOnce();
            }
        }

        public void ChangeMessageText(string messageText)
        {
            // Nothing happens before ShowAnimation has set widget and setup. Each call resends the
            // other text from the setup, so a message change brings back the setup's header and a
            // header change brings back the setup's message.
            if (m_Widget != null && m_Setup != null)
            {
                D.UILog("Change Message Text: " + messageText + " | header Text: " + m_Setup.HeaderText);
                m_Widget.ShowHint(new HintSetup()
                {
                    hintPosition = HintSetup.HintPosition.TOP_CENTER,
                    titleText = m_Setup.HeaderText,
                    hintText = messageText,
                    blurEnabled = m_Setup.UseBlur,
                });
            }
        }

        public void ChangeHeaderText(string headerText)
        {
            if (m_Widget != null && m_Setup != null)
            {
                D.UILog("Change Header Text: " + headerText + " | message Text: " + m_Setup.MessageText);
                m_Widget.ShowHint(new HintSetup()
                {
                    hintPosition = HintSetup.HintPosition.TOP_CENTER,
                    titleText = headerText,
                    hintText = m_Setup.MessageText,
                    blurEnabled = m_Setup.UseBlur,
                });
            }
        }

        /// <summary>
        /// Freezes the animation, asks clients to calibrate their gyro during the tutorial, and
        /// listens for the all-players-calibrated event, which resets the speed to 1.
        /// </summary>
        public void TriggerClientGyroCalibration()
        {
            m_WaitingForCalibration = true;
            Anim.speed = 0;

            KNEvents.Instance.Raise(new RequestGyroCalibrationEvent() { CalibrationDuringTutorial = true });
            KNEvents.Instance.AddListener<AllPlayersGyroCalibratedEvent>(OnAllPlayersGyroCalibrated);
        }

        public void PauseWhileCalibrating()
        {
            // Lets an animation event apply the calibration hold again: speed 0 while waiting,
            // otherwise 1.
            if (m_WaitingForCalibration)
            {
                Anim.speed = 0;
            }
            else
            {
                Anim.speed = 1;
            }
        }

        void OnAllPlayersGyroCalibrated(AllPlayersGyroCalibratedEvent e)
        {
            m_WaitingForCalibration = false;
            Anim.speed = 1;

            KNEvents.Instance.RemoveListener<AllPlayersGyroCalibratedEvent>(OnAllPlayersGyroCalibrated);
        }

        public void ResetAnimParameters()
        {
            for (int i = 0; i < Anim.parameterCount; i++)
            {
                AnimatorControllerParameter parameter = Anim.parameters[i];

                // Only these four parameter types are handled; a parameter of any other type keeps
                // its value.
                switch (parameter.type)
                {
                    case AnimatorControllerParameterType.Bool:
                        Anim.SetBool(parameter.nameHash, parameter.defaultBool);
                        break;
                    case AnimatorControllerParameterType.Trigger:
                        Anim.ResetTrigger(parameter.nameHash);
                        break;
                    case AnimatorControllerParameterType.Float:
                        Anim.SetFloat(parameter.nameHash, parameter.defaultFloat);
                        break;
                    case AnimatorControllerParameterType.Int:
                        Anim.SetInteger(parameter.nameHash, parameter.defaultInt);
                        break;
                }
            }
        }

        public void HideAnimation(bool destroyImmediately = false)
        {
            // Parameters are changed only while the Animator is active, but the coroutine stop,
            // hint hiding and destruction always happen. m_Widget is used without a check, so
            // ShowAnimation must have run first.
            if (Anim.isActiveAndEnabled)
            {
                Anim.SetBool("Show", false);

                if (Anim.ContainsParam("SkipPastFullScreen"))
                {
                    Anim.SetBool("SkipPastFullScreen", false);
                }
                if (Anim.ContainsParam("HidePhone"))
                {
                    Anim.SetTrigger("HidePhone");
                }
            }
            m_NextDelayedVO = this.StopCoroutineSafely(m_NextDelayedVO);

            m_Widget.HideHint();
            if (destroyImmediately)
            {
                Destroy(gameObject);
            }
            else
            {
                // A delayed destroy waits at least 1.5 s, or longer if voice-over remains: 3.2 s
                // of clip left gives 3.2 s, while 0.4 s left or no handle gives 1.5 s.
                Destroy(gameObject, Mathf.Max(1.5f, m_AudioHandle != null ? (m_AudioHandle.ClipDurationToEnd) : (0)));
            }
        }

        public bool IsPlaying()
        {
            // Counts as playing only while the Animator is active and Show is still true, so
            // HideAnimation ends it immediately.
            return Anim.isActiveAndEnabled && Anim.GetBool("Show");
        }

        public void TriggerPhoneAnimationStartLoop()
        {
            // Only raises an event for other listeners; nothing in this item reacts to it.
            KNEvents.Instance.Raise(new TutorialPhoneStartLoopEvent());
        }
    }
}
