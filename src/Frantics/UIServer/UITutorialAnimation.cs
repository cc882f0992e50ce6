/*
 * Starts tutorial animations for the server UI and keeps a reference to the latest one.
 * PlayAnimation clones the setup's prefab under this object, passes it the message widget, pause
 * permission, audio flag and played-once callback, and can start the setup's start voice-over.
 * Continue, hide and playing queries go to the latest item, and this object's own voice-over
 * handle is released on each new play and when it is disabled.
 */
using GalvoNor;
using GalvoNor.Audio;
using Frantics.UI;
using System;
using UnityEngine;

namespace Frantics.UIServer
{
    public class UITutorialAnimation : BaseGameObject
    {
        AudioClipHandle m_Audio;
        UITutorialAnimationItem m_CurrentAnimItem = null;

        public void PlayAnimation(TutorialAnimationSetup setup, UIServerMessageWidget messsageWidget, bool allowPause, bool audioEnabled, Action whenPlayedOnce = null)
        {
            UITutorialAnimationItem newAnim = null;
            D.CoreLog("PlayAnimation - setup: " + setup.AnimationItemPrefab);

            if (setup.AnimationItemPrefab != null)
            {
                newAnim = Instantiate(setup.AnimationItemPrefab, transform);
            }
            else
            {
                D.CoreLog("PlayAnimation - setup: " + setup.Identifier + " has no prefab animation");
            }

            // The previous start voice-over handle is released before a new one may be taken, so
            // this object holds at most one handle.
            StopAudio();

            if (newAnim != null)
            {
                newAnim.gameObject.SetActive(true);
                newAnim.ShowAnimation(setup, messsageWidget, whenPlayedOnce, allowPause, audioEnabled);
            }
            // Set even when null, so a setup without a prefab leaves no current item.
            // ContinueFromPause and HideAnimation then do nothing, and IsPlayingAnimation returns
            // false.
            m_CurrentAnimItem = newAnim;

            if (audioEnabled)
            {
                PlayAudio(setup);
            }
        }

        void PlayAudio(TutorialAnimationSetup setup)
        {
            // NONE means the setup has no start voice-over, so no new handle is taken.
            if (setup.StartVO != AudioList.Sounds.NONE)
            {
                m_Audio = AudioHelper.PlayAudio(setup.StartVO);
            }
        }

        void StopAudio()
        {
            m_Audio = AudioClipHandle.ReleaseHandle(m_Audio);
        }

        public void ContinueFromPause()
        {
            if (m_CurrentAnimItem != null)
            {
                m_CurrentAnimItem.ContinueFromPause();
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            StopAudio();
        }

        public void HideAnimation(bool destroyImmediately = false)
        {
            if (m_CurrentAnimItem)
                m_CurrentAnimItem.HideAnimation(destroyImmediately);
        }

        public bool IsPlayingAnimation()
        {
            return m_CurrentAnimItem && m_CurrentAnimItem.IsPlaying();
        }

        public bool IsPlayingAudio()
        {
            // Reports only this object's start voice-over, not the lines the item plays on its
            // own.
            return (m_Audio != null && m_Audio.IsPlaying);
        }
    }
}
