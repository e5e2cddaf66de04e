using System;
using System.Collections.Generic;
using System.Linq;
using Rewired;
using Rewired.Integration.UnityUI;
using UnityEngine.EventSystems;

/// <summary>
/// Input helpers over Rewired: action ids, controller type detection, finding the element bound to an
/// action, saving and loading rebinds, and switching between UI and gameplay input.
/// </summary>
public static class InputHelper
{
    /// <summary>
    /// Rewired action ids. The movement axes are actions 0 and 1 (vehicles read GetAxis2D(0, 1)) and
    /// the kick is action 4 (FootController).
    /// </summary>
    public enum ActionID
    {
        NONE = -1,
        ACTION = 5,
        MOVE_X = 0,
        MOVE_Y = 1,
        FIRE = 2,
        JUMP = 3,
        RUN = 6,
        RELOAD = 7,
        CROUCH = 8,
        FLASHLIGHT = 9,
        KICK = 4,
        INVENTORY = 10,
        SELECT_WEAPON_1 = 11,
        SELECT_WEAPON_2 = 12,
        SELECT_WEAPON_3 = 13,
        SELECT_WEAPON_4 = 14,
        SELECT_WEAPON_5 = 15,
        SELECT_WEAPON_6 = 16,
        SELECT_WEAPON_7 = 17,
        SELECT_WEAPON_8 = 18,
        SWITCH_WEAPON = 19
    }

    /// <summary>Rewired map categories: gameplay actions, and the actions that also work in menus.</summary>
    public enum ActionCategory
    {
        Default = 0,
        Other = 1
    }

    private static readonly Guid DualShock4Guid = new Guid("cd9718bf-a87a-44bc-8716-60a0def28a9f");
    private static readonly Guid DualSenseGuid = new Guid("5286706d-19b4-4a45-b635-207ce78d8394");
    private static readonly Guid Xbox360Guid = new Guid("d74a350e-fe8b-4e9e-bbcd-efff16d34115");
    private static readonly Guid XboxOneGuid = new Guid("19002688-7406-4f4a-8340-8d25335406c8");

    private static bool isUIInput;

    public static bool IsDualShockGuid(Guid guid) => guid == DualShock4Guid;
    public static bool IsDualSenseGuid(Guid guid) => guid == DualSenseGuid;
    public static bool IsXbox360Guid(Guid guid) => guid == Xbox360Guid;
    public static bool IsXboxOneGuid(Guid guid) => guid == XboxOneGuid;

    public static GameControllerType GetGameControllerType(Controller controller)
    {
        if (controller == null) return GameControllerType.None;
        if (controller.type != ControllerType.Joystick) return GameControllerType.KeyboardAndMouse;
        return GetGameControllerType(controller.hardwareTypeGuid);
    }

    /// <summary>The element bound to the action on this controller (keyboard and mouse count as one device).</summary>
    public static ActionElementMap GetActionElementMapForController(Player player, ActionID actionID, Controller controller,
        Pole pole = Pole.Positive, ActionCategory category = ActionCategory.Default)
    {
        if (player == null || controller == null) return null;
        if (controller.type != ControllerType.Joystick)
            return GetActionElementMapForGameControllerType(player, actionID, GameControllerType.KeyboardAndMouse, pole, category);
        return FindElementMap(player.controllers.maps.GetAllMaps(ControllerType.Joystick).Where(m => m.controllerId == controller.id), actionID, pole, category);
    }

    /// <summary>The element bound to the action for a device type: the keyboard, then the mouse, or the connected pad of that type.</summary>
    public static ActionElementMap GetActionElementMapForGameControllerType(Player player, ActionID actionID, GameControllerType gameControllerType,
        Pole pole, ActionCategory category)
    {
        if (player == null) return null;
        var maps = gameControllerType == GameControllerType.KeyboardAndMouse
            ? player.controllers.maps.GetAllMaps(ControllerType.Keyboard).Concat(player.controllers.maps.GetAllMaps(ControllerType.Mouse))
            : player.controllers.maps.GetAllMaps(ControllerType.Joystick).Where(m => GetGameControllerType(m.hardwareGuid) == gameControllerType);
        return FindElementMap(maps, actionID, pole, category);
    }

    private static GameControllerType GetGameControllerType(Guid guid) =>
        IsDualShockGuid(guid) ? GameControllerType.DualShock4 : IsDualSenseGuid(guid) ? GameControllerType.DualSense
        : IsXbox360Guid(guid) ? GameControllerType.Xbox360 : IsXboxOneGuid(guid) ? GameControllerType.XboxOne : GameControllerType.None;

    private static ActionElementMap FindElementMap(IEnumerable<ControllerMap> maps, ActionID actionID, Pole pole, ActionCategory category) =>
        maps.Where(m => m.categoryId == (int)category).SelectMany(m => m.AllMaps)
            .FirstOrDefault(a => a.actionId == (int)actionID && a.axisContribution == pole);

    public static void SavePlayerDataNow(Player player) => ReInput.userDataStore.SavePlayerDataNow(player.id);

    public static void LoadPlayerDataNow(Player player) => ReInput.userDataStore.LoadPlayerDataNow(player.id);

    /// <summary>UI input on: menus take the pointer and the gameplay actions stop; off: the reverse.</summary>
    public static void SetUIInput(bool isActive)
    {
        isUIInput = isActive;
        UpdateUIInput();
    }

    /// <summary>Stops the UI from reading input, e.g. while a key is being rebound, until UpdateUIInput.</summary>
    public static void DisableUIInputTemporary() => SetUIModuleEnabled(false);

    /// <summary>Applies the current UI input state again.</summary>
    public static void UpdateUIInput()
    {
        SetUIModuleEnabled(isUIInput);
        ReInput.players.GetPlayer(0)?.controllers.maps.SetMapsEnabled(!isUIInput, (int)ActionCategory.Default);
    }

    private static void SetUIModuleEnabled(bool state)
    {
        var module = EventSystem.current != null ? EventSystem.current.GetComponent<RewiredStandaloneInputModule>() : null;
        if (module != null) module.enabled = state;
    }
}
