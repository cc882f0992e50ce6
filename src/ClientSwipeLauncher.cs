/*
 * Turns a one-finger swipe into a launch vector for a touch client: StartSwipe (or any lone touch
 * when b_CanStartEverywhere is set) picks a finger and records the start image's screen point, and
 * Update then follows that finger. While it moves, Update clamps its offset to SwipeLength, draws
 * the pull arm and raises LaunchUpdateEvent whenever the end point changes. When the finger lifts,
 * Update sends one final event with Launch set and then Reset returns everything to idle. All
 * events carry the single shared m_Launch message, and pause events either reset it or resend its
 * current state.
 */
using UnityEngine;
using UnityEngine.UI;
using GalvoNor;
using Frantics.UIClient;
using Frantics;

public partial class ClientSwipeLauncher : BaseGameObject
{
    /// <summary>
    /// Every raise passes the same m_Launch instance, so its fields keep changing after the event
    /// has been handled.
    /// </summary>
    public class LaunchUpdateEvent : KNBaseEvent
    {
        public LaunchMessage launchData;
    }

    /// <summary>
    /// The LauncherPosition setter turns each value into container and start image offsets, a
    /// rotation for TOP, and a choice of which dotted circle is shown.
    /// </summary>
    public enum LauncherPositionEnum
    {
        TOP, CENTER, BOTTOM
    };

    /// <summary>
    /// True from StartSwipe until the tracked finger is released; only while it is true does Update
    /// follow m_SwipingFingerId.
    /// </summary>
    private bool m_IsActive = false;

    [SerializeField][Header("Scene references")]
    private Canvas m_Canvas;


    [SerializeField][Header("UI references")]
    private GameObject m_Instruction;
    [SerializeField]
    private RectTransform m_LauncherContainer;
    [SerializeField]
    private RectTransform m_PullArmContainer;
    [SerializeField]
    private Image m_StartImage;

    [SerializeField]
    private Image m_EffectIcon;

    [SerializeField][Header("Circle")]
    private Image m_FullDottedCircle; 
    [SerializeField]
    private Image m_PartialDottedCircle;

    [SerializeField][Header("Configuration")]
    private LauncherPositionEnum m_LauncherPosition;
    [SerializeField]
    private bool m_ShowCenterImage = true;
    /// <summary>
    /// When true, Update starts a swipe on any frame with exactly one touch and no active swipe,
    /// with no outside call to StartSwipe.
    /// </summary>
    [SerializeField]
    private bool b_CanStartEverywhere = false;
    /// <summary>
    /// Negates only the reported NormalisedSwipe, not the drawn arm; choosing CENTER forces it on.
    /// </summary>
    [SerializeField]
    private bool m_FlipDirection = false;
    /// <summary>
    /// Pull arm height that Reset restores in the idle pose.
    /// </summary>
    [SerializeField]
    private float m_HoleYOffset = 150.0f;
    /// <summary>
    /// Swipes whose normalised length falls below this report a zero vector and never launch; the
    /// public setter clamps to 0..1, but the serialized value is used unclamped.
    /// </summary>
    [SerializeField]
    private float m_MinimumMagnitude = 0;

    /// <summary>
    /// Uses the nearest parent Canvas when none is assigned and caches it in m_Canvas.
    /// </summary>
    private Canvas Canvas
    {
        get
        {
            if (!m_Canvas)
            {
                m_Canvas = GetComponentInParent<Canvas>();
            }
            return m_Canvas;
        }
    }

