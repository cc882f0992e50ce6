/*
 * On pickup by a LockPlayer, runs the base pickup, which switches state and later destroys the
 * object, and then gives that player one more available bomb.
 */
using GalvoNor;
using UnityEngine;

namespace Frantics.Lock
{
    public class LockBombCountPowerup : LockBasePowerup, ILockSceneContextInjector
    {
        protected override void ApplyPowerup(LockPlayer player)
        {
            base.ApplyPowerup(player);
            player.IncreaseAvailableBombs();
        }
    }
}
