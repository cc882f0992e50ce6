/*
 * DOTween ease curves returned as EaseFunction delegates: each adds a linear rise that reaches 1
 * early to a small damped sine wobble, and the result settles at exactly 1 when the tween ends.
 */
using DG.Tweening;
using UnityEngine;

namespace Frantics
{
    public class FranticsCustomEases : MonoBehaviour
    {
        public static EaseFunction OutBouncy025()
        {
            return delegate (float time, float duration, float overshootOrAmplitude, float period) //overshootOrAmplitude, float period are not used              
            {
                // a rises linearly and reaches 1 at t = deceleration. The wobble s stays 0 until t
                // passes deceleration minus 1.5708/frameCount, and its damping factor 1 -
                // (0.9·stepper + 0.1·stepper³) falls to 0 at stepper = 1. For example, t = 0.0625
                // gives a = 0.5 with stepper clamped to 0, so the result is 0.5; at t = 1 the
                // result is 1.
                float frameCount = 30;
                float amplitude = 0.025f;
                float deceleration = 0.125f;
                float t = time / duration;
                float a = Mathf.Clamp01(t / deceleration);
                float inverseDeceleration = 1 - deceleration;
                float stepper = Mathf.Clamp01((t - deceleration + 1.5708f / frameCount) / inverseDeceleration);
                float s = inverseDeceleration > 0 ? Mathf.Sin(stepper * frameCount) * amplitude * Mathf.Clamp01(1 - Mathf.Lerp(stepper, stepper * stepper * stepper, 0.1f)) : 0;
                return a + s;
            };
        }

        public static EaseFunction OutBouncySmall025()
        {
            return delegate (float time, float duration, float overshootOrAmplitude, float period) //overshootOrAmplitude, float period are not used              
            {
                // Same curve with a slower rise, reaching 1 at t = 0.3, and fewer oscillations
                // because frameCount is 12.
                float frameCount = 12;
                float amplitude = 0.025f;
                float deceleration = 0.3f;
                float t = time / duration;
                float a = Mathf.Clamp01(t / deceleration);
                float inverseDeceleration = 1 - deceleration;
                float stepper = Mathf.Clamp01((t - deceleration + 1.5708f / frameCount) / inverseDeceleration);
                float s = inverseDeceleration > 0 ? Mathf.Sin(stepper * frameCount) * amplitude * Mathf.Clamp01(1 - Mathf.Lerp(stepper, stepper * stepper * stepper, 0.1f)) : 0;
                return a + s;
            };
        }
    }
}
