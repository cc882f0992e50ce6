/*
 * Pushes bodies that hit this object's colliders tagged HurtOrKillPlayer. It forces any player
 * among them into AIRBORNE and applies an impulse of this object's up × 1.5 plus 15 against the
 * contact normal. Each axis is clamped to ±15 and z is dropped, keeping motion in the XY plane.
 */
using System;
using UnityEngine;
using Frantics.PlayerComponents;
using Frantics.Kings;

public class KingsDelegateOnCollision : GalvoNor.BaseGameObject
{
    protected override void Start()
    {
        base.Start();
    }

    private void Update()
    {
    }

    public void OnCollisionEnter(Collision collision)
    {
        // Each qualifying contact applies its own impulse, so a body touching at several points is
        // pushed several times.
        for (int i = 0; i < collision.contacts.Length; ++i)
        {
            GameObject other = collision.contacts[i].otherCollider.gameObject;
            if (!collision.contacts[i].thisCollider.CompareTag("HurtOrKillPlayer"))
            { 
                continue;
            }

            ServerPlayer serverPlayer = other.GetComponent<ServerPlayer>();
            ServerPlayer player = serverPlayer;
            if (serverPlayer != null)
            {
                if (player.CurrentState != (Enum)KingsPlayer.EPlayerState.AIRBORNE)
                {
                    player.ChangeState(KingsPlayer.EPlayerState.AIRBORNE);
                }
            }

            Rigidbody rigidBody = other.GetComponent<Rigidbody>();
            if (rigidBody != null)
            {
                rigidBody.freezeRotation = false;
                Vector3 force = cachedTransform.up * 1.5f + -collision.contacts[i].normal * 15.0f;
                // Example: with up (0,1,0) and normal (0,-1,0), the force is (0,16.5,0), which
                // clamps to (0,15,0).
                rigidBody.AddForce(ExtraForceClamp(force), ForceMode.Impulse);
                D.GameLog("Apply force to : " + other + " force = " + ExtraForceClamp(force));
            }
        }
    }

    private Vector3 ExtraForceClamp(Vector3 force)
    {
        return new Vector3 (Mathf.Clamp(force.x, -15.0f, 15.0f), 
                            Mathf.Clamp(force.y, -15.0f, 15.0f), 0.0f);
    }
}
