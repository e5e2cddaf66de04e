/*
 * A memory card whose first child is shown while the card is not selected. Selecting is one-way:
 * ChangeSelection marks the card, hides that child and hands the card to the MemoryMachine's check
 * pool, while Deselect and LockState are driven from outside.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Pojedyncza ramka skladajaca sie na jedo karte z memory 
/// </summary>
public class SingleMemoryCard : MonoBehaviour, IArcadeCard
{
    [SerializeField] public MeshRenderer renderer;
    [SerializeField] public BoxCollider collider;

    [SerializeField] public UnityEvent onSelect;

    private MemoryMachine parent;

    public bool isSelected = false;
    public int rank = 0;

    public bool IsLocked { get; set; } = false;

    public void Init()
    {
        isSelected = false;
        IsLocked = false;

        transform.GetChild(0)?.gameObject.SetActive(!isSelected);
    }

    /// <summary>
    /// This overload must run before any selection, since ChangeSelection calls parent, which the
    /// parameterless Init leaves unset.
    /// </summary>
    public void Init(MemoryMachine parent)
    {
        this.parent = parent;

        isSelected = false;
        IsLocked = false;

        transform.GetChild(0)?.gameObject.SetActive(!isSelected);
    }

    public void ChangeSelection(Vector3 direction)
    {
        // An already selected or locked card ignores input, so it is added to the check pool only
        // once per selection.
        if (isSelected || IsLocked)
        {
            return;
        }
        isSelected = true;

        transform.GetChild(0)?.gameObject.SetActive(!isSelected);

        parent.AddToCheckPool(this);

        onSelect?.Invoke();
    }

    public void Deselect()
    {
        isSelected = false;
        transform.GetChild(0)?.gameObject.SetActive(!isSelected);
    }

    /// <summary>
    /// Shows the child without touching isSelected.
    /// </summary>
    public void Select()
    {
        transform.GetChild(0)?.gameObject.SetActive(true);
    }

    public void LockState(bool lockState)
    {
        IsLocked = lockState;
    }
}
