/*
 * Switches NapLoc's language and checks that the scoring manager's won message, and a TextMeshPro
 * label with a TextLocalizer, follow it.
 */
using System.Collections.Generic;
using System.Linq;
using Frantics.Core;
using LansaRex.BelmeLix;
using TMPro;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Text tables, fallback and relocalising. Each test puts back the language it found.</summary>
    public class LocalisationTests
    {
        [Fact]
        public void WonMessageIsSpanishWithTheWinnersNamesAlsoForATie()
        {
            TvBoot.Start();
            // The expected text uses the names the boot gave the network manager's players.
            List<PlayerData> players = MyNetworkManager.Instance.GetPlayers(true);
            string[] names = players.Select(p => p.PlayerName).ToArray();
            string before = NapLoc.Instance.CurrentLangCode;
            NapLoc.Instance.CurrentLangCode = "es-es";
            try
            {
                Assert.Equal("¡" + names[0] + " es el ganador!", ScoringManager.Instance.GetWonMessage(players.Take(1).ToList()));
                // For three winners the names are joined with ", " and " y " before the last,
                // followed by the tie wording.
                Assert.Equal("¡" + names[0] + ", " + names[1] + " y " + names[2] + " comparten la victoria!",
                    ScoringManager.Instance.GetWonMessage(players.Take(3).ToList()));
            }
            finally
            {
                NapLoc.Instance.CurrentLangCode = before;
            }
        }

        [Fact]
        public void TextLocalizerShowsItsKeyInEachNewLanguage()
        {
            TvBoot.Start();
            string before = NapLoc.Instance.CurrentLangCode;
            NapLoc.Instance.CurrentLangCode = "en-gb";
            try
            {
                var text = new GameObject("Title").AddComponent<TextMeshProUGUI>();
                // The label holds the key before the localizer is added, so the localizer takes
                // that key and replaces it at once with the English text.
                text.text = "GEN_Settings";
                text.fontSharedMaterial = new Material((Shader)null) { name = "Title Material" };
                text.gameObject.AddComponent<TextLocalizer>();
                Assert.Equal("Settings", text.text);

                NapLoc.Instance.CurrentLangCode = "es-es";
                // Setting CurrentLangCode alone rewrites the label. Switching back gives
                // "Settings" again, so the localizer keeps the original key rather than looking up
                // the shown text.
                Assert.Equal("Ajustes", text.text);

                NapLoc.Instance.CurrentLangCode = "en-gb";
                Assert.Equal("Settings", text.text);
            }
            finally
            {
                NapLoc.Instance.CurrentLangCode = before;
            }
        }
    }
}
