namespace ScriptableObjectArchitecture
{
    /// <summary>
    /// The value is a Rewired.Player; StartLevelEndCutscene polls its ACTION button each frame.
    /// </summary>
    [UnityEngine.CreateAssetMenu(fileName = "PlayerInputActionsVariable.asset", menuName = "ELVARO/Variables/PlayerInputActions", order = 120)]
    public class PlayerInputActionsVariable : BaseVariable<Rewired.Player> { }
}
