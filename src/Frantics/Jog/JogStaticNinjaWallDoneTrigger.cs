/*
 * Opens the parent JogStaticNinjaWall when the first player enters this trigger; later entries are
 * ignored.
 */
using GalvoNor;
using UnityEngine;

namespace Frantics.Jog
{
    public class JogStaticNinjaWallDoneTrigger : BaseGameObject
    {
        private JogStaticNinjaWall m_Obstacle;
        private bool b_CheckTriggered;

        protected override void Awake()
        {
            base.Awake();
            // The wall must be on this GameObject or an ancestor; it is looked up once, here.
            m_Obstacle = GetComponentInParent<JogStaticNinjaWall>();
        }

        private void OnTriggerEnter(Collider other)
        {
            if (b_CheckTriggered)
            {
                return;
            }
            var player = other.gameObject.GetComponent<JogPlayer>();
            if (player != null)
            {
                m_Obstacle.Open();
                b_CheckTriggered = true;
            }
        }
    }
}
