/*
 * Publishes this object as the player spawn point by writing it to a shared GameObject variable
 * when Set is called. ForGizmo draws a direction ray plus two side rays, rotated by this object's
 * rotation, using Unity Gizmos outside play mode and Popcron.Gizmos in play mode.
 */
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Events;

public class PlayerSpawnPointSetter : MonoBehaviour
{
    [SerializeField] private GameObjectVariable playerSpawnPointVariable;

    public void Set()
    {
        playerSpawnPointVariable.Value = gameObject;
    }

    private void OnDrawGizmos()
    {
    }


    void ForGizmo(Vector3 pos, Vector3 direction, float arrowHeadLength = 0.25f, float arrowHeadAngle = 20.0f,
        bool isPlayMode = false)
    {
        if (isPlayMode == false)
        {
            Gizmos.color = Color.white;
            Gizmos.DrawRay(pos, transform.transform.rotation * direction);
            // Offsets the direction by one unit to each side. Example: direction (0,0,1) gives
            // rays toward (-1,0,1) here and (1,0,1) on the next line, before rotation.
            Gizmos.DrawRay(pos, transform.transform.rotation * (direction + Vector3.left));
            Gizmos.DrawRay(pos, transform.transform.rotation * (direction - Vector3.left));
        }
        else
        {
            Popcron.Gizmos.Ray(pos, transform.transform.rotation * direction, Color.white, false);
            Popcron.Gizmos.Ray(pos, transform.transform.rotation * (direction + Vector3.left), Color.white, false);
            Popcron.Gizmos.Ray(pos, transform.transform.rotation * (direction - Vector3.left), Color.white, false);
        }
    }
}
