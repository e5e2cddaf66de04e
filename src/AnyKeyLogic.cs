/*
 * Watches player input each frame and fires one UnityEvent when a press counts, for prompts such
 * as "press any key". Update stops early when Rewired is not ready or no player is set. It then
 * lets any blocking button or action cancel the frame. After that it tries the any-input check,
 * the named button and the listed actions, in that order. CheckAnyInput and CheckAnyMouse both
 * read mouseCheckFallback, which switches between a broad any-button test plus mouse clicks and a
 * narrower keyboard, movement and joystick test.
 */
using System.Collections.Generic;
using static InputHelper;
using Rewired;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Events;

public class AnyKeyLogic : MonoBehaviour
{
    [SerializeField] private PlayerInputActionsVariable _PlayerInputActionsVariable;
    public bool isAnyKeyCheck = true;
    public bool mouseCheckFallback = true;
    [SerializeField] private UnityEvent onAnyKeyHit;
    public string buttonName;

    public List<ActionID> buttonActions;
    public List<ActionID> disableButtonActions;
    public string[] disableButtons;

    private void Update()
    {
        if (!ReInput.isReady || _PlayerInputActionsVariable.Value == null) return;

        // A blocking press wins over every trigger below, so the event never fires in a frame
        // where one of these is down.
        if (disableButtons != null && disableButtons.Length > 0)
            foreach (var btn in disableButtons)
                if (_PlayerInputActionsVariable.Value.GetButtonDown(btn))
                    return;

        if (disableButtonActions != null && disableButtonActions.Count > 0)
            foreach (var act in disableButtonActions)
                if (_PlayerInputActionsVariable.Value.GetButtonDown((int)act))
                    return;

        // With isAnyKeyCheck false, this result is ignored and only buttonName or buttonActions
        // can fire the event.
        if (CheckAnyInput() || CheckAnyMouse())
            if (isAnyKeyCheck)
            {
                onAnyKeyHit?.Invoke();
                return;
            }

        if (!string.IsNullOrEmpty(buttonName) && _PlayerInputActionsVariable.Value.GetButtonDown(buttonName))
            onAnyKeyHit?.Invoke();

        // The first listed action pressed this frame fires the event and ends the loop, so one
        // frame fires it at most once from this list.
        if (buttonActions != null && buttonActions.Count > 0)
            foreach (var act in buttonActions)
                if (_PlayerInputActionsVariable.Value.GetButtonDown((int)act))
                {
                    onAnyKeyHit?.Invoke();
                    return;
                }
    }

    /// <summary>
    /// Returns true for a button pressed this frame. With mouseCheckFallback on, it asks the player
    /// for any button at all. Otherwise it checks only the keyboard, the MOVE_X and MOVE_Y actions,
    /// and each joystick the player owns.
    /// </summary>
    private bool CheckAnyInput()
    {
        if (mouseCheckFallback)
        {
            if (_PlayerInputActionsVariable.Value.GetAnyButtonDown())
                return true;
        }
        else
        {
            if (_PlayerInputActionsVariable.Value.controllers.Keyboard.GetAnyButtonDown())
                return true;

            if (_PlayerInputActionsVariable.Value.GetButtonDown((int)ActionID.MOVE_X) ||
                _PlayerInputActionsVariable.Value.GetButtonDown((int)ActionID.MOVE_Y))
                return true;

            foreach (var joystick in _PlayerInputActionsVariable.Value.controllers.Joysticks)
                if (joystick.GetAnyButtonDown())
                    return true;
        }

        return false;
    }

    private bool CheckAnyMouse()
    {
        // Mouse buttons 0, 1 and 2 are read from Rewired's global mouse, not from the player's
        // controllers, and only when mouseCheckFallback is on.
        return mouseCheckFallback &&
               ReInput.controllers.Mouse is not null &&
               (ReInput.controllers.Mouse.GetButtonDown(0) ||
                ReInput.controllers.Mouse.GetButtonDown(1) ||
                ReInput.controllers.Mouse.GetButtonDown(2));
    }
}
