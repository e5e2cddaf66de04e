/*
 * Moves a projectile along its local forward axis each frame until an overlap box finds a collider
 * on the chosen layers, and raises the hit event instead of moving while that overlap lasts. A
 * coroutine started in Awake destroys the object after a fixed delay.
 */
using UnityEngine;

public class Bullet : MonoBehaviour
{
    [SerializeField]
    public BoxCollider BoxCollider;
    [SerializeField]
    LayerMask _DistanceMask;
    [SerializeField]
    private UnityEngine.Events.UnityEvent onHit;

    [Header("Parameters")]
    [SerializeField]
    float movementSpeed = 5f;
    [SerializeField]
    float destroyTimer = 15f;
        
    private void Awake()
    {
        StartCoroutine(DestroyAfterDelay());
    }

    private void Update()
    {
        // The half-extents equal the local scale, so a scale of (1,1,1) tests an unrotated 2×2×2
        // box.
        Collider[] hits = Physics.OverlapBox(gameObject.transform.position, transform.localScale, Quaternion.identity, _DistanceMask);
        if (hits != null && hits.Length > 0) // check the distance
        {
            onHit?.Invoke();
        }
        else // if distance is ok, then move
        {
            transform.Translate(Vector3.forward * movementSpeed * TimeScaleController.DeltaTime, Space.Self);
        }
    }

    System.Collections.IEnumerator DestroyAfterDelay()
    {
        yield return new WaitForSeconds(destroyTimer);
        Destroy(gameObject);
    }
}
