using Xunit;

namespace Game.Tests
{
    /// <summary>The TV's in-play screens and sounds as a level runs them.</summary>
    public class InPlayScreensTests
    {
        [Fact]
        public void JogsCoverMusicRoundIntroAndSubtitleShowOnTheTv()
        {
            // The cover turns its pages away before Jog (it had not hidden after Walk), Jog's music plays,
            // the first round's intro shows its count and countdown, and the voice line after the practice
            // shows its subtitle (on in the other language of the debug controls).
            string log = HostRun.Run("server --players 4 --seconds 70 --development --press F9@Jog --pack Jog");
            string jog = log.Substring(log.IndexOf("SceneLoader: loading Jog_server"));
            Assert.DoesNotContain("Cover can't hide right now!", jog);
            Assert.Contains("Cover hidden!", jog);
            Assert.Contains("Changing music to JOG_MUSIC", jog);
            Assert.Contains("[TV] UISubtitles: ¡Otra vez!", jog);
            Assert.Contains("[TV] UIServerRoundCount: RONDA 1 DE 2", jog);
            Assert.Contains("[TV] CountdownUI: 3", jog);
        }
    }
}
