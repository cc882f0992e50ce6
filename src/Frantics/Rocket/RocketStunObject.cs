/*
 * On collision with a rocket frame, pushes the frame away from this object over a set duration and
 * spins it in a random direction. It also stuns the frame's player and plays an explosion sound.
 */
using UnityEngine;

using GalvoNor;

namespace Frantics.Rocket
{
public class RocketStunObject : BaseGameObject
{
    [SerializeField] float m_PlayerPushForce = 20f;
    [SerializeField] float m_PlayerTorqueForce = 1000f;
    [SerializeField] float m_PlayerForceDuration = 1f;
    [SerializeField] float m_StunDuration = 1.5f;
    void OnCollisionEnter(Collision collision)
    {
        RocketFrame rf = collision.gameObject.GetComponent<RocketFrame>();
        if(rf != null)
        {
            var direction = rf.cachedTransform.position - cachedTransform.position;
            // The torque sign is a coin flip, so with the defaults the spin is either 1000 or
            // -1000.
            rf.AddForceOverTime(direction.normalized * m_PlayerPushForce, m_PlayerTorqueForce * (Random.value > 0.5f ? 1 : -1), 0, m_PlayerForceDuration);
            rf.Player.Stun(true, m_StunDuration);
            AudioHelper.PlayAudio(AudioList.Sounds.GEN_EXPLOSION);
        }  
    }
}
}
