namespace ScriptableObjectArchitecture
{
    /// <summary>
    /// Asset holding a FloorController value, created from the ELVARO/Variables menu entry.
    /// </summary>
    [UnityEngine.CreateAssetMenu(fileName = "FloorControllerVariable.asset", menuName = "ELVARO/Variables/FloorController", order = 120)]
    public class FloorControllerVariable : BaseVariable<FloorController> { }
}
