/// <summary>
/// Physics layer indexes that scripts compare with GameObject.layer.
/// </summary>
public enum GameLayers
{
    Enemy = 11,
}
