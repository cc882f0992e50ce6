// Stand-in for DOTween's enums (DG.Tweening): Ease, LoopType, RotateMode, AxisConstraint, as the callers name them.
using System;

namespace DG.Tweening
{
    /// <summary>Easing curves, in DOTween's order (serialized fields hold these as numbers).</summary>
    public enum Ease
    {
        Unset,
        Linear,
        InSine,
        OutSine,
        InOutSine,
        InQuad,
        OutQuad,
        InOutQuad,
        InCubic,
        OutCubic,
        InOutCubic,
        InQuart,
        OutQuart,
        InOutQuart,
        InQuint,
        OutQuint,
        InOutQuint,
        InExpo,
        OutExpo,
        InOutExpo,
        InCirc,
        OutCirc,
        InOutCirc,
        InElastic,
        OutElastic,
        InOutElastic,
        InBack,
        OutBack,
        InOutBack,
        InBounce,
        OutBounce,
        InOutBounce,
        Flash,
        InFlash,
        OutFlash,
        InOutFlash,
        INTERNAL_Zero,
        INTERNAL_Custom
    }

    /// <summary>How a tween with several loops plays each further loop.</summary>
    public enum LoopType
    {
        /// <summary>Each loop starts again from the start value.</summary>
        Restart,
        /// <summary>Loops go forward and back in turn.</summary>
        Yoyo,
        /// <summary>Each loop continues from where the previous ended, adding the same change.</summary>
        Incremental
    }

    /// <summary>How a rotation tween goes to its end angles.</summary>
    public enum RotateMode
    {
        /// <summary>The shortest way on each axis, never beyond 360 degrees.</summary>
        Fast
    }

    /// <summary>Axes whose component of the look direction is left out (flags: they combine).</summary>
    [Flags]
    public enum AxisConstraint
    {
        None = 0,
        X = 2,
        Y = 4,
        Z = 8
    }
}
