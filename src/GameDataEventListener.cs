/*
 * Lets scene objects react to a GameDataEvent through an inspector-wired UnityEvent that takes
 * GameData.
 */
using ScriptableObjectArchitecture;
using UnityEngine.Events;

public class GameDataEventListener :
    BaseGameEventListener<GameData, GameDataEvent, GameDataUnityEvent> { }

[System.Serializable]
public sealed class GameDataUnityEvent : UnityEvent<GameData> { }
