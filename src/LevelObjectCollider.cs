using UnityEngine;

/// <summary>
/// Marks a level model whose colliders the level controller keeps.
/// </summary>
public class LevelObjectCollider : MonoBehaviour
{
}
