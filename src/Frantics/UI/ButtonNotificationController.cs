/*
 * Pushes a button's notification settings into its Animator: interacted, vibration and its
 * duration, sound, and the repeat flags. SetNotificationState only stores the values and raises a
 * dirty flag. LateUpdate then writes all of them at once and clears the flag. Several calls in one
 * frame therefore produce a single update that uses the last values.
 */
using UnityEngine;

namespace Frantics.UI
{
    [RequireComponent(typeof(Animator))]
    public class ButtonNotificationController : MonoBehaviour
    {
        Animator m_Anim;
        Animator Anim
        {
            get {
                if (!m_Anim) {
                    m_Anim = GetComponent<Animator>();
                }
                return m_Anim;
            }
        }

        /// <summary>
        /// Parameter names are hashed once per instance, so the Animator setters avoid string
        /// lookups.
        /// </summary>
        int InteractedId = Animator.StringToHash("Interacted");
        int VibrationId = Animator.StringToHash("NotificationVibration");
        int VibrationDurationId = Animator.StringToHash("NotificationVibrationDuration");
        int SoundId = Animator.StringToHash("NotificationSound");
        int RepeatVibrationId = Animator.StringToHash("RepeatVibration");
        int RepeatSoundId = Animator.StringToHash("RepeatSound");

        bool m_Interacted;
        bool m_UseVibration;
        int m_VibrationDuration;
        bool m_UseSound;
        bool m_RepeatVibration;
        bool m_RepeatSound;
        bool m_NotifyUpdate;

        /// <summary>
        /// In this signature repeatSound comes before repeatVibration, which is the reverse of the
        /// field order.
        /// </summary>
        public void SetNotificationState(bool interacted, bool vibration, int vibrationDuration, bool sound, bool repeatSound, bool repeatVibration)
        {
            m_Interacted = interacted;
            m_UseVibration = vibration;
            m_VibrationDuration = vibrationDuration;
            m_UseSound = sound;
            m_RepeatVibration = repeatVibration;
            m_RepeatSound = repeatSound;
            m_NotifyUpdate = true;
        }

        void LateUpdate()
        {
            if (m_NotifyUpdate)
            {
                Anim.SetBool(InteractedId, m_Interacted);
                Anim.SetBool(VibrationId, m_UseVibration);
                Anim.SetInteger(VibrationDurationId, m_VibrationDuration);
                Anim.SetBool(SoundId, m_UseSound);
                Anim.SetBool(RepeatVibrationId, m_RepeatVibration);
                Anim.SetBool(RepeatSoundId, m_RepeatSound);
                // Clearing the flag leaves the Animator untouched on frames that bring no new
                // state.
                m_NotifyUpdate = false;
            }
        }
    }
}
