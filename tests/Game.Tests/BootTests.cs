/*
 * Boots the TV side in process and checks its manager objects, then runs a host session from a
 * command line and reads its log. The assembly attribute runs tests one at a time because they
 * share singletons such as TimeManager.Instance.
 */
using Frantics.Core;
using GalvoNor.Audio;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public class BootTests
    {
        [Fact]
        public void TvBootBuildsTheBootObjectWithItsManagers()
        {
            TvBoot.Start();

            Assert.Equal("Core", Object.FindObjectOfType<GlobalAudioManager>().transform.parent.name);
            Assert.Same(TimeManager.Instance, Object.FindObjectOfType<TimeManager>());
        }

        [Fact]
        public void TvRunStepsFramesForTheGivenSeconds()
        {
            string log = HostRun.Run("server --players 4 --seconds 2");

            // Two seconds giving 60 frames means the host steps 30 frames a second.
            Assert.Contains("[Host] stopped after 60 frames", log);
        }
    }
}
