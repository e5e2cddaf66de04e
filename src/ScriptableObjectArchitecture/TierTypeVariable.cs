namespace ScriptableObjectArchitecture
{
    /// <summary>
    /// Asset holding a TierType value, created from the ELVARO/Variables menu.
    /// </summary>
    [UnityEngine.CreateAssetMenu(fileName = "TierTypeVariable.asset", menuName = "ELVARO/Variables/TierType", order = 120)]
    public class TierTypeVariable : BaseVariable<TierType> { }
}
