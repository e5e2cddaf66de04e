namespace ScriptableObjectArchitecture
{
    /// <summary>
    /// Asset holding a VHS_Info value, created from the ELVARO/Variables menu entry.
    /// </summary>
    [UnityEngine.CreateAssetMenu(fileName = "VHS_InfoVariable.asset", menuName = "ELVARO/Variables/VHS_Info", order = 120)]
    public class VHS_InfoVariable : BaseVariable<VHS_Info> { }
}
