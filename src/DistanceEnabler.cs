/*
 * Each frame, measures the distance to the player object and passes a bool to a listener event.
 * With isInverted off, it sends true beyond hideDistance. With isInverted on, it sends true within
 * hideDistance, including exactly at it.
 */
using ScriptableObjectArchitecture;
using UnityEngine;

public class DistanceEnabler : MonoBehaviour
{
    [SerializeField] private GameObjectVariable player;
    [SerializeField] private float hideDistance = 5f;
    [SerializeField] private BoolUnityEvent onActivate;
    [SerializeField] private bool isInverted;

    private void Update()
    {
        var dist = Vector3.Distance(player.Value.gameObject.transform.position, transform.position);

        onActivate?.Invoke(isInverted ? dist <= hideDistance : dist > hideDistance);
    }
}
