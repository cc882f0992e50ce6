/*
 * Builds each round's course by chaining track pieces between a fixed start piece and a fixed end
 * piece. Initialise copies three pools (part A with twist variants, part B, part C) into stacks,
 * and it must run before EnableTrack, which draws pieces from those stacks with
 * ShuffleStackAndPop. For each round, EnableTrack hides the previous pieces, chooses pieces from
 * the round index and the HotRules flags, reverses the middle order, and places each piece so that
 * its start meets the previous piece's end. It returns the spawn, the finish and the summed time.
 * The final list is kept so the next round can reuse pieces by index.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using GalvoNor;
using LansaRex;

namespace Frantics.Hot
{
    public class HotTrackManager : ExtendedMonoBehaviour
    {
        /// <summary>
        /// A part-A piece plus alternative versions of it, one of which round 3 can use when
        /// twisting part A.
        /// </summary>
        [Serializable]
        public class TrackWithTwists
        {
            public HotTrack Track;
            public HotTrack[] TrackTwists;
        }

        [SerializeField]
        private TrackWithTwists[] m_TracksAWithTwists;

        [SerializeField]
        private HotTrack[] m_TracksB;

        [SerializeField]
        private HotTrack[] m_TracksC;

        [SerializeField]
        private HotTrack m_StartTrack;

        [SerializeField]
        private HotTrack m_EndTrack;

        [SerializeField]
        private GameObject m_InvisibleWall;

        public class TrackInfo
        {
            public SpawnManager Spawn;
            public Transform FinishPos;
            public float TimeAllowed;
        }

        private Stack<TrackWithTwists> m_TracksWithTwistsStackA;
        private Stack<HotTrack> m_TracksStackB;
        private Stack<HotTrack> m_TracksStackC;

        /// <summary>
        /// The previous round's full itinerary in final order: the start piece at 0, then A, then B
        /// if present, then C, then the end piece. Later rounds read index 1 as A and index 2 as B.
        /// </summary>
        private List<HotTrack> m_LastTracks = new List<HotTrack>();
        /// <summary>
        /// The part-A group drawn most recently; round 3 needs it to pick a twist.
        /// </summary>
        private TrackWithTwists m_TrackAWithTwists;

        public void Initialise()
        {
            // A Stack built from an array pushes the elements in order, so the last array element
            // is on top before any shuffle.
            m_TracksWithTwistsStackA = new Stack<TrackWithTwists>(m_TracksAWithTwists);
            m_TracksStackB = new Stack<HotTrack>(m_TracksB);
            m_TracksStackC = new Stack<HotTrack>(m_TracksC);
        }

        // Typical use case requirements:
        // 1st round is part A. just one track.
        // 2nd round is part A (possibly random) + new part B. 2 tracks
        // 3rd round is part A (twisted) + random B + new part C
        public TrackInfo EnableTrack(int roundIdx, Vector3 startWorldPos)
        {
            TrackInfo returnTrack = new TrackInfo();

            // Every previous piece is hidden first; pieces reused this round are turned on again
            // in the placement loop.
            foreach (var track in m_LastTracks)
            {
                track.gameObject.SetActive(false);
            }

            List<HotTrack> itinerary = new List<HotTrack>();
            itinerary.Add(m_StartTrack);

            // Round 0 uses only a freshly drawn part A. A round index outside 0 to 2 gets only the
            // start and end pieces.
            if (roundIdx == 0)
            {
                m_TrackAWithTwists = m_TracksWithTwistsStackA.ShuffleStackAndPop();
                itinerary.Add(m_TrackAWithTwists.Track);
            }
            else if (roundIdx == 1)
            {
                // B is listed before A here; after the reversal below, A comes first.
                if (HotRules.Instance.Round2AddNewTrackPart)
                {
                    itinerary.Add(m_TracksStackB.ShuffleStackAndPop());
                }

                if (HotRules.Instance.Round2RandomisePartA && m_TracksWithTwistsStackA.Count > 0)
                {
                    m_TrackAWithTwists = m_TracksWithTwistsStackA.ShuffleStackAndPop();
                    itinerary.Add(m_TrackAWithTwists.Track);
                }
                else
                {
                    // Reuses last round's part A, which is at index 1 (the start piece is at 0),
                    // so round 0 must have run.
                    itinerary.Add(m_LastTracks[1]);
                }
            }
            else if (roundIdx == 2)
            {
                if (HotRules.Instance.Round3AddNewTrackPart)
                {
                    itinerary.Add(m_TracksStackC.ShuffleStackAndPop());
                }

                // A B piece exists only if round 2 added one; in that case m_LastTracks[2] is that
                // B.
                if (HotRules.Instance.Round2AddNewTrackPart)
                {
                    if (HotRules.Instance.Round3RandomisePartB && m_TracksStackB.Count > 0)
                    {
                        itinerary.Add(m_TracksStackB.ShuffleStackAndPop());
                    }
                    else
                    {
                        itinerary.Add(m_LastTracks[2]);
                    }
                }

                if (HotRules.Instance.Round3RandomisePartA && m_TracksWithTwistsStackA.Count > 0)
                {
                    m_TrackAWithTwists = m_TracksWithTwistsStackA.ShuffleStackAndPop();
                    itinerary.Add(m_TrackAWithTwists.Track);
                }
                else if (HotRules.Instance.Round3TwistPartA)
                {
                    // Picks a random variant of the part A drawn earlier; this relies on
                    // m_TrackAWithTwists being set by a previous round.
                    itinerary.Add(m_TrackAWithTwists.TrackTwists.Random());
                }
                else
                {
                    itinerary.Add(m_LastTracks[1]);
                }
            }

            // Keeps index 0 and reverses the rest. For example, round 3 builds [start, C, B, A],
            // which becomes [start, A, B, C], and the end piece is then appended.
            List<HotTrack> reversedItinerary = new List<HotTrack>();

            reversedItinerary.Add(itinerary[0]);
            for (int i = 1; i < itinerary.Count; i++)
            {
                reversedItinerary.Add(itinerary[itinerary.Count - i]);
            }

            itinerary = reversedItinerary;
            // The end piece is added after the reversal so it is always last.
            itinerary.Add(m_EndTrack);

            for (int i = 0; i < itinerary.Count; i++)
            {
                var track = itinerary[i];
                // The allowed time includes every piece, the start and end pieces too.
                returnTrack.TimeAllowed += track.AllowedTime;

                track.gameObject.SetActive(true);
                if (i == 0)
                {
                    // Puts the piece's local StartPosition on startWorldPos. For example, with
                    // startWorldPos (10,0,0) and StartPosition (2,0,0), the piece is placed at
                    // (8,0,0).
                    track.transform.position = startWorldPos - track.StartPosition;
                }
                else // hook up track to previous track's end
                {
                    var prevTrack = itinerary[i - 1];
                    // The previous piece has already been placed in this loop. Continuing the
                    // example, its end is at (8,0,0)+(20,1,0)=(28,1,0); a StartPosition of (2,0,0)
                    // gives (26,1,0).
                    track.transform.position = prevTrack.transform.position + prevTrack.EndPosition - track.StartPosition;
                }
            }

            // The spawn comes from the start piece and the finish from the end piece.
            returnTrack.Spawn = itinerary[0].Spawn;
            returnTrack.FinishPos = itinerary[itinerary.Count - 1].FinishPos;

            // Saved so the next call can hide these pieces and reuse them by index.
            m_LastTracks = itinerary;

            return returnTrack;
        }

        public void EnableInvisibleWall(bool enable)
        {
            m_InvisibleWall.gameObject.SetActive(enable);
        }
    }
}
