// Stand-in for UnityEngine.AI: every point lies on the NavMesh; an agent walks straight to its destination at its speed each frame, and paths are two corners.
using System.Linq;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete = 0, PathInvalid = 2 }

    public enum ObstacleAvoidanceType { NoObstacleAvoidance = 0, LowQualityObstacleAvoidance = 1, HighQualityObstacleAvoidance = 4 }

    public sealed class NavMeshPath
    {
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
        public Vector3[] corners { get; internal set; } = new Vector3[0];
    }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>The whole world is on the mesh: the nearest point is the point itself.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            // maxDistance and areaMask are ignored, whereas Unity returns false when no mesh point
            // lies within maxDistance.
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        [SerializeField] float m_Speed = 3.5f;
        [SerializeField] float m_StoppingDistance;
        [SerializeField] float m_Height = 2f;
        [SerializeField] int m_AvoidancePriority = 50;
        [SerializeField] ObstacleAvoidanceType m_ObstacleAvoidanceType = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
        Vector3 m_Destination;
        bool m_HasPath;

        static NavMeshAgent() { EngineLoop.FrameHook += Tick; }

        public float speed { get => m_Speed; set => m_Speed = value; }
        /// <summary>
        /// These are read-only here, but Unity's stoppingDistance and height can also be set.
        /// </summary>
        public float stoppingDistance => m_StoppingDistance;
        public float height => m_Height;
        public int avoidancePriority { get => m_AvoidancePriority; set => m_AvoidancePriority = value; }
        public ObstacleAvoidanceType obstacleAvoidanceType { get => m_ObstacleAvoidanceType; set => m_ObstacleAvoidanceType = value; }
        public Vector3 velocity { get; set; }
        public bool isOnOffMeshLink => false;
        public Vector3 destination => m_HasPath ? m_Destination : transform.position;
        public float remainingDistance => m_HasPath ? Vector3.Distance(transform.position, m_Destination) : 0f;

        bool Placed(string call)
        {
            if (isActiveAndEnabled) return true;
            Debug.LogError("\"" + call + "\" can only be called on an active agent that has been placed on a NavMesh.");
            return false;
        }

        public bool SetDestination(Vector3 target)
        {
            if (!Placed("SetDestination")) return false;
            m_Destination = target;
            m_HasPath = true;
            return true;
        }

        /// <summary>Always a complete straight path from the agent to the target.</summary>
        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            if (!Placed("CalculatePath")) return false;
            path.corners = new[] { transform.position, targetPosition };
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }

        static void Tick()
        {
            float dt = Time.deltaTime;
            foreach (var go in GameObject.s_All.ToArray())
                foreach (var c in go.m_Components.ToArray())
                    if (c is NavMeshAgent agent && !agent.m_Destroyed) agent.Walk(dt);
        }

        void Walk(float dt)
        {
            // A disabled agent drops its path, as the engine's does.
            if (!isActiveAndEnabled) { m_HasPath = false; velocity = Vector3.zero; return; }
            if (!m_HasPath || dt <= 0f) { if (dt > 0f) velocity = Vector3.zero; return; }
            var to = m_Destination - transform.position;
            float left = to.magnitude - m_StoppingDistance;
            if (left <= 1e-4f) { velocity = Vector3.zero; return; }
            var dir = to.normalized;
            // The agent moves at full speed from its first frame and stops dead at the stopping
            // distance, whereas Unity's agent accelerates, brakes and steers round obstacles.
            transform.position += dir * Mathf.Min(m_Speed * dt, left);
            velocity = dir * m_Speed;
        }
    }
}
