/*
 * Caches its CapsuleCollider in Awake and, on each collision, tests whether the other object's
 * layer is in the mask; the matching branch has an empty body.
 */
using UnityEngine;

public class ColiiderResetController : MonoBehaviour
{
    [SerializeField] private LayerMask mask;
    private CapsuleCollider col;

    private void Awake()
    {
        col = GetComponent<CapsuleCollider>();
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Example: layer 8 gives the bit 1 << 8 = 256, so the test passes when the mask has that
        // bit set.
        if ((mask.value & (1 << collision.gameObject.layer)) != 0)
            if (col != null)
            {
            }
    }
}
