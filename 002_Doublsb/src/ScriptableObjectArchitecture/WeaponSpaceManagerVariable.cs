using UnityEngine;

namespace ScriptableObjectArchitecture
{
    [CreateAssetMenu(fileName = "WeaponSpaceManagerVariable.asset", menuName = "Game Variables/Weapon Space Manager", order = 121)]
    public class WeaponSpaceManagerVariable : BaseVariable<WeaponSpaceManager> { }
}
