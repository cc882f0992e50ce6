using System.Collections.Generic;
using Frantics.Jog;
using UnityEngine;

namespace Frantics.Jog
{
    public class JogTurboGridManager : GalvoNor.BaseGameObject
    {
        /// <summary>
        /// Cell values below zero are markers, so any cell holding a value of zero or more is a
        /// player id; player ids must therefore never be negative.
        /// </summary>
        private const int EMPTY_CELL = -1;
        /// <summary>
        /// Obstacle cells fill a lane from row 0 up to its ground row, so IsGround treats them as
        /// solid floor.
        /// </summary>
        private const int OBSTACLE_CELL = -2;

        //  A position on the grid
        public struct Pos {
            public int x;
            public int y;
        }

        //  this is the grid, the x and y dimension is for the player coordinates

        private int[,] m_PlayersInGrid;

        //  very verbose, but from a playerId, you can get a position in the grid
        private Dictionary<int, Pos> m_PlayerToGrid;

        /// <summary>
        /// Per player, the time after which the next gravity step applies; SetPlayer and jumps push
        /// it one second ahead.
        /// </summary>
        private Dictionary<int, float> m_TimeToGravity;

        //  Just for driving changes on player movements 

        public class PlayerSituation {
            /// <summary>
            /// Set to +1 or -1 by SetPlayer only when the lane changes; vertical moves leave it at
            /// zero.
            /// </summary>
            public int MovedHorizontalOffset;
            public int MovedVerticalOffset;
            /// <summary>
            /// Holds the attempted direction on the pushing player only; other members of its stack
            /// get 0.
            /// </summary>
            public int PushFailOffset;
            public bool IsPushing;
            public bool IsPushed;
            public bool IsStacked;
            public bool IsStackedBottom;
            public bool OnGround;
            public bool JustJumped;
            /// <summary>
            /// Stays -1 when the cell below is empty, out of the grid, or an obstacle, since those
            /// are all negative.
            /// </summary>
            public int BottomPlayerId;

            public PlayerSituation () {

            }

            //  Clears the situation , you must call this after you drive the views
            public void Clear() {
                MovedHorizontalOffset = 0;
                MovedVerticalOffset = 0;
                PushFailOffset = 0;
                IsPushing = false;
                IsPushed = false;
                IsStacked = false;
                IsStackedBottom = false;
                OnGround = false;
                JustJumped = false;
                BottomPlayerId = -1;
            }

        }

        //  of course, this situation is per player
        private Dictionary<int, PlayerSituation> m_PlayerSituations;
        private List<int> m_PlayerIds;

        public bool IsGravityEnabled { get; set; }

        /// <summary>
        /// Each player gets at most one gravity step per second, and the timer still advances while
        /// gravity is off, so re-enabling it never causes a burst of steps.
        /// </summary>
        protected void Update()
        {
            if (m_PlayerIds==null) {
                return;
            }
            for (int index = 0; index < m_PlayerIds.Count; index++)
            {
                int pid = m_PlayerIds[index];
                if(m_TimeToGravity[pid] < Time.time) {
                    if(IsGravityEnabled) {
                        // -100 drops the player until it hits floor or another player, because the
                        // downward loop stops at the first failed step.
                        MovePlayerVertical(pid, -100);
                    }

                    m_TimeToGravity[pid] = Time.time + 1;
                }
            }
        }

        //  Call this when a player dies
        public void RemovePlayer( int playerId )
        {
            // Throws if the player was never placed or was already removed; players stacked above
            // are left hanging until their own gravity step.
            Pos p = m_PlayerToGrid[ playerId ];
            m_PlayersInGrid[p.x, p.y] = EMPTY_CELL;
            m_PlayerToGrid.Remove(playerId);
            m_PlayerSituations.Remove(playerId);
            m_PlayerIds.Remove(playerId);
            m_TimeToGravity.Remove(playerId);
        }

        //  Gets the situations, still relative to the last update, you should call this after each move cycle
        public Dictionary<int, PlayerSituation> GetPlayerSituations () {
            // Only the grounded and stack fields are recomputed here; the move flags keep whatever
            // the last moves set until ClearPlayerSituations runs.
            EvaluateSituations();
            return m_PlayerSituations;
        }

        public void ClearPlayerSituations() {
            for (int index = 0; index < m_PlayerIds.Count; index++)
            {
                m_PlayerSituations[m_PlayerIds[index]].Clear();
            }
        }


