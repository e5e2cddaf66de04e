/*
 * Limits how often a recalculation can run. UpdateTime records the real time since startup, and
 * IsPossibleToRecalculate returns true once more than five seconds have passed since that record.
 */
using UnityEngine;

public class ScentObject : MonoBehaviour
{
    [SerializeField]
    private GameObject cube;

    private float currentTime;

    public void UpdateTime()
    {
        currentTime = Time.realtimeSinceStartup;
    }

    public bool IsPossibleToRecalculate()
    {
        if(Time.realtimeSinceStartup - currentTime > 5f)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}
