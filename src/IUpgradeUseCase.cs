/// <summary>
/// Contract that takes a save as a string and returns a string.
/// </summary>
public interface IUpgradeUseCase
{
    string Upgrade(string save);
}
