/*
 * Runs the server side of a round in which players ride a descending movement frame, pull chutes
 * or die, and then land. Controller messages arrive as events and are passed to the matching
 * player. Chute pulls and deaths count down the players still falling, and when none remain the
 * frame switches to fast speed. Once the frame is on the ground, each player that pulled a chute
 * claims a non-overlapping horizontal slot from a shared Segment and stores it in DesiredPos,
 * where NaN means no slot. Update releases queued players one per interval, and landings award
 * ordered safe-landing points until all players have landed.
 */
using System.Linq;
using System.Collections.Generic;
using System;
using GalvoNor;
using static AudioList;
using UnityEngine;
using System.Collections;

namespace Frantics.Chu
{
    public class ChuPlayerManager : Frantics.PlayerComponents.ServerPlayerManager, IChuSceneContextInjector
    {
        public ChuServerSceneContext ChuSceneContext {
            get;
            set;
        }
        /// <summary>
        /// A span of the landing line, given by its centre and width. A closed span is taken by a
        /// player and an open span is still free.
        /// </summary>
        public class SortingSegment
        {
            float m_Position;
            float m_Size = 2.0f;
            bool m_Open = true;
            public SortingSegment(float pos,float size,bool open = false)
            {
                m_Position = pos;
                m_Size = size;
                m_Open = open;
            }
            public float LeftBound
            {
                get
                {
                    return (m_Position - m_Size / 2.0f);
                }
            }
            public float RightBound
            {
                get
                {
                    return (m_Position + m_Size / 2.0f);
                }
            }
            public float Position
            {
                get
                {
                    return m_Position;
                }
            }
            public float Size
            {
                get
                {
                    return m_Size;
                }
            }
            public bool Open
            {
                get
                {
                    return m_Open;
                }
            }
            public void Restructure(float newPos,float newSize)
            {
                m_Position = newPos;
                m_Size = newSize;
            }
            /// <summary>
            /// Returns the centre nearest to pos at which a piece of the given width fits wholly
            /// inside this span, checking the left edge first. Example: span -5..5, pos 4.5, size
            /// 2: 4.5+1 exceeds 5, so the result is 5-1 = 4. Callers pass only sizes no larger than
            /// the span, so both clamps cannot apply at once.
            /// </summary>
            public float GetClosestPosition(float pos,float size)
            {
                if (pos - size / 2 < (LeftBound))
                {
                    return LeftBound + size / 2;
                }
                if (pos + size / 2 > RightBound)
                {
                    return RightBound - size / 2;
                }
                return pos;
            }
        }
        /// <summary>
        /// The whole landing line, centred at 0 and held as a list of spans that tile it. It starts
        /// as a single open span of the full width.
        /// </summary>
        public class Segment
        {
            float m_FullSize;
            List<SortingSegment> m_SegmentParts = new List<SortingSegment>();
            public Segment(float size)
            {
                m_FullSize = size;
                m_SegmentParts.Add(new SortingSegment(0, size,true));
            }
            /// <summary>
            /// Sorts the stored list by centre and replaces it, so the scans below see spans from
            /// left to right.
            /// </summary>
            public List<SortingSegment> SortedSegments
            {
                get
                {
                    m_SegmentParts = m_SegmentParts.OrderBy(p => p.Position).ToList();
                    return m_SegmentParts;
                }
            }
            public float ForceSplit(float pos, float size)
            {
                //check the position in any segment to see if there is a free bound part
                var targSeg = GetOverlapingSegment(pos);
                if (targSeg == null)
                {
                    return float.NaN;
                }
                m_SegmentParts.Remove(targSeg);
                m_SegmentParts.Add(new SortingSegment(0, 0, false));
                m_SegmentParts.Add(new SortingSegment(0, 0, false));
                return pos;
            }
            /// <summary>
            /// Claims a closed piece of width size at the free position nearest to pos and returns
            /// that centre, or NaN when no open span is wide enough. The chosen open span is
            /// replaced by the closed piece plus open leftovers on either side. Example on the
            /// initial span -5..5 with pos 3 and size 2: the piece covers 2..4, the left leftover
            /// is 7 wide centred at -1.5, and the right one is 1 wide centred at 4.5.
            /// </summary>
            public float Split(float pos,float size)
            {
                // Only open spans at least as wide as the piece are candidates, in left-to-right
                // order.
                var segs = SortedSegments.Where(p => p.Open && p.Size >= size).ToList();
                SortingSegment closestSegment = null;
                float closestPos = 9999;
                for (int i = 0; i < segs.Count; i++)
                {
                    float newPos = segs[i].GetClosestPosition(pos, size);
                    // The first pass seeds the best candidate with the first span, so the 9999
                    // start value is never used in a comparison.
                    if (closestSegment == null)
                    {
                        closestSegment = segs[0];
                        closestPos = segs[0].GetClosestPosition(pos, size);
                    }
                    // The strict comparison keeps the leftmost span when two spans give the same
                    // distance.
                    if (Math.Abs(newPos - pos) < Math.Abs(closestPos - pos))
                    {
                        closestSegment = segs[i];
                        closestPos = newPos;
                    }
                }
                if (closestSegment == null)
                {
                    return float.NaN;
                }
                m_SegmentParts.Remove(closestSegment);
                m_SegmentParts.Add(new SortingSegment(closestPos, size, false));
                
                // A leftover of zero width is not added, so a piece that fills its span exactly
                // leaves no empty open span behind.
                float leftPortion = Math.Abs(closestSegment.LeftBound - (closestPos - size / 2));
                if (leftPortion > 0)
                {
                    m_SegmentParts.Add(new SortingSegment(closestSegment.LeftBound + leftPortion / 2, leftPortion, true));
                }
                float rightPortion = Math.Abs(closestSegment.RightBound - (closestPos + size / 2));
                if (rightPortion > 0)
                {
                    m_SegmentParts.Add(new SortingSegment(closestSegment.RightBound - rightPortion / 2, rightPortion, true));
                }

                return closestPos;
            }
            /// <summary>
            /// Finds a position without claiming anything and returns NaN when no open span is wide
            /// enough.
            /// </summary>
            public float FindOpenPlace(float pos,float size)
            {
                var segs = SortedSegments.Where(p => p.Open && p.Size >= size).ToList();
                SortingSegment closestSegment = null;
                float closestPos = 9999;
                for (int i = 0; i < segs.Count; i++)
                {
                    float newPos = segs[i].GetClosestPosition(pos, size);
                    if (closestSegment == null)
                    {
                        closestSegment = segs[0];
                        closestPos = segs[0].GetClosestPosition(pos, size);
                    }
                    // Unlike Split, this keeps the candidate with the smallest clamped position,
                    // not the one nearest to pos.
                    if (newPos < closestPos)
                    {
                        closestSegment = segs[i];
                        closestPos = newPos;
                    }
                }
                if(closestSegment == null)
                {
                    global::D.Log("No close segment was found", "Chu: Sorting");
                    return float.NaN;
                }
                global::D.Log("Closest Segment was found: " + closestPos, "Chu: Sorting");
                return closestPos;
                
            }
            SortingSegment GetOverlapingSegment(float pos)
            {
                for (int i = 0; i < m_SegmentParts.Count; i++)
                {
                    if (m_SegmentParts[i].LeftBound < pos && m_SegmentParts[i].RightBound > pos)
                    {
                        return m_SegmentParts[i];
                    }
                }
                return null;
            }
            /// <summary>
            /// Resets the line to one open span of the full width and drops every claimed piece.
            /// </summary>
            public void ClearSegments()
            {
                this.m_SegmentParts.Clear();
                this.m_SegmentParts.Add(new SortingSegment(0, m_FullSize, true));
            }
        }

