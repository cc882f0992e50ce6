using GalvoNor.Audio;
using Host;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public class BootTests
    {
        [Fact]
        public void TvBootBuildsTheBootObjectWithItsManagers()
        {
            Engine.Reset();
            Program.Boot(HostOptions.Parse(new[] { "server", "--players", "4" }));
            Engine.Step();

            var audio = Object.FindObjectOfType<GlobalAudioManager>();
            Assert.NotNull(audio);
            Assert.Equal("Core", audio.transform.parent.name);
        }

        [Fact]
        public void TvRunStepsFramesForTheGivenSeconds()
        {
            string log = HostRun.Run("server --players 4 --seconds 2");

            Assert.Contains("[Host] stopped after 60 frames", log);
        }
    }
}
