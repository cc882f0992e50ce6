using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>Sabotages (issue 24): a player out of the round sabotages a player still in it.</summary>
    public class SabotageTests
    {
        [Fact]
        public void AFallenFlyerFreezesAFlyerStillInTheRound()
        {
            string log = HostRun.Run("server --players 4 --seconds 240 --pack Flap");

            // The tutorial offers the first sabotage of Flap's rules, the freeze ray: its ice cube goes on the target and melts off.
            Match frozen = Regex.Match(log, @"AttachToPlayer boost: FrozenBoostItem\(Clone\), player: (\d)");
            Assert.True(frozen.Success, log);
            Assert.Contains("DetachFromPlayer boost: FrozenBoostItem(Clone) (UnityEngine.GameObject), player: " + frozen.Groups[1].Value, log);
            Assert.DoesNotContain("[Exception]", log);
        }
    }
}
