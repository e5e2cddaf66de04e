using UnityEngine;

/// <summary>
/// The playable area of the current level, set by the level controller from the level's info.
/// </summary>
public class BoundaryManager : MonoBehaviour
{
    public Vector3 _Dimensions;
    public Vector3 _Centre;
}
