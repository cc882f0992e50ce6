/*
 * Builds a breakable wall each time the component is enabled, as a grid of child pieces
 * instantiated from a prefab and laid out by a row-major mask of cells. Filled cells become
 * upright pieces. Empty cells still get a piece, turned to -90 degrees around y so it shows as a
 * ghost. Every piece that has a JogOpeningDoor is kept in m_WallPieces with the configured
 * collision force. Open, called by JogStaticNinjaWallDoneTrigger, waits m_CrumbleWallDelay, then
 * opens every kept piece and moves it to the GroundOnlyCollision layer. In the editor,
 * OnDrawGizmos previews the filled cells with the same layout.
 */
using static D;
using GalvoNor;
using System.Collections.Generic;
using UnityEngine;

namespace Frantics.Jog
{
    public class JogStaticNinjaWall : BaseGameObject, IJogSceneContextInjector
    {
        [SerializeField]
        private GameObject m_WallPiecePrefab;

        private const int DEFAULT_WIDTH = 6;
        private const int DEFAULT_HEIGHT = 6;

        /// <summary>
        /// Row-major mask with m_WallWidth times m_WallHeight entries, row 0 at the top. Cell (x,
        /// row) is at index x + row * m_WallWidth, so in a 6 by 6 wall cell (2, 1) is index 8.
        /// </summary>
        [SerializeField]
        [HideInInspector]
        private bool[] m_WallCells;

        [SerializeField]
        private float m_CrumbleWallDelay = 0.3f;
        [SerializeField]
        private float m_OpenDoorSpeed = 0.3f;

        [SerializeField]
        private Vector3 m_CollisionForce = new Vector3(0, 10, 3);

        [SerializeField]
        private float m_WallPieceWidth = 1.37f;
        [SerializeField]
        private float m_WallPieceHeight = 1.0f;

        [SerializeField]
        private int m_WallWidth=DEFAULT_WIDTH;
        [SerializeField]
        private int m_WallHeight=DEFAULT_HEIGHT;

        /// <summary>
        /// Filled only by RebuildWall, with pieces that carry a JogOpeningDoor; CrumbleWall opens
        /// these.
        /// </summary>
        private List<JogOpeningDoor> m_WallPieces = new List<JogOpeningDoor>();

        public JogSceneContext JogSceneContext { get; set; }

        protected override void Awake()
        {
            base.Awake();
            this.Inject(gameObject);
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // Because the wall is rebuilt here, it is created whenever the object is enabled
            // rather than stored in the scene.
            RebuildWall();
        }

        public void RebuildWall()
        {
            int testSum = m_WallWidth * m_WallHeight;

            // A null mask, a zero or negative size, or a mask whose length does not match the size
            // logs an error and builds nothing. A 6 by 6 wall needs exactly 36 entries.
            if (m_WallCells == null || testSum <= 0 || m_WallCells.Length != testSum)
            {
                GameError.Invoke("Wall was configured wrongly, please check the settings: " + gameObject.name, null);
                return;
            }

            float totalWidth = m_WallPieceWidth * m_WallWidth;
            float totalHeight = m_WallPieceHeight * m_WallHeight;
            Vector3 cellSize = new Vector3
                (
                    m_WallPieceWidth,
                    m_WallPieceHeight,
                    0.1f
                );

            // Build wall
            for (int zCounter = 0; zCounter < m_WallHeight; zCounter++)
            { // depth
                // The outer loop walks rows from the top; the inner loop walks columns from the
                // left.
                for (int xCounter = 0; xCounter < m_WallWidth; xCounter++)
                { // lateral
                    Vector3 localPosition = cachedTransform.position;
                    // Left edges start half the total width to the left of the wall's x. With six
                    // pieces of width 1.37 the total is 8.22, so column 0 sits at x minus 4.11 and
                    // column 5 at x plus 2.74.
                    localPosition.x = localPosition.x - totalWidth / 2 + cellSize.x * xCounter; // base left
                    // y is absolute rather than offset from the wall's position. With height 6 and
                    // piece height 1, row 0 sits at y 5 and row 5 at y 0.
                    localPosition.y = (totalHeight - cellSize.y * zCounter - cellSize.y); // top down

                    // Pieces are parented to the wall. A prefab without JogOpeningDoor is still
                    // created but is not positioned or tracked.
                    GameObject gameObj = Instantiate(m_WallPiecePrefab, cachedTransform);
                    JogOpeningDoor obstacle = gameObj.GetComponent<JogOpeningDoor>();
                    if (obstacle != null)
                    {
                        obstacle.cachedTransform.position = localPosition;
                        
                        if (!m_WallCells[xCounter + zCounter * m_WallWidth])
                        {
                            // not willing to destroy game object on purpose
                            // we just want to see a "ghost" at this position
                            // let all of them "crumble"
                            Vector3 ghostRot = obstacle.cachedTransform.rotation.eulerAngles;
                            // Only the y angle is overwritten; x and z keep the prefab's rotation.
                            ghostRot.y = -90;
                            obstacle.cachedTransform.rotation = Quaternion.Euler(ghostRot);
                        }

                        obstacle.CollisionForce = m_CollisionForce;

                        m_WallPieces.Add(obstacle);
                    }
                }
            }
        }

        public void Open()
        {
            // CrumbleWall is invoked by name, so renaming the method stops the wall from opening
            // without a compile error. The wood door sound plays at once, before the delay.
            Invoke("CrumbleWall", m_CrumbleWallDelay);
            AudioHelper.PlayAudio(AudioList.Sounds.JOG_WOOD_DOOR);
        }

        private void CrumbleWall()
        {
            foreach (var wallPiece in m_WallPieces)
            {
                wallPiece.OpenDoor(m_OpenDoorSpeed);
                // Moving each opened piece to GroundOnlyCollision changes what it collides with
                // from then on.
                wallPiece.gameObject.layer = LayerMask.NameToLayer("GroundOnlyCollision");
            }
        }

        private void OnDrawGizmos()
        {
            int testSum = m_WallWidth * m_WallHeight;

            // Invalid settings skip drawing here, without the error that RebuildWall logs.
            if (m_WallCells == null || testSum <= 0 || m_WallCells.Length != testSum)
            {
                return;
            }
            float totalWidth = m_WallPieceWidth * m_WallWidth;
            float totalHeight = m_WallPieceHeight * m_WallHeight;
            Vector3 cellSize = new Vector3
                (
                    m_WallPieceWidth,
                    m_WallPieceHeight,
                    0.1f
                );

            for (int zCounter = 0; zCounter < m_WallHeight; zCounter++)
            {   // depth
                for (int xCounter = 0; xCounter < m_WallWidth; xCounter++)
                {   // lateral
                    if (m_WallCells[xCounter + zCounter * m_WallWidth])
                    {   // only draw those needed, we are not too picky here when performance for editing isn't something needed
                        Vector3 localPosition = cachedTransform.position;
                        // DrawCube takes a centre, so the position is shifted by half a cell from
                        // the left and top edges that RebuildWall uses. For a 6-high wall of
                        // 1-unit pieces, the row 0 centre is at y 5.5.
                        localPosition.x = localPosition.x - totalWidth / 2 + cellSize.x * xCounter + cellSize.x / 2; // base left
                        localPosition.y = (totalHeight - cellSize.y * zCounter - cellSize.y / 2); // top down

                        Color color = Color.black;
                        color.a = 0.5f;

                        Gizmos.color = color;
                        Gizmos.DrawCube(localPosition, cellSize * 0.95f);// Scale a little bit, for later merge anyway
                    }
                }
            }
        }
    }
}
