using UnityEngine;

namespace ScriptableObjectArchitecture
{
    /// <summary>
    /// The player's scent trail, oldest first; enemies follow the first scent they can reach.
    /// </summary>
    [CreateAssetMenu(fileName = "ScentCollection.asset", menuName = "Game Collections/Scent Collection", order = 121)]
    public class ScentCollection : Collection<ScentObject> { }
}
