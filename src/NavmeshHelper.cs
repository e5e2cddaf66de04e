/*
 * Reports whether an object stands on the navmesh. It samples the nearest navmesh point within
 * 0.75 units and requires the same x and z, with the object at or above that point's height.
 */
using UnityEngine;
using UnityEngine.AI;

public class NavmeshHelper : MonoBehaviour
{
    public static bool IsAgentOnNavMesh(GameObject agentObject)
    {
        var agentPosition = agentObject.transform.position;
        NavMeshHit hit;

        if (NavMesh.SamplePosition(agentPosition, out hit, 0.75f, NavMesh.AllAreas))
            if (Mathf.Approximately(agentPosition.x, hit.position.x)
                && Mathf.Approximately(agentPosition.z, hit.position.z)
                && agentPosition.y >= hit.position.y)
                return true;
        return false;
    }
}
