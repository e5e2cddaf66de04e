/*
 * Spawns one copy of a prefab at a parent transform with the parent's position and rotation,
 * activates it, and pushes it with a fixed force when it has a Rigidbody.
 */
using UnityEngine;

public class BasicObjectSpawner : MonoBehaviour
{
    [SerializeField] private GameObject prefabe;
    [SerializeField] private Transform parent;
    [SerializeField] private Vector3 forceVector;

    public void Spawn()
    {
        var obj = Instantiate(prefabe, parent.transform.position, Quaternion.identity, parent);
        obj.transform.rotation = parent.transform.rotation;
        obj.SetActive(true);
        var rbody = obj.GetComponent<Rigidbody>();

        if (rbody != null)
            rbody.AddForce(forceVector);
    }
}
