/*
 * A component whose Start and Update methods have empty bodies and so do nothing.
 */
using UnityEngine;

public class FlyingZoneCollider : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }
}
