/*
 * Holds each player's Final-level values: boosts, bidding money, bid, selected stand, game mode
 * and player type. The base sync code copies these values with CopyState and compares them with
 * IsEqual. Serialize and Deserialize pass straight to the base class and write or read none of
 * these fields.
 */
using System.Linq;
using UnityEngine.Networking;

namespace Frantics.Final
{
    public class FinalClientState : Frantics.UIClient.BaseClientState
    {
        public FinalClientState()
        {
            Boosts = new byte[0];
            MoneyForBidding = 0;
            // -1 means no stand is selected yet.
            SelectedStand = -1;
            Bid = 0;

            PlayFinalGame = GameSelection.FinalGameMode.On;
        }

        public byte[] Boosts { get; set; }
        public int MoneyForBidding { get; set; }
        public int Bid { get; set; }
        public int SelectedStand { get; set; }
        public GameSelection.FinalGameMode PlayFinalGame { get; set; }
        public FinalPlayerType PlayerType { get; set; }

        public override void CopyState(SyncState s)
        {
            base.CopyState(s);
            // Throws InvalidCastException if s is not a FinalClientState.
            FinalClientState st = (FinalClientState)s;

            // Copies the array reference, so both states share the same Boosts array.
            Boosts = st.Boosts;
            MoneyForBidding = st.MoneyForBidding;
            SelectedStand = st.SelectedStand;
            Bid = st.Bid;
            PlayFinalGame = st.PlayFinalGame;
            PlayerType = st.PlayerType;
        }

        public override bool IsEqual(SyncState s)
        {
            FinalClientState st = (FinalClientState)s;

            bool equal = (
                MoneyForBidding == st.MoneyForBidding &&
                Bid == st.Bid &&
                SelectedStand == st.SelectedStand &&
                PlayFinalGame == st.PlayFinalGame &&
                PlayerType == st.PlayerType);

            // If either Boosts array is null, the arrays are not compared, and the states can
            // still count as equal.
            if (equal && Boosts != null && st.Boosts != null)
                equal &= Enumerable.SequenceEqual(Boosts, st.Boosts);
                
            // The base comparison runs only when every Final field already matches.
            return equal && base.IsEqual(s);
        }

        public override void Deserialize(NetworkReader reader)
        {
            base.Deserialize(reader);
        }

        public override void Serialize(NetworkWriter writer)
        {
            base.Serialize(writer);
        }
    }
}
