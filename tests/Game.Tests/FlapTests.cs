using System.Linq;
using System.Text.RegularExpressions;
using Frantics.Flap;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class FlapTests
    {
        [Fact]
        public void FlapScoresTheLivesLeftEachRound()
        {
            string log = HostRun.Run("server --players 4 --seconds 360 --pack Flap");

            // A round scores each player that finishes (or outlasts the countdown) its lives left
            // of three, one fewer for each of its deaths (those of the countdown's penalty aside);
            // a player dead three times is out and scores nothing.
            string game = log.Substring(0, log.IndexOf("ScoringManager: results"));
            string[] rounds = game.Split("OnEnterIntroToRound").Skip(1).ToArray();
            Assert.Equal(2, rounds.Length);
            foreach (string round in rounds)
            {
                foreach (string animal in new[] { "Baboon", "Chicken", "Cow", "Elephant" })
                {
                    int deaths = Regex.Matches(round, "CHS_" + animal.ToUpperInvariant() + "_ExplodedElimination").Count;
                    Match score = Regex.Match(round, "ScoringManager: " + animal + @" has (\d) points in round");
                    if (score.Success)
                    {
                        Assert.InRange(int.Parse(score.Groups[1].Value), 1, 3 - deaths);
                    }
                    else
                    {
                        Assert.Equal(3, deaths);
                    }
                }
            }
            Assert.Contains("FlowManager: level Flap complete", log);
            Assert.Contains("FlowManager: loading level End", log);
            Assert.DoesNotContain("[Exception]", log);
        }

        [Fact]
        public void ALandedFlyerThatLosesTheGroundStaysLandedForItsGraceTime()
        {
            // A landed player turns to flying only when its ground checker has reported no contact for
            // more than 0.2 s (the AI's first burst lifts it off the start).
            TvBoot.Start(4, "Flap");
            FlapPlayer lifted = null;
            float liftedAt = 0f;
            for (int frame = 0; frame < 6000; frame++)
            {
                Engine.Step();
                if (lifted != null && lifted.IsInState(FlapPlayer.EPlayerState.FLYING))
                {
                    Assert.True(Time.time - liftedAt >= 0.15f, "flying " + (Time.time - liftedAt) + " s after losing the ground");
                    return;
                }
                if (lifted == null || !lifted.Grounded || lifted.GetComponentInChildren<FlapGroundChecker>(true).IsGrounded)
                {
                    lifted = Object.FindObjectsOfType<FlapPlayer>().FirstOrDefault(p => p.Grounded && !p.GetComponentInChildren<FlapGroundChecker>(true).IsGrounded);
                    liftedAt = Time.time;
                }
            }
            Assert.Fail("no landed player was seen off the ground");
        }
    }
}
