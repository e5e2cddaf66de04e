// Stand-in for DOTween Pro's DOTweenAnimation component: a tween set up in the scene (target, animation type, end value,
// duration, delay, ease, loops) that CreateTween builds paused for its manager to play; the frame loop advances it.
// Move, rotate and scale take the target's transform; colour and fade a UI graphic, fade also a canvas group.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour, ITweensManager
    {
        public enum AnimationType { Move, LocalMove, Rotate, LocalRotate, Scale, Color, Fade }

        public Component target;
        public AnimationType animationType;
        public float delay, duration = 1f, endValueFloat;
        public Vector3 endValueV3;
        public Color endValueColor = Color.white;
        public Ease easeType = Ease.OutQuad;
        public int loops = 1;
        public LoopType loopType;

        public Tween Tween { get; set; }

        /// <summary>Builds the tween from the current settings, paused; the one built before is killed.</summary>
        public void CreateTween()
        {
            Tween?.Kill();
            var t = (target != null ? target : this).transform;
            var graphic = target as Graphic;
            var group = target as CanvasGroup;
            switch (animationType)
            {
                case AnimationType.Move: Tween = new ValueTween<Vector3>(() => t.position, v => t.position = v, endValueV3, Vector3.Lerp, duration); break;
                case AnimationType.LocalMove: Tween = new ValueTween<Vector3>(() => t.localPosition, v => t.localPosition = v, endValueV3, Vector3.Lerp, duration); break;
                case AnimationType.Rotate: Tween = new ValueTween<Quaternion>(() => t.rotation, r => t.rotation = r, Quaternion.Euler(endValueV3), Quaternion.Lerp, duration); break;
                case AnimationType.LocalRotate: Tween = new ValueTween<Quaternion>(() => t.localRotation, r => t.localRotation = r, Quaternion.Euler(endValueV3), Quaternion.Lerp, duration); break;
                case AnimationType.Scale: Tween = new ValueTween<Vector3>(() => t.localScale, v => t.localScale = v, endValueV3, Vector3.Lerp, duration); break;
                case AnimationType.Color: Tween = new ValueTween<Color>(() => graphic.color, c => graphic.color = c, endValueColor, Color.Lerp, duration); break;
                default:
                    Tween = group != null ? new ValueTween<float>(() => group.alpha, a => group.alpha = a, endValueFloat, Mathf.Lerp, duration)
                        : (Tween)new ValueTween<float>(() => graphic.color.a, a => graphic.color = new Color(graphic.color.r, graphic.color.g, graphic.color.b, a), endValueFloat, Mathf.Lerp, duration);
                    break;
            }
            Tween.m_Delay = delay;
            Tween.SetEase(easeType).SetLoops(loops, loopType).Pause();
        }

        public List<Tween> GetTweens() => new List<Tween> { Tween };

        public void SetDuration(float duration) => this.duration = duration;
    }
}
