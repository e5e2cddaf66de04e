/*
 * A selectable die whose first child is the selection highlight: ChangeSelection toggles it and
 * fires onSelect, Lock hides it and blocks further toggles, and Init clears both flags.
 */
using UnityEngine;
using UnityEngine.Events;

public class SingleDice : MonoBehaviour, IArcadeCard
{
    [SerializeField] public MeshRenderer renderer;
    [SerializeField] public BoxCollider collider;

    [SerializeField] public UnityEvent onSelect;

    public bool isSelected = false;
    public int points;

    public bool IsLocked { get; set; } = false;

    public void Init()
    {
        isSelected = false;
        IsLocked = false;

        // Expects at least one child; GetChild throws when there is none.
        transform.GetChild(0)?.gameObject.SetActive(isSelected);
    }

    public void ChangeSelection(Vector3 direction)
    {
        if (IsLocked)
        {
            return;
        }
        isSelected = !isSelected;

        transform.GetChild(0)?.gameObject.SetActive(isSelected);

        onSelect?.Invoke();
    }

    /// <summary>
    /// Shows the highlight without changing isSelected.
    /// </summary>
    public void Select()
    {
        transform.GetChild(0)?.gameObject.SetActive(true);
    }
    public void Lock()
    {
        IsLocked = true;
        transform.GetChild(0)?.gameObject.SetActive(false);
    }
}
