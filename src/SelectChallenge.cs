/*
 * Wraps a selectable challenge entry: Set stores click, focus and unfocus callbacks, and inspector
 * UnityEvents report select, deselect and mark. In toggle mode isSelected tracks the selection and
 * blocks focus callbacks while selected.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class SelectChallenge : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI _challengeDesc;

    private Action onClick;
    private Action onFocus;
    [SerializeField]
    private UnityEvent onSelect;
    [SerializeField]
    private UnityEvent onDeselect;
    [SerializeField]
    private UnityEvent onMark;
    [SerializeField]
    private bool isToggle;

    private bool isSelected;
    private Action onUnFocus;
    private bool cachedFocus;

    public void Set(string text, Action onClick, Action onFocus = null, Action onUnFocus = null)
    {
        _challengeDesc.text = text;
        this.onClick = onClick;
        this.onFocus = onFocus;
        this.onUnFocus = onUnFocus;
    }

    /// <summary>
    /// This overload keeps the current description text.
    /// </summary>
    public void Set(Action onClick, Action onFocus = null, Action onUnFocus = null)
    {
        this.onClick = onClick;
        this.onFocus = onFocus;
        this.onUnFocus = onUnFocus;
    }

    public void Click()
    {
        onClick?.Invoke();
    }

    public void OnFocus()
    {
        if (!isSelected)
        {
            onFocus?.Invoke();
            // Remembers that focus fired, so OnUnFocus only fires after a matching OnFocus.
            cachedFocus = true;
        }
    }

    public void OnUnFocus()
    {
        if (!isSelected && cachedFocus)
        {
            onUnFocus?.Invoke();
            cachedFocus = false;
        }
    }

    public void OnSelect()
    {
        var checkMouse = GetComponent<CheckMouseOver>();

        // Toggle mode flips the state, so clicks alternate between onSelect and onDeselect;
        // otherwise onSelect fires each time and isSelected is left unchanged.
        if (isToggle)
        {
            isSelected = !isSelected;

            if (isSelected)
            {
                onSelect?.Invoke();
            }
            else
            {
                onDeselect?.Invoke();
            }
        }
        else
        {
            onSelect?.Invoke();
        }
    }

    public void OnDeselect()
    {
        // Clears the flag and re-enables any CheckMouseOver, then fires onDeselect even if nothing
        // was selected.
        isSelected = false;

        var check = GetComponent<CheckMouseOver>();

        if (check != null)
        {
            check.enabled = true;
        }

        onDeselect?.Invoke();
    }

    public void OnMark()
    {
        onMark?.Invoke();
    }

    public bool IsSelected()
    {
        return isSelected;
    }
}
