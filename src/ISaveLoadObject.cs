/// <summary>
/// Contract for objects that produce save data and restore themselves from GameData.
/// </summary>
public interface ISaveLoadObject
{
    BaseSaveData GetSaveData();
    void LoadFromString(GameData data);
}
