/*
 * Marks a room as entered. Set and SetStay write this room's id to the shared current-room
 * variable and, if it is not already present, add the "<level>_room<id>" key that FloorController
 * reads to reveal the room. SetStay acts only on its first call, while Set updates the index on
 * every call.
 */
using ScriptableObjectArchitecture;
using UnityEngine;

public class MapObject : MonoBehaviour
{
    [SerializeField] public int id;
    [SerializeField] public IntVariable currentRoomIndex;

    [SerializeField] private LevelInfoVariable CurrentLevel;
    private bool isStay = false;

    bool isSaves = false;

    public void Set()
    {
        currentRoomIndex.Value = id;
        // isSaves turns true only when this instance adds the key itself; if the key already
        // existed, each later call checks again.
        if (!isSaves)
        {
            if (!HUBController.HasKey($"{CurrentLevel.Value.levelName}_room{id}",
                    HUBController.HUBPrefType.Room))
            {
                HUBController.AddKey($"{CurrentLevel.Value.levelName}_room{id}",
                    HUBController.HUBPrefType.Room);
                isSaves = true;
            }
        }
    }

    public void SetStay()
    {
        // After the first call, isStay makes later SetStay calls do nothing, including writing the
        // room index.
        if (!isStay)
        {
            currentRoomIndex.Value = id;
            isStay = true;
            if (!isSaves)
            {
                if (!HUBController.HasKey($"{CurrentLevel.Value.levelName}_room{id}",
                        HUBController.HUBPrefType.Room))
                {
                    HUBController.AddKey($"{CurrentLevel.Value.levelName}_room{id}",
                        HUBController.HUBPrefType.Room);
                    isSaves = true;
                }
            }
        }
    }
}
