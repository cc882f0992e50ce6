using Frantics.Flap;
using LansaRex.CameraSystem;
using UnityEngine;
using UnityEngine.StandIn;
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
            // chestnut falls on a player below and stuns it (when one is below: the run goes on until one is).
            Sees("server --players 4 --seconds 450 --pack Flap", @"Play Audio CHS_[A-Z]+_EvilGrin", "Play Audio FLAP_Dizzy");
        }

        [Fact]
        public void DebugControlsSwitchTheLanguageOnF9InADevelopmentBuild()
        {
            // The init scene's debug controls read the shortcut of the key the host presses and switch
            // the language to their other one.
            Sees("server --players 4 --seconds 30 --development --press F9", @"\[Host\] pressing F9", "NapLoc: language changed from en-gb to es-es");
        }

        [Fact]
        public void FlapsTrackingCameraFollowsWhatItTracks()
        {
            // Flap's camera tracks the level's path follower as it flies along the level (to -x): the
            // camera, seeing the plane from +z, keeps level with it.
            TvBoot.Start(4, "Flap");
            RelativeTrackingCameraModule tracking = null;
            for (int frame = 0; frame < 6000 && (tracking == null || tracking.TrackedObjectCount == 0); frame++)
            {
                Engine.Step();
                tracking = Object.FindObjectOfType<FlapCameraController>()?.ModularCamera.CurrentModule as RelativeTrackingCameraModule;
            }
            Assert.NotNull(tracking);
            GameObject followed = tracking.TrackedObjects[0];
            Transform camera = Object.FindObjectOfType<FlapCameraController>().ModularCamera.transform;
            float start = followed.transform.position.x;
            // The round's intro (its banner and countdown, some 7 s) comes before the flight.
            for (int frame = 0; frame < 600; frame++)
            {
                Engine.Step();
            }
            Assert.True(followed.transform.position.x < start - 5f, "the path follower flies on");
            Assert.InRange(camera.position.x - followed.transform.position.x, -1f, 1f);
            Assert.True(camera.position.z > followed.transform.position.z + 5f, "the camera sees the plane from +z");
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
