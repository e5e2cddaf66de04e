/*
 * Inserts a default weapon entry at index 6 into weapon lists that hold fewer than 8 entries,
 * reading and writing with the same type-aware settings.
 */
using Newtonsoft.Json;

public class UpgradeUseCase_5 : BaseUpgradeUseCase, IUpgradeUseCase
{
  public string Upgrade(string save)
  {
    JsonSerializerSettings settings = new JsonSerializerSettings()
    {
      TypeNameHandling = TypeNameHandling.All,
      SerializationBinder = new SaveDataSerializationBinder(),
      ReferenceLoopHandling = ReferenceLoopHandling.Ignore
    };
    GameData gameData = JsonConvert.DeserializeObject<GameData>(save, settings);
    // Insert needs at least 6 existing entries. Example: 7 weapons become 8, with the old seventh
    // entry shifted to index 7.
    if (gameData.levelSaveData.weaponCollection != null && gameData.levelSaveData.weaponCollection.Count < 8)
      gameData.levelSaveData.weaponCollection.Insert(6, new WeaponSaveData());
    return JsonConvert.SerializeObject(gameData, settings);
  }
}
