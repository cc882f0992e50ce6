/*
 * Starts a lobby and drives its game-state machine and an AI directly. The state must react only
 * to the exact GameplayResultEvent type, and changing to the current state must exit and re-enter
 * it. An AI must also match a state it was given as a raw byte value.
 */
using System;
using System.Collections.Generic;
using Frantics;
using Frantics.Auction;
using Frantics.Core;
using Frantics.Cust;
using GalvoNor;
using Xunit;

namespace Game.Tests
{
    /// <summary>The base framework's rules, through the running lobby's game classes.</summary>
    public class GalvoNorRulesTests
    {
        [Fact]
        public void GameStateDoesNotEndOnASubclassOfItsResultEvent()
        {
            CustGameState state = TvBoot.StartLobby().CustGameState;

            // A subclass of the result event is raised first and must leave the lobby state
            // unchanged; only the exact base type then moves the state to GAME_RESULT.
            KNEvents.Instance.Raise(new Auction_GameplayResultEvent { PlayerWinnersIndex = new int[0] });
            Assert.True(state.IsInState(CustGameState.EGameState.Lobby));

            KNEvents.Instance.Raise(new GameplayResultEvent { PlayerWinnersIndex = new int[0] });
            Assert.True(state.IsInState(GameStateBase.EGenericGameStates.GAME_RESULT));
        }

        [Fact]
        public void ChangingToTheCurrentStateExitsAndEntersItAgain()
        {
            CustGameState state = TvBoot.StartLobby().CustGameState;
            var exitedTo = new List<FSMState>();
            KNEvents.KNEventDelegate<GameplayEndIntroToRoundEvent> onExit = e => exitedTo.Add(e.ToState);
            KNEvents.Instance.AddListener(onExit);
            try
            {
                // The first change leaves the lobby. The second, to the same state, counts as a
                // new entry: the round goes to 2, and the intro's exit event fires once, naming
                // that same state as its target.
                state.ChangeState(GameStateBase.EGenericGameStates.INTRO_TO_ROUND);
                state.ChangeState(GameStateBase.EGenericGameStates.INTRO_TO_ROUND);
            }
            finally
            {
                // Removed in finally so the listener can't outlive the test on the shared event
                // bus.
                KNEvents.Instance.RemoveListener(onExit);
            }

            Assert.Equal(2, state.CurrentRound);
            Assert.True(Assert.Single(exitedTo) == GameStateBase.EGenericGameStates.INTRO_TO_ROUND);
        }

        [Fact]
        public void AiFindsItsStateByTheRawValueOfAPhonesByteState()
        {
            CustSceneContext lobby = TvBoot.StartLobby();
            GalvoNor.AI.BaseAI ai = lobby.CustPlayerManager.Players[0].AI;

            // The value is boxed as SyncEnum from FINISHED's byte, so the AI must compare states
            // by raw value rather than by enum type.
            ai.ChangeState((Enum)Enum.ToObject(typeof(SyncEnum), (byte)CustUIClientStates.FINISHED));

            Assert.True(ai.IsInState(CustUIClientStates.FINISHED));
        }
    }
}
