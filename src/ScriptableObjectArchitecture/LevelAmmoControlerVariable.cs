namespace ScriptableObjectArchitecture
{
    /// <summary>
    /// The value type is LevelAmmoController; the asset and menu keep this class's name.
    /// </summary>
    [UnityEngine.CreateAssetMenu(fileName = "LevelAmmoControlerVariable.asset", menuName = "ELVARO/Variables/LevelAmmoControler", order = 120)]
    public class LevelAmmoControlerVariable : BaseVariable<LevelAmmoController> { }
}
