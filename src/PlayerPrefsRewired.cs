using System;
using Rewired;
using Rewired.Integration.UnityUI;
using ScriptableObjectArchitecture;
using UnityEngine;

/// <summary>
/// Loads saved controller bindings for player 0 once Rewired is ready, and loads them again
/// whenever a controller connects. It hands player 0 and the controller it used last to the shared
/// variables that the game's input scripts read.
/// </summary>
public class PlayerPrefsRewired : MonoBehaviour
{
    public InputManager inputManager;
    public RewiredStandaloneInputModule inputModule;
    [SerializeField] private PlayerInputActionsVariable _PlayerInputActionsVariable;
    [SerializeField] private ControllerVariable _ControllerVariable;

    private bool isPrefsLoaded;
    private Controller lastActiveController;

    void Awake()
    {
        // Removing the handler before adding it keeps a single subscription if Awake runs again.
        ReInput.ControllerConnectedEvent -= ReInputOnControllerConnectedEvent;
        ReInput.ControllerConnectedEvent += ReInputOnControllerConnectedEvent;
    }

    void Start()
    {
        if (!isPrefsLoaded && ReInput.isReady)
            LoadPlayerData();
    }

    /// <summary>
    /// Rewired may not be ready in Start, so loading is retried every frame until it succeeds once.
    /// </summary>
    void Update()
    {
        if (!isPrefsLoaded && ReInput.isReady)
            LoadPlayerData();

        // Only a change is handed over, so a controller set elsewhere (a pad that just connected)
        // stays until the player uses another one.
        var player = _PlayerInputActionsVariable.Value;
        var controller = player?.controllers.GetLastActiveController();
        if (controller != null && controller != lastActiveController)
            _ControllerVariable.Value = lastActiveController = controller;
    }

    private void LoadPlayerData()
    {
        try
        {
            var player = ReInput.players.GetPlayer(0);
            if (player != null)
            {
                _PlayerInputActionsVariable.Value = player;
                InputHelper.LoadPlayerDataNow(player);
                isPrefsLoaded = true;
            }
            else
            {
                Debug.LogWarning("Can't load InputRebind beacuse player is not set");
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Can't load input rebind: " + e);
        }
    }

    /// <summary>
    /// This runs again even after bindings are loaded, so a newly connected controller also gets
    /// its saved bindings.
    /// </summary>
    private void ReInputOnControllerConnectedEvent(ControllerStatusChangedEventArgs obj)
    {
        LoadPlayerData();
    }

    public void ResetCursorPosition()
    {
        if (inputModule != null && inputModule.PlayerMice.Count > 0)
        {
            // This puts the first UI mouse at the screen centre. Integer division drops half a
            // pixel on odd sizes.
            inputModule.PlayerMice[0].screenPosition = new Vector2(Screen.width / 2, Screen.height / 2);
        }
    }

    void OnDestroy()
    {
        ReInput.ControllerConnectedEvent -= ReInputOnControllerConnectedEvent;
    }
}