    /// <summary>
    /// Write-only. TOP adds 447 to the start image's current y, CENTER sets an absolute y of 652,
    /// and BOTTOM leaves y unchanged, so TOP offsets build up if the setter runs again.
    /// </summary>
    public LauncherPositionEnum LauncherPosition
    {
        set
        {
            m_LauncherPosition = value;

            float containerYOffset = 0;
            float startImageYOffset = m_StartImage.rectTransform.anchoredPosition.y;
            switch (m_LauncherPosition)
            {
                case LauncherPositionEnum.TOP:
                    {
                        containerYOffset = 400;
                        startImageYOffset += 447;
                        // Rotates the whole launcher 180 degrees for TOP and mirrors the effect
                        // icon vertically inside the rotated container.
                        m_LauncherContainer.localRotation = Quaternion.Euler(0.0f, 0.0f, 180.0f);
                        m_EffectIcon.rectTransform.localScale = new Vector3(1, -1f, 1);
                        break;
                    }

                case LauncherPositionEnum.CENTER:
                    {
                        // Nothing here clears this flag, so it stays on even if a later call picks
                        // another position.
                        m_FlipDirection = true;
                        containerYOffset = -456.0f;
                        startImageYOffset = 652.0f;
                        break;
                    }

                case LauncherPositionEnum.BOTTOM:
                    {
                        containerYOffset = -894;
                        break;
                    }
            }
            m_LauncherContainer.anchoredPosition = new Vector2(m_LauncherContainer.anchoredPosition.x, containerYOffset);
            m_StartImage.rectTransform.anchoredPosition = new Vector2(m_StartImage.rectTransform.anchoredPosition.x, startImageYOffset);

            // Awake hides both circles first, and this call then shows only the one that matches
            // the new position.
            ShowDottedCircle(true);
        }
    }

    public float LauncherMinimumMagnitude
    {
        set
        {
            m_MinimumMagnitude = Mathf.Clamp01(value);
        }
    }

    public Vector2 NormalisedSwipe { get { return m_NormalisedSwipe; } }
    /// <summary>
    /// Maximum pull in screen pixels, found by multiplying a canvas-unit length by the canvas scale
    /// factor and the local x scale. CENTER uses the full circle's radius, for example scale factor
    /// 2, scale 1 and width 300 gives 300 pixels. Other positions use the partial circle's height
    /// plus its y minus the start image's y.
    /// </summary>
    private float SwipeLength
    {
        get
        {
            if (m_LauncherPosition == LauncherPositionEnum.CENTER)
            {
                return Canvas.scaleFactor * transform.localScale.x * m_FullDottedCircle.rectTransform.sizeDelta.x / 2;
            }
            else
            {
                return Canvas.scaleFactor * transform.localScale.x * m_PartialDottedCircle.rectTransform.sizeDelta.y +
                       Canvas.scaleFactor * transform.localScale.x * m_PartialDottedCircle.rectTransform.anchoredPosition.y -
                       Canvas.scaleFactor * transform.localScale.x * m_StartImage.GetComponent<RectTransform>().anchoredPosition.y;
            }
        }
    }

    private Vector2 m_StartPos = Vector2.zero;
    private Vector2 m_EndPos = Vector2.zero;
    private Vector2 m_LastEndPos = Vector2.zero;
    /// <summary>
    /// Starts at -1 and is set only by StartSwipe; Reset leaves it unchanged.
    /// </summary>
    private int m_SwipingFingerId = -1;

    /// <summary>
    /// The single message sent with every event; Reset zeroes its vector and clears Launch.
    /// </summary>
    private LaunchMessage m_Launch = new LaunchMessage();

    protected override void Awake()
    {
        base.Awake();

        ShowDottedCircle(false);
        // Runs the serialized value through the setter so the layout matches the value set in the
        // inspector.
        LauncherPosition = m_LauncherPosition;

        // Show or hide.
        m_StartImage.gameObject.SetActive(m_ShowCenterImage);

        KNEvents.Instance.AddListener<UIClientGeneric.ClientPauseEvent>(SetPaused);
    }

    /// <summary>
    /// Acts only while the object is active in the hierarchy. Pausing discards the current swipe,
    /// and resuming re-raises the current m_Launch.
    /// </summary>
    private void SetPaused(UIClientGeneric.ClientPauseEvent e)
    {
        if (cachedGameObject.activeInHierarchy)
        {
            if (e.Paused)
            {
                Reset();
            }
            else
            {
                // Send the last position.
                KNEvents.Instance.Raise(new LaunchUpdateEvent() { launchData = m_Launch });
            }
        }
    }

	private void ShowDottedCircle(bool show)
    {
        m_FullDottedCircle.gameObject.SetActive(show && m_LauncherPosition == LauncherPositionEnum.CENTER);
        m_PartialDottedCircle.gameObject.SetActive(show && m_LauncherPosition != LauncherPositionEnum.CENTER);
    }

