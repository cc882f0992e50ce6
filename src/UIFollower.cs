/*
 * Places a UI element at a world Transform's screen position, measured from screen center, on
 * Start and then each LateUpdate while RunOnUpdate is set. CalculateScreenPosition maps the target
 * through the main camera's viewport, can clamp it 100 pixels inside the screen edges, sends
 * targets behind the camera far off screen, then adds Offset.
 */
using System;
using GalvoNor;
using UnityEngine;
using UnityEngine.UI;

public partial class UIFollower : BaseGameObject
{
    public Transform GameObjectToFollow;
    public bool RunOnUpdate;

    [Tooltip("If this is enabled, the UI object will be clamped to the edge of the screen, even if the object it follows is outside of screen view.")]
    public bool ClampToScreenEdge;

    RectTransform m_ThisRectTransform;

    public partial class FollowerConfig
    {
        public FollowType Type;
        public DisplayMode DisplayMode;
        public static FollowerConfig Default()
        {
            return new FollowerConfig()
            {
                Type = FollowType.PLAYER,
                Offset = new Vector2(100, -100),
                DisplayMode = DisplayMode.None
            };
        }
    }

    public enum FollowType
    {
        PLAYER,
        AVATAR
    };

    protected override void Start()
    {
        base.Start();
        m_ThisRectTransform = GetComponent<RectTransform>();
        m_ThisRectTransform.anchoredPosition = CalculateScreenPosition();
    }

    void LateUpdate()
    {
        if (RunOnUpdate)
        {
            m_ThisRectTransform.anchoredPosition = CalculateScreenPosition();
        }
    }

    public Vector2 CalculateScreenPosition()
    {
        if (GameObjectToFollow == null)
        {
            return Vector2.zero;
        }

        Vector3 viewportPos = Vector3.zero;
        if (Camera.main != null)
        {
            viewportPos = Camera.main.WorldToViewportPoint(GameObjectToFollow.position);
        }

        int screenWidth = Screen.width;
        int screenHeight = Screen.height;

        // Viewport 0..1 maps to pixels centered on zero: on a 1920-wide screen, x 0.75 gives 1440
        // − 960 = 480.
        Vector2 screenPos = new Vector2(viewportPos.x * screenWidth - screenWidth * 0.5f,
            viewportPos.y * screenHeight - screenHeight * 0.5f);

        if (ClampToScreenEdge)
        {
            screenPos.x = Mathf.Clamp(screenPos.x, -(screenWidth / 2f) + 100, screenWidth / 2f - 100);
            screenPos.y = Mathf.Clamp(screenPos.y, -(screenHeight / 2f) + 100, screenHeight / 2f - 100);
        }

        // Negative viewport z means the target is behind the camera; this runs after clamping, so
        // it overrides ClampToScreenEdge.
        if (viewportPos.z < 0)
        {
            screenPos.x = screenWidth * 1000;
            screenPos.y = screenWidth * 1000;
        }

        screenPos.x += Offset.x;
        screenPos.y += Offset.y;
        return screenPos;
    }
}
