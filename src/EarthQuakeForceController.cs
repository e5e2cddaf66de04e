/*
 * Fires its quake event when a reported distance is below maxDistance, which defaults to 10; a
 * distance of exactly 10 does not fire.
 */
using UnityEngine;
using UnityEngine.Events;

public class EarthQuakeForceController : MonoBehaviour
{
    [SerializeField] private float maxDistance = 10f;
    [SerializeField] private UnityEvent onQuake;

    public void CheckQuake(float dist)
    {
        if (dist < maxDistance) onQuake?.Invoke();
    }
}
