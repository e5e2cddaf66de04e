using UnityEngine;

namespace ScriptableObjectArchitecture
{
    /// <summary>
    /// The player's capsule, which triggers compare with the collider they touch.
    /// </summary>
    [CreateAssetMenu(fileName = "CapsuleColliderVariable.asset", menuName = "Game Variables/Capsule Collider", order = 121)]
    public class CapsuleColliderVariable : BaseVariable<CapsuleCollider> { }
}
