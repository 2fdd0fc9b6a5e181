// Stand-in for DOTween (DG.Tweening): the delegate and enums of the tweening API.
namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>Easing curves. This stand-in runs every tween linearly, whatever its ease.</summary>
    public enum Ease
    {
        Unset,
        Linear,
        InSine, OutSine, InOutSine,
        InQuad, OutQuad, InOutQuad,
        InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart,
        InQuint, OutQuint, InOutQuint,
        InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic,
        InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce
    }

    /// <summary>Fast: to the given rotation by the shortest way. LocalAxisAdd: adds the angles to the local rotation.</summary>
    public enum RotateMode
    {
        /// <summary>
        /// DOTween also has FastBeyond360 and WorldAxisAdd; this stub lacks them.
        /// </summary>
        Fast,
        LocalAxisAdd
    }
}

namespace DG.Tweening.Plugins
{
    // Nothing of this namespace is used: it only exists so that "using DG.Tweening.Plugins;" compiles.
    internal static class PluginsNamespace
    {
    }
}
