// Stand-in for DOTween (DG.Tweening): the DOTween entry points and the runner that advances the tweens each frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        /// <summary>A new empty sequence, which starts playing on the next frame.</summary>
        public static Sequence Sequence()
        {
            return new Sequence();
        }

        /// <summary>Kills the tweens of the target (a whole sequence when one of its tweens has it); returns how many.</summary>
        public static int Kill(object target, bool complete = false)
        {
            target = TweenRunner.Normalize(target);
            if (ReferenceEquals(target, null))
            {
                return 0;
            }
            int count = 0;
            foreach (Tween t in TweenRunner.Snapshot())
            {
                if (!t.IsLive || !t.Involves(target))
                {
                    continue;
                }
                if (complete)
                {
                    t.CompleteNow();
                }
                t.MarkKilled();
                count++;
            }
            TweenRunner.Purge();
            return count;
        }

        /// <summary>True while a live tween (or a sequence holding one) has this target; a GameObject stands for its transform.</summary>
        public static bool IsTweening(object target)
        {
            target = TweenRunner.Normalize(target);
            if (ReferenceEquals(target, null))
            {
                return false;
            }
            foreach (Tween t in TweenRunner.Snapshot())
            {
                if (t.IsLive && !t.HasDeadTarget() && t.Involves(target))
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>Keeps the playing tweens (not those inside sequences) and advances them from its hidden object's Update.</summary>
    internal static class TweenRunner
    {
        static readonly List<Tween> s_Tweens = new List<Tween>();
        static GameObject s_Host;

        internal static void Add(Tween t)
        {
            EnsureHost();
            s_Tweens.Add(t);
        }

        internal static void Remove(Tween t)
        {
            s_Tweens.Remove(t);
        }

        internal static void Purge()
        {
            s_Tweens.RemoveAll(t => !t.IsLive);
        }

        internal static Tween[] Snapshot()
        {
            DropIfHostDestroyed();
            return s_Tweens.ToArray();
        }

        internal static object Normalize(object target)
        {
            return target is GameObject go ? go.transform : target;
        }

        internal static bool IsHost(GameObject go)
        {
            return ReferenceEquals(go, s_Host);
        }

        internal static void Update(float deltaTime)
        {
            foreach (Tween t in s_Tweens.ToArray())
            {
                if (!t.IsLive)
                {
                    continue;
                }
                if (t.HasDeadTarget())
                {
                    // As DOTween's safe mode: dropped without callbacks.
                    t.MarkKilled();
                    continue;
                }
                try
                {
                    t.Advance(deltaTime);
                }
                catch (Exception e)
                {
                    EngineHost.Exceptions.Add(e);
                    Debug.LogException(e);
                    t.MarkKilled();
                }
            }
            Purge();
        }

        static void EnsureHost()
        {
            DropIfHostDestroyed();
            if (!ReferenceEquals(s_Host, null))
            {
                return;
            }
            s_Host = new GameObject("[DOTween]");
            s_Host.AddComponent<DOTweenComponent>();
            UnityEngine.Object.DontDestroyOnLoad(s_Host);
        }

        // The engine was reset (all objects destroyed): the tweens of that run are dropped.
        static void DropIfHostDestroyed()
        {
            if (!ReferenceEquals(s_Host, null) && s_Host == null)
            {
                foreach (Tween t in s_Tweens)
                {
                    t.MarkKilled();
                }
                s_Tweens.Clear();
                s_Host = null;
            }
        }
    }

    internal sealed class DOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            if (TweenRunner.IsHost(gameObject))
            {
                TweenRunner.Update(Time.deltaTime);
            }
        }
    }
}