        /// <summary>
        /// Returns the live dictionary, so callers see later moves and must not modify it.
        /// </summary>
        public Dictionary<int, Pos> GetPlayerPositons () {
            return m_PlayerToGrid;
        }

        /// <summary>
        /// Must run before Update or any move call; until then m_PlayerIds is null and Update does
        /// nothing.
        /// </summary>
        public void InitWithLanesAndRows( int laneCount, int rowCount ) {
            //  create the grid and set all the positions empty
            IsGravityEnabled = true;
            m_PlayersInGrid = new int[laneCount, rowCount];
            for (int w = 0; w < laneCount; w++)
            {
                for (int h = 0; h < rowCount; h++)
                {
                    m_PlayersInGrid[w, h] = EMPTY_CELL;
                }
            }

            //  allocate the structures needed
            m_PlayerToGrid = new Dictionary<int, Pos>();
            m_TimeToGravity = new Dictionary<int, float>();
            m_PlayerIds = new List<int>();
            m_PlayerSituations = new Dictionary<int, PlayerSituation>();


            //  Subscribe to the event that indicates that a lane has an obstacle that needs to be updated in the grid,
            //  so we can know where can the player go
            GalvoNor.KNEvents.Instance.AddListener<Jog_GroundRowChanged>(this.OnGroundRowChanged);
        }

        private void OnGroundRowChanged(Jog_GroundRowChanged e)
        {
            int newGroundRow = e.GroundRow;
            int currentRow = 0;

            //  In order to update the grid correctly, we should remove the obstacles previously set
            int w = m_PlayersInGrid.GetLength(0);
            int h = m_PlayersInGrid.GetLength(1);
            // Clears this lane's old obstacle run from row 0 upward, stopping at the first
            // non-obstacle cell, before the new height is laid down.
            while (e.LaneIndex >= 0 && w > e.LaneIndex && currentRow >= 0 && h > currentRow && m_PlayersInGrid[e.LaneIndex, currentRow] == OBSTACLE_CELL)
            {
                m_PlayersInGrid[e.LaneIndex, currentRow] = EMPTY_CELL;
                currentRow++;
            }

            // setting the new jump boundaries
            if (e.LaneIndex >= 0)
            {
                currentRow = 0;
                // Example: with newGroundRow 3, a player in row 1 is forced up by 2 to row 3, then
                // rows 0 to 2 become obstacles.
                while (currentRow < newGroundRow)
                {
                    int playerId = m_PlayersInGrid[e.LaneIndex, currentRow];
                    //  we need to move any player on the way, on the next empty row
                    if (playerId != EMPTY_CELL && playerId != OBSTACLE_CELL)
                    {
                        // Forced so the lift happens even when the player is not grounded; if the
                        // cells above are full the player stays and its cell is overwritten with
                        // an obstacle below.
                        MovePlayerVertical(m_PlayersInGrid[e.LaneIndex, currentRow], newGroundRow - currentRow, true);
                    }

                    m_PlayersInGrid[e.LaneIndex, currentRow] = OBSTACLE_CELL;
                    currentRow++;
                }
            }

        }

        //  most basics grid utilities
        private bool IsEmpty(Pos position, int offsetHorizontal = 0, int offsetVertical = 0)
        {
            // Cells outside the grid read as empty, so out-of-range checks must use IsValid.
            return GetObjectInPosition(
                    position,
                    offsetHorizontal,
                    offsetVertical) == EMPTY_CELL;

        }

        private bool IsValid(Pos position, int offsetHorizontal = 0, int offsetVertical = 0)
        {
            position.x += offsetHorizontal;
            position.y += offsetVertical;

            if (position.x < 0 || position.x >= m_PlayersInGrid.GetLength(0))
            {
                return false;
            }
            if (position.y < 0 || position.y >= m_PlayersInGrid.GetLength(1))
            {
                return false;
            }

            return true;
        }

        private int GetObjectInPosition(Pos position, int offsetHorizontal = 0, int offsetVertical = 0)
        {
            position.x += offsetHorizontal;
            position.y += offsetVertical;

            if (!IsValid(position, 0, 0))
            {
                return EMPTY_CELL;
            }
            else
            {
                return m_PlayersInGrid[position.x, position.y];
            }
        }

