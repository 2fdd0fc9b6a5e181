// Stand-in for DOTween (DG.Tweening): tweens, tweeners and sequences, moved forward by the tween runner each frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// A tween's clock runs from its creation: first the delay, then its loops one after the other. The clock only
    /// goes forward; events (start, end of a loop, completion) fire as it passes them.
    /// </summary>
    public abstract class Tween
    {
        const double Epsilon = 1e-5;
        const float MinTimeScale = 0.05f;

        internal object m_Target;
        internal Ease m_Ease = Ease.Linear;
        internal float m_Delay;
        internal int m_Loops = 1;
        internal TweenCallback m_OnStart;
        internal TweenCallback m_OnStepComplete;
        internal TweenCallback m_OnComplete;
        internal Sequence m_Parent;
        internal bool m_Killed;
        internal bool m_Complete;
        bool m_Started;
        int m_CompletedLoops;
        double m_Position;
        float m_TimeScale = 1f;

        /// <summary>How fast the tween runs; kept above a small floor so it always ends.</summary>
        public float timeScale
        {
            get { return m_TimeScale; }
            set { m_TimeScale = Math.Max(MinTimeScale, value); }
        }

        /// <summary>The length of one loop, without the delay.</summary>
        internal abstract float Duration { get; }

        /// <summary>The time taken inside a sequence: the delay and every loop (at least one).</summary>
        internal float Span => m_Delay + Duration * Math.Max(1, m_Loops);

        internal bool IsLive => !m_Killed && !m_Complete;

        /// <summary>Reads the start values, when the tween starts after its delay.</summary>
        internal abstract void Startup();

        /// <summary>Sets the target to its value at this time of the current loop.</summary>
        internal abstract void Render(double time, bool end);

        internal virtual void RestartLoop()
        {
        }

        internal virtual bool Involves(object target)
        {
            return m_Target != null && ReferenceEquals(m_Target, target);
        }

        internal virtual bool HasDeadTarget()
        {
            return m_Target is UnityEngine.Object o && o == null;
        }

        internal virtual void MarkKilled()
        {
            m_Killed = true;
        }

        internal virtual void Rewind()
        {
            m_Position = 0;
            m_CompletedLoops = 0;
            m_Complete = false;
        }

        internal void Advance(float deltaTime)
        {
            Goto(m_Position + (double)deltaTime * m_TimeScale);
        }

        /// <summary>Runs the tween to its end at once, with its callbacks; tweens looping forever are left as they are.</summary>
        internal void CompleteNow()
        {
            if (IsLive && m_Loops >= 0)
            {
                Goto(Span + 1.0);
            }
        }

        internal void Goto(double position)
        {
            if (!IsLive)
            {
                return;
            }
            m_Position = position;
            if (position < m_Delay)
            {
                return;
            }
            if (!m_Started)
            {
                m_Started = true;
                Startup();
                Fire(m_OnStart);
                if (m_Killed)
                {
                    return;
                }
            }

            // Inside a sequence a tween never loops forever.
            int loops = m_Loops < 0 && m_Parent != null ? 1 : m_Loops;
            double duration = Duration;
            double time = position - m_Delay;
            while (true)
            {
                double loopStart = m_CompletedLoops * duration;
                if (time < loopStart + duration - Epsilon)
                {
                    Render(time - loopStart, false);
                    return;
                }
                Render(duration, true);
                if (m_Killed)
                {
                    return;
                }
                m_CompletedLoops++;
                bool last = loops >= 0 && m_CompletedLoops >= Math.Max(1, loops);
                if (last)
                {
                    m_Complete = true;
                }
                Fire(m_OnStepComplete);
                if (m_Killed)
                {
                    return;
                }
                if (last)
                {
                    Fire(m_OnComplete);
                    return;
                }
                RestartLoop();
                if (duration <= Epsilon)
                {
                    // An empty tween looping forever does one loop per frame.
                    return;
                }
            }
        }

        static void Fire(TweenCallback callback)
        {
            if (callback == null)
            {
                return;
            }
            try
            {
                callback();
            }
            catch (Exception e)
            {
                EngineHost.Exceptions.Add(e);
                Debug.LogException(e);
            }
        }
    }

    /// <summary>A tween of one value of one target, from its value when the tween starts to an end value.</summary>
    public sealed class Tweener : Tween
    {
        readonly float m_Duration;
        readonly Action m_Setup;
        readonly Action<float> m_Apply;

        internal Tweener(object target, float duration, Action setup, Action<float> apply)
        {
            m_Target = target;
            m_Duration = Math.Max(0f, duration);
            m_Setup = setup;
            m_Apply = apply;
            TweenRunner.Add(this);
        }

        internal override float Duration => m_Duration;

        internal override void Startup()
        {
            if (!HasDeadTarget())
            {
                m_Setup();
            }
        }

        internal override void Render(double time, bool end)
        {
            if (HasDeadTarget())
            {
                return;
            }
            // Every ease runs linearly here.
            float p = end || m_Duration <= 0f ? 1f : Mathf.Clamp01((float)(time / m_Duration));
            m_Apply(p);
        }
    }

    /// <summary>Tweens and intervals played one after the other; the tweens in it are driven by it only.</summary>
    public sealed class Sequence : Tween
    {
        // A tween, or an interval when the tween is null.
        readonly List<(Tween tween, float interval)> m_Items = new List<(Tween, float)>();

        internal Sequence()
        {
            TweenRunner.Add(this);
        }

        internal override float Duration
        {
            get
            {
                float duration = 0f;
                foreach (var item in m_Items)
                {
                    duration += item.tween != null ? item.tween.Span : item.interval;
                }
                return duration;
            }
        }

        /// <summary>Adds the tween at the end of the sequence; its own delay is played inside the sequence.</summary>
        public Sequence Append(Tween t)
        {
            if (t == null || t == this || t.m_Parent != null || !t.IsLive)
            {
                return this;
            }
            t.m_Parent = this;
            TweenRunner.Remove(t);
            m_Items.Add((t, 0f));
            return this;
        }

        /// <summary>Adds an empty interval at the start of the sequence.</summary>
        public Sequence PrependInterval(float interval)
        {
            m_Items.Insert(0, (null, Math.Max(0f, interval)));
            return this;
        }

        internal override void Startup()
        {
        }

        internal override void Render(double time, bool end)
        {
            double start = 0;
            foreach (var item in m_Items.ToArray())
            {
                if (item.tween == null)
                {
                    start += item.interval;
                    continue;
                }
                if (!end && time < start)
                {
                    return;
                }
                item.tween.Goto(end ? double.MaxValue : time - start);
                if (m_Killed)
                {
                    return;
                }
                start += item.tween.Span;
            }
        }

        internal override void RestartLoop()
        {
            foreach (var item in m_Items)
            {
                item.tween?.Rewind();
            }
        }

        internal override bool Involves(object target)
        {
            if (base.Involves(target))
            {
                return true;
            }
            foreach (var item in m_Items)
            {
                if (item.tween != null && item.tween.Involves(target))
                {
                    return true;
                }
            }
            return false;
        }

        internal override bool HasDeadTarget()
        {
            foreach (var item in m_Items)
            {
                if (item.tween != null && item.tween.HasDeadTarget())
                {
                    return true;
                }
            }
            return false;
        }

        internal override void MarkKilled()
        {
            base.MarkKilled();
            foreach (var item in m_Items)
            {
                item.tween?.MarkKilled();
            }
        }

        internal override void Rewind()
        {
            base.Rewind();
            RestartLoop();
        }
    }
}
