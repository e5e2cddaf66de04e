using DG.Tweening;
using UnityEngine;

/// <summary>
/// Gives every tween manager on the target (this object when unset) one duration before its
/// tweens are built.
/// </summary>
public class AnimationDurationSetter : MonoBehaviour
{
    [SerializeField] private GameObject target;
    [SerializeField] private float duration = 1f;

    public void Set()
    {
        foreach (var tweensManager in (target != null ? target : gameObject).GetComponents<ITweensManager>())
            tweensManager.SetDuration(duration);
    }
}
