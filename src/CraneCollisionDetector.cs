using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Sits on the crane's cargo with a trigger collider and tells on which side the cargo touches
/// something: below it, or to its right or left, so the crane does not drive it further that way.
/// </summary>
public class CraneCollisionDetector : MonoBehaviour
{
    [SerializeField] private LayerMask blockingLayers = ~0;

    private readonly List<Collider> touching = new List<Collider>();

    public bool IsBlockedBottom => IsBlocked(-transform.up);
    public bool IsBlockedRight => IsBlocked(transform.right);
    public bool IsBlockedLeft => IsBlocked(-transform.right);

    private void OnTriggerEnter(Collider other)
    {
        if ((blockingLayers & (1 << other.gameObject.layer)) != 0 && !touching.Contains(other))
            touching.Add(other);
    }

    private void OnTriggerExit(Collider other)
    {
        touching.Remove(other);
    }

    // A contact blocks the side whose direction from the cargo's centre is within 45 degrees of it.
    private bool IsBlocked(Vector3 side)
    {
        touching.RemoveAll(c => c == null || !c.enabled || !c.gameObject.activeInHierarchy);
        return touching.Any(c => Vector3.Angle(c.ClosestPoint(transform.position) - transform.position, side) < 45f);
    }
}
