using UnityEngine;

/// <summary>
/// On entering the animator state, vibrates and plays a notification sound as the animator's bool
/// and integer parameters ask.
/// </summary>
public class ButtonNotification : StateMachineBehaviour {
    private int VibrationId = Animator.StringToHash("NotificationVibration");
    private int SoundId = Animator.StringToHash("NotificationSound");
    private int VibrationDurationId = Animator.StringToHash("NotificationVibrationDuration");
    private int RepeatVibrationId = Animator.StringToHash("RepeatVibration");

    /// <summary>
    /// Counts down entries that have sound on. The first seven are silent, and the sound plays on
    /// the eighth and on every later one, since the value stays at or below zero.
    /// </summary>
    private int countdownToSound = 8;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        bool hasVibration = animator.GetBool(VibrationId);
        bool hasSound = animator.GetBool(SoundId);
        bool RepeatVibration = animator.GetBool(RepeatVibrationId);

        int VibrationDuration = animator.GetInteger(VibrationDurationId);

        if(hasVibration)
            Vibration.Vibrate(VibrationDuration);

        if (hasSound)
        {
            countdownToSound--;
            if (countdownToSound <= 0)
            {
                AudioHelper.PlayAudio(AudioList.Sounds.GEN_CLIENT_NOTIFICATION);
            }
        }
        // Clearing the flag means the next entry vibrates only if something sets the flag again.
        if (!RepeatVibration)
        {
            animator.SetBool(VibrationId, false);
        }
    }
}
