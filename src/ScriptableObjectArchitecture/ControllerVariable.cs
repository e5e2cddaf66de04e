namespace ScriptableObjectArchitecture
{
    /// <summary>
    /// The value is a Rewired.Controller; menu order 120 groups it with ELVARO entries.
    /// </summary>
    [UnityEngine.CreateAssetMenu(fileName = "ControllerVariable.asset", menuName = "ELVARO/Variables/Controller", order = 120)]
    public class ControllerVariable : BaseVariable<Rewired.Controller> { }
}
