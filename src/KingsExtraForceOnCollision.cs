/*
 * Throws any body it collides with, other than its own object. Each player hit is switched to
 * AIRBORNE, and an impulse of this object's up × 1.5 plus m_ForcePower against the contact normal
 * is applied with no clamping. Every contact puts its player into AIRBORNE, but the impulse
 * follows the per-collision rule in the comment inside the loop.
 */
using System;
using UnityEngine;
using Frantics.PlayerComponents;
using Frantics.Kings;
using System.Collections.Generic;

public class KingsExtraForceOnCollision : GalvoNor.BaseGameObject
{
    [SerializeField]
    private float m_ForcePower = 100.0f;

    protected override void Start()
    {
        base.Start();
    }
    
    public void OnTriggerEnter(Collider other)
    {
    }

    public void OnCollisionEnter(Collision collision)
    {
        D.GameLog("OnCollisionEnter");
        // Created fresh on each call, so the per-player tracking covers only this one collision.
        List<ServerPlayer> players = new List<ServerPlayer>();
        for (int i = 0; i < collision.contacts.Length; ++i)
        {
            GameObject other = collision.contacts[i].otherCollider.gameObject;
            if (other == gameObject)
            {
                continue;
            }

            ServerPlayer player;
            if ((player = other.GetComponent<ServerPlayer>()) != null)
            {
                if (player.CurrentState != (Enum)KingsPlayer.EPlayerState.AIRBORNE)
                {
                    player.ChangeState(KingsPlayer.EPlayerState.AIRBORNE);
                }
                // The first contact with each player records it and gets the push. Later contacts
                // with the same player in the same collision are skipped, while contacts with
                // non-player bodies are all pushed.
                if (players.Contains(player))
                {
                    continue;
                }
                players.Add(player);
            }

            Rigidbody rigidBody = other.GetComponent<Rigidbody>();
            if (rigidBody != null)
            {
                rigidBody.freezeRotation = false;
                // Example: with the default power 100, up (0,1,0) and normal (0,-1,0), the impulse
                // is (0,101.5,0).
                Vector3 force = cachedTransform.up * 1.5f + -collision.contacts[i].normal * m_ForcePower;
                rigidBody.AddForce(force, ForceMode.Impulse);
                D.GameLog("Apply force to : " + other + " force = " + force);
            }
        }
    }

    private Vector3 ExtraForceClamp(Vector3 force)
    {
        return new Vector3 (Mathf.Clamp(force.x, -15.0f, 15.0f), 
                            Mathf.Clamp(force.y, -15.0f, 15.0f), 0.0f);
    }
}
