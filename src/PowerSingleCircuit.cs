/*
 * Represents one cell of the power puzzle grid, and also the start and end nodes. While unlocked,
 * each selection advances the pipe shape through the non-empty modes and reports back through the
 * owner's callback. The owning PowerCircuit's flow coroutine then fills the cell with SetFullfil,
 * which locks it and fades in the mark. The owner also asks HasConnection whether the flow can
 * enter. Reset returns the cell to empty, unlocked and unfilled.
 */
using System;
using TalnoDex.Scripts;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;


public class PowerSingleCircuit : MonoBehaviour, IArcadeCard
{
    /// <summary>
    /// Order matters: ChangeMaterial cycles by integer value and wraps from L4 to Horizontal, so
    /// Empty only comes from Init or Reset.
    /// </summary>
    public enum CircuitMode
    {
        Empty,
        Horizontal,
        Vertical,
        L1,
        L2,
        L3,
        L4
    }

    [System.Serializable]
    public class CircuisModeMaterial
    {
        public Material material;
        public Material material_selected;
        public CircuitMode mode;
    }

    [SerializeField] public MeshRenderer renderer;
    [SerializeField] public MeshRenderer mark;
    [SerializeField] public MeshRenderer blocked;
    [SerializeField] public BoxCollider collider;
    private PowerCircuit parent;
    /// <summary>
    /// Fill from 0 to 100; exceeding 100 clamps it and sets IsDone.
    /// </summary>
    public float Fullfill { get; set; }
    /// <summary>
    /// Set for obstacles and by any fill. While set, shape changes are ignored and the owner's flow
    /// cannot enter.
    /// </summary>
    public bool IsLocked { get; set; }
    public bool IsDone { get; set; }
    /// <summary>
    /// Direction the flow was travelling when it entered this cell, with up as positive y; set by
    /// the owner.
    /// </summary>
    public Vector2 previousDirection;
    public Vector2 currentPosition;
    public bool isObstacle;

    /// <summary>
    /// Holds a CircuitMode value as an int.
    /// </summary>
    public int mode;
    [SerializeField] public UnityEvent onSelect;

    private Coroutine deselectCoroutine;
    private Action onSelectAction;

    public void Init()
    {
    }

    /// <summary>
    /// Resets the shape to Empty and hides the mark. Obstacle cells are locked and show the blocked
    /// marker; for other cells IsLocked is left as it was.
    /// </summary>
    public void Init(PowerCircuit parent, bool isObstacle, Action onSelectAction)
    {
        this.onSelectAction = onSelectAction;
        this.parent = parent;

        mode = (int)CircuitMode.Empty;
        mark.gameObject.SetActive(false);
        renderer.material = parent.GetCircuisModeMaterial(CircuitMode.Empty);

        if (isObstacle)
        {
            IsLocked = true;
            blocked.gameObject.SetActive(true);
        }
        else
        {
            blocked.gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// The direction is ignored; every call advances the shape once.
    /// </summary>
    public void ChangeSelection(Vector3 direction)
    {
        ChangeMaterial();
    }

    /// <summary>
    /// Adds val and locks the cell even when val is 0, which is how the owner marks a dead-end
    /// cell. The mark's alpha follows the fill, so 50 gives 0.5. IsDone is set only when the total
    /// exceeds 100.
    /// </summary>
    public void SetFullfil(float val)
    {
        Fullfill += val;
        IsLocked = true;
        if (Fullfill > 100)
        {
            Fullfill = 100;
            IsDone = true;
        }

        if (!mark.gameObject.activeSelf)
        {
            mark.gameObject.SetActive(true);
        }

        if (parent != null)
        {
            mark.material = parent.GetCircuisSelectedModeMaterial((CircuitMode)mode);
        }

        mark.material.color = new Color(mark.material.color.r, mark.material.color.g, mark.material.color.b,
            Fullfill / 100f);
    }

    public void Select()
    {
        transform.GetChild(0)?.gameObject.SetActive(true);
    }

    /// <summary>
    /// Waits delay in scaled time, then runs onDelay.
    /// </summary>
    public IEnumerator DeselectCoroutine(UnityAction onDelay, float delay)
    {
        yield return new WaitForSeconds(delay);
        onDelay?.Invoke();
    }

    public void LockState(bool lockState)
    {
        IsLocked = lockState;
    }

    /// <summary>
    /// Example: mode L4 (6) + 1 = 7 reaches the enum's count of 7 and wraps to Horizontal (1);
    /// Empty (0) goes to Horizontal.
    /// </summary>
    private void ChangeMaterial()
    {
        if (!IsLocked)
        {
            var modeCount = Enum.GetNames(typeof(CircuitMode)).Length;
            this.mode += 1;
            if (this.mode >= modeCount)
            {
                this.mode = (int)CircuitMode.Horizontal;
            }

            renderer.material = parent.GetCircuisModeMaterial((CircuitMode)this.mode);
            onSelectAction?.Invoke();
        }
    }

    /// <summary>
    /// Flow moving right arrives from the left side, so the cell needs a left opening, hence the
    /// negated direction. Empty has no openings and returns false.
    /// </summary>
    public bool HasConnection()
    {
        var entrances = GetEntrances();
        if (entrances == null)
        {
            return false;
        }

        if (entrances.Contains(-1 * previousDirection))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Sides of the cell that are open for the current shape, as a new list on each call; null for
    /// Empty.
    /// </summary>
    List<Vector2> GetEntrances()
    {
        switch ((CircuitMode)mode)
        {
            case CircuitMode.Horizontal:
                var horizontal = new List<Vector2>();
                horizontal.Add(Vector2.left);
                horizontal.Add(Vector2.right);
                return horizontal;

            case CircuitMode.Vertical:
                var vertical = new List<Vector2>();
                vertical.Add(Vector2.up);
                vertical.Add(Vector2.down);
                return vertical;
            case CircuitMode.L1:
                var l1 = new List<Vector2>();
                l1.Add(Vector2.left);
                l1.Add(Vector2.up);
                return l1;
            case CircuitMode.L2:
                var l2 = new List<Vector2>();
                l2.Add(Vector2.up);
                l2.Add(Vector2.right);
                return l2;
            case CircuitMode.L3:
                var l3 = new List<Vector2>();
                l3.Add(Vector2.right);
                l3.Add(Vector2.down);
                return l3;
            case CircuitMode.L4:
                var l4 = new List<Vector2>();
                l4.Add(Vector2.left);
                l4.Add(Vector2.down);
                return l4;
        }

        return null;
    }

    /// <summary>
    /// Clears to an empty, unlocked, unfilled cell with a transparent mark. The owner must set mode
    /// and direction again for the start and end nodes.
    /// </summary>
    public void Reset()
    {
        mark.gameObject.SetActive(false);
        previousDirection = Vector2.zero;
        Fullfill = 0;
        IsLocked = false;
        IsDone = false;
        mode = (int)CircuitMode.Empty;
        if (parent != null)
        {
            renderer.material = parent.GetCircuisModeMaterial(CircuitMode.Empty);
        }

        mark.material.color = new Color(mark.material.color.r, mark.material.color.g, mark.material.color.b, 0f);

        if (deselectCoroutine != null)
        {
            StopCoroutine(deselectCoroutine);
            deselectCoroutine = null;
        }
    }

    private void OnDestroy()
    {
        if (deselectCoroutine != null)
        {
            StopCoroutine(deselectCoroutine);
            deselectCoroutine = null;
        }
    }
}
