using UnityEngine;

public class ColiiderResetController : MonoBehaviour
{
    [SerializeField] private LayerMask mask;
    private CapsuleCollider col;

    private void Awake()
    {
        // col stays null when this object has no CapsuleCollider.
        col = GetComponent<CapsuleCollider>();
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.layer == mask)
            if (col != null)
            {
            }
    }
}
