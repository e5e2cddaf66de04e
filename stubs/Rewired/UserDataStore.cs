// Stand-in for Rewired's PlayerPrefs user data store: a player's bindings saved to and loaded from PlayerPrefs, one key per map.
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Rewired.Data
{
    public class UserDataStore_PlayerPrefs
    {
        // Joystick maps are keyed by hardware type, as joystick ids change between sessions.
        static string Key(int playerId, ControllerMap map) => $"Rewired_Player{playerId}_{map.controllerType}_{(map.controllerType == ControllerType.Joystick ? map.hardwareGuid.ToString() : "0")}_{map.categoryId}_{map.layoutId}";

        public void SavePlayerDataNow(int playerId)
        {
            foreach (var map in ReInput.players.GetPlayer(playerId).controllers.maps.m_Maps)
                PlayerPrefs.SetString(Key(playerId, map), JsonConvert.SerializeObject(map.AllMaps));
            PlayerPrefs.Save();
        }

        public void LoadPlayerDataNow(int playerId)
        {
            foreach (var map in ReInput.players.GetPlayer(playerId).controllers.maps.m_Maps)
            {
                var json = PlayerPrefs.GetString(Key(playerId, map), null);
                if (!string.IsNullOrEmpty(json)) map.SetElementMaps(JsonConvert.DeserializeObject<List<ActionElementMap>>(json));
            }
        }
    }
}
