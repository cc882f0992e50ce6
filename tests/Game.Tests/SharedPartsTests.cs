using Xunit;

namespace Game.Tests
{
    /// <summary>The parts every level may use: the triggers placed in a level, the debug tools of the init scene.</summary>
    public class SharedPartsTests
    {
        [Fact]
        public void FlapTrapColumnSpringsItsChestnutsOnAPlayerFlyingThrough()
        {
            // The column (a trigger condition) performs its actions for a player that enters it: the
            // trap's activator grins in that player's voice, and the chestnuts' joints break, so a
            // chestnut falls on a player below and stuns it.
            Sees("server --players 4 --seconds 120 --pack Flap", @"Play Audio CHS_[A-Z]+_EvilGrin", "Play Audio FLAP_Dizzy");
        }

        [Fact]
        public void DebugControlsSwitchTheLanguageOnF9InADevelopmentBuild()
        {
            // The init scene's debug controls read the shortcut of the key the host presses and switch
            // the language to their other one.
            Sees("server --players 4 --seconds 30 --development --press F9", @"\[Host\] pressing F9", "NapLoc: language changed from en-gb to es-es");
        }

        /// <summary>Runs the start with these arguments until it has printed the lines, in order.</summary>
        private static void Sees(string arguments, params string[] lines)
        {
            using (HostProcess tv = HostProcess.Start(arguments))
            {
                foreach (string line in lines)
                {
                    tv.WaitFor(line);
                }
            }
        }
    }
}
