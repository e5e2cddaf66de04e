using TalnoDex.Scripts;
using UnityEngine;

namespace ScriptableObjectArchitecture
{
    /// <summary>
    /// The player's Health, read by enemies to tell whether the player is dead.
    /// </summary>
    [CreateAssetMenu(fileName = "PlayerDeathVariable.asset", menuName = "Game Variables/Player Death", order = 121)]
    public class PlayerDeathVariable : BaseVariable<Health> { }
}
