using DG.Tweening;
using ScriptableObjectArchitecture;
using UnityEngine;

/// <summary>
/// Gives every tween group on the target the configured duration before DotweenAnimationManager
/// builds its tweens.
/// </summary>
public class AnimationDurationSetter : MonoBehaviour
{
    [SerializeField] private GameObject target;
    [SerializeField] private FloatReference duration;

    public void Set()
    {
        if (target == null) return;
        foreach (var tweens in target.GetComponents<ITweensManager>()) tweens.SetDuration(duration.Value);
    }
}