        /// <summary>
        /// Anything below row 0 counts as ground, which is what stops a player at the bottom row.
        /// </summary>
        private bool IsGround(Pos position, int offsetHorizontal = 0, int offsetVertical = 0)
        {
            position.x += offsetHorizontal;
            position.y += offsetVertical;
            
            if (position.y < 0)
            {
                return true;
            }
            int objectOn = GetObjectInPosition(position, 0, 0);
            return objectOn == OBSTACLE_CELL;
        }

        //  Maintenance of the view state, becuase it seems weird that a player would change the position 
        //  independently of a source move(another player moving for example)
        private void EvaluateSituations()
        {
            for (int index = 0; index < m_PlayerIds.Count; index++)
            {
                int playerId = m_PlayerIds[index];
                Pos pos = m_PlayerToGrid[playerId];
                PlayerSituation ps = m_PlayerSituations[playerId];
                ps.OnGround = IsGround( pos, 0,-1 );
                ps.BottomPlayerId = GetObjectInPosition( pos , 0, -1);
                ps.IsStacked = GetObjectInPosition(pos, 0, 1) > -1 || ps.BottomPlayerId > -1;
                // True only for the lowest player of a stack, one with a player above but none
                // below.
                ps.IsStackedBottom = ps.IsStacked && !(ps.BottomPlayerId > -1);
            }
        }

        //  The actual moves on the grid from the player point of view
        //  All these utilities may act independently but they point to the same public interface of the class
        //  which is: MovePlayerHorizontal and MovePlayerVertical
        //  This API supposes that any cell may have other player except gound and obstacles, which has a special treatment.

        //  ONLY use this method to set a position in the grid.
        public void SetPlayer(int playerId, Pos position, int offsetHorizontal = 0, int offsetVertical=0)
        {
            position.x += offsetHorizontal;
            position.y += offsetVertical;
            // Logs and leaves everything unchanged if the target holds a player or an obstacle; a
            // target outside the grid reads as empty and would throw on the array write below.
            if (!IsEmpty(position, 0, 0))
            {
                D.GameError("Position is already occupied by " + GetObjectInPosition(position, 0, 0), null);
                return;
            }

            Pos oldPosition;
            if (m_PlayerToGrid.ContainsKey(playerId))
            {
                oldPosition = m_PlayerToGrid[playerId];
                m_PlayersInGrid[oldPosition.x, oldPosition.y] = EMPTY_CELL;
            }
            else
            {
                m_PlayerIds.Add(playerId);
                m_PlayerSituations.Add(playerId, new PlayerSituation());
                m_TimeToGravity[playerId] = Time.time + 1;
                // A new player has no previous cell, so it reports no horizontal movement.
                oldPosition = position;
            }

            // Restarts the one-second gravity delay only if it has already run out or lies at
            // least a second ahead; a timer still counting down keeps its value.
            if(m_TimeToGravity[ playerId ] <= Time.time || m_TimeToGravity[ playerId ] >= Time.time + 1) {
                m_TimeToGravity[ playerId ] = Time.time + 1;
            }

            if (oldPosition.x < position.x)
            {
                m_PlayerSituations[playerId].MovedHorizontalOffset = 1;
            }
            if (oldPosition.x > position.x)
            {
                m_PlayerSituations[playerId].MovedHorizontalOffset = -1;
            }
            m_PlayersInGrid[position.x, position.y] = playerId;
            m_PlayerToGrid[playerId] = position;
        }

        private bool HasPlayersOnTop( int playerId )
        {
            Pos checkPosition = m_PlayerToGrid[playerId];
            checkPosition.y += 1;
            return IsEmpty(
                    checkPosition);
        }

        //  Manages horizontal movement
        private bool CanStackMoveHorizontallyFreely( int playerId, int leftOrRight )
        {
            // Checks the target lane for every row the stack above this player occupies.
            bool freelyCanMove = true;
            int currentPlayerId = playerId;
            Pos position = m_PlayerToGrid[currentPlayerId];
            int stackSize = GetStackSizeFromPlayer(currentPlayerId);
            for (int index = 0; index < stackSize; index++)
            {
                if (!IsEmpty(position, leftOrRight, index))
                {
                    freelyCanMove = false;
                    break;
                }

            }
            return freelyCanMove;
        }


        /// <summary>
        /// Counts this player plus all occupied cells directly above; obstacles count too, since
        /// only empty cells end the count.
        /// </summary>
        private int GetStackSizeFromPlayer( int playerId ) {
            Pos position = m_PlayerToGrid[playerId];
            int size = 0;
            while (GetObjectInPosition(position,0,size) != EMPTY_CELL)
            {
                size++;
            }
            return size;
        }

