using TalnoDex.Scripts;
using UnityEngine;

namespace ScriptableObjectArchitecture
{
    /// <summary>
    /// Order 121 and the Game Variables menu match CapsuleColliderVariable and PlayerDeathVariable.
    /// </summary>
    [CreateAssetMenu(fileName = "HealthVariable.asset", menuName = "Game Variables/Health", order = 121)]
    public class HealthVariable : BaseVariable<Health> { }
}
