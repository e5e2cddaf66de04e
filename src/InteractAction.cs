/*
 * Each frame, casts a 3-unit ray from the camera against the "Action" layer. Door, arcade card and
 * generic interactable handlers then get the hit in that order, and the first to return true ends
 * the frame. Handlers raise onActionShow with an InputBindingData prompt and tint the action text
 * red when the action is not available. Misses raise a single null prompt. The sendNullAction flag
 * stops that null from being raised again until some real prompt has been sent.
 */
using Rewired;
using ScriptableObjectArchitecture;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InteractAction : MonoBehaviour
{
    [SerializeField] InputBindingEvent onActionShow;
    [SerializeField] BoolGameEvent onCursorShow;
    [SerializeField] PlayerInputActionsVariable _PlayerInputActionsVariable;
    [SerializeField] ControllerVariable _ControllerVariable;
    [SerializeField] TextMeshProUGUI actionText;
    [SerializeField] Camera cam;
    [SerializeField] HUBDataVariable _hubDataVariable;

    private Vector3 pos;
    private Color cachedColor;
    private bool sendNullAction;


    void Awake()
    {
        // The starting text color is kept so red tints can be undone.
        cachedColor = actionText.color;
    }


    void Update()
    {
        if (TimeScaleController.IsGamePaused || cam == null || !ReInput.isReady)
        {
            SendNullActionOnce();
            return;
        }

        Vector3 fwd = cam.transform.TransformDirection(Vector3.forward);

        // Physics.Raycast normalizes the direction, so the ray length comes from the 3f distance
        // argument.
        if (Physics.Raycast(cam.transform.position, fwd * 3f, out RaycastHit hit, 3f, LayerMask.GetMask("Action")))
        {
            if (!IsValidHit(hit))
            {
                SendNullActionOnce();
                return;
            }

            pos = hit.point;

            if (TryHandleDoor(hit, fwd)) return;
            if (TryHandleArcadeCard(hit, fwd)) return;
            if (TryHandleInteractable(hit)) return;
        }

        SendNullActionOnce();
    }

    bool IsValidHit(RaycastHit hit)
    {
        // The input actions are checked here because every handler reads buttons from them.
        return hit.collider != null && hit.collider.gameObject != null && _PlayerInputActionsVariable.Value != null;
    }

    void SendNullActionOnce()
    {
        if (!sendNullAction)
        {
            onActionShow.Raise(null);
        }

        sendNullAction = true;
    }

    void SetActionTextColor(Color color)
    {
        actionText.color = color;
    }

    void RaiseAction(InputHelper.ActionID actionID, string key, int requiredLevel = 0)
    {
        onActionShow.Raise(new InputBindingData { inputAction = actionID, key = key, requiredLevel = requiredLevel });
        // Re-arms the null prompt so the next miss clears this one.
        sendNullAction = false;
    }

    bool TryHandleDoor(RaycastHit hit, Vector3 dir)
    {
        var door = hit.collider.GetComponentInParent<LevelObjectDoor>();
        // Doors out of range fall through to the other handlers.
        if (door == null || !door.IsInRange()) return false;

        // On press, the door is triggered and no prompt is raised this frame.
        if (_PlayerInputActionsVariable.Value.GetButtonDown((int)InputHelper.ActionID.ACTION))
        {
            door.TriggerDoor();
            return true;
        }

        SetActionTextColor(door._isOpen || door.HasInteractionTrigger() || door.HasItem() || door.HasGear()
            ? cachedColor
            : Color.red);

        if (door._isOpen || door.HasInteractionTrigger())
        {
            RaiseAction(InputHelper.ActionID.ACTION, "Tutorial/OPEN");
        }
        else if (door.HasItem() || door.HasGear())
        {
            RaiseAction(InputHelper.ActionID.ACTION, "Tutorial/UNLOCK");
        }
        else
        {
            // A locked door still shows a prompt, but with action NONE so no button is offered.
            RaiseAction(InputHelper.ActionID.NONE, "Tutorial/LOCKED");
        }

        return true;
    }

    bool TryHandleArcadeCard(RaycastHit hit, Vector3 dir)
    {
        // The lookup is on the hit collider itself, unlike the door and interactable lookups,
        // which search parents.
        var card = hit.collider.GetComponent<IArcadeCard>();
        if (card == null) return false;

        if (!card.IsLocked)
        {
            RaiseAction(InputHelper.ActionID.ACTION, "Tutorial/SELECT");
            if (_PlayerInputActionsVariable.Value.GetButtonDown((int)InputHelper.ActionID.ACTION))
            {
                card.ChangeSelection(dir);
            }
        }

        // A locked card still claims the hit. Nothing is raised and no null is sent, so the last
        // prompt stays on screen.
        return true;
    }

    bool TryHandleInteractable(RaycastHit hit)
    {
        var obj = hit.collider.GetComponentInParent<IObjectInteractable>();
        if (obj == null || !obj.IsInRange()) return false;

        // One is added to the hub's level before comparing. With GetPlayerLevel() = 4 and a
        // required level of 6, the check 5 < 6 blocks the interaction.
        int playerLevel = _hubDataVariable.Value.GetPlayerLevel() + 1;

        if (_PlayerInputActionsVariable.Value.GetButtonDown((int)InputHelper.ActionID.ACTION))
        {
            if (CheckLevelRequirement(obj, playerLevel))
            {
                obj.Interact();
                obj.TriggerChallengeEvent();
                CheckPostInteractConditions(obj);
            }

            // A press claims the hit even if the level check failed and nothing happened.
            return true;
        }

        if (!obj.WasInteracted)
        {
            HandleDisplayInfo(obj, playerLevel);
            return true;
        }

        // An object already used, with no press, falls through so Update sends the null prompt.
        return false;
    }

    bool CheckLevelRequirement(IObjectInteractable obj, int level)
    {
        // A required level of 0 means no requirement.
        if (level < obj.RequiredPlayerLevel && obj.RequiredPlayerLevel != 0)
        {
            SetActionTextColor(Color.red);
            return false;
        }

        return true;
    }

    void CheckPostInteractConditions(IObjectInteractable obj)
    {
        // Color is reset first, and each unmet condition below can turn it red. For a chest both
        // checks run, so either one alone is enough.
        SetActionTextColor(cachedColor);

        if (obj is LevelObjecLeaverRechargable rechargable && !rechargable.IsRecharded())
        {
            SetActionTextColor(Color.red);
            return;
        }

        if (obj is LevelObjecLeaver leaver && leaver._hasItemCheck && !leaver.HasItem())
        {
            SetActionTextColor(Color.red);
            return;
        }

        if (obj is LevelObjectLootChest chest)
        {
            if (chest._hasGearCheck && !chest.HasGear())
            {
                SetActionTextColor(Color.red);
            }

            if (chest._hasInventoryCheck && !chest.HasInventory())
            {
                SetActionTextColor(Color.red);
            }
        }
    }

    void HandleDisplayInfo(IObjectInteractable obj, int playerLevel)
    {
        SetActionTextColor(cachedColor);

        // The level gate comes before any type-specific check, and the required level goes into
        // the binding for display.
        if (playerLevel < obj.RequiredPlayerLevel && obj.RequiredPlayerLevel != 0)
        {
            SetActionTextColor(Color.red);
            RaiseAction(InputHelper.ActionID.NONE, "REQUIRED_LEVEL", obj.RequiredPlayerLevel);
        }
        else if (obj is LevelObjecLeaverRechargable rechargable)
        {
            // Valid needs both charge and, when checked, the item. Any failure shows LOW_BATTERY,
            // even when charge is present but the item is missing.
            bool valid = rechargable.IsRecharded() && (!rechargable._hasItemCheck || rechargable.HasItem());

            if (!valid) SetActionTextColor(Color.red);

            RaiseAction(valid ? InputHelper.ActionID.ACTION : InputHelper.ActionID.NONE,
                valid ? obj.ActionText : "Tutorial/LOW_BATTERY");
        }
        else if (obj is LevelObjecLeaver leaver)
        {
            bool valid = !leaver._hasItemCheck || leaver.HasItem();

            if (!valid) SetActionTextColor(Color.red);

            RaiseAction(valid ? InputHelper.ActionID.ACTION : InputHelper.ActionID.NONE,
                valid ? obj.ActionText : "Tutorial/LOCKED");
        }
        else if (obj is LevelObjectLootChest chest)
        {
            bool valid = (!chest._hasGearCheck || chest.HasGear()) && (!chest._hasInventoryCheck || chest.HasInventory());

            if (!valid) SetActionTextColor(Color.red);

            RaiseAction(valid ? InputHelper.ActionID.ACTION : InputHelper.ActionID.NONE,
                valid ? obj.ActionText : "Tutorial/LOCKED");
        }
        else
        {
            RaiseAction(InputHelper.ActionID.ACTION, obj.ActionText);
        }
    }


    private void OnDrawGizmos()
    {
       
    }
}