        /// <summary>
        /// Counts the players still falling. Each chute pull or death lowers it, and reaching zero
        /// triggers the fast frame.
        /// </summary>
        int m_ActivePlayerCount = 0;
        int m_LandedPlayersCount = 0;
        int m_SafeLandedCount = 0;

        /// <summary>
        /// Holds players parked until release. Because these are stacks, the most recently queued
        /// player comes out first, and Update empties the dead stack before the pulled one.
        /// </summary>
        Stack<ChuPlayer> m_DeadReleaseStack = new Stack<ChuPlayer>();
        Stack<ChuPlayer> m_PulledReleaseStack = new Stack<ChuPlayer>();
        /// <summary>
        /// Counts up during timed release, and a release happens each time it reaches the release
        /// interval.
        /// </summary>
        float m_TimedReleaseTimer;
        bool b_TimedReleaseTimerActive;

        Segment m_Segment;

        bool b_PlayersWalkingIn;

        #region SERVER_PLAYER_OVERRIDES
        protected override void Awake()
        {
            base.Awake();
            this.Inject(this.gameObject);

            KNEvents.Instance.AddListener<ChuGyroAxisMessageEvent>(OnGyroAxisMessage);
            KNEvents.Instance.AddListener<ChuButtonDownMessageEvent>(OnButtonDownMessage);
            KNEvents.Instance.AddListener<ChuButtonUpMessageEvent>(OnButtonUpMessage);

            KNEvents.Instance.AddListener<ChuPlayer.PlayerPulledChute>(OnPlayerPulledChute);
            KNEvents.Instance.AddListener<ChuPlayer.PlayerDied>(OnPlayerDied);
            KNEvents.Instance.AddListener<ChuPlayerMovementFrame.MovementFrameReachedGround>(OnFrameReachedGround);
            KNEvents.Instance.AddListener<ChuPlayer.PlayerLanded>(OnPlayerLanded);
        }
        /// <summary>
        /// The line width is twice the local X bound, so it runs from minus to plus the bound
        /// around the frame's centre. For example, a bound of 4 gives a width of 8 covering -4..4.
        /// The wide bound is used once the player count reaches the rule's minimum.
        /// </summary>
        protected override void OnPlayersInitialized()
        {
            base.OnPlayersInitialized();
            m_Segment = new Segment((PlayerCount >= ChuRules.Instance.MinPlayersForWideLevel ? ChuRules.Instance.PlayerLocalXBoundWide : ChuRules.Instance.PlayerLocalXBound) * 2);
            
        }
        protected override void OnPlayersCreated()
        {
            base.OnPlayersCreated();
            for (int i = 0; i < Players.Count; i++)
            {
                ((ChuPlayer)Players[i]).SetMovementFrameTransform(this.ChuSceneContext.PlayerMovementFrame.transform);
            }
            this.ChuSceneContext.SpecificServerUI.PlayersCreated();
        }
        void OnGyroAxisMessage(ChuGyroAxisMessageEvent e)
        {
            // Tilt input is ignored until the game has started.
            if(!this.ChuSceneContext.GameState.IsGameStarted)
            {
                return;
            }
            // The Y value is negated in the message itself before it is passed on. This means both
            // the movement update and the visual rotation see the flipped value.
            if(!ChuRules.Instance.InvertYAxisControls)
            {
                e.Message.gravityY *= -1;
            }
            UpdateMovementForID(e.PlayerGuid, e.Message);
            var p = (ChuPlayer)GetPlayerFromGuid(e.PlayerGuid);
            p.SetVisualRotationFromGyro(new Vector2(e.Message.GetCalculatedX(), e.Message.GetCalculatedY()));
        }
        public override void ResetPlayers()
        {
            base.ResetPlayers();
            for (int i = 0; i < Players.Count; i++)
            {
                Players[i].Reset();
                ((ChuPlayer)Players[i]).ResetAnimationsBetweenRounds();
            }
        }
        #endregion
        /// <summary>
        /// Clears the round's slots, stacks, timer and counters, and sets the falling count back to
        /// the player count.
        /// </summary>
        public void StartRound()
        {
            m_Segment.ClearSegments();
            global::D.GameLog("Player manager start round.");
            m_ActivePlayerCount = Players.Count;
            m_PulledReleaseStack.Clear();
            m_DeadReleaseStack.Clear();
            b_TimedReleaseTimerActive = false;
            m_LandedPlayersCount = 0;
            m_SafeLandedCount = 0;
        }
        void OnButtonDownMessage(ChuButtonDownMessageEvent e)
        {
            ((ChuPlayer)GetPlayerFromGuid(e.PlayerGuid)).ChuteButtonDown();
        }
        void OnButtonUpMessage(ChuButtonUpMessageEvent e)
        {
            ((ChuPlayer)GetPlayerFromGuid(e.PlayerGuid)).ChuteButtonUp();
        }
        /// <summary>
        /// If the frame is already on the ground, the player claims a slot at once from its current
        /// local x; otherwise OnFrameReachedGround claims it later. A DesiredPos that is not NaN
        /// means a slot is already held, so no second slot is claimed.
        /// </summary>
        void OnPlayerPulledChute(ChuPlayer.PlayerPulledChute e)
        {
            global::D.GameLog("PlayerManager: player pulled chute: " + GetPlayerIndex(e.playerGUID));
            m_ActivePlayerCount--;
            CheckForFastFrame();
            var p = (ChuPlayer)GetPlayerFromGuid(e.playerGUID);
            if (ChuSceneContext.PlayerMovementFrame.HasReachedGround)
            {
                if (float.IsNaN(p.DesiredPos))
                {
                    p.DesiredPos = m_Segment.Split(p.cachedTransform.localPosition.x, ChuRules.Instance.PlayerWidth);
                    if(float.IsNaN(p.DesiredPos))
                    {
                        global::D.GameLog("Failed to split segment: " + GetPlayerIndex(e.playerGUID));
                    }
                    
                }
            }
        }
        void OnPlayerDied(ChuPlayer.PlayerDied e)
        {
            global::D.GameLog("PlayerManager: player died: " + GetPlayerIndex(e.playerGUID));
            m_ActivePlayerCount--;
            CheckForFastFrame();
        }
        /// <summary>
        /// Queued players are frozen: the rigidbody becomes kinematic and the collider stays off
        /// until release. The Contains check stops a player from being pushed twice.
        /// </summary>
        public void AddToPulledQueue(ChuPlayer player)
        {
            if (!m_PulledReleaseStack.Contains(player))
            {
                global::D.GameLog("CHU: Player added to pulled queue: " + GetPlayerIndex(player.Guid));
                m_PulledReleaseStack.Push(player);
                player.IsQueued = true;
                player.cachedRigidbody.isKinematic = true;
                player.GetComponent<Collider>().enabled = false;
            }
        }
        /// <summary>
        /// A pulled player claims its slot only on release, from wherever it is at that moment. A
        /// NaN result is logged, and the player is released either way.
        /// </summary>
        void ReleaseNextPlayerFromPulledQueue()
        {
            var p = m_PulledReleaseStack.Pop();
            p.DesiredPos = m_Segment.Split(p.cachedTransform.localPosition.x, ChuRules.Instance.PlayerWidth);
            if (float.IsNaN(p.DesiredPos))
            {
                global::D.GameLog("CHU: Failed to split segment on exiting queue: " + GetPlayerIndex(p.Guid));
            }
            else
            {
                global::D.GameLog("CHU: Split segment on exiting queue: " + GetPlayerIndex(p.Guid) + " || segment: " + p.DesiredPos);
            }
            p.IsQueued = false;
            p.cachedRigidbody.isKinematic = false;
            p.GetComponent<Collider>().enabled = true;
        }
        public void AddToDeadQueue(ChuPlayer player)
        {
            if (!m_DeadReleaseStack.Contains(player))
            {
                m_DeadReleaseStack.Push(player);
                player.IsQueued = true;
                player.cachedRigidbody.isKinematic = true;
                player.GetComponent<Collider>().enabled = false;
            }
        }
        /// <summary>
        /// Dead players are unfrozen without claiming a slot.
        /// </summary>
        void ReleaseNextPlayerFromDeadQueue()
        {
            var p = m_DeadReleaseStack.Pop();
            p.IsQueued = false;
            p.cachedRigidbody.isKinematic = false;
            p.GetComponent<Collider>().enabled = true;
        }
        public Vector3 GetPulledChuteLandPosition()
        {
            return Vector3.zero;
        }
        /// <summary>
        /// Claims slots for each alive, unqueued player that pulled a chute and holds none yet.
        /// This is done in player order, so earlier players get first pick of nearby space.
        /// </summary>
        void OnFrameReachedGround (ChuPlayerMovementFrame.MovementFrameReachedGround e)
        {
            for (int i = 0; i < PlayerCount; i++)
            {
                var p = (ChuPlayer)Players[i];
                if (p.IsAlive && !p.IsQueued && p.CurrentState == ChuPlayer.EPlayerState.PULLED_CHUTE && float.IsNaN(p.DesiredPos))
                {
                    p.DesiredPos = m_Segment.Split(p.cachedTransform.localPosition.x, ChuRules.Instance.PlayerWidth);
                }
            }
        }
        public void SplitPlayer(ChuPlayer player)
        {
            player.DesiredPos = m_Segment.Split(player.cachedTransform.localPosition.x, ChuRules.Instance.PlayerWidth);
        }
        public void TriggerAllPlayersSeeCoin()
        {
            foreach (ChuPlayer p in Players)
            {
                p.TriggerSeeCoin();
            }
            PlayExcitedSounds();
        }
        public void HideAllPlayers()
        {
            Players.ForEach((p) => { p.gameObject.SetActive(false); });
        }
        /// <summary>
        /// Every landing counts toward the all-landed check, but only safe landings during the
        /// ROUND state score points.
        /// </summary>
        void OnPlayerLanded(ChuPlayer.PlayerLanded e)
        {
            m_LandedPlayersCount++;
            if (e.safe && this.SceneContext.GameState.CurrentState == Frantics.Core.GameStateBase.EGenericGameStates.ROUND)
            {
                //be in safe-land state
                if (m_SafeLandedCount < ChuRules.Instance.PointsForSafeLanding.Count)
                {
                    // Points come from the safe-landing list by landing order, multiplied by the
                    // player's multiplier. With a list of 5, 3, 1 and a multiplier of 2, the first
                    // safe lander gets 10 and the fourth gets nothing, though it is still counted.
                    KNEvents.Instance.Raise(new OnPlayerGainedPointsEvent
                    {
                        PlayerIndex = e.player.PlayerID,
                        Addition = ChuRules.Instance.PointsForSafeLanding[m_SafeLandedCount] * e.player.ScoreMultiplier,
                        RoundNumber = this.SceneContext.GameState.CurrentRound
                    });
                }
                m_SafeLandedCount++;

                KNEvents.Instance.Raise(new LansaRex.CameraSystem.BaseModularCameraController.ShakeCamera()
                {
                    duration = ChuRules.Instance.ShakePlayerLandedSafeDuration,
                    intensity = ChuRules.Instance.ShakePlayerLandedSafeIntensity
                });
            }
            else
            {
                //unsafe
                KNEvents.Instance.Raise(new LansaRex.CameraSystem.BaseModularCameraController.ShakeCamera()
                {
                    duration = ChuRules.Instance.ShakePlayerLandedUnsafeDuration,
                    intensity = ChuRules.Instance.ShakePlayerLandedUnsafeIntensity
                });
            }
            // The equality fires once per round, when the last player lands, because the counter
            // is reset only in StartRound.
            if (m_LandedPlayersCount == Players.Count)
            {
                StartCoroutine(ChuSceneContext.SpecificGameState.AllPlayersLanded());
            }
        }
        /// <summary>
        /// Once no player is still falling, the frame speeds up and the end camera is set.
        /// </summary>
        void CheckForFastFrame()
        {
            if (m_ActivePlayerCount == 0)
            {
                ChuSceneContext.PlayerMovementFrame.SetFastSpeed();
                ((ChuCameraController)ChuSceneContext.CameraController).SetEndCamera(1);
            }
        }
        protected override void OnEndGyroCalibration()
        {
            
        }
        public void StartWalkIn()
        {
            ChangeAllPlayerState(ChuPlayer.EPlayerState.WALKING);
        }
        /// <summary>
        /// Timed release starts only after the frame has landed and no player is FREE_MOVING, and
        /// only when a stack holds someone.
        /// </summary>
        protected override void Update()
        {
            base.Update();
            if (b_PlayersWalkingIn)
            {
                return;
            }

            if (!b_TimedReleaseTimerActive && ChuSceneContext.PlayerMovementFrame.HasReachedGround)
            {
                if(Players.Any(p => p.CurrentState == ChuPlayer.EPlayerState.FREE_MOVING))
                {
                    return;
                }
                if(m_DeadReleaseStack.Count>0 || m_PulledReleaseStack.Count>0)
                {
                    b_TimedReleaseTimerActive = true;
                    // The start value sets the first delay. If some player is still alive and
                    // unqueued, the timer starts at minus the interval, so the first release waits
                    // two intervals. Otherwise it starts at the interval, so the first release
                    // happens on the next frame. With an interval of 1.5, that means 3 seconds
                    // versus at once, then one release every 1.5 seconds.
                    m_TimedReleaseTimer = Players.Any(p => !((ChuPlayer)p).IsQueued && p.IsAlive) ? -ChuRules.Instance.PlayerTimedReleaseInterval : ChuRules.Instance.PlayerTimedReleaseInterval;
                }
            }

            if (b_TimedReleaseTimerActive)
            {
                //start releasing people

                m_TimedReleaseTimer += Time.deltaTime;
                if (m_TimedReleaseTimer >= ChuRules.Instance.PlayerTimedReleaseInterval)
                {
                    // Subtracting instead of zeroing carries the leftover time into the next
                    // interval.
                    m_TimedReleaseTimer -= ChuRules.Instance.PlayerTimedReleaseInterval;
                    if (m_DeadReleaseStack.Count > 0)
                    {
                        ReleaseNextPlayerFromDeadQueue();
                    }
                    else if (m_PulledReleaseStack.Count > 0)
                    {
                        ReleaseNextPlayerFromPulledQueue();
                    }

                    // The timer turns off once both stacks are empty, which lets Update start a
                    // new release cycle later.
                    if (m_PulledReleaseStack.Count == 0 && m_DeadReleaseStack.Count == 0)
                    {
                        b_TimedReleaseTimerActive = false;
                    }
                }
            }


        }

