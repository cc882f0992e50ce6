/*
 * Turns one finger's press and release into a screen-space swipe vector, raises it as a
 * SwipeFinished event through KNEvents, and draws start, middle and end graphics while the finger
 * is down. PointerDown records the start point both in screen pixels and on this object's plane in
 * world space. Update then follows the touch each frame, leaving a trail clone and sending the
 * swipe early once the finger has moved more than m_ThresholdWorldPoint from the start. PointerUp
 * sends the swipe on release if that has not already happened, and m_SwipeSended limits each press
 * to one event. SetVisibleDirections chooses which guide, hand and input-blocking objects show,
 * and the hand hint disappears after two swipes or when its timer runs out.
 */
using Frantics.Core;
using Frantics.UIClient;
using GalvoNor;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Frantics.Common
{
    public class GenericSwipeInput : BaseGameObject, IClientSceneContextInjector
    {
        /// <summary>
        /// Swipe holds the pixel difference between the touch at the moment of sending and the
        /// touch recorded in PointerDown.
        /// </summary>
        public class SwipeFinished : KNBaseEvent
        {
            public Vector2 Swipe;
        }

        /// <summary>
        /// These are bit flags, so All equals 15 and combinations such as Left | Up (5) are valid
        /// values for SetVisibleDirections.
        /// </summary>
        public enum SwipeDirections : byte
        {
            Left = 1,
            Right = 2,
            Up = 4,
            Down = 8,
            All = (Left | Right | Up | Down),
            None = 0
        }

        public ClientSceneContext ClientSceneContext { get; set; }

        private bool m_IsPointerDown = false;
        private Vector2 TapPosition
        {
            get
            {
                Vector2 ret = Vector2.zero;
                // Reads only the first touch, so at least one touch must be active whenever this
                // is read; with none, Input.touches is empty and the index throws.
                ret = Input.touches[0].position;
                return ret;
            }
        }

        private UIClientGeneric m_ClientUI;
        /// <summary>
        /// Projects the current touch onto this RectTransform's plane with the UI camera and
        /// compares the result with the world start point on x and y only, because worldTapPos is
        /// converted to a Vector2. For example, a start of (0,0) and a touch at (1.5,0) with a
        /// threshold of 1 give true while the pointer is down.
        /// </summary>
        private bool IsValidSwipe
        {
            get
            {

                Vector3 worldTapPos = Vector3.zero;

                RectTransformUtility.ScreenPointToWorldPointInRectangle(GetComponent<RectTransform>(), TapPosition, m_ClientUI.UICamera, out worldTapPos);

                return m_IsPointerDown &&
                       Vector2.Distance(m_SwipeWorldStartPos, worldTapPos) > m_ThresholdWorldPoint;
            }
        }

        [SerializeField]
        private bool m_VisualizeSwipe = true;

        [SerializeField]
        private Image m_StartSwipeGraphic = null;

        [SerializeField]
        private Image m_MiddleSwipeGraphic = null;

        [SerializeField]
        private Image m_EndSwipeGraphic = null;

        /// <summary>
        /// Holds one clone of the middle graphic for each frame the finger stays down; the clones
        /// are destroyed at the next PointerDown.
        /// </summary>
        private List<GameObject> m_MiddleGraphics = new List<GameObject>();

        [SerializeField]
        private float m_ThresholdWorldPoint = 1;

        [SerializeField]
        private GameObject[] m_SwipeDirectionImages = null;

        [SerializeField]
        private GameObject m_HintText = null;

        [SerializeField]
        private GameObject m_HandImage = null;

        [SerializeField]
        private GameObject m_HandImage4Way = null;

        [SerializeField]
        private GameObject m_HandImageJump = null;

        [SerializeField]
        private GameObject m_SwipeGuides = null;

        [SerializeField]
        private GameObject m_BlockInput = null;

        private bool m_CanSwipe;

        /// <summary>
        /// Counts down the seconds during which the hand hint may still show; once it reaches zero,
        /// m_CanShowInstruction stays false and the hint never returns.
        /// </summary>
        private float m_InstructionDuration = 20.0f;
        private bool m_CanShowInstruction = true;
        private int m_SwipesPerformedCount = 0;
        /// <summary>
        /// From the second swipe on, UpdateHandVisible keeps the hand hidden.
        /// </summary>
        private const int SwipesPerformedForHidingHelp = 2;

        private Vector2 m_SwipeStartPos = Vector2.zero;
        private Vector2 m_SwipeWorldStartPos = Vector2.zero;

        private SwipeDirections m_VisibleDirections = SwipeDirections.All;
        private int m_CurrentDirection = -1; // -1 = None, 0 = left, 1 = right, 2 = up, 3 = down
        /// <summary>
        /// Gives the time after which Update hides the direction arrow that VisualizeDirection
        /// turned on.
        /// </summary>
        private float m_LastSwipeInputTime;

        protected override void Awake()
        {
            base.Awake();
            this.Inject(gameObject);
        }

        protected override void Start()
        {
            base.Start();
            // m_ClientUI supplies the UICamera for every screen-to-world conversion, so it must be
            // found before any pointer call arrives.
            m_ClientUI = GetComponentInParent<UIClientGeneric>();
            m_StartSwipeGraphic.gameObject.SetActive(false);
            m_EndSwipeGraphic.gameObject.SetActive(false);
            m_MiddleSwipeGraphic.gameObject.SetActive(false);
            // Applies the serialized default (All) so the guides, hint and blocker match it from
            // the first frame.
            SetVisibleDirections(m_VisibleDirections);
        }

        public void SetVisibleDirections(SwipeDirections directions)
        {
            // With None, the blocker turns on and the guides turn off; any other value does the
            // reverse.
            m_BlockInput.SetActive(directions == SwipeDirections.None);
            m_SwipeGuides.SetActive(directions != SwipeDirections.None);

            m_VisibleDirections = directions;

            // Switch visual graphics
            if (directions == SwipeDirections.Up)
            {
                // Only the exact value Up picks the jump hand, so Up combined with another flag
                // still shows the four-way hand.
                m_HandImageJump.SetActive(true);
                m_HandImage4Way.SetActive(false);
            }
            else
            {
                m_HandImageJump.SetActive(false);
                m_HandImage4Way.SetActive(true);
            }

            // m_CanSwipe is true when any of the four bits is set: Left | Up gives 5 & 15 = 5, and
            // None gives 0. The flags drive only these visuals, because SendSwipe does not check
            // them.
            m_CanSwipe = ((byte)m_VisibleDirections & (byte)(SwipeDirections.Left |
                SwipeDirections.Right |
                SwipeDirections.Up |
                SwipeDirections.Down)) > 0;

            m_HintText.SetActive(m_CanSwipe);
            UpdateHandVisible();
        }

        private void Update()
        {
            // After the fade time has passed, this hides the last arrow, and it repeats on every
            // later frame until a new direction is set.
            if (m_LastSwipeInputTime < Time.time)
            {
                if (m_CurrentDirection != -1)
                {
                    m_SwipeDirectionImages[m_CurrentDirection].SetActive(false);
                }
            }

            if (m_IsPointerDown)
            {
                // The end graphic is shown for the whole drag and is placed only when the swipe
                // becomes valid.
                m_EndSwipeGraphic.gameObject.SetActive(m_VisualizeSwipe);

                Vector3 worldTapPos = Vector3.zero;
                RectTransformUtility.ScreenPointToWorldPointInRectangle(GetComponent<RectTransform>(), TapPosition, m_ClientUI.UICamera, out worldTapPos);


                // When the threshold is passed, SendSwipe clears m_IsPointerDown. The swipe
                // therefore fires mid-drag, and from the next frame no more trail is added,
                // although this frame still adds one clone.
                if (IsValidSwipe)
                {
                    m_EndSwipeGraphic.transform.position = worldTapPos;
                    SendSwipe();
                }

                // Adds one trail clone per frame under this object, and SetAsFirstSibling draws it
                // behind the other children.
                var middleGraphic = Instantiate(m_MiddleSwipeGraphic.gameObject, transform);
                middleGraphic.SetActive(m_VisualizeSwipe);
                middleGraphic.transform.position = worldTapPos;
                middleGraphic.transform.SetAsFirstSibling();
                m_MiddleGraphics.Add(middleGraphic);
            }

            if (!ClientSceneContext.ClientUI.SettingsPanel.gameObject.activeSelf)
            {
                // The hint timer pauses while the settings panel is open. This needs
                // ClientSceneContext to be set before the first Update.
                m_InstructionDuration -= Time.deltaTime;
                if (m_InstructionDuration <= 0)
                {
                    m_CanShowInstruction = false;
                    // Hides the hand directly, because UpdateHandVisible returns early once
                    // m_CanShowInstruction is false.
                    m_HandImage.SetActive(false);
                }
            }
        }

        private void UpdateHandVisible()
        {
            if (!m_CanShowInstruction)
            {
                return;
            }

            // The hand shows only when no finger is down, at least one direction is allowed, and
            // fewer than two swipes have been made.
            bool visible = !m_IsPointerDown && m_CanSwipe && m_SwipesPerformedCount < SwipesPerformedForHidingHelp;
            m_HandImage.SetActive(visible);
        }

        public void PointerDown()
        {
            // Re-arms the one-event guard for this press and clears the previous press's trail
            // before recording new start points.
            m_SwipeSended = false;
            for (int i = 0; i < m_MiddleGraphics.Count; i++)
            {
                Destroy(m_MiddleGraphics[i]);
            }
            m_MiddleGraphics.Clear();
            m_IsPointerDown = true;
            m_SwipeStartPos = TapPosition;

            m_StartSwipeGraphic.gameObject.SetActive(m_VisualizeSwipe);
            Vector3 worldTapPos = Vector3.zero;
            // The start graphic moves only when the projection succeeds, but m_SwipeWorldStartPos
            // is set from worldTapPos either way.
            if (RectTransformUtility.ScreenPointToWorldPointInRectangle(GetComponent<RectTransform>(), TapPosition, m_ClientUI.UICamera, out worldTapPos))
            {
                m_StartSwipeGraphic.transform.position = worldTapPos;
            }
            m_SwipeWorldStartPos = worldTapPos;

            UpdateHandVisible();
        }

        public void PointerUp()
        {
            // This returns early when no press started, and also when the swipe was already sent
            // mid-drag, since SendSwipe clears m_IsPointerDown.
            if (!m_IsPointerDown)
            {
                return;
            }
            m_IsPointerDown = false;

            UpdateHandVisible();

            // SendSwipe reads TapPosition, so the touch must still be present in Input.touches
            // when PointerUp is called.
            SendSwipe();


        }

        /// <summary>
        /// One-shot guard for the current press; only PointerDown resets it.
        /// </summary>
        bool m_SwipeSended = false;

        private void SendSwipe()
        {
            if (m_SwipeSended)
            {
                return;
            }
            m_SwipeSended = true;

            // Screen pixel delta: a start of (100,200) and a current touch of (400,210) give
            // (300,10).
            var swipe = TapPosition - m_SwipeStartPos;
            m_SwipesPerformedCount++;
            m_IsPointerDown = false;
            UpdateHandVisible();

            if (m_VisualizeSwipe)
            {

                var swipeMessage = new SwipeMessage { Swipe = swipe };
                // VisualizeDirection lights an arrow only when this value equals one of the four
                // unit axis vectors exactly; any other value hides all arrows.
                VisualizeDirection(swipeMessage.Normalized);
            }

            KNEvents.Instance.Raise(new SwipeFinished { Swipe = swipe });
            D.CoreLog($"SendSwipe {swipe} - startPos: {m_SwipeStartPos}, endPos: {TapPosition}");
        }

        private void VisualizeDirection(Vector2 dir)
        {
            // Requires at least four arrow objects, indexed left, right, up, down, which matches
            // the m_CurrentDirection codes.
            for (int i = 0; i < 4; i++)
            {
                m_SwipeDirectionImages[i].SetActive(false);
            }

            if (dir == Vector2.up)
            {
                m_CurrentDirection = 2;
            }
            else if (dir == Vector2.down)
            {
                m_CurrentDirection = 3;
            }
            else if (dir == Vector2.left)
            {
                m_CurrentDirection = 0;
            }
            else if (dir == Vector2.right)
            {
                m_CurrentDirection = 1;
            }
            else
            {
                m_CurrentDirection = -1;
            }

            if (m_CurrentDirection != -1)
            {
                // The arrow stays lit until this time, and then Update hides it.
                m_LastSwipeInputTime = Time.time + FranticsSettings.FlowConfig.SwipeFadeTime;
                m_SwipeDirectionImages[m_CurrentDirection].SetActive(true);
            }
        }


        protected override void OnEnable()
        {
            base.OnEnable();
            // Keeps input to a single touch so touches[0] is the finger being tracked; OnDisable
            // turns multi-touch back on.
            Input.multiTouchEnabled = false;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            Input.multiTouchEnabled = true;
        }
    }
}
