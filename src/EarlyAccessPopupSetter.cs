/*
 * On start, totals every level's stored timers across all episodes in the database and sends them
 * as an early-access completion analytics event. It keeps two totals, first-time and final. A
 * level with no saved key adds nothing.
 */
using I2.Loc;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EarlyAccessPopupSetter : MonoBehaviour
{
    [SerializeField] private EpisodesDatabase _database;

    private void Start()
    {
        int firstTimeEarlyAccess = 0;
        int finalEarlyAccess = 0;

        for (int i = 0; i < _database.items.Count; i++)
        {
            for (int i2 = 0; i2 < _database.items[i].levels.Count; i2++)
            {
                // Keys are the level name plus a suffix, so a level named A is read from
                // "A_levelTimerFirstTime" and "A_levelTimer".
                if (FBPP.HasKey(_database.items[i].levels[i2].level.levelName + "_levelTimerFirstTime"))
                    firstTimeEarlyAccess += FBPP.GetInt(_database.items[i].levels[i2].level.levelName + "_levelTimerFirstTime");
                if (FBPP.HasKey(_database.items[i].levels[i2].level.levelName + "_levelTimer"))
                    finalEarlyAccess += FBPP.GetInt(_database.items[i].levels[i2].level.levelName + "_levelTimer");
            }
        }

        // Only the analytics call is guarded. A failure there is logged and is not rethrown.
        try
        {
            Analytics.SendPlayerEarlyAccessFinishedGameEvent(firstTimeEarlyAccess, finalEarlyAccess);
        }
        catch (System.Exception)
        {
            Debug.LogError("Can't collect level end data");
        }
    }

}
