/*
 * Interface with a settable current Tween, tween creation, a list of tweens and a duration setter.
 */
using System.Collections.Generic;

namespace DG.Tweening
{
    public interface ITweensManager
    {
        Tween Tween { get; set; }

        void CreateTween();
        List<Tween> GetTweens();
        void SetDuration(float duration);
    }
}
