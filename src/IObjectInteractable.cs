/// <summary>
/// Contract for a world object with range state, action text and a player-level requirement, plus
/// interaction and challenge triggers.
/// </summary>
public interface IObjectInteractable
{
    bool WasInteracted { get; set; }
    string ActionText { get; set; }
    int RequiredPlayerLevel { get; set; }

    void SetIsInRange(bool inRange);
    bool IsInRange();
    void Interact();
    void TriggerChallengeEvent();
}
