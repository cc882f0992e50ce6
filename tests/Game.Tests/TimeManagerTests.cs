/*
 * Boots the TV and checks TimeManager's counted pause, where each SetPaused(true) opens a level
 * and each SetPaused(false) closes one. A Waiter coroutine on WaitForPlatypusRealtime shows
 * whether that clock runs while a pause is open.
 */
using System.Collections;
using Frantics.Core;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class TimeManagerTests
    {
        private class Waiter : MonoBehaviour
        {
            public bool Done;

            public IEnumerator WaitOneSecond()
            {
                yield return new WaitForPlatypusRealtime(1f);
                // Done is set only after one second has passed on the WaitForPlatypusRealtime
                // clock.
                Done = true;
            }
        }

        [Fact]
        public void NestedPauseHoldsThePlatypusClockUntilEveryLevelCloses()
        {
            TvBoot.Start();
            var waiter = new GameObject("Waiter").AddComponent<Waiter>();
            // Kept across scene loads so the coroutine survives the frames the test runs.
            Object.DontDestroyOnLoad(waiter.gameObject);
            waiter.StartCoroutine(waiter.WaitOneSecond());

            TimeManager.Instance.SetPaused(true);
            TimeManager.Instance.SetPaused(true);
            // Two pauses and one unpause leave one level open, so after 2 s time is still stopped
            // and the 1 s wait hasn't finished.
            TimeManager.Instance.SetPaused(false);
            Engine.RunSeconds(2f);

            Assert.True(TimeManager.Instance.IsPaused);
            Assert.Equal(0f, Time.timeScale);
            Assert.False(waiter.Done);

            TimeManager.Instance.SetPaused(false);
            // After the last level closes, 1.2 s covers the 1 s wait with some margin.
            Engine.RunSeconds(1.2f);

            Assert.False(TimeManager.Instance.IsPaused);
            Assert.True(waiter.Done);
        }

        [Fact]
        public void UnpausingWithNoPauseOpenKeepsTheGameRunning()
        {
            TvBoot.Start();

            // Unpausing at level 0 keeps the level at 0, not below, and timeScale stays at 1.
            TimeManager.Instance.SetPaused(false);

            Assert.Equal(0, TimeManager.Instance.CurrentPauseLevel);
            Assert.Equal(1f, Time.timeScale);
        }
    }
}
