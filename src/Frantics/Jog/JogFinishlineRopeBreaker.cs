/*
 * Fires the finish-line animator's "Open" trigger once, the first time an object on the
 * "GamePlayer" layer enters; it checks the layer, not a JogPlayer component.
 */
using Frantics.Common;
using GalvoNor;
using UnityEngine;

namespace Frantics.Jog
{
    public class JogFinishlineRopeBreaker : BaseGameObject
    {
        private bool b_Triggered;
        [SerializeField]
        private Animator m_FinishLineAnim;

        void OnTriggerEnter(Collider col)
        {
            if (!b_Triggered && col.gameObject.layer == LayerMask.NameToLayer("GamePlayer"))
            {
                b_Triggered = true;
                m_FinishLineAnim.SetTrigger("Open");
            }
        }
    }
}
