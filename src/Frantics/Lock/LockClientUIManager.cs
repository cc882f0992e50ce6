/*
 * Declares the lock scene's context slots, what a player that bombs can hit must expose, and the
 * possible reactions to a bomb explosion.
 */
using Frantics.Trappy;
using Frantics.UIClient;
using Frantics.UIServer;
using UnityEngine;
using DG.Tweening;

namespace Frantics.Lock
{
    public interface ILockSceneContextInjector
    {
        LockSceneContext LockSceneContext { get; set; }
    }

    public interface ILockClientSceneContextInjector
    {
        LockClientSceneContext LockClientSceneContext { get; set; }
    }

    public interface ILockPlayerBombable
    {
        void HitByBombExplosion(bool isDeadly);
        bool GetHaveBeenKilledByBomb();
        Collider GetBombCheckCollider();
        float GetColliderRadius();
    }

    /// <summary>
    /// Unlike the byte-backed enums nearby, this enum uses the default int backing, with NONE as 0.
    /// </summary>
    public enum BombExplosionReactions
    {
        NONE,
        ARM,
        EXPLODE
    }
}
