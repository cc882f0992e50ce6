using Xunit;

namespace Game.Tests
{
    public class TriggerTests
    {
        [Fact]
        public void FlapTrapColumnSpringsItsChestnutsOnAPlayerFlyingThrough()
        {
            using (HostProcess tv = HostProcess.Start("server --players 4 --seconds 120 --pack Flap"))
            {
                // The column (a trigger condition) performs its actions for a player that enters it: the
                // trap's activator grins in that player's voice, and the chestnuts' joints break, so a
                // chestnut falls on a player below and stuns it.
                tv.WaitFor(@"Play Audio CHS_[A-Z]+_EvilGrin");
                tv.WaitFor("Play Audio FLAP_Dizzy");
            }
        }
    }
}
