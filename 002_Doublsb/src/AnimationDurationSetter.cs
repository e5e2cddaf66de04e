using DG.Tweening;
using UnityEngine;

/// <summary>
/// Gives the tweens on the listed objects one duration before their animation is built.
/// </summary>
public class AnimationDurationSetter : MonoBehaviour
{
    [SerializeField] private GameObject[] targets;
    [SerializeField] private float duration = 1f;

    public void Set()
    {
        if (targets == null) return;
        foreach (var target in targets)
        {
            if (target == null) continue;
            foreach (var tween in target.GetComponents<ITweensManager>())
                tween.SetDuration(duration);
        }
    }
}
