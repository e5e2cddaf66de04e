/*
 * ScriptableObject asset holding an Inspector-editable list of GameLevelObjectType entries.
 */
using ScriptableObjectArchitecture;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class PlayModeToolsInfo : ScriptableObject
{
    [SerializeField]
    public List<GameLevelObjectType> objectTypes = new List<GameLevelObjectType>();
}
