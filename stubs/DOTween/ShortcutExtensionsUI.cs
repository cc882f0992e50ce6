// Stand-in for DOTween's UI shortcuts (DG.Tweening): DO* tweens on RectTransform, CanvasGroup and Graphic.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensionsUI
    {
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            Vector2 start = Vector2.zero;
            return ShortcutExtensions.Create(target, duration, () => start = target.anchoredPosition,
                p => target.anchoredPosition = ShortcutExtensions.Snap(ShortcutExtensions.Lerp(start, endValue, p), snapping));
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            float start = 0f;
            return ShortcutExtensions.Create(target, duration, () => start = target.anchoredPosition.y, p =>
            {
                Vector2 position = target.anchoredPosition;
                position.y = ShortcutExtensions.Snap(ShortcutExtensions.Lerp(start, endValue, p), snapping);
                target.anchoredPosition = position;
            });
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            float start = 0f;
            return ShortcutExtensions.Create(target, duration, () => start = target.alpha, p => target.alpha = ShortcutExtensions.Lerp(start, endValue, p));
        }

        /// <summary>Fades the graphic's colour alpha (Image, Text, ...).</summary>
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            float start = 0f;
            return ShortcutExtensions.Create(target, duration, () => start = target.color.a, p =>
            {
                Color color = target.color;
                color.a = ShortcutExtensions.Lerp(start, endValue, p);
                target.color = color;
            });
        }
    }
}
