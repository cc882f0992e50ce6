// Stand-in for DOTween's ShortcutExtensions (DG.Tweening): the DO* tweens on engine components that the game calls.
// Start values are read when a tween starts (after its delay); each tween's target is the component it animates.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        #region Camera

        public static Tweener DOFieldOfView(this Camera target, float endValue, float duration)
        {
            float start = 0f;
            return Create(target, duration, () => start = target.fieldOfView, p => target.fieldOfView = Lerp(start, endValue, p));
        }

        #endregion

        #region Transform

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            Vector3 start = Vector3.zero;
            return Create(target, duration, () => start = target.position, p => target.position = Snap(Lerp(start, endValue, p), snapping));
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float start = 0f;
            return Create(target, duration, () => start = target.position.x, p =>
            {
                Vector3 position = target.position;
                position.x = Snap(Lerp(start, endValue, p), snapping);
                target.position = position;
            });
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float start = 0f;
            return Create(target, duration, () => start = target.position.y, p =>
            {
                Vector3 position = target.position;
                position.y = Snap(Lerp(start, endValue, p), snapping);
                target.position = position;
            });
        }

        public static Tweener DOMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float start = 0f;
            return Create(target, duration, () => start = target.position.z, p =>
            {
                Vector3 position = target.position;
                position.z = Snap(Lerp(start, endValue, p), snapping);
                target.position = position;
            });
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            Vector3 start = Vector3.zero;
            return Create(target, duration, () => start = target.localPosition, p => target.localPosition = Snap(Lerp(start, endValue, p), snapping));
        }

        /// <summary>Turns to the end angles (world), each axis the shortest way.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            // mode is ignored in this stub, so every mode turns each axis the shortest way, unlike
            // DOTween, where FastBeyond360 and the axis-add modes turn differently.
            Vector3 start = Vector3.zero;
            Vector3 change = Vector3.zero;
            return Create(target, duration, () =>
            {
                start = target.eulerAngles;
                change = ShortestEulerChange(start, endValue);
            }, p => target.rotation = Quaternion.Euler(start + change * p));
        }

        /// <summary>Turns to the end angles (local), each axis the shortest way.</summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            // mode is ignored here as in DORotate, unlike DOTween.
            Vector3 start = Vector3.zero;
            Vector3 change = Vector3.zero;
            return Create(target, duration, () =>
            {
                start = target.localEulerAngles;
                change = ShortestEulerChange(start, endValue);
            }, p => target.localRotation = Quaternion.Euler(start + change * p));
        }

        public static Tweener DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            Quaternion start = Quaternion.identity;
            return Create(target, duration, () => start = target.rotation, p => target.rotation = Quaternion.SlerpUnclamped(start, endValue, p));
        }

        /// <summary>
        /// Turns to look at <paramref name="towards"/> (world point, read when the tween starts); the constrained axes'
        /// components of the look direction are left out.
        /// </summary>
        public static Tweener DOLookAt(this Transform target, Vector3 towards, float duration, AxisConstraint axisConstraint = AxisConstraint.None, Vector3? up = null)
        {
            Quaternion start = Quaternion.identity;
            Quaternion end = Quaternion.identity;
            Vector3 upAxis = up ?? Vector3.up;
            return Create(target, duration, () =>
            {
                start = target.rotation;
                end = start;
                Vector3 direction = towards - target.position;
                if ((axisConstraint & AxisConstraint.X) != 0) direction.x = 0f;
                if ((axisConstraint & AxisConstraint.Y) != 0) direction.y = 0f;
                if ((axisConstraint & AxisConstraint.Z) != 0) direction.z = 0f;
                if (direction.sqrMagnitude > 0f)
                {
                    end = Quaternion.LookRotation(direction, upAxis);
                }
            }, p => target.rotation = Quaternion.SlerpUnclamped(start, end, p));
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = Vector3.zero;
            return Create(target, duration, () => start = target.localScale, p => target.localScale = Lerp(start, endValue, p));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        /// <summary>
        /// Moves to <paramref name="endValue"/> in <paramref name="numJumps"/> hops (at least one) of height
        /// <paramref name="jumpPower"/>; a sequence whose ease (OutQuad, DOTween's default) drives the whole path.
        /// </summary>
        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            if (numJumps < 1)
            {
                numJumps = 1;
            }
            Vector3 start = Vector3.zero;
            Tweener path = new ActionTweener(target, duration, () => start = target.position, p =>
            {
                Vector3 position = Lerp(start, endValue, p);
                double hops = Math.Max(0.0, Math.Min(1.0, p)) * numJumps;
                double hop = hops - Math.Floor(hops);
                if (hops >= numJumps)
                {
                    hop = 0.0;
                }
                position.y += jumpPower * (float)(4.0 * hop * (1.0 - hop));
                target.position = Snap(position, snapping);
            }).SetEase(Ease.Linear);
            Sequence sequence = DOTween.Sequence();
            sequence.m_Target = target;
            // The ease is fixed at OutQuad in this stub, while DOTween sets the jump sequence to
            // its current default ease type.
            sequence.m_Ease = Ease.OutQuad;
            sequence.InsertTween(0.0, path);
            return sequence;
        }

        /// <summary>
        /// Shakes the rotation around its start: <paramref name="vibrato"/> random turns per second of up to
        /// <paramref name="strength"/> degrees (directions spread by <paramref name="randomness"/> degrees), shrinking
        /// to nothing when <paramref name="fadeOut"/>; ends on the start rotation.
        /// </summary>
        public static Tweener DOShakeRotation(this Transform target, float duration, float strength = 90f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            Quaternion start = Quaternion.identity;
            Vector3[] offsets = null;
            return Create(target, duration, () =>
            {
                start = target.localRotation;
                offsets = ShakeOffsets(duration, strength, vibrato, randomness, fadeOut);
            }, p =>
            {
                float clamped = Mathf.Clamp01(p) * (offsets.Length - 1);
                int index = Mathf.Min((int)clamped, offsets.Length - 2);
                Vector3 offset = Lerp(offsets[index], offsets[index + 1], clamped - index);
                target.localRotation = start * Quaternion.Euler(offset);
            }).SetEase(Ease.Linear);
        }

        #endregion

        #region Component

        /// <summary>Kills the tweens whose target is this component (completing them first if asked); returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        #endregion

        #region Helpers

        internal static Tweener Create(object target, float duration, Action readStart, Action<float> write)
        {
            return DOTween.Register(new ActionTweener(target, duration, readStart, write));
        }

        internal static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * t;
        }

        internal static Vector2 Lerp(Vector2 a, Vector2 b, float t)
        {
            return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        }

        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        internal static float Snap(float value, bool snapping)
        {
            return snapping ? (float)Math.Round(value) : value;
        }

        internal static Vector2 Snap(Vector2 value, bool snapping)
        {
            return snapping ? new Vector2(Snap(value.x, true), Snap(value.y, true)) : value;
        }

        internal static Vector3 Snap(Vector3 value, bool snapping)
        {
            return snapping ? new Vector3(Snap(value.x, true), Snap(value.y, true), Snap(value.z, true)) : value;
        }

        static Vector3 ShortestEulerChange(Vector3 from, Vector3 to)
        {
            return new Vector3(ShortestAngle(from.x, to.x), ShortestAngle(from.y, to.y), ShortestAngle(from.z, to.z));
        }

        static float ShortestAngle(float from, float to)
        {
            double change = (to - from) % 360.0;
            if (change > 180.0) change -= 360.0;
            if (change < -180.0) change += 360.0;
            return (float)change;
        }

        /// <summary>Shake keys from rest to rest; each turns about a new axis, up to <paramref name="randomness"/> degrees away from the previous one.</summary>
        static Vector3[] ShakeOffsets(float duration, float strength, int vibrato, float randomness, bool fadeOut)
        {
            int shakes = Math.Max(2, (int)Math.Round(vibrato * duration));
            Vector3[] offsets = new Vector3[shakes + 1];
            float angle = UnityEngine.Random.Range(0f, 360f);
            for (int i = 1; i < shakes; i++)
            {
                angle += 180f + UnityEngine.Random.Range(-randomness, randomness);
                float size = fadeOut ? strength * (shakes - i) / shakes : strength;
                Quaternion axisTurn = Quaternion.Euler(0f, UnityEngine.Random.Range(-randomness, randomness), angle);
                offsets[i] = axisTurn * new Vector3(size, 0f, 0f);
            }
            offsets[0] = Vector3.zero;
            offsets[shakes] = Vector3.zero;
            return offsets;
        }

        #endregion
    }
}
