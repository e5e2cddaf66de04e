/*
 * Hands out rotating avoidance priorities from two shared static counters so that agents get
 * spread-out values. Walking values cycle from 26 to 90 and then wrap to 25. Waiting values cycle
 * from 91 to 99 and then wrap to 90.
 */
using UnityEngine;

public class NavMeshObstacleAvoidDataHolder : MonoBehaviour
{
    public static int WalkingAvoidancePriority = 25;
    public static int WaitingAvoidancePriority = 90;

    public static int GetWalkingAvoidancePriority()
    {
        // Example: at 90 the next call returns 25, and the call after that returns 26.
        if (WalkingAvoidancePriority >= 90)
        {
            WalkingAvoidancePriority = 25;
            return WalkingAvoidancePriority;
        }

        WalkingAvoidancePriority++;
        return WalkingAvoidancePriority;
    }

    public static int GetWaitingAvoidancePriority()
    {
        if (WaitingAvoidancePriority >= 99)
        {
            WaitingAvoidancePriority = 90;
            return WaitingAvoidancePriority;
        }

        WaitingAvoidancePriority++;
        return WaitingAvoidancePriority;
    }
}