	private void Update()
	{
        if (Input.GetKeyDown(KeyCode.R))
        {
            Reset();
        }

        // Are we currently launching?
        if (m_IsActive)
        {
            Touch currentSwipeTouch = new Touch();
            bool foundSwipeTouch = false;

            // Look for our swipe touch.
            for (int iTouch = 0; iTouch < Input.touchCount; iTouch++)
            {
                // The swipe touch is found by finger id, not by index, because touch indices can
                // shift between frames.
                Touch currentTouch = Input.GetTouch(iTouch);

                if (currentTouch.fingerId == m_SwipingFingerId)
                {
                    currentSwipeTouch = currentTouch;
                    foundSwipeTouch = true;
                }
            }

            // A tracked finger that no longer appears in Input counts as released, just like Ended
            // or Canceled; the Launch flag set here is sent by the block below in the same frame.
            if (!foundSwipeTouch || currentSwipeTouch.phase == TouchPhase.Ended || currentSwipeTouch.phase == TouchPhase.Canceled)
            {
                // Release!
                m_Launch.Launch = true;
                m_IsActive = false;

                AudioHelper.PlayAudio(AudioList.Sounds.GEN_CLIENT_RELEASEARROW);
            }
            else
            {
                // Update the end position.

                Vector2 currentSwipingPos = new Vector2();
                currentSwipingPos = currentSwipeTouch.position;

                // Example: SwipeLength 300 and finger offset (450, 0) gives (1.5, 0), which is
                // clamped to (1, 0), so m_EndPos sits 300 pixels right of m_StartPos.
                Vector2 normalisedSwipeDirection = (currentSwipingPos - m_StartPos) / SwipeLength;

                Vector2 clampedSwipeDir = Vector2.ClampMagnitude(normalisedSwipeDirection, 1f);

                m_EndPos = clampedSwipeDir * SwipeLength + m_StartPos;

                // Only the reported vector is flipped; m_EndPos and the arm visuals keep the real
                // finger direction.
                m_NormalisedSwipe = m_FlipDirection ? -clampedSwipeDir : clampedSwipeDir;
                // Update arrow visuals
                UpdateImageVisual();
            }
        }
        else if (Input.touchCount == 1 && b_CanStartEverywhere == true)
        {
            // Allow players to trigger launch by just touching the screen once
            StartSwipe();
        }

        // Gathered from the input.
        if (m_Launch.Launch || m_LastEndPos != m_EndPos)
		{
			// This block runs only on release or when the end point moved, so a finger held still
			// raises no further events.
			m_LastEndPos = m_EndPos;
			// Send the updated event.
			m_Launch.NormalisedSwipe = NormalisedSwipe;

			// Example: minimum 0.3 and a release at 0.2. Reset clears state, then the event goes
			// out with a zero vector and Launch false, and the Reset after the raise is skipped.
			if (m_Launch.NormalisedSwipe.magnitude < m_MinimumMagnitude)
			{
				// We've released the launch but we're not going to launch.
				if (m_Launch.Launch)
				{
					Reset();
				}

				m_Launch.NormalisedSwipe = Vector2.zero;
				m_Launch.Launch = false;
			}

            KNEvents.Instance.Raise(new LaunchUpdateEvent() { launchData = m_Launch });

            // Go back to idle after a launch.
            if (m_Launch.Launch)
            {
                // Resets after the launch event so the next frame sees Launch false and matching
                // end points, and raises nothing.
                Reset();
            }
		}
	}

    // Effect Arrow
    public void SetTexture(Sprite launcherSprite2D)
    {
        // A null sprite hides the icon and leaves its image unchanged.
        m_EffectIcon.gameObject.SetActive(launcherSprite2D != null);
        if (launcherSprite2D)
        {
            AtlasLoader.SetImageToSpriteFromAtlas(m_EffectIcon, launcherSprite2D);
        }
    }

