/*
 * A trap on a stage that tells the stage its buttons were pressed the first time the trap goes
 * from inactive to active, and then applies BouncyTrap's normal activation.
 */
using UnityEngine;

namespace Frantics.Bouncy
{
    [RequireComponent(typeof(BouncyLevelStage))]
    public class BouncyLevelStageCompleteTrap : BouncyTrap
    {
        private BouncyLevelStage m_Stage;

        private void Awake()
        {
            m_Stage = GetComponent<BouncyLevelStage>();
        }

        public override void SetActive(bool active)
        {
            // IsActive is read before base.SetActive changes it, so only an inactive-to-active
            // transition notifies the stage.
            if (!IsActive && active && m_Stage != null)
            {
                m_Stage.StageButtonsPressed(active);
            }

            base.SetActive(active);
        }
    }
}
