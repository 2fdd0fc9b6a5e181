// Stand-in for DOTween (DG.Tweening): the chainable settings of tweens and sequences.
using System;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        /// <summary>Kept for the API; every tween runs linearly in this stand-in.</summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            // DOTween also leaves an inactive tween unchanged; this stub checks only for null,
            // here and below.
            if (t != null)
            {
                t.m_Ease = ease;
            }
            return t;
        }

        /// <summary>Waits this long before starting (once, not before each loop).</summary>
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null)
            {
                t.m_Delay = Math.Max(0f, delay);
            }
            return t;
        }

        /// <summary>Plays the tween this many times in all, each from its start; -1 loops forever.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (t != null)
            {
                t.m_Loops = loops < 0 ? -1 : Math.Max(1, loops);
            }
            return t;
        }

        /// <summary>Called when the tween starts, after its delay.</summary>
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
            {
                t.m_OnStart = action;
            }
            return t;
        }

        /// <summary>Called at the end of each loop.</summary>
        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
            {
                t.m_OnStepComplete = action;
            }
            return t;
        }

        /// <summary>Called once, at the end of the last loop.</summary>
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
            {
                t.m_OnComplete = action;
            }
            return t;
        }
    }
}
