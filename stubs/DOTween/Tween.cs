// Stand-in for DOTween's Tween: a tween that the frame loop really advances (scaled or unscaled time), honouring delay, ease and loops; the builders and settings the game calls (a material colour tween, a bezier transform path).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Linear, OutQuad }
    public enum LoopType { Restart, Yoyo }
    public enum PathType { CubicBezier }
    public enum PathMode { Full3D }

    public abstract class Tween
    {
        static readonly List<Tween> s_Active = new List<Tween>();

        static Tween()
        {
            EngineLoop.FrameHook += UpdateAll;
            EngineLoop.ResetHook += s_Active.Clear;
        }

        // Settings that builders and Set* extensions fill in.
        internal float m_Duration;
        internal int m_Loops = 1;          // -1: infinite
        internal LoopType m_LoopType;
        internal Ease m_Ease = Ease.OutQuad; // DOTween's default ease
        internal bool m_IndependentUpdate;
        internal float m_Delay;            // seconds before the first update applies

        float m_Elapsed;                   // time since start
        int m_LoopsDone;
        bool m_Playing = true, m_Complete, m_Killed;

        protected Tween(float duration)
        {
            m_Duration = duration;
            s_Active.Add(this);
        }

        /// <summary>Applies the eased progress (0 = start value, 1 = end value) to the target.</summary>
        protected abstract void Apply(float t);

        public void Play() { if (!m_Killed && !m_Complete) m_Playing = true; }
        public void Pause() => m_Playing = false;
        public bool IsComplete() => m_Complete;

        void Complete()
        {
            if (m_Killed || m_Complete) return;
            m_LoopsDone = m_Loops < 0 ? 0 : m_Loops - 1;
            Finish();
        }

        public void Kill(bool complete = false)
        {
            if (m_Killed) return;
            if (complete) Complete();
            if (m_Killed) return; // completing auto-killed it
            m_Killed = true;
            m_Playing = false;
            s_Active.Remove(this);
        }

        static void UpdateAll()
        {
            foreach (var t in s_Active.ToArray())
                if (t.m_Playing && !t.m_Killed) t.Advance(t.m_IndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
        }

        void Advance(float dt)
        {
            float t = (m_Elapsed += dt) - m_Delay;
            if (t < 0f) return;
            if (m_Duration <= 0f) { if (m_Loops < 0) Apply(Evaluate(1f)); else Complete(); return; }
            int loop = (int)(t / m_Duration);
            if (m_Loops >= 0 && loop >= m_Loops) { Complete(); return; }
            float p = (t - loop * m_Duration) / m_Duration;
            Apply(Evaluate(m_LoopType == LoopType.Yoyo && loop % 2 == 1 ? 1f - p : p));
        }

        void Finish()
        {
            Apply(Evaluate(m_LoopType == LoopType.Yoyo && m_LoopsDone % 2 == 1 ? 0f : 1f));
            m_Complete = true;
            m_Playing = false;
            Kill();
        }

        float Evaluate(float p)
        {
            p = Mathf.Clamp01(p);
            switch (m_Ease)
            {
                case Ease.Linear: return p;
                default: return 1f - (1f - p) * (1f - p); // OutQuad
            }
        }
    }

    /// <summary>Takes a value from what the getter gives at the first update to the end value.</summary>
    public class ValueTween<T> : Tween
    {
        readonly Func<T> m_Get;
        readonly Action<T> m_Set;
        readonly Func<T, T, float, T> m_Lerp;
        readonly T m_End;
        T m_Start;
        bool m_Started;

        internal ValueTween(Func<T> get, Action<T> set, T end, Func<T, T, float, T> lerp, float duration) : base(duration)
        {
            (m_Get, m_Set, m_End, m_Lerp) = (get, set, end, lerp);
        }

        protected override void Apply(float t)
        {
            if (!m_Started) { m_Start = m_Get(); m_Started = true; }
            m_Set(m_Lerp(m_Start, m_End, t));
        }
    }

    /// <summary>Moves a transform along cubic bezier parts, each taking the same share of the time, given as groups of three
    /// (waypoint, its in control point, its out control point).</summary>
    public class PathTween : Tween
    {
        readonly Transform m_Target;
        readonly Vector3[] m_Path;
        Vector3 m_Start;
        bool m_Started;

        internal PathTween(Transform target, Vector3[] path, float duration) : base(duration)
        {
            m_Target = target;
            m_Path = path;
        }

        protected override void Apply(float t)
        {
            if (!m_Started) { m_Start = m_Target.position; m_Started = true; }
            int step = 3, parts = m_Path.Length / step;
            if (parts == 0) return;
            float f = t * parts;
            int i = Mathf.Min((int)f, parts - 1);
            float u = f - i;
            Vector3 from = i == 0 ? m_Start : m_Path[i * step - step], to = m_Path[i * step];
            Vector3 c1 = m_Path[i * step + 1], c2 = m_Path[i * step + 2];
            float v = 1f - u;
            m_Target.position = v * v * v * from + 3f * v * v * u * c1 + 3f * v * u * u * c2 + u * u * u * to;
        }
    }

    public static class ShortcutExtensions
    {
        public static ValueTween<Color> DOColor(this Material target, Color endValue, float duration)
            => new ValueTween<Color>(() => target.color, c => target.color = c, endValue, Color.Lerp, duration);
        public static PathTween DOPath(this Transform target, Vector3[] path, float duration, PathType pathType, PathMode pathMode, int resolution)
            => new PathTween(target, path, duration);
    }

    public static class TweenSettingsExtensions
    {
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.m_Loops = loops; t.m_LoopType = loopType; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.m_Ease = ease; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.m_IndependentUpdate = isIndependentUpdate; return t; }
    }
}
