/*
 * Holds the board data synced from the server: field dimensions, trap count, the trap type to
 * place, and flat byte arrays of occupied cells. CopyState and IsEqual let the base sync logic
 * take over a received snapshot and detect whether anything changed.
 */
using System.Linq;
using Frantics.UIClient;
using UnityEngine.Networking;

namespace Frantics.Trappy
{
    public class TrappyClientState : BaseClientState
    {
        /// <summary>
        /// Byte-backed, so a trap type fits in a single byte; a new state starts at BOMB.
        /// </summary>
        public enum TrapType : byte
        {
            BOMB,
            SPRING
        };
        
        /// <summary>
        /// Arrays start empty rather than null, so code that enumerates them works before the first
        /// update arrives.
        /// </summary>
        public TrappyClientState()
        {
            FieldsSizeX = 0;
            FieldsSizeY = 0;
            TrapCount = 3;
            TrapToPlace = TrapType.BOMB;
            PlayersPosition = new byte[0];
            BallonPosition = new byte[0];
            ObstaclesPosition = new byte[0];
            SpikesPosition = new byte[0];
        }

        public byte FieldsSizeX { get; set; }

        public byte FieldsSizeY { get; set; }
        
        public int TrapCount { get; set; }

        public TrapType TrapToPlace { get; set; }

        /// <summary>
        /// Position arrays are flat x,y pairs, as the client UI reads them: the bytes {3,5,4,1}
        /// mean cells (3,5) and (4,1).
        /// </summary>
        public byte[] PlayersPosition { get; set; }

        public byte[] BallonPosition { get; set; }

        public byte[] ObstaclesPosition { get; set; }

        public byte[] SpikesPosition { get; set; }

        public override void CopyState(SyncState s)
        {
            base.CopyState(s);
            var client = (TrappyClientState)s;

            FieldsSizeX = client.FieldsSizeX;
            FieldsSizeY = client.FieldsSizeY;

            TrapCount = client.TrapCount;

            TrapToPlace = client.TrapToPlace;
            
            // Array references are shared with the source state, not copied, so later changes to
            // the source's arrays show here too.
            PlayersPosition = client.PlayersPosition;
            BallonPosition = client.BallonPosition;
            ObstaclesPosition = client.ObstaclesPosition;
            SpikesPosition = client.SpikesPosition;
        }

        public override bool IsEqual(SyncState s)
        {
            // Scalar fields are checked first as a cheap early exit. Each position array is then
            // compared element by element with SequenceEqual, but only when both sides hold an
            // array. The base comparison runs last.
            var client = (TrappyClientState)s;

            var equal = FieldsSizeX == client.FieldsSizeX && 
                        FieldsSizeY == client.FieldsSizeY &&
                        TrapCount == client.TrapCount &&
                        TrapToPlace == client.TrapToPlace;

            if (!equal)
            {
                return false;
            }

            if (PlayersPosition != null && client.PlayersPosition != null)
            {
                equal &= PlayersPosition.SequenceEqual(client.PlayersPosition);
            }

            if (!equal)
            {
                return false;
            }

            if (BallonPosition != null && client.BallonPosition != null)
            {
                equal &= BallonPosition.SequenceEqual(client.BallonPosition);
            }

            if (!equal)
            {
                return false;
            }

            if (ObstaclesPosition != null && client.ObstaclesPosition != null)
            {
                equal &= ObstaclesPosition.SequenceEqual(client.ObstaclesPosition);
            }

            if (!equal)
            {
                return false;
            }

            if (SpikesPosition != null && client.SpikesPosition != null)
            {
                equal &= SpikesPosition.SequenceEqual(client.SpikesPosition);
            }
            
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
