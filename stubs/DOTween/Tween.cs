// Stand-in for DOTween's Tween: a tween that the frame loop really advances (scaled or unscaled time), honouring delay, ease and loops, and firing its callbacks; the closure only holds and controls tweens, so no builders yet.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Unset, Linear, InQuad, OutQuad, InOutQuad }
    public enum LoopType { Restart, Yoyo }
    public enum PathType { Linear, CatmullRom, CubicBezier }
    public enum PathMode { Ignore, Full3D, TopDown2D, Sidescroller2D }

    public abstract class Tween
    {
        static readonly List<Tween> s_Active = new List<Tween>();

        static Tween()
        {
            EngineLoop.FrameHook += UpdateAll;
            EngineLoop.ResetHook += s_Active.Clear;
        }

        // Settings that builders and Set*/On* extensions fill in.
        internal float m_Duration, m_Delay;
        internal int m_Loops = 1;          // -1: infinite
        internal LoopType m_LoopType;
        internal Ease m_Ease = Ease.OutQuad; // DOTween's default ease
        internal bool m_IndependentUpdate, m_AutoKill = true;
        internal Action m_OnComplete, m_OnStepComplete, m_OnKill, m_OnUpdate;

        float m_Elapsed;                   // time since start, delay included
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

        public void Complete()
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
            m_OnKill?.Invoke();
        }

        static void UpdateAll()
        {
            foreach (var t in s_Active.ToArray())
                if (t.m_Playing && !t.m_Killed) t.Advance(t.m_IndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
        }

        void Advance(float dt)
        {
            m_Elapsed += dt;
            if (m_Elapsed < m_Delay) return;
            float t = m_Elapsed - m_Delay;
            if (m_Duration <= 0f) { if (m_Loops < 0) Apply(Evaluate(1f)); else Complete(); return; }
            int loop = (int)(t / m_Duration);
            if (m_Loops >= 0 && loop >= m_Loops) { Complete(); return; }
            for (; m_LoopsDone < loop; m_LoopsDone++) m_OnStepComplete?.Invoke();
            float p = (t - loop * m_Duration) / m_Duration;
            Apply(Evaluate(m_LoopType == LoopType.Yoyo && loop % 2 == 1 ? 1f - p : p));
            m_OnUpdate?.Invoke();
        }

        void Finish()
        {
            Apply(Evaluate(m_LoopType == LoopType.Yoyo && m_LoopsDone % 2 == 1 ? 0f : 1f));
            m_Complete = true;
            m_Playing = false;
            m_OnUpdate?.Invoke();
            m_OnStepComplete?.Invoke();
            m_OnComplete?.Invoke();
            if (m_AutoKill) Kill();
        }

        float Evaluate(float p)
        {
            p = Mathf.Clamp01(p);
            switch (m_Ease)
            {
                case Ease.Linear: return p;
                case Ease.InQuad: return p * p;
                case Ease.InOutQuad: return p < 0.5f ? 2f * p * p : 1f - 2f * (1f - p) * (1f - p);
                default: return 1f - (1f - p) * (1f - p); // OutQuad and Unset
            }
        }
    }

    /// <summary>Moves a transform along waypoints, each part taking the same share of the time: straight lines,
    /// or for CubicBezier groups of three (waypoint, its in control point, its out control point).</summary>
    public class PathTween : Tween
    {
        readonly Transform m_Target;
        readonly Vector3[] m_Path;
        readonly bool m_Bezier;
        Vector3 m_Start;
        bool m_Started;

        internal PathTween(Transform target, Vector3[] path, float duration, PathType type) : base(duration)
        {
            m_Target = target;
            m_Path = path;
            m_Bezier = type == PathType.CubicBezier;
        }

        protected override void Apply(float t)
        {
            if (!m_Started) { m_Start = m_Target.position; m_Started = true; }
            int step = m_Bezier ? 3 : 1, parts = m_Path.Length / step;
            if (parts == 0) return;
            float f = t * parts;
            int i = Mathf.Min((int)f, parts - 1);
            float u = f - i;
            Vector3 from = i == 0 ? m_Start : m_Path[i * step - step], to = m_Path[i * step];
            if (!m_Bezier) { m_Target.position = Vector3.Lerp(from, to, u); return; }
            Vector3 c1 = m_Path[i * step + 1], c2 = m_Path[i * step + 2];
            float v = 1f - u;
            m_Target.position = v * v * v * from + 3f * v * v * u * c1 + 3f * v * u * u * c2 + u * u * u * to;
        }
    }

    public static class ShortcutExtensions
    {
        public static PathTween DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear,
            PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
            => new PathTween(target, path, duration, pathType);
    }
}
