using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>Sabotages: a player out of the round sabotages a player still in it.</summary>
    public class SabotageTests
    {
        [Fact]
        public void AFlyerOutOfTheRoundSabotagesOneStillFlying()
        {
            // The tutorial holds sabotages back until its sabotage tutorial; the pack played again (no tutorial) offers them at once.
            string log = HostRun.Run("server --players 4 --seconds 400 --pack Flap");

            // One of Flap's sabotages (freeze ray, moonshine, bottle rocket) goes on its target and wears off.
            Match sabotage = Regex.Match(log, @"AttachToPlayer boost: (Frozen|Moonshine|BottleRocket)BoostItem\(Clone\), player: (\d)");
            Assert.True(sabotage.Success, log);
            Assert.Contains("DetachFromPlayer boost: " + sabotage.Groups[1].Value + "BoostItem(Clone) (UnityEngine.GameObject), player: " + sabotage.Groups[2].Value, log);
            Assert.DoesNotContain("[Exception]", log);
        }
    }
}
