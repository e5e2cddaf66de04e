/*
 * While another collider stays inside this trigger, adds a ripple at that collider's position,
 * sized by its horizontal radius, when the collider's parent is on a layer in collisionMask.
 */
using UnityEngine;

public class RippleSurface : MonoBehaviour
{
    [SerializeField] private LayerMask collisionMask; // слои, которые реагируют

    private void OnTriggerStay(Collider other)
    {
        GameObject otherObj = other.gameObject;
        Transform otherParent = otherObj.transform.parent;

        if (otherParent != null)
        {
            int parentLayer = otherParent.gameObject.layer;
            // Tests the parent's layer bit: layer 8 with a mask of 256 gives (256 >> 8) & 1 = 1.
            // Colliders without a parent never ripple.
            if (((collisionMask.value >> parentLayer) & 1) != 0)
            {
                float objRadius = GetColliderRadius(other);
                RippleManager.Instance.AddRipple(otherObj.transform.position, transform, otherParent, objRadius, 0.5f);
            }
        }
    }

    private float GetColliderRadius(Collider col)
    {
        // A sphere of radius 0.5 with lossy scale (2, 1, 3) gives 1.5; the character controller
        // radius is used unscaled.
        if (col is SphereCollider sphere)
            return sphere.radius * Mathf.Max(col.transform.lossyScale.x, col.transform.lossyScale.z);
        if (col is CapsuleCollider capsule)
            return capsule.radius * Mathf.Max(col.transform.lossyScale.x, col.transform.lossyScale.z);
        if (col is CharacterController controller)
            return controller.radius;
        return col.bounds.extents.x; // fallback
    }
}
