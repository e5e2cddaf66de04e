/*
 * Serializable map data. Levels hold rooms whose Pivot object FloorController shows or hides and
 * whose PivotAnim material it colors, plus a MaxZoom that caps the map camera. Hints pair a pivot
 * with collection conditions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MapFloorInfo : ScriptableObject
{
    [SerializeField] public string FloorName;
    [SerializeField] public List<MapRoomInfo> _roomInfos;
}

[Serializable]
public class MapRoomInfo
{
    public string RoomName;
    public int RoomID;
    public GameObject Pivot;
    public GameObject PivotAnim;
}
[Serializable]
public class MapLevelInfo
{
    public string LevelName;
    public string LevelLocKey;
    public int levelID;
    public float MaxZoom = 12;
    [SerializeField] public List<MapRoomInfo> _roomInfos;
}
[Serializable]
public class MapHintsInfo
{
    public GameObject Pivot;
    public TalnoDex.Scripts.Collectable.CollectionType _Condition;
    public TalnoDex.Scripts.Collectable.OptionalCollectionType _EnableCondition;
}
