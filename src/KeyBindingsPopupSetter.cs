/*
 * Drives a key-bindings popup that shows the current binding of each game action for one chosen
 * input device and lets the player rebind it. Set turns inputDeviceIndex into a controller type.
 * It fills each SaveItem row with a sprite, or the element name, looked up from the player's
 * Rewired maps. It also gives each row a click handler that calls WaitForKey. WaitForKey locks
 * every row, wires three InputMapper instances to shared handlers, finds the keyboard, mouse and
 * matching joystick maps, and starts listening after a short real-time delay. Mapping, timeout,
 * reset and controller connect or disconnect each end by re-enabling the rows and calling Set
 * again, and a successful mapping or a reset also saves the player data.
 */
using System;
using System.Collections;
using System.Linq;
using Rewired;
using ScriptableObjectArchitecture;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class KeyBindingsPopupSetter : BasicPopupSetter
{
    /// <summary>
    /// Turns a binding's element into a sprite; when it returns null, SetGlyph shows the element's
    /// name as text instead.
    /// </summary>
    [SerializeField] private GlyphsDatabase _glyphsDatabase;

    /// <summary>
    /// Holds the Rewired player whose controller maps are read, rebound, reset and displayed here.
    /// </summary>
    [SerializeField] private PlayerInputActionsVariable _PlayerInputActionsVariable;
    /// <summary>
    /// Controller used to pick the starting device index; the connect handler overwrites it with
    /// each newly connected controller.
    /// </summary>
    [SerializeField] private ControllerVariable _ControllerVariable;

    /// <summary>
    /// One row per action. Set gives each row its glyph and click handler, and SetAllButtonsStates
    /// enables or disables all of them together.
    /// </summary>
    [SerializeField] private SaveItem moveForwardButton;
    [SerializeField] private SaveItem moveBackwardButton;
    [SerializeField] private SaveItem moveLeftButton;
    [SerializeField] private SaveItem moveRightButton;
    [SerializeField] private SaveItem attackButton;
    [SerializeField] private SaveItem jumpButton;
    [SerializeField] private SaveItem runButton;
    [SerializeField] private SaveItem reloadButton;
    [SerializeField] private SaveItem crouchButton;
    [SerializeField] private SaveItem interactButton;
    [SerializeField] private SaveItem flashlightButton;
    [SerializeField] private SaveItem kickButton;
    [SerializeField] private SaveItem invButton;

    /// <summary>
    /// Weapon rows are bound in order to SELECT_WEAPON_1 through SELECT_WEAPON_8, starting with the
    /// taser row.
    /// </summary>
    [SerializeField] private SaveItem taserButton;
    [SerializeField] private SaveItem pistolButton;
    [SerializeField] private SaveItem shotgunButton;
    [SerializeField] private SaveItem submachinegunButton;
    [SerializeField] private SaveItem crossbowButton;
    [SerializeField] private SaveItem laserButton;
    [SerializeField] private SaveItem flameLauncherButton;
    [SerializeField] private SaveItem grenadeButton;
    [SerializeField] private SaveItem previousWeaponButton;
    [SerializeField] private SaveItem nextWeaponButton;
    /// <summary>
    /// Its click handler restores the default maps instead of starting a rebind.
    /// </summary>
    [SerializeField] private SaveItem resetToDefaultButton;

    /// <summary>
    /// Arrows that step inputDeviceIndex down or up through 0 to 4, wrapping at both ends.
    /// </summary>
    [SerializeField] private SaveItem inputDevice_left;
    [SerializeField] private SaveItem inputDevice_right;
    
    [SerializeField] private Text     inputText;

    /// <summary>
    /// Keeps one mapper per controller type, so keyboard and mouse can listen at the same time
    /// during a keyboard/mouse rebind. All three mappers share the same event handlers.
    /// </summary>
    private Rewired.InputMapper inputMapper_keyboard = new Rewired.InputMapper();
    private Rewired.InputMapper inputMapper_mouse    = new Rewired.InputMapper();
    private Rewired.InputMapper inputMapper_gamepad  = new Rewired.InputMapper();

    /// <summary>
    /// Shared index that selects the listed device: 0 is keyboard/mouse, and 1 to 4 are the gamepad
    /// types in the order of the cases in SetInputDeviceButton.
    /// </summary>
    [SerializeField] private IntVariable inputDeviceIndex;

    private Coroutine checkMouseCoroutine;

    /// <summary>
    /// One of these is raised on every Set, depending on whether the index selects keyboard/mouse
    /// or a gamepad type.
    /// </summary>
    [SerializeField] private UnityEvent onShowKeyboardButtons;
    [SerializeField] private UnityEvent onShowGamepadButton;

    /// <summary>
    /// Picks the starting device from the current controller, then subscribes to controller connect
    /// and disconnect. Removing each handler before adding it leaves this instance subscribed at
    /// most once.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        SetCurrentInputDeviceIndex();

        ReInput.ControllerConnectedEvent -= ReInputOnControllerConnectedEvent;
        ReInput.ControllerConnectedEvent += ReInputOnControllerConnectedEvent;
        ReInput.ControllerDisconnectedEvent -= ReInputOnControllerDisconnectedEvent;
        ReInput.ControllerDisconnectedEvent += ReInputOnControllerDisconnectedEvent;
    }

    /// <summary>
    /// Maps the controller's type to the index that Set reads. Any type not listed, keyboard/mouse
    /// included, gives 0. For example, a controller classed as DualSense sets the index to 3. The
    /// field it also writes is recomputed from the index by the next Set.
    /// </summary>
    public void SetCurrentInputDeviceIndex()
    {
        selectedGameControllerType = InputHelper.GetGameControllerType(_ControllerVariable.Value);

        switch (selectedGameControllerType)
        {
            case GameControllerType.DualShock4:
                inputDeviceIndex.Value = 1;
                break;
            case GameControllerType.Xbox360:
                inputDeviceIndex.Value = 2;
                break;
            case GameControllerType.DualSense:
                inputDeviceIndex.Value = 3;
                break;
            case GameControllerType.XboxOne:
                inputDeviceIndex.Value = 4;
                break;
            default:
                inputDeviceIndex.Value = 0;
                break;
        }
    }

    /// <summary>
    /// Rebuilds every row for the selected device. SetInputDeviceButton must run first, because it
    /// sets selectedGameControllerType, which every lookup below depends on.
    /// </summary>
    public void Set()
    {
        SetInputDeviceButton();

        // Each direction reads one pole of an axis action: forward is MOVE_Y positive, backward
        // MOVE_Y negative, left MOVE_X negative and right MOVE_X positive. The matching AxisRange
        // is passed along so that a rebind targets only that half of the axis.
        SetGlyph(moveForwardButton,
            InputHelper.GetActionElementMapForGameControllerType(_PlayerInputActionsVariable.Value,
                InputHelper.ActionID.MOVE_Y,
                selectedGameControllerType, Pole.Positive, InputHelper.ActionCategory.Default),
            AxisRange.Positive);

        SetGlyph(moveBackwardButton,
            InputHelper.GetActionElementMapForGameControllerType(_PlayerInputActionsVariable.Value,
                InputHelper.ActionID.MOVE_Y,
                selectedGameControllerType, Pole.Negative, InputHelper.ActionCategory.Default),
            AxisRange.Negative);

        SetGlyph(moveLeftButton,
            InputHelper.GetActionElementMapForGameControllerType(_PlayerInputActionsVariable.Value,
                InputHelper.ActionID.MOVE_X,
                selectedGameControllerType, Pole.Negative, InputHelper.ActionCategory.Default),
            AxisRange.Negative);

        SetGlyph(moveRightButton,
            InputHelper.GetActionElementMapForGameControllerType(_PlayerInputActionsVariable.Value,
                InputHelper.ActionID.MOVE_X,
                selectedGameControllerType, Pole.Positive, InputHelper.ActionCategory.Default), AxisRange.Positive);

        SetGlyph(attackButton,
            InputHelper.GetActionElementMapForGameControllerType(_PlayerInputActionsVariable.Value,
                InputHelper.ActionID.FIRE,
                selectedGameControllerType, Pole.Positive, InputHelper.ActionCategory.Default), AxisRange.Positive);

        SetGlyph(jumpButton,
            InputHelper.GetActionElementMapForGameControllerType(_PlayerInputActionsVariable.Value,
                InputHelper.ActionID.JUMP,
                selectedGameControllerType, Pole.Positive, InputHelper.ActionCategory.Default), AxisRange.Positive);

        SetGlyph(runButton,
            InputHelper.GetActionElementMapForGameControllerType(_PlayerInputActionsVariable.Value,
                InputHelper.ActionID.RUN,
                selectedGameControllerType, Pole.Positive, InputHelper.ActionCategory.Default), AxisRange.Positive);

        SetGlyph(reloadButton,
            InputHelper.GetActionElementMapForGameControllerType(_PlayerInputActionsVariable.Value,
                InputHelper.ActionID.RELOAD,
                selectedGameControllerType, Pole.Positive, InputHelper.ActionCategory.Default), AxisRange.Positive);

        SetGlyph(crouchButton,
            InputHelper.GetActionElementMapForGameControllerType(_PlayerInputActionsVariable.Value,
                InputHelper.ActionID.CROUCH,
                selectedGameControllerType, Pole.Positive, InputHelper.ActionCategory.Default), AxisRange.Positive);

        SetGlyph(interactButton,
            InputHelper.GetActionElementMapForGameControllerType(_PlayerInputActionsVariable.Value,
                InputHelper.ActionID.ACTION,
                selectedGameControllerType, Pole.Positive, InputHelper.ActionCategory.Default), AxisRange.Positive);

        SetGlyph(flashlightButton,
            InputHelper.GetActionElementMapForGameControllerType(_PlayerInputActionsVariable.Value,
                InputHelper.ActionID.FLASHLIGHT,
                selectedGameControllerType, Pole.Positive, InputHelper.ActionCategory.Default), AxisRange.Positive);

        SetGlyph(kickButton,
            InputHelper.GetActionElementMapForGameControllerType(_PlayerInputActionsVariable.Value,
                InputHelper.ActionID.KICK,
                selectedGameControllerType, Pole.Positive, InputHelper.ActionCategory.Default), AxisRange.Positive);

        // Inventory is in the Other category. Both the lookup and the later rebind, through the
        // extra last argument, use the Other maps rather than the Default ones.
        SetGlyph(invButton,
            InputHelper.GetActionElementMapForGameControllerType(_PlayerInputActionsVariable.Value,
                InputHelper.ActionID.INVENTORY,
                selectedGameControllerType,
                Pole.Positive, InputHelper.ActionCategory.Other), AxisRange.Positive,
            InputHelper.ActionCategory.Other);

        SetGlyph(taserButton,
            InputHelper.GetActionElementMapForGameControllerType(_PlayerInputActionsVariable.Value,
                InputHelper.ActionID.SELECT_WEAPON_1,
                selectedGameControllerType, Pole.Positive, InputHelper.ActionCategory.Default), AxisRange.Positive);

        SetGlyph(pistolButton,
            InputHelper.GetActionElementMapForGameControllerType(_PlayerInputActionsVariable.Value,
                InputHelper.ActionID.SELECT_WEAPON_2,
                selectedGameControllerType,
                Pole.Positive, InputHelper.ActionCategory.Default), AxisRange.Positive);

        SetGlyph(shotgunButton,
            InputHelper.GetActionElementMapForGameControllerType(_PlayerInputActionsVariable.Value,
                InputHelper.ActionID.SELECT_WEAPON_3,
                selectedGameControllerType,
                Pole.Positive, InputHelper.ActionCategory.Default), AxisRange.Positive);

        SetGlyph(submachinegunButton,
            InputHelper.GetActionElementMapForGameControllerType(_PlayerInputActionsVariable.Value,
                InputHelper.ActionID.SELECT_WEAPON_4,
                selectedGameControllerType,
                Pole.Positive, InputHelper.ActionCategory.Default), AxisRange.Positive);

        SetGlyph(crossbowButton,
            InputHelper.GetActionElementMapForGameControllerType(
                _PlayerInputActionsVariable.Value, InputHelper.ActionID
                    .SELECT_WEAPON_5,
                selectedGameControllerType, Pole.Positive, InputHelper.ActionCategory.Default),
            AxisRange.Positive);

        SetGlyph(laserButton,
            InputHelper.GetActionElementMapForGameControllerType(
                _PlayerInputActionsVariable.Value,
                InputHelper.ActionID.SELECT_WEAPON_6,
                selectedGameControllerType,
                Pole.Positive, InputHelper.ActionCategory.Default), AxisRange.Positive);

        SetGlyph(flameLauncherButton,
            InputHelper.GetActionElementMapForGameControllerType(
                _PlayerInputActionsVariable.Value, InputHelper.ActionID
                    .SELECT_WEAPON_7,
                selectedGameControllerType, Pole.Positive, InputHelper.ActionCategory.Default),
            AxisRange.Positive);

        SetGlyph(grenadeButton,
            InputHelper.GetActionElementMapForGameControllerType(
                _PlayerInputActionsVariable.Value,
                InputHelper.ActionID.SELECT_WEAPON_8,
                selectedGameControllerType,
                Pole.Positive, InputHelper.ActionCategory.Default), AxisRange.Positive);

        // Previous and next weapon share the SWITCH_WEAPON action: the negative pole is previous
        // and the positive pole is next.
        SetGlyph(previousWeaponButton,
            InputHelper.GetActionElementMapForGameControllerType(
                _PlayerInputActionsVariable.Value,
                InputHelper.ActionID.SWITCH_WEAPON,
                selectedGameControllerType, Pole.Negative, InputHelper.ActionCategory.Default),
            AxisRange.Negative);

        SetGlyph(nextWeaponButton,
            InputHelper.GetActionElementMapForGameControllerType(
                _PlayerInputActionsVariable.Value,
                InputHelper.ActionID.SWITCH_WEAPON,
                selectedGameControllerType,
                Pole.Positive, InputHelper.ActionCategory.Default), AxisRange.Positive);

        // The reset row gets no text or image, only the ResetKeys handler.
        resetToDefaultButton?.Set(string.Empty, string.Empty, () =>
        {
            ResetKeys();
        }, null);
    }

    /// <summary>
    /// Shows a row's current binding and arms the row's click to start a rebind. The lambda
    /// captures the arguments as locals. selectedGameControllerType is a field, so it is read at
    /// click time and reflects whichever device is selected then.
    /// </summary>
    private void SetGlyph(SaveItem item, ActionElementMap actionElementMap, AxisRange axisRange,
        InputHelper.ActionCategory actionCategory =
            InputHelper.ActionCategory.Default)
    {
        // Stays null when there is no binding or when the database has no sprite for it.
        Sprite inputActionGlyph = null;
        if (actionElementMap != null)
        {
            inputActionGlyph = _glyphsDatabase.GetGlyphSpriteForElementIdentifierID(actionElementMap);
        }

        var cachedItem = item;
        var cachedMap = actionElementMap;
        var cachedAxisRange = axisRange;
        // A binding exists but the database has no sprite for it. The element's name is shown as
        // text instead. With a null map the slot shows nothing; clicking it for a pad type that
        // isn't connected reports that and restores the rows.
        if (inputActionGlyph == null && cachedMap != null)
        {
            Debug.LogWarning("Not found glyph for : [" + cachedMap.elementIdentifierName + "]" + cachedMap.elementIdentifierId);
            cachedItem?.Set(string.Empty, "[" + cachedMap.elementIdentifierName + "]", () =>
            {
                WaitForKey(cachedItem, cachedMap, selectedGameControllerType, cachedAxisRange, actionCategory);
            }, null);
        }
        else
        {
            cachedItem?.Set(string.Empty, string.Empty, () =>
            {
                WaitForKey(cachedItem, cachedMap, selectedGameControllerType, cachedAxisRange, actionCategory);
            }, inputActionGlyph);
        }
    }

    /// <summary>
    /// The controller type being shown. SetInputDeviceButton sets it from inputDeviceIndex, and
    /// both the lookups and the click handlers read it.
    /// </summary>
    private GameControllerType selectedGameControllerType;

    /// <summary>
    /// Turns the shared index into a controller type and label, raises the matching show event, and
    /// arms the two arrows. Any index outside 1 to 4, negatives included, falls to keyboard/mouse.
    /// </summary>
    private void SetInputDeviceButton()
    {
        var inputType = string.Empty;

        switch (inputDeviceIndex.Value)
        {
            case 1:
                selectedGameControllerType = GameControllerType.DualShock4;
                inputType = "DualShock4 Controller";
                onShowGamepadButton?.Invoke();
                break;
            case 2:
                selectedGameControllerType = GameControllerType.Xbox360;
                inputType = "Xbox360 Controller";
                onShowGamepadButton?.Invoke();
                break;
            case 3:
                selectedGameControllerType = GameControllerType.DualSense;
                inputType = "DualSense Controller";
                onShowGamepadButton?.Invoke();
                break;
            case 4:
                selectedGameControllerType = GameControllerType.XboxOne;
                inputType = "XboxOne Controller";
                onShowGamepadButton?.Invoke();
                break;

            default:
                selectedGameControllerType = GameControllerType.KeyboardAndMouse;
                inputType = "keyboard/mouse";
                onShowKeyboardButtons?.Invoke();
                break;
        }

        // The same upper-cased label is also passed to both arrow rows below.
        inputText.text = inputType.ToUpper();

        // The left arrow decrements with wraparound: 0 becomes -1, which is reset to 4. Set then
        // rebuilds every row for the new device.
        inputDevice_left?.Set(string.Empty, inputType.ToUpper(), () =>
        {
            inputDeviceIndex.Value--;
            if (inputDeviceIndex.Value < 0)
            {
                inputDeviceIndex.Value = 4;
            }

            Set();
        }, null);

        // The right arrow increments with wraparound: 4 becomes 5, which is reset to 0.
        inputDevice_right?.Set(string.Empty, inputType.ToUpper(), () =>
        {
            inputDeviceIndex.Value++;
            if (inputDeviceIndex.Value > 4)
            {
                inputDeviceIndex.Value = 0;
            }

            Set();
        }, null);
    }

    private Coroutine refreshDelay;

    /// <summary>
    /// Defers an action to the end of the current frame. The controller connect and disconnect
    /// handlers use it to rebuild the rows.
    /// </summary>
    private IEnumerator RefreshDelay(UnityAction onDelay)
    {
        yield return new WaitForEndOfFrame();
        onDelay?.Invoke();
    }

    /// <summary>
    /// The pending StartListeningDelayed run. WaitForKey stops any earlier one before starting a
    /// new one.
    /// </summary>
    private Coroutine      waitCoroutine;
    /// <summary>
    /// Written by WaitForKey and read by OnInputMapped to remove the old binding when the new input
    /// lands in another map.
    /// </summary>
    private TargetMapping _replaceTargetMapping;

    /// <summary>
    /// Identifies one element map: the controller map holding it and its id, which is -1 when there
    /// was none.
    /// </summary>
    private struct TargetMapping
    {
        public ControllerMap controllerMap;
        public int           actionElementMapId;
    }

    /// <summary>
    /// Starts listening after 0.1 s. WaitForSecondsRealtime counts unscaled time, so the wait ends
    /// even while Time.timeScale is zero. On the keyboard/mouse path both mappers start, each one
    /// replacing the element with the same id in its own map. On the gamepad path only the matched
    /// gamepad map is used.
    /// </summary>
    private IEnumerator StartListeningDelayed(ActionElementMap map, ControllerMap keyboardMap, ControllerMap mouseMap,
        ControllerMap gamepadMap, GameControllerType gameControllerToRebind, AxisRange axisRange)
    {
        yield return new WaitForSecondsRealtime(0.1f);

        if (gameControllerToRebind == GameControllerType.KeyboardAndMouse)
        {
            if (keyboardMap != null)
            {
                // UI input is turned off while a mapper listens; OnStopped, OnInputMapped,
                // OnTimedOut and the controller handlers turn it back on through UpdateUIInput.
                InputHelper.DisableUIInputTemporary();
                inputMapper_keyboard.Start(
                    new Rewired.InputMapper.Context()
                    {
                        actionId = map.actionId,
                        controllerMap = keyboardMap,
                        actionRange = axisRange,
                        actionElementMapToReplace = keyboardMap.GetElementMap(map.id),
                    });
            }

            if (mouseMap != null)
            {
                InputHelper.DisableUIInputTemporary();
                inputMapper_mouse.Start(
                    new Rewired.InputMapper.Context()
                    {
                        actionId = map.actionId,
                        controllerMap = mouseMap,
                        actionRange = axisRange,
                        actionElementMapToReplace = mouseMap.GetElementMap(map.id),
                    });
            }


            // No map exists for this category, so nothing can listen. The rows are re-enabled and
            // rebuilt right away, so they do not stay locked.
            if (keyboardMap == null && mouseMap == null)
            {
                Debug.LogError("KeyboardMap and MouseMap are empty");
                SetAllButtonsStates(true);
                Set();
            }
        }
        else if (gameControllerToRebind != GameControllerType.KeyboardAndMouse)
        {
            // A null gamepad map means WaitForKey found no joystick map with this category and
            // hardware GUID, and that case is reported as not connected.
            if (gamepadMap != null)
            {
                InputHelper.DisableUIInputTemporary();
                inputMapper_gamepad.Start(
                    new Rewired.InputMapper.Context()
                    {
                        actionId = map.actionId,
                        controllerMap = gamepadMap,
                        actionRange = axisRange,
                        actionElementMapToReplace = gamepadMap.GetElementMap(map.id),
                    });
            }
            else
            {
                Debug.LogError($"{gameControllerToRebind} is not connected");
                SetAllButtonsStates(true);
                Set();
            }
        }
        else
        {
            SetAllButtonsStates(true);
            Set();
        }
    }

    /// <summary>
    /// Restores UI input whenever a mapper raises its stopped event.
    /// </summary>
    private void OnStopped(Rewired.InputMapper.StoppedEventData data)
    {
        InputHelper.UpdateUIInput();
    }

    /// <summary>
    /// Runs on the first input captured by any mapper. Stopping all three also ends the other
    /// listener of a keyboard/mouse pair. If the old binding sat in one map and the new input
    /// landed in another, for example an old keyboard key replaced by a mouse button, the old
    /// element is deleted from its map so the action is not bound twice. The change is then saved
    /// and the rows are rebuilt.
    /// </summary>
    private void OnInputMapped(Rewired.InputMapper.InputMappedEventData data)
    {
        InputHelper.UpdateUIInput();
        inputMapper_keyboard.Stop();
        inputMapper_mouse.Stop();
        inputMapper_gamepad.Stop();
        if (_replaceTargetMapping.controllerMap != null &&
            data.actionElementMap.controllerMap != _replaceTargetMapping.controllerMap)
        {
            _replaceTargetMapping.controllerMap.DeleteElementMap(_replaceTargetMapping.actionElementMapId);
        }
        
        SavePlayerData();
        SetAllButtonsStates(true);
        Set();
    }

    /// <summary>
    /// Runs after the 4-second timeout set in WaitForKey. The binding is left as it was, and the
    /// rows are unlocked and rebuilt.
    /// </summary>
    private void OnTimedOut(Rewired.InputMapper.TimedOutEventData obj)
    {
        InputHelper.UpdateUIInput();
        inputMapper_keyboard.Stop();
        inputMapper_mouse.Stop();
        inputMapper_gamepad.Stop();
        SetAllButtonsStates(true);
        Set();
    }

    /// <summary>
    /// A disconnect aborts any rebind in progress. The rows are rebuilt at the end of the frame,
    /// and a refresh that is still pending is cancelled first so that only one runs.
    /// </summary>
    private void ReInputOnControllerDisconnectedEvent(ControllerStatusChangedEventArgs obj)
    {
        InputHelper.UpdateUIInput();
        inputMapper_gamepad.Stop();
        inputMapper_keyboard.Stop();
        inputMapper_mouse.Stop();
        if (refreshDelay != null)
        {
            StopCoroutine(refreshDelay);
            refreshDelay = null;
        }

        refreshDelay = StartCoroutine(RefreshDelay(() =>
        {
            SetAllButtonsStates(true);
            Set();
        }));
    }

    /// <summary>
    /// A connect also makes the new controller the current one and selects its device index, so the
    /// list switches to that controller's bindings.
    /// </summary>
    private void ReInputOnControllerConnectedEvent(ControllerStatusChangedEventArgs obj)
    {
        InputHelper.UpdateUIInput();
        inputMapper_gamepad.Stop();
        inputMapper_keyboard.Stop();
        inputMapper_mouse.Stop();
        _ControllerVariable.Value = obj.controller;
        SetCurrentInputDeviceIndex();


        if (refreshDelay != null)
        {
            StopCoroutine(refreshDelay);
            refreshDelay = null;
        }

        refreshDelay = StartCoroutine(RefreshDelay(() =>
        {
            SetAllButtonsStates(true);
            Set();
        }));
    }

    /// <summary>
    /// Begins a rebind for one row: it shows "..." with no image and locks every row until mapping
    /// ends. It then configures the mappers, finds the target maps, records what to replace and
    /// schedules the delayed start.
    /// </summary>
    private void WaitForKey(SaveItem saveItem, ActionElementMap map, GameControllerType gameControllerToRebind,
        AxisRange axisRange,
        InputHelper.ActionCategory actionCategory)
    {
        saveItem.OverrideTimeText("...");
        saveItem.OverrideImage(null);
        SetAllButtonsStates(false);

        // Clearing listeners before adding them leaves each handler attached once per mapper,
        // however many rebinds are started.
        inputMapper_keyboard.RemoveAllEventListeners();
        inputMapper_mouse.RemoveAllEventListeners();
        inputMapper_gamepad.RemoveAllEventListeners();

        // If no input arrives within 4 seconds, OnTimedOut runs.
        inputMapper_keyboard.options.timeout = 4f;
        inputMapper_mouse.options.timeout = 4f;
        inputMapper_gamepad.options.timeout = 4f;


        // Pointer movement on either mouse axis is ignored, so moving the mouse is not captured as
        // the new binding.
        inputMapper_mouse.options.ignoreMouseXAxis = true;
        inputMapper_mouse.options.ignoreMouseYAxis = true;

        // Stops a button from being assigned to a full-axis action on any of the three mappers.
        inputMapper_keyboard.options.allowButtonsOnFullAxisAssignment = false;
        inputMapper_mouse.options.allowButtonsOnFullAxisAssignment = false;
        inputMapper_gamepad.options.allowButtonsOnFullAxisAssignment = false;

        inputMapper_keyboard.InputMappedEvent += OnInputMapped;
        inputMapper_keyboard.TimedOutEvent += OnTimedOut;
        inputMapper_keyboard.StoppedEvent += OnStopped;

        inputMapper_mouse.InputMappedEvent += OnInputMapped;
        inputMapper_mouse.TimedOutEvent += OnTimedOut;
        inputMapper_mouse.StoppedEvent += OnStopped;

        inputMapper_gamepad.InputMappedEvent += OnInputMapped;
        inputMapper_gamepad.TimedOutEvent += OnTimedOut;
        inputMapper_gamepad.StoppedEvent += OnStopped;

        // Gamepad maps are told apart by a fixed hardware type GUID for each gamepad type. The
        // keyboard/mouse case sets none, and the gamepad map found below is not used on that path.
        var controllerIdentifier = new ControllerIdentifier();
        switch (gameControllerToRebind)
        {
            case GameControllerType.DualShock4:
                controllerIdentifier.hardwareTypeGuid = new Guid("cd9718bf-a87a-44bc-8716-60a0def28a9f");
                controllerIdentifier.controllerType = ControllerType.Joystick;
                break;
            case GameControllerType.DualSense:
                controllerIdentifier.hardwareTypeGuid = new Guid("5286706d-19b4-4a45-b635-207ce78d8394");
                controllerIdentifier.controllerType = ControllerType.Joystick;
                break;
            case GameControllerType.Xbox360:
                controllerIdentifier.hardwareTypeGuid = new Guid("d74a350e-fe8b-4e9e-bbcd-efff16d34115");
                controllerIdentifier.controllerType = ControllerType.Joystick;
                break;
            case GameControllerType.XboxOne:
                controllerIdentifier.hardwareTypeGuid = new Guid("19002688-7406-4f4a-8340-8d25335406c8");
                controllerIdentifier.controllerType = ControllerType.Joystick;
                break;
        }

        // Controller id 0, the action's category as the category id, and layout 0.
        var keyboardMap = _PlayerInputActionsVariable.Value.controllers.maps.GetMap(ControllerType.Keyboard, 0,
            (int)actionCategory, 0);
        var mouseMap =
            _PlayerInputActionsVariable.Value.controllers.maps.GetMap(ControllerType.Mouse, 0, (int)actionCategory,
                0);
        ControllerMap gamepadMap = null;

        // Picks the first joystick map whose category and hardware GUID both match. If none match,
        // gamepadMap stays null.
        var gamepadMaps = _PlayerInputActionsVariable.Value.controllers.maps.GetAllMaps(ControllerType.Joystick)
            ?.ToList();

        if (gamepadMaps?.Count > 0)
        {
            for (int i = 0; i < gamepadMaps.Count; i++)
            {
                if (gamepadMaps[i].categoryId == (int)actionCategory &&
                    gamepadMaps[i].hardwareGuid == controllerIdentifier.hardwareTypeGuid)
                {
                    gamepadMap = gamepadMaps[i];
                    break;
                }
            }
        }

        ControllerMap targetMap;
        // Records which map currently holds the binding being replaced, so OnInputMapped can
        // delete it if the new input lands on a different map. An element map found in neither
        // keyboard nor mouse, or no element map, gives null.
        if (map != null && keyboardMap.ContainsElementMap(map.id))
        {
            targetMap = keyboardMap;
        }
        else if (map != null && mouseMap.ContainsElementMap(map.id))
        {
            targetMap = mouseMap;
        }
        else
        {
            targetMap = null;
        }

        // With no element map the id is -1 and the controller map is null, so OnInputMapped
        // deletes nothing.
        _replaceTargetMapping = new TargetMapping()
        {
            actionElementMapId = map?.id ?? -1,
            controllerMap = targetMap
        };

        // Cancels a delayed start left by an earlier click, so only the latest rebind begins
        // listening.
        if (waitCoroutine != null)
        {
            StopCoroutine(waitCoroutine);
            waitCoroutine = null;
        }

        waitCoroutine = StartCoroutine(StartListeningDelayed(map, keyboardMap, mouseMap, gamepadMap,
            gameControllerToRebind, axisRange));
    }

    /// <summary>
    /// Saves player 0's mappings. A missing player or an exception is only logged, so callers still
    /// go on to unlock and rebuild the rows.
    /// </summary>
    private void SavePlayerData()
    {
        try
        {
            var player = ReInput.players.GetPlayer(0);
            if (player != null)
            {
                InputHelper.SavePlayerDataNow(player);
                Debug.LogWarning("Input rebind saved");
            }
            else
            {
                Debug.LogError("Can't save input rebind because not existing player!");
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Can't save input rebind: " + e);
        }
    }

    /// <summary>
    /// Loads the default joystick, keyboard and mouse maps, saves them, then rebuilds the rows. It
    /// neither stops the mappers nor changes the button states.
    /// </summary>
    private void ResetKeys()
    {
        _PlayerInputActionsVariable.Value.controllers.maps.LoadDefaultMaps(ControllerType.Joystick);
        _PlayerInputActionsVariable.Value.controllers.maps.LoadDefaultMaps(ControllerType.Keyboard);
        _PlayerInputActionsVariable.Value.controllers.maps.LoadDefaultMaps(ControllerType.Mouse);
        SavePlayerData();
        Set();
    }

    /// <summary>
    /// Toggles all rows together. WaitForKey disables them so a second rebind cannot start while
    /// one is listening, and each path that ends a rebind turns them back on.
    /// </summary>
    private void SetAllButtonsStates(bool state)
    {
        moveForwardButton.SetButtonState(state);
        moveBackwardButton.SetButtonState(state);
        moveLeftButton.SetButtonState(state);
        moveRightButton.SetButtonState(state);
        attackButton.SetButtonState(state);
        jumpButton.SetButtonState(state);
        runButton.SetButtonState(state);
        reloadButton.SetButtonState(state);
        crouchButton.SetButtonState(state);
        interactButton.SetButtonState(state);
        flashlightButton.SetButtonState(state);
        kickButton.SetButtonState(state);
        invButton.SetButtonState(state);

        taserButton.SetButtonState(state);
        pistolButton.SetButtonState(state);
        shotgunButton.SetButtonState(state);
        submachinegunButton.SetButtonState(state);
        crossbowButton.SetButtonState(state);
        laserButton.SetButtonState(state);
        flameLauncherButton.SetButtonState(state);
        grenadeButton.SetButtonState(state);
        previousWeaponButton.SetButtonState(state);
        nextWeaponButton.SetButtonState(state);
        resetToDefaultButton.SetButtonState(state);

        inputDevice_left.SetButtonState(state);
        inputDevice_right.SetButtonState(state);
    }

    /// <summary>
    /// Stops both coroutines, unsubscribes from controller events, stops every mapper and detaches
    /// their listeners, so no handler runs on the destroyed object.
    /// </summary>
    public override void OnDestroy()
    {
        base.OnDestroy();
        if (waitCoroutine != null)
        {
            StopCoroutine(waitCoroutine);
            waitCoroutine = null;
        }

        if (refreshDelay != null)
        {
            StopCoroutine(refreshDelay);
            refreshDelay = null;
        }

        ReInput.ControllerConnectedEvent -= ReInputOnControllerConnectedEvent;
        ReInput.ControllerDisconnectedEvent -= ReInputOnControllerDisconnectedEvent;
        inputMapper_keyboard.Stop();
        inputMapper_mouse.Stop();
        inputMapper_gamepad.Stop();
        inputMapper_keyboard.RemoveAllEventListeners();
        inputMapper_mouse.RemoveAllEventListeners();
        inputMapper_gamepad.RemoveAllEventListeners();
        
        if (checkMouseCoroutine != null)
        {
            StopCoroutine(checkMouseCoroutine);
            checkMouseCoroutine = null;
        }
    }
}
