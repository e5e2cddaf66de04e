/*
 * Converts an older save, whose level fields sit at the top level of the JSON, into GameData with
 * those fields moved under levelSaveData. Fields missing from the old JSON fall back to defaults
 * through small lambdas over the parsed token, while JsonUtility fills any GameData fields whose
 * names match. The step then sets saveVersion to 5, credits hub progress for the levels before the
 * saved one, resets every weapon's fire mode and writes JSON with $type names for later steps.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class UpgradeUseCase_3 : BaseUpgradeUseCase, IUpgradeUseCase
{
  public string Upgrade(string save)
  {
    JToken oldSave = JsonConvert.DeserializeObject<JToken>(save);
    // A missing key, or a value that does not parse as an int, returns the given default; for
    // example, playerHealth falls back to 100.
    Func<string, int, int> parseInt = (paramName, defaultValue) =>
    {
      int result;
      return oldSave[paramName] == null || !int.TryParse((string) oldSave[paramName], out result) ? defaultValue : result;
    };
    // A missing key reads as false; a present value is cast to bool directly.
    Func<string, bool> parseBool = paramName => oldSave[paramName] != null && (bool) oldSave[paramName];
    Func<string, string> parseString = paramName => oldSave[paramName] == null ? string.Empty : (string) oldSave[paramName];
    // A missing key gives Vector3.zero; otherwise x, y and z are read from the nested object.
    Func<string, Vector3> parseVector3 = paramName =>
    {
      if (oldSave[paramName] == null)
        return Vector3.zero;
      JObject jobject = oldSave[paramName] as JObject;
      return new Vector3()
      {
        x = (float) jobject["x"],
        y = (float) jobject["y"],
        z = (float) jobject["z"]
      };
    };
    // JsonUtility fills only the GameData fields that match the old JSON by name. levelSaveData is
    // then replaced, so its fields come only from the lambdas below.
    GameData gameData = JsonUtility.FromJson<GameData>(save);
    gameData.levelSaveData = new GameData.LevelSaveData();
    gameData.levelSaveData.levelName = parseString("levelName");
    gameData.levelSaveData.difficultyLevel = parseInt("difficultyLevel", 0);
    gameData.levelSaveData.playerHealth = parseInt("playerHealth", 100);
    gameData.levelSaveData.time = parseInt("time", 0);
    gameData.levelSaveData.levelObjects = new List<BaseSaveData>();
    // Each level object is rebuilt as the type named by its $type entry. A name that resolves to a
    // type not derived from BaseSaveData stops the upgrade with VersionManagerException.
    foreach (JObject jobject in ((JObject) oldSave["levelObjects"]).ToObject<List<JObject>>())
    {
      Type type = Type.GetType(jobject["$type"].ToString());
      if (type != null && !typeof (BaseSaveData).IsAssignableFrom(type))
        throw new VersionManagerException("Unexpected level object type: " + type.FullName);
      dynamic baseSaveData = jobject.ToObject(type);
      gameData.levelSaveData.levelObjects.Add(baseSaveData);
    }
    JObject itemCollected = (JObject) oldSave["itemCollected"];
    gameData.levelSaveData.itemCollected = itemCollected.ToObject<List<int>>();
    gameData.levelSaveData.inventoryItemCollected = new List<int>();
    gameData.levelSaveData.inventoryItemUsed = new List<int>();
    JObject weaponCollection = (JObject) oldSave["weaponCollection"];
    gameData.levelSaveData.weaponCollection = weaponCollection.ToObject<List<WeaponSaveData>>();
    gameData.levelSaveData.selectedWeapon = parseInt("selectedWeapon", 0);
    gameData.levelSaveData.playerPositon = parseVector3("playerPositon");
    // The Vector3 to Vector4 conversion sets w to 0.
    gameData.levelSaveData.playerRotation = (Vector4) parseVector3("playerRotation");
    gameData.levelSaveData.enviroCamRotation = (Vector4) parseVector3("enviroCamRotation");
    gameData.levelSaveData.isFlashLight = parseBool("isFlashLight");
    gameData.levelSaveData.isCrouching = parseBool("isCrouching");
    gameData.levelSaveData.stamina = parseInt("stamina", 100);
    gameData.levelSaveData.currentRoomIndex = parseInt("currentRoomIndex", 0);
    gameData.levelSaveData.footKickStamina = parseInt("footKickStamina", 100);
    gameData.levelSaveData.air = parseInt("air", 100);
    gameData.levelSaveData.levelTimer = parseInt("levelTimer", 0);
    gameData.levelSaveData.levelPoints = parseInt("levelPoints", 0);
    gameData.intruderMode = parseBool("intruderMode");
    gameData.saveVersion = 5;
    // Each listed level credits every earlier level plus 3000 points per credited level, times the
    // difficulty multiplier. Example: "FACILITY" adds three entries and 9000 × multiplier, so a
    // multiplier of 1.5 gives 13500. Names not listed, including "INTO THE ABYSS", add nothing.
    float pointsMultiplier = AlgorithmsHolder.GePointsMultiplier(gameData.levelSaveData.difficultyLevel);
    switch (gameData.levelSaveData.levelName)
    {
      case "MELTDOWN":
        this.AddLevelInfo(gameData.hubSaveData, new string[1]
        {
          "INTO THE ABYSS"
        });
        gameData.hubSaveData.collectedPoints = (int) (3000f * pointsMultiplier);
        break;
      case "SECRET PASSAGE":
        this.AddLevelInfo(gameData.hubSaveData, new string[2]
        {
          "INTO THE ABYSS",
          "MELTDOWN"
        });
        gameData.hubSaveData.collectedPoints = (int) (6000f * pointsMultiplier);
        break;
      case "FACILITY":
        this.AddLevelInfo(gameData.hubSaveData, new string[3]
        {
          "INTO THE ABYSS",
          "MELTDOWN",
          "SECRET PASSAGE"
        });
        gameData.hubSaveData.collectedPoints = (int) (9000f * pointsMultiplier);
        break;
      case "LANDING ZONE":
        this.AddLevelInfo(gameData.hubSaveData, new string[4]
        {
          "INTO THE ABYSS",
          "MELTDOWN",
          "SECRET PASSAGE",
          "FACILITY"
        });
        gameData.hubSaveData.collectedPoints = (int) (12000f * pointsMultiplier);
        break;
      case "POWERPLANT":
        this.AddLevelInfo(gameData.hubSaveData, new string[5]
        {
          "INTO THE ABYSS",
          "MELTDOWN",
          "SECRET PASSAGE",
          "FACILITY",
          "LANDING ZONE"
        });
        gameData.hubSaveData.collectedPoints = (int) (15000f * pointsMultiplier);
        break;
      case "UNDER THE MOUNTAIN":
        this.AddLevelInfo(gameData.hubSaveData, new string[6]
        {
          "INTO THE ABYSS",
          "MELTDOWN",
          "SECRET PASSAGE",
          "FACILITY",
          "LANDING ZONE",
          "POWERPLANT"
        });
        gameData.hubSaveData.collectedPoints = (int) (18000f * pointsMultiplier);
        break;
      case "SWAMP OF DEATH":
        this.AddLevelInfo(gameData.hubSaveData, new string[7]
        {
          "INTO THE ABYSS",
          "MELTDOWN",
          "SECRET PASSAGE",
          "FACILITY",
          "LANDING ZONE",
          "POWERPLANT",
          "UNDER THE MOUNTAIN"
        });
        gameData.hubSaveData.collectedPoints = (int) (21000f * pointsMultiplier);
        break;
    }
    // Every carried-over weapon is set to single fire mode.
    if (gameData.levelSaveData.weaponCollection != null && gameData.levelSaveData.weaponCollection.Count > 0)
    {
      for (int index = 0; index < gameData.levelSaveData.weaponCollection.Count; ++index)
        gameData.levelSaveData.weaponCollection[index].WeaponFireMode = (int)WeaponFireMode.single;
    }
    // TypeNameHandling.All writes $type for each object so later steps can rebuild derived types;
    // ReferenceLoopHandling.Ignore skips properties that point back to an object already being
    // written.
    return JsonConvert.SerializeObject(gameData, new JsonSerializerSettings()
    {
      TypeNameHandling = TypeNameHandling.All,
      ReferenceLoopHandling = ReferenceLoopHandling.Ignore
    });
  }

  /// <summary>
  /// Appends one entry per name to the existing finishedLevelInfos list, which must already exist;
  /// every entry gets the same fixed timer, kill, point and secret values.
  /// </summary>
  private void AddLevelInfo(GameData.HubSaveData hubSaveData, string[] levelsName)
  {
    for (int index = 0; index < levelsName.Length; ++index)
      hubSaveData.finishedLevelInfos.Add(new GameData.HubSaveData.FinishedLevelInfo()
      {
        levelTimer = 1800,
        key = levelsName[index],
        killCounter = 30,
        totalPoints = 2500,
        secretCounter = 0
      });
  }
}
