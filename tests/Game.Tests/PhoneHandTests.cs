/*
 * Starts the TV and a phone as separate host processes and waits for expected lines in their
 * output. The tests cover a lobby press reaching the TV, a dropped Wi-Fi link returning under the
 * same guid, a held button reaching the Bike rider, and the client self-test's device checks.
 */
using Xunit;

namespace Game.Tests
{
    /// <summary>The phone's hand: a TV and a phone with the hand, two programs started as a player starts them.</summary>
    public class PhoneHandTests
    {
        [Fact]
        public void TheHandsPressInTheLobbyReachesTheTv()
        {
            // Port 0 makes the TV take a free port and log it; the regex's group captures that
            // port for the phone.
            using (HostProcess tv = HostProcess.Start("server --players 2 --seconds 60 --realtime --port 0"))
            {
                string port = tv.WaitFor(@"listening for phones on 127\.0\.0\.1:(\d+)").Groups[1].Value;
                using (HostProcess.Start("client --server 127.0.0.1 --name Phoney --seconds 60 --realtime --hand --port " + port))
                {
                    // The hand takes the selfie, and the phone tells the TV.
                    tv.WaitFor("Cust: Phoney took the selfie");
                }
            }
        }

        [Fact]
        public void APhoneWhoseWiFiDropsComesBackAsTheSamePlayer()
        {
            using (HostProcess tv = HostProcess.Start("server --players 2 --seconds 60 --realtime --port 0"))
            {
                string port = tv.WaitFor(@"listening for phones on 127\.0\.0\.1:(\d+)").Groups[1].Value;
                using (HostProcess phone = HostProcess.Start("client --server 127.0.0.1 --name Phoney --seconds 60 --realtime --hand play,wifi@Cust --port " + port))
                {
                    // The guid is captured from the first join so that the later waits require
                    // that same guid after reconnecting.
                    string guid = tv.WaitFor(@"Player added: Phoney \(guid ([^,]+),").Groups[1].Value;
                    // The waits follow the drop in order: the phone loses its connection, the TV
                    // removes the player, then the phone rejoins and the TV adds it again under
                    // the first guid.
                    phone.WaitFor("Disconnected from the TV at 127.0.0.1 \\(ConnectionLost\\)");
                    tv.WaitFor("Player disconnected: Phoney \\(guid " + guid + "\\)");
                    phone.WaitFor("Joined the TV as Phoney \\(guid " + guid);
                    tv.WaitFor("Player added: Phoney \\(guid " + guid);
                }
            }
        }

        [Fact]
        public void TheHandsHeldActionButtonReachesItsRiderInBike()
        {
            // With a pack the session starts once the lobby's players are ready: the phone starts first and retries.
            string port = HostProcess.FreePort();
            // FreePort picks a port before either process starts, so the phone can be given it
            // while the TV isn't listening yet.
            using (HostProcess.Start("client --server 127.0.0.1 --name Phoney --seconds 90 --realtime --hand --port " + port))
            {
                using (HostProcess tv = HostProcess.Start("server --players 3 --pack Bike --seconds 90 --realtime --port " + port))
                {
                    // The pressed and released lines carry the phone player's guid, which ties the
                    // button to that player's rider.
                    string guid = tv.WaitFor(@"Player added: Phoney \(guid ([^,]+),").Groups[1].Value;
                    tv.WaitFor("Bike Player Pressed Down! " + guid);
                    tv.WaitFor("Bike Player Released Up!" + guid);
                }
            }
        }

        [Fact]
        public void TheSelfTestChecksTheDeviceInTheHandThenLoadsTheMinigames()
        {
            // The self-test runs the client alone for 13 seconds. Its log must show the gyro and
            // accelerometer passing and the Bike client scene loading.
            string log = HostRun.Run("client --selftest --hand --seconds 13");

            Assert.Contains("Mockup client started", log);
            Assert.Contains("RESULT_GYRO:GYRO_OK", log);
            Assert.Contains("RESULT_ACCELEROMETER:ACCEL_OK", log);
            Assert.Contains("SceneLoader: loading Bike_client", log);
        }
    }
}
