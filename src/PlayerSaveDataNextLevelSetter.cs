/*
 * Rewrites the JSON save string held in a shared StringVariable so that the next load has no level
 * progress. Both methods deserialize a GameData, null its level data and serialize it back into
 * the variable. Reset also copies in the current HUB data, and builds a new GameData from that HUB
 * data when the string is empty. If any step throws, the stack trace is logged and the save string
 * is set to empty.
 */
using Newtonsoft.Json;
using ScriptableObjectArchitecture;
using System;
using UnityEngine;

public class PlayerSaveDataNextLevelSetter : MonoBehaviour
{
    [UnityEngine.SerializeField]
    private StringVariable playerSaveData;

    [UnityEngine.SerializeField]
    private HUBDataVariable hubDataVariable;

    public void Reset()
    {
        try
        {
            // TypeNameHandling.All writes $type names into the JSON, and the binder maps those
            // names back to types when reading, so reading and writing here share the same
            // settings.
            var settings = new JsonSerializerSettings()
            {
                TypeNameHandling = TypeNameHandling.All,
                SerializationBinder = new SaveDataSerializationBinder(),
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore
            };

            if (!string.IsNullOrEmpty(playerSaveData.Value))
            {
                var temp = JsonConvert.DeserializeObject<GameData>(playerSaveData.Value, settings);
                if (temp != null)
                {
                    temp.levelSaveData = null;
                    temp.hubSaveData = hubDataVariable.Value;
                    playerSaveData.Value = JsonConvert.SerializeObject(temp, settings);
                }
            }
            else
            {
                var temp = new GameData()
                {
                    hubSaveData = hubDataVariable.Value
                };
                playerSaveData.Value = JsonConvert.SerializeObject(temp, settings);
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e.StackTrace);
            // After a failure the variable holds an empty string, which a later Reset treats as
            // having no save and rebuilds from the HUB data.
            playerSaveData.Value = string.Empty;
        }
    }

    public void RestartLevel()
    {
        try
        {
            if (!string.IsNullOrEmpty(playerSaveData))
            {
                var settings = new JsonSerializerSettings()
                {
                    TypeNameHandling = TypeNameHandling.All,
                    SerializationBinder = new SaveDataSerializationBinder(),
                    ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                };

                var temp = JsonConvert.DeserializeObject<GameData>(playerSaveData, settings);

                if (temp != null)
                {
                    temp.levelSaveData = null;
                    playerSaveData.Value = JsonConvert.SerializeObject(temp, settings);
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e.StackTrace);
            playerSaveData.Value = string.Empty;
        }
    }
}
