/*
 * When a HeavyBall hits this wall, plays the rules' wall-hit effect at the first contact point,
 * facing along its normal.
 */
using GalvoNor;
using UnityEngine;

namespace Frantics.Heavy
{
    public class HeavyInvisibleWall : BaseGameObject
    {
        private void OnCollisionEnter(Collision collision)
        {
            HeavyBall ball = collision.collider.GetComponent<HeavyBall>();
            if (ball)
            {
                ParticleHelper.PlayParticleSystem(HeavyRules.Instance.BallHitWallCollisionEffect, collision.contacts[0].point, collision.contacts[0].normal);
            }
        }
    }
}
