/// <summary>
/// Contract for an AI state with enter, update, exit, destroy and notify hooks.
/// </summary>
public interface IState
{
    void OnUpdate();
    void OnExit();
    void OnEnter();
    void OnDestroy();
    void Notify(int ID, object Params);
    AIState GetState();
}
