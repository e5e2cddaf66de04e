/*
 * Makes sure the Flashlight item is unlocked in the hub data, creating the list when it is null
 * and never adding the item twice. The same settings, including SaveDataSerializationBinder and
 * $type names, are used for both reading and writing, so the JSON keeps its type information.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

public class UpgradeUseCase_4 : BaseUpgradeUseCase, IUpgradeUseCase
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
    if (gameData.hubSaveData.unlockedItems != null)
    {
      if (!gameData.hubSaveData.unlockedItems.Contains(ItemID.Flashlight))
        gameData.hubSaveData.unlockedItems.Add(ItemID.Flashlight);
    }
    else
      gameData.hubSaveData.unlockedItems = new List<ItemID>()
      {
        ItemID.Flashlight
      };
    return JsonConvert.SerializeObject(gameData, settings);
  }
}
