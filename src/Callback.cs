/// <summary>
/// Callback type
/// </summary>
public enum Callback
{
    /// <summary>
    /// Implicit values follow order; reordering shifts any stored numbers.
    /// </summary>
    OnEnable,
    OnDisable,
    OnDestroy,
    Awake,
    Start,
    Update,
    FixedUpdate,
    CustomCall

}