        /// <summary>
        /// Walks downward while cells hold players and returns the lowest one; obstacles and the
        /// grid edge stop the walk.
        /// </summary>
        private int GetBottomStackPlayer(int playerId)
        {
            Pos position = m_PlayerToGrid[playerId];
            int size = 0;
            int bottomPlayerId = playerId;
            int onPlayerId;
            while ((onPlayerId = GetObjectInPosition(position, 0, size)) > -1)
            {
                bottomPlayerId = onPlayerId;
                size--;
            }
            return bottomPlayerId; 
        }


        //  This is the recursive function that translates a player one cell horizontally (if it can)
        private bool MovePlayerHorizontalByOne( int playerId, int leftOrRight, bool pushEnabled = true, bool isBeingPushed = false, bool isPushing = false)
        {

            Pos position = m_PlayerToGrid[playerId];     

            if (!IsValid(position, leftOrRight))
            {
                return false;
            }

            if (CanStackMoveHorizontallyFreely(playerId,leftOrRight))
            {
                // Moves members from the bottom up, so each lands in a cell the check above has
                // already found free.
                for (int stackIndex = 0; GetObjectInPosition(position, 0, stackIndex) != EMPTY_CELL; stackIndex++)
                {
                    int onTopPlayerId = GetObjectInPosition(position, 0, stackIndex);
                    SetPlayer(onTopPlayerId, position, leftOrRight, stackIndex);
                    if (isBeingPushed) {
                        m_PlayerSituations[onTopPlayerId].IsPushed = isBeingPushed;
                    }
                    if (isPushing) {
                        // Only the player that started the push is flagged; others in its stack
                        // are given false.
                        m_PlayerSituations[onTopPlayerId].IsPushing = (onTopPlayerId == playerId) && isPushing;
                    }
                }
                return true;
            }

            //  If I can't move freely because there are players in the way, the player may try to push the first one in the way
            if (pushEnabled)
            {
                int currentPosition = 0;
                int newPlayerId = EMPTY_CELL;
                // Finds the lowest occupant in the target lane beside this stack; an empty target
                // lane leaves newPlayerId at -1.
                while (GetObjectInPosition(position, 0, currentPosition) != EMPTY_CELL && newPlayerId == EMPTY_CELL)
                {
                    newPlayerId = GetObjectInPosition(position, leftOrRight, currentPosition);
                    currentPosition++;
                }
                bool success = false;
                if (newPlayerId != OBSTACLE_CELL)
                {
                    if (JogRules.Instance.RigidStacks && newPlayerId != OBSTACLE_CELL)
                    {
                        newPlayerId = GetBottomStackPlayer(newPlayerId);
                    }
                    // A stack may only push a rival stack whose size, counted from the pushed
                    // player, is no larger than its own.
                    if (GetStackSizeFromPlayer(playerId) >= GetStackSizeFromPlayer(newPlayerId))
                    {

                        // The pushed stack may not push in turn, so a push chain is one stack
                        // deep.
                        success = MovePlayerHorizontalByOne(newPlayerId, leftOrRight, false, true);
                    }
                }
                if (success)
                {
                    // After the rival stack has moved aside, this stack steps into the cells it
                    // vacated.
                    MovePlayerHorizontalByOne(playerId, leftOrRight, false,false,true);
                }
                else
                {
                    currentPosition = 0;
                    int onTopPlayerId = -1;
                    while ((onTopPlayerId = GetObjectInPosition(position, 0, currentPosition)) != EMPTY_CELL )
                    {
                        m_PlayerSituations[onTopPlayerId].PushFailOffset = (onTopPlayerId==playerId) ? leftOrRight : 0;
                        currentPosition++;
                    }
                }
                return success;
            }
            return false;
        }

        //  Based on the recursive method above.
        public void MovePlayerHorizontal( int playerId, int horizontalOffset )
        {           
            // Stops at the first blocked step, so a request for 3 can move 0 to 3 lanes.
            for (int deltaSteps = 0; deltaSteps < Mathf.Abs(horizontalOffset); deltaSteps++)
            {
                bool success = MovePlayerHorizontalByOne(playerId, horizontalOffset > 0 ? 1 : -1);
                if(!success) {
                    break;
                }
            }
            
        }

