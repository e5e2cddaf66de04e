using UnityEngine;

/// <summary>
/// Allocates prefab with unique ID which can be saved.
/// </summary>
[DisallowMultipleComponent]
[ExcludeFromPreset]
public class SaveIDComponent : MonoBehaviour
{
    /// <summary>
    /// Uniqueness is not enforced here; DisallowMultipleComponent only limits this to one per
    /// object.
    /// </summary>
    public int saveID;
}
