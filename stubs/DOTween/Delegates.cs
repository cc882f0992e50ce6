// Stand-in for DOTween's delegates (DG.Tweening): callbacks and custom ease functions.
namespace DG.Tweening
{
    /// <summary>A callback fired by a tween or placed on a sequence's timeline.</summary>
    public delegate void TweenCallback();

    /// <summary>A custom ease: returns the eased progress (0..1, may overshoot) at <paramref name="time"/> of <paramref name="duration"/>.</summary>
    public delegate float EaseFunction(float time, float duration, float overshootOrAmplitude, float period);
}
