/*
 * Drives the host with scripted pad input. One run opens and closes the options to show that game
 * time stops and then resumes. The other saves changed options into a fresh data folder and reads
 * them back on a second start.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>The TV's menus, opened by the host's hand on the pad.</summary>
    public class MenuTests
    {
        [Fact]
        public void TheOptionsPauseTheGameAndClosingThemLetsItGoOn()
        {
            string log = HostRun.Run("server --players 4 --seconds 12 --port 0 --pad pause");

            Match open = Regex.Match(log, @"\[Host\] the options are open: [\d.]+ s of game time, ([\d.]+) s more than 2 s ago \(paused (\w+)\)");
            Match closed = Regex.Match(log, @"\[Host\] the options are closed: [\d.]+ s of game time, ([\d.]+) s more \(paused (\w+)\)");
            Assert.True(open.Success && closed.Success, log);
            // While the options are open, game time gained 0.00 s over the last 2 s and the pause
            // flag reads True.
            Assert.Equal("0.00 True", open.Groups[1].Value + " " + open.Groups[2].Value);
            // The value is parsed with InvariantCulture because the log writes a dot decimal.
            // After closing, more than 1 s must have passed and the pause must be off.
            Assert.True(float.Parse(closed.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture) > 1f && closed.Groups[2].Value == "False", closed.Value);
        }

        [Fact]
        public void TheOptionsChangedAreSavedAndReadBackOnTheNextStart()
        {
            // A unique temp folder keeps options saved by other runs from being read back; it is
            // deleted after both runs.
            string data = Path.Combine(Path.GetTempPath(), "menu-test-" + System.Guid.NewGuid().ToString("N"));
            HostRun.Run("server --players 4 --seconds 16 --port 0 --data " + data + " --pad options");
            string log = HostRun.Run("server --players 4 --seconds 8 --port 0 --data " + data + " --pad pause");
            Directory.Delete(data, true);

            // The second run only opens the pause, so these values must have come from the file
            // the first run saved.
            Assert.Contains("[Host] the options show: Menu_Music 0.8 (-1.9 dB), Menu_SFX 0.9 (-0.9 dB), Menu_VO 0.7 (-3.1 dB); SubtitlesToggle On, QuickPlayToggle Limited, TutorialToggle Off", log);
        }
    }
}