        //  Manages vertical movement
        private bool MovePlayerVerticalUp(int playerId)
        {
            Pos position = m_PlayerToGrid[playerId];

            if (!IsValid(position, 0, 1))
            {
                return false;
            }

            if (IsEmpty(position, 0, 1))
            {
                SetPlayer(playerId, position, 0, 1);
                return true;
            }
            else
            {
                int playerOnTopId = GetObjectInPosition(position, 0, 1);
                // Lifts everything above first, recursing upward; if the top of the stack hits the
                // grid edge nothing moves.
                bool success = MovePlayerVerticalUp(playerOnTopId);
                if (success)
                {
                    SetPlayer(playerId, position, 0, 1);
                }
                return success;
            }

        }

        private bool MovePlayerVerticalDown( int playerId, bool forced = false, int breakMoveAtPlayerId = -1)
        {
            Pos position = m_PlayerToGrid[ playerId ];

            //  is it valid to move
            if (!IsValid( position, 0, -1 ))
            {
                return false;
            }

            if (IsEmpty( position, 0, -1 ))
            {
                //  Looks a bit strange, but moves the entire stack
                if (JogRules.Instance.RigidStacks)
                {
                    int onTopId;
                    // Moves each cell from this player upward down by one until the first empty or
                    // obstacle cell, so the whole stack falls together.
                    while ( ( onTopId = GetObjectInPosition( position ) ) > -1 )
                    {
                        SetPlayer( onTopId, position, 0, -1 );
                        position.y++;
                        if( breakMoveAtPlayerId == onTopId )
                            break;
                    }
                }
                else
                {
                    SetPlayer( playerId, position, 0, -1 );
                }
                return true;
            }
            else if ( forced )
            {
                //  if the position is not empty, then we send the first player in this position in the opposite direction
                //  this sounds weird, because we should check the expectation for the push situation
                //  this is why i use bool forced, to indicate that the first jump didn't care about the pushing
                int bottomPlayerId = playerId;
                int onTopId;
                // Walks down to the lowest player in the blocking stack below, which is then moved
                // down, taking the stack above with it up to this player.
                while ( ( onTopId = GetObjectInPosition( position ) ) > -1 )
                {
                    bottomPlayerId = onTopId;
                    position.y--;
                }
                return MovePlayerVerticalDown( bottomPlayerId, false, playerId );
            }

            return false;
        }

        //  Interface of external API

        //---- these functions are just used to know if a jump can be performed,or if there's something around

        public bool IsOnGroundOrPlayer( int playerId ) {
            Pos position = m_PlayerToGrid[ playerId ];
            
            if(IsGround(position, 0, -1)) {
                return true;
            }

            if (GetObjectInPosition( position, 0, -1 ) != EMPTY_CELL) {
                return true;
            }
            return false;
        }

        public bool IsPlayerAround( int playerId, int offsetX, int offsetY ) {
            Pos position = m_PlayerToGrid[ playerId ];
            int pid = GetObjectInPosition( position, offsetX, offsetY );
            if( pid != EMPTY_CELL && pid != OBSTACLE_CELL ) {
                return true;
            }
            return false;
        }

        public bool JustGroundedOrOnPlayer( int playerId, bool lastGrounded ) {
            bool currentGrounded = IsOnGroundOrPlayer( playerId );
            if(currentGrounded && lastGrounded == false) {
                return true;
            }
            return false;
        }
        //-------


        //  Moves the player UP
        //  NOTE: I strongly recommend grounded check in forced=false mode
        public void MovePlayerVertical( int playerId, int verticalOffset, bool force = false )
        {
            // Upward moves need the player to stand on ground or another player unless force is
            // set; downward moves have no such check.
            if (verticalOffset > 0)
            {
                if (IsOnGroundOrPlayer(playerId) || force)
                {
                    for (int deltaSteps = 0; deltaSteps < verticalOffset; deltaSteps++)
                    {
                        bool success = MovePlayerVerticalUp(playerId);
                        if(success) {
                            m_PlayerSituations[ playerId ].JustJumped = true;
                            // Each successful step upward pushes the gravity timer a second ahead,
                            // so a jump hangs in the air for a second before falling.
                            m_TimeToGravity[ playerId ] = Time.time + 1;
                        } else {
                            break;
                        }
                    }
                    
                }
            }
            //  Moves the player DOWN
            else if(verticalOffset < 0)
            {
                for (int deltaSteps = 0; deltaSteps < Mathf.Abs(verticalOffset); deltaSteps++)
                {
                    bool success = MovePlayerVerticalDown(playerId, force);
                    if (!success) {
                        break;
                    }
                }

            }
        }

    }    
}
