// Stand-in for the engine's RectTransformUtility (UnityEngine): screen/rectangle conversions with real math. Nothing is rendered, so every
// camera maps like a screen-space overlay canvas: a world point's x and y are its screen position, looking along +z.
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return new Vector2(worldPoint.x, worldPoint.y);
        }

        /// <summary>Where the view line through screenPoint meets the rectangle's plane; false when it runs parallel to the plane.</summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;

            Vector3 origin = new Vector3(screenPoint.x, screenPoint.y, 0f);
            Vector3 direction = Vector3.forward;
            Vector3 normal = rect.rotation * Vector3.back;

            float denominator = Vector3.Dot(direction, normal);
            if (Mathf.Abs(denominator) < 1e-6f)
            {
                return false;
            }

            float distance = Vector3.Dot(rect.position - origin, normal) / denominator;
            worldPoint = origin + direction * distance;
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;

            Vector3 worldPoint;
            if (ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out worldPoint))
            {
                Vector3 local = rect.InverseTransformPoint(worldPoint);
                localPoint = new Vector2(local.x, local.y);
                return true;
            }
            return false;
        }
    }
}
