/*
 * Builds localized display strings for the server UI. GetFormattedPlayerName turns one player into
 * an optionally upper-cased, colored name; GetPlayersConcatString joins several of those with
 * localized separators; GetWinnersString places that list in a sentence chosen by winner count.
 * GetRoundText picks a round label.
 */
using System.Collections.Generic;
using Frantics.Core;
using LansaRex;
using UnityEngine;

namespace Frantics.UIServer
{
	public static class UIServerHelper
	{
		public static string GetFormattedPlayerName(PlayerData player, bool toUpper = true)
		{
			var playerName = player.PlayerName;
			// Upper-casing happens before NapEnglishRTLFixed and HTMLColored, so only the name
			// text is changed and the color markup added afterwards is not.
			if (toUpper) playerName = playerName.ToUpper();
			playerName = playerName.NapEnglishRTLFixed();
			return playerName.HTMLColored(player.UIColor);
		}

		public static string GetPlayersConcatString(List<PlayerData> playerDatas)
		{
			string playerNames = string.Empty;

			// For players A, B, C this builds A + GEN_NameConcat + B + GEN_NameConcatLast + C. Two
			// players get only the last separator, one player gets no separator, and an empty list
			// returns an empty string.
			for (int i = 0; i < playerDatas.Count; i++)
			{
				playerNames += GetFormattedPlayerName(playerDatas[i]);

				// Stops after the final name so no separator trails it.
				if (i == playerDatas.Count - 1) break;

				if (i < playerDatas.Count - 2)
					playerNames += "GEN_NameConcat".NapLocalized();
				else
					playerNames += "GEN_NameConcatLast".NapLocalized();
			}

			return playerNames;
		}

		public static string GetWinnersString(List<PlayerData> winnerDatas)
		{
			var text = string.Empty;
			int winnerCount = winnerDatas.Count;

			// Zero winners skips the name list entirely; one winner and several winners use
			// different localized templates, each filled with the joined names.
			if (winnerCount == 0)
			{
				text = "RES_WinnerNobodyGame".NapLocalized();
			}
			else
			{
				var textKey = winnerCount == 1 ? "RES_WinnerSolo" : "RES_WinnerMulti";

				var winningPlayersNames = GetPlayersConcatString(winnerDatas);

				text = textKey.NapLocalized(winningPlayersNames);
			}

			return text;
		}

		public static string GetRoundText(GameRules.WinningCondition condition, bool isLastRound, bool isFixedRoundsCount, int currentRound, int gameTimeLeft )
		{
			var text = string.Empty;
			// A game of one round gets an empty string. Otherwise the last round takes precedence
			// over the "X of Y" form, and "X" alone is used when the round count is not fixed.
			if ( condition.RoundCount > 1 )
			{
				if ( isLastRound )
				{
					text = "GEN_RoundLast".NapLocalized();
				}
				else if ( isFixedRoundsCount )
				{
					text = "GEN_RoundXofX".NapLocalized(currentRound.ToString(), condition.RoundCount.ToString());
				}
				else
				{
					text = "GEN_RoundX".NapLocalized(currentRound.ToString());
				}
			}
			return text;
		}
	}
}
