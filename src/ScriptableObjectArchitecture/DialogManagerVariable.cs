namespace ScriptableObjectArchitecture
{
    /// <summary>
    /// Created from ELVARO/Variables; the value type is Doublsb.Dialog.DialogManager, not a Unity
    /// type.
    /// </summary>
    [UnityEngine.CreateAssetMenu(fileName = "DialogManagerVariable.asset", menuName = "ELVARO/Variables/DialogManager", order = 120)]
    public class DialogManagerVariable : BaseVariable<Doublsb.Dialog.DialogManager> { }
}
