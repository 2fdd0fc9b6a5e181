// Stand-in for DOTween (DG.Tweening): the shortcuts that tween transforms, rect transforms and UI graphics.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>Each shortcut tweens from the value the target has when the tween starts (after its delay).</summary>
    public static class ShortcutExtensions
    {
        /// <summary>
        /// Fixed seed: each run of the program gets the same series of shake paths, unlike DOTween,
        /// whose shakes draw from UnityEngine.Random and differ between runs.
        /// </summary>
        static readonly System.Random s_ShakeRandom = new System.Random(12345);

        // ---------------------------------------------------------------- Transform

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return new Tweener(target, duration,
                () => from = target.position,
                p => target.position = Vector3.LerpUnclamped(from, endValue, p));
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            float from = 0f;
            return new Tweener(target, duration,
                () => from = target.position.x,
                p =>
                {
                    Vector3 v = target.position;
                    target.position = new Vector3(Lerp(from, endValue, p), v.y, v.z);
                });
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return new Tweener(target, duration,
                () => from = target.localPosition,
                p => target.localPosition = Vector3.LerpUnclamped(from, endValue, p));
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            float from = 0f;
            return new Tweener(target, duration,
                () => from = target.localPosition.x,
                p =>
                {
                    Vector3 v = target.localPosition;
                    target.localPosition = new Vector3(Lerp(from, endValue, p), v.y, v.z);
                });
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            float from = 0f;
            return new Tweener(target, duration,
                () => from = target.localPosition.y,
                p =>
                {
                    Vector3 v = target.localPosition;
                    target.localPosition = new Vector3(v.x, Lerp(from, endValue, p), v.z);
                });
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return new Tweener(target, duration,
                () => from = target.localScale,
                p => target.localScale = Vector3.LerpUnclamped(from, endValue, p));
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            float from = 0f;
            return new Tweener(target, duration,
                () => from = target.localScale.y,
                p =>
                {
                    Vector3 v = target.localScale;
                    target.localScale = new Vector3(v.x, Lerp(from, endValue, p), v.z);
                });
        }

        /// <summary>
        /// Fast: turns the world rotation to these Euler angles, each axis the shortest way.
        /// LocalAxisAdd: adds the angles to the local Euler angles (a 540 degree spin ends at start + 540).
        /// </summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Vector3 from = Vector3.zero;
            if (mode == RotateMode.LocalAxisAdd)
            {
                return new Tweener(target, duration,
                    () => from = target.localEulerAngles,
                    p => target.localEulerAngles = from + endValue * p);
            }
            Vector3 delta = Vector3.zero;
            return new Tweener(target, duration,
                () =>
                {
                    from = target.eulerAngles;
                    delta = new Vector3(DeltaAngle(from.x, endValue.x), DeltaAngle(from.y, endValue.y), DeltaAngle(from.z, endValue.z));
                },
                p => target.eulerAngles = from + delta * p);
        }

        /// <summary>Moves the local position to random points around the start, then back to the start at the end.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10,
            float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            Vector3 from = Vector3.zero;
            Vector3[] points = null;
            return new Tweener(target, duration,
                () =>
                {
                    from = target.localPosition;
                    points = ShakePoints(duration, strength, vibrato, randomness, fadeOut);
                },
                p =>
                {
                    if (p >= 1f)
                    {
                        target.localPosition = from;
                        return;
                    }
                    int segments = points.Length - 1;
                    float x = p * segments;
                    int k = Math.Min(segments - 1, (int)Math.Floor(x));
                    Vector3 v = from + Vector3.LerpUnclamped(points[k], points[k + 1], x - k);
                    if (snapping)
                    {
                        v = new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z));
                    }
                    target.localPosition = v;
                });
        }

        /// <summary>Kills the tweens of this component (for a transform, of its game object too); returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        // ---------------------------------------------------------------- RectTransform

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            Vector2 from = Vector2.zero;
            return new Tweener(target, duration,
                () => from = target.anchoredPosition,
                p => target.anchoredPosition = new Vector2(Lerp(from.x, endValue.x, p), Lerp(from.y, endValue.y, p)));
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            float from = 0f;
            return new Tweener(target, duration,
                () => from = target.anchoredPosition.x,
                p => target.anchoredPosition = new Vector2(Lerp(from, endValue, p), target.anchoredPosition.y));
        }

        // ---------------------------------------------------------------- Graphic

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            Color from = Color.white;
            return new Tweener(target, duration,
                () => from = target.color,
                p => target.color = new Color(Lerp(from.r, endValue.r, p), Lerp(from.g, endValue.g, p),
                    Lerp(from.b, endValue.b, p), Lerp(from.a, endValue.a, p)));
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            float from = 0f;
            return new Tweener(target, duration,
                () => from = target.color.a,
                p =>
                {
                    Color c = target.color;
                    target.color = new Color(c.r, c.g, c.b, Lerp(from, endValue, p));
                });
        }

        // ---------------------------------------------------------------- helpers

        static float Lerp(float from, float to, float p)
        {
            return p >= 1f ? to : from + (to - from) * p;
        }

        static float DeltaAngle(float from, float to)
        {
            float d = (to - from) % 360f;
            if (d > 180f)
            {
                d -= 360f;
            }
            else if (d < -180f)
            {
                d += 360f;
            }
            return d;
        }

        // The shake path: the start, one point per shake (about vibrato a second), the start again.
        static Vector3[] ShakePoints(float duration, float strength, int vibrato, float randomness, bool fadeOut)
        {
            int segments = Math.Max(2, (int)Math.Round(Math.Max(1, vibrato) * Math.Max(0f, duration)));
            var points = new Vector3[segments + 1];
            double baseAngle = s_ShakeRandom.NextDouble() * 360.0;
            for (int i = 1; i < segments; i++)
            {
                double angle = baseAngle + i * 180.0 + (s_ShakeRandom.NextDouble() * 2.0 - 1.0) * randomness;
                float size = fadeOut ? strength * (1f - (float)i / segments) : strength;
                double radians = angle * Math.PI / 180.0;
                points[i] = new Vector3((float)Math.Cos(radians) * size, (float)Math.Sin(radians) * size, 0f);
            }
            return points;
        }
    }
}