    /// <summary>
    /// Returns early if a swipe is already active or no finger is down. With several touches it
    /// tracks the one nearest the screen centre.
    /// </summary>
    public void StartSwipe()
    {
        if (m_IsActive)
        {
            return;
        }

        if (Input.touchCount == 0)
        {
            return;
        }

        // Find the first touch closest to the center of our screen.
        if (Input.touchCount > 1)
        {
            int closestTouchIndex = 0;
            float closestTouchDistance = float.MaxValue;

            Vector2 screenCenter = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);

            for (int iTouch = 0; iTouch < Input.touchCount; iTouch++)
            {
                float currentTouchDistance = Vector2.Distance(Input.GetTouch(iTouch).position, screenCenter);

                if (currentTouchDistance < closestTouchDistance)
                {
                    closestTouchIndex = iTouch;
                    closestTouchDistance = currentTouchDistance;
                }
            }

            m_SwipingFingerId = Input.GetTouch(closestTouchIndex).fingerId;
        }
        else
        {
            m_SwipingFingerId = Input.GetTouch(0).fingerId;
        }

        AudioHelper.PlayAudio(AudioList.Sounds.GEN_CLIENT_PULLARROW);
        // The start is the start image's screen point, not where the finger landed, so the swipe
        // is measured from the image.
        m_StartPos = RectTransformUtility.WorldToScreenPoint(Canvas.worldCamera, m_StartImage.rectTransform.position);
        m_IsActive = true;
        m_Instruction.SetActive(false);
    }

    /// <summary>
    /// Works in canvas-local space. The arm height is the distance divided by the local x scale,
    /// where epsilon avoids a divide by zero at scale 0. The rotation is atan2 plus 90, so a pull
    /// straight down, diff (0, -100), gives an angle of -90 and a rotation of 0.
    /// </summary>
    private void UpdateImageVisual()
    {
        Vector3 startPos = ScreenToCanvasPos(m_StartPos);
        Vector3 endPos = ScreenToCanvasPos(m_EndPos);
        Vector3 diff = endPos - startPos;

        Vector2 pullArmSize = m_PullArmContainer.sizeDelta;
        pullArmSize.y = (endPos - startPos).magnitude / (transform.localScale.x + float.Epsilon);
        m_PullArmContainer.sizeDelta = pullArmSize;

        float angle = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
        m_PullArmContainer.rotation = Quaternion.Euler(0.0f, 0.0f, angle + 90.0f);
    }

    private Vector2 ScreenToCanvasPos(Vector2 screenPos)
    {
        Vector2 pos;

        RectTransformUtility.ScreenPointToLocalPointInRectangle(Canvas.transform as RectTransform, screenPos, Canvas.worldCamera, out pos);

        return pos;
    }

    /// <summary>
    /// Returns to idle and shows the instruction again. The arm goes back to m_HoleYOffset in
    /// height, rotated 180 degrees.
    /// </summary>
    public void Reset()
    {
        m_Launch.NormalisedSwipe = Vector2.zero;
        m_StartPos = Vector2.zero;
        m_EndPos = Vector2.zero;
        m_LastEndPos = Vector2.zero;
        m_NormalisedSwipe = Vector2.zero;
        m_Launch.NormalisedSwipe = NormalisedSwipe;
        m_Launch.Launch = false;
        m_IsActive = false;

        Vector2 pullArmSize = m_PullArmContainer.sizeDelta;
        pullArmSize.y = m_HoleYOffset;
        m_PullArmContainer.sizeDelta = pullArmSize;
        m_PullArmContainer.localRotation = Quaternion.Euler(0, 0, 180);
        m_Instruction.SetActive(true);
    }

    private void OnDrawGizmosSelected()
    {
        // Reads m_Canvas directly, so drawing gizmos never triggers the parent Canvas lookup.
        if (m_Canvas == null) return;

        Gizmos.color = new Color(1,0,0,0.75f);
        Gizmos.DrawSphere(ScreenToCanvasPos(m_EndPos), 0.1f);
        Gizmos.color = new Color(0,0,1,0.75f);
        Gizmos.DrawSphere(ScreenToCanvasPos(m_StartPos), 0.1f);
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Every enable starts from idle, dropping any swipe left over from before the disable.
        Reset();
    }
}