        public void ApplyBoosts()
        {
            foreach(ChuPlayer p in Players)
            {
                p.ApplyAndClearCurrentBoost();
            }
        }

        public void StartJump()
        {
            ChangeAllPlayerState(ChuPlayer.EPlayerState.START_JUMP);
            StartCoroutine(PlayRandomAnimalSoundsInSuccession(Sounds.CHS_DUMMY_GREATJUMP));
        }

        public void PlayExcitedSounds()
        {
            StartCoroutine(PlayRandomAnimalSoundsInSuccession(Sounds.CHS_DUMMY_EXCITED, 0.2f));
        }

        /// <summary>
        /// Plays the sound for a random player's avatar, then waits for the clip length plus the
        /// extra delay. It then plays the sound for a second, different entry if one is left, so at
        /// most two sounds play.
        /// </summary>
        private IEnumerator PlayRandomAnimalSoundsInSuccession(Sounds soundId, float delay = 0f)
        {
            List<int> possibleIds = Players.Select(p => p.AvatarInfo.AvatarID).ToList();
            int rnd = UnityEngine.Random.Range(0, possibleIds.Count);
            var aus = AudioHelper.PlayAvatarAudio(soundId, possibleIds[rnd]);
            possibleIds.RemoveAt(rnd);

            yield return new WaitForSeconds(aus.ClipLength);
            yield return new WaitForSeconds(delay);

            if (possibleIds.Count > 0)
            {
                rnd = UnityEngine.Random.Range(0, possibleIds.Count);
                aus = AudioHelper.PlayAvatarAudio(soundId, possibleIds[rnd]);
            }

            yield return null;
        }
    }
}
