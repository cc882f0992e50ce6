/*
 * Plays the end-of-game result for every player. Winners from the scoring manager get the
 * celebration sound, the Happy Hip animation, the win client state and an endless celebration; all
 * others get a lose animation and the lose client state.
 */
using UnityEngine;
using Frantics.PlayerComponents;
using Frantics.UIClient;
using Frantics.Core;
using LansaRex;
using System.Collections.Generic;
using System.Linq;

namespace Frantics.End
{
    public class EndPlayerManager : ServerPlayerManager
    {
        public void Celebrate()
        {
            var winners = ScoringManager.Instance.GetEndGameWinners(GetPlayerDataList()); 
            // Three shuffled offsets go to the first three losers in turn, and any further loser
            // gets 0. With four losers, for example, the fourth plays its lose animation at offset
            // 0.
            List<float> loseOffsets = new List<float> { 0.1f, 0.35f, 0.9f };
            loseOffsets.Shuffle();
            foreach(ServerPlayer player in Players)
            {
                if(winners.Contains(player.Guid))
                {
                    //WIN
                    AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_ENDGAMECELEBRATION, player.AvatarInfo.AvatarID, true);
                    player.AvatarView.TriggerAnimation("Happy Hip", true);             
                   


                    // The EndPlayer cast that follows requires every winner to be an EndPlayer.
                    SceneContext.GenericServersideClientStateManager.UpdateClientState(player.Guid, UIClientStates.WIN_GAME);

                    ((EndPlayer)player).CelebrateInfinitely();
                }
                else
                {
                    // LOSE
                    float loseOffset = 0f;
                    if (loseOffsets.Count > 0)
                    {
                        loseOffset = loseOffsets[0];
                        loseOffsets.RemoveAt(0);
                    }
                    player.AvatarView.TriggerAnimation("Lose Idle", true, "Lose Machine Random", loseOffset);
                    SceneContext.GenericServersideClientStateManager.UpdateClientState(player.Guid, UIClientStates.LOSE_GAME);
                }
            }
        }
    }
    
}
