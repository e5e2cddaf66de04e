using System;
using System.Reflection;
using I2.Loc;
using ScriptableObjectArchitecture;
using UnityEngine;

/// <summary>
/// Plays the engine's part for the game's first scene: creates the shared variable assets, the
/// boot objects (settings, input bindings, save, load) with their serialized fields filled as the scene would,
/// steps frames, then saves to a slot through the save-request event and loads it back.
/// </summary>
public static class Program
{
    public static int Main()
    {
        // Shared assets that the scene wires into more than one component.
        var playerSaveData = Asset<StringVariable>();
        var saveRequest = Asset<IntGameEvent>();
        var gameLoaded = Asset<GameDataEvent>();
        var hubData = Asset<HUBDataVariable>();
        var currentLevel = Asset<LevelInfoVariable>();
        var health = Asset<IntVariable>();
        var items = Asset<IntCollection>();
        var level = Asset<LevelInfo>();
        level.levelName = "INTO THE ABYSS";
        currentLevel.Value = level;
        var language = Asset<StringVariable>();
        var fov = Asset<IntVariable>();
        var volume = Asset<IntVariable>();

        // The input manager's data: player 0's default keyboard map.
        var player = Rewired.ReInput.players.GetPlayer(0);
        var keyboardMap = new Rewired.ControllerMap(Rewired.ControllerType.Keyboard, 0, (int)InputHelper.ActionCategory.Default);
        keyboardMap.CreateElementMap((int)InputHelper.ActionID.JUMP, Rewired.Pole.Positive, (int)KeyCode.Space);
        player.controllers.maps.AddMap(keyboardMap);

        // Boot scene: settings and saved input bindings first, then the saver.
        var playerInput = Asset<PlayerInputActionsVariable>();
        Add<PlayerPrefsRewired>(("_PlayerInputActionsVariable", playerInput));
        var settings = Add<PlayerPrefsController>(("languageTag", language), ("fovValue", fov), ("mainVolumeLevel", volume));
        var saver = Add<Saver>(("playerSaveData", playerSaveData), ("m_OnSaveRequest", saveRequest),
            ("m_HUBDataVariable", hubData), ("m_CurrentLevel", currentLevel), ("m_PlayerHealth", health), ("itemCollection", items));
        EngineLoop.Step();

        Console.WriteLine("Settings applied: language " + LocalizationManager.CurrentLanguageCode + " (" + language + "), FOV " + fov +
                          ", main volume " + volume + ", " + Screen.fullScreenMode + ", " + Application.targetFrameRate +
                          " fps cap, vSyncCount " + QualitySettings.vSyncCount + ", shadows " + QualitySettings.shadows);

        Console.WriteLine("Input bindings loaded: JUMP on " + InputHelper.GetActionElementMapForController(playerInput.Value, InputHelper.ActionID.JUMP,
            Rewired.ReInput.controllers.Keyboard).elementIdentifierName);

        // Progress made in a level, then the pause menu asks for a save to slot 2.
        hubData.Value = new GameData.HubSaveData { collectedPoints = 1200, vitalityLevel = 2 };
        health.Value = 80;
        items.Add((int)TalnoDex.Scripts.Collectable.CollectionType.RedCard);
        saveRequest.Raise(2);
        string written = FBPP.GetString(PlayerPrefsKeys.SaveFileKey + 2, "");
        Console.WriteLine("Save written to slot 2 (" + written.Length + " characters): " + written.Substring(0, Math.Min(120, written.Length)) + "...");

        // The load menu puts the slot into the player's save data and the level scene starts.
        UnityEngine.Object.Destroy(saver.gameObject);
        playerSaveData.Value = written;
        hubData.Value = null;
        health.Value = 0;
        items.Clear();
        gameLoaded.AddListener(data => Console.WriteLine("Save read back: level " + data.levelSaveData.levelName + ", health " +
            data.levelSaveData.playerHealth + ", save version " + data.saveVersion + ", items [" + string.Join(",", data.levelSaveData.itemCollected) + "]"));
        Add<Loader>(("playerSaveData", playerSaveData), ("m_OnGameLoaded", gameLoaded), ("m_HubSaveDataVariable", hubData),
            ("currentLevelInfo", currentLevel), ("m_PlayerHealth", health), ("_ItemCollection", items));
        EngineLoop.Step();
        Console.WriteLine("Loaded state: health " + health + ", hub points " + hubData.Value.collectedPoints + ", items [" + string.Join(",", System.Linq.Enumerable.Cast<object>(items.List)) + "]");
        return 0;
    }

    static T Asset<T>() where T : ScriptableObject => ScriptableObject.CreateInstance<T>();

    /// <summary>
    /// Adds a component to a new scene object with its fields set before Awake, as a loaded scene
    /// does; asset and event fields the scene leaves unset get their own fresh asset.
    /// </summary>
    static T Add<T>(params (string field, object value)[] fields) where T : Component
    {
        var go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        var component = go.AddComponent<T>();
        foreach (var (field, value) in fields) EngineLoop.SetField(component, field, value);
        foreach (var f in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            if (f.GetValue(component) != null) continue;
            if (typeof(ScriptableObject).IsAssignableFrom(f.FieldType)) f.SetValue(component, ScriptableObject.CreateInstance(f.FieldType));
            else if (f.FieldType.IsClass && f.FieldType.GetConstructor(Type.EmptyTypes) != null) f.SetValue(component, Activator.CreateInstance(f.FieldType));
        }
        go.SetActive(true);
        return component;
    }
}
