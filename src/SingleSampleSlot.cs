/*
 * Displays one slot of the sample puzzle by showing one of four child objects for its
 * SampleSlotType; SampleButtonPanel keeps the logical type and calls Set to redraw it.
 */
using UnityEngine;

/// <summary>
/// Pojedynczy element ktory moze miec jeden z toko wartosci zzalezno od tego jak wyglada drugi element
/// </summary>
public class SingleSampleSlot : MonoBehaviour
{
    [SerializeField] public GameObject empty;
    [SerializeField] public GameObject left;
    [SerializeField] public GameObject right;
    [SerializeField] public GameObject duble;

    [SerializeField] public SampleSlotType defaultSlotType;

    public void Awake()
    {
        // Shows the default type at start, the same value SampleButtonPanel copies in its own
        // Awake.
        Set(defaultSlotType);
    }

    public void Set(SampleSlotType sampleSlotType)
    {
        // All four are hidden first so at most one is visible after the switch.
        if (empty != null)
        {
            empty.SetActive(false);
        }

        if (left != null)
        {
            left.SetActive(false);
        }
        
        if (right != null)
        {
            right.SetActive(false);
        }

        if (duble != null)
        {
            duble.SetActive(false);
        }

        switch (sampleSlotType)
        {
            // Empty and any value outside the enum show the empty object.
            case SampleSlotType.Empty:
            default:
                if (empty != null)
                {
                    empty.SetActive(true);
                }
                break;
            case SampleSlotType.Left:
                // If the object for Left, Right or Double is not assigned, the break leaves every
                // object hidden rather than falling back to empty.
                if (left != null)
                {
                    left.SetActive(true);
                    return;
                }
                break;
            case SampleSlotType.Right:
                if (right != null)
                {
                    right.SetActive(true);
                    return;
                }
                break;
            case SampleSlotType.Double:
                if (duble != null)
                {
                    duble.SetActive(true);
                    return;
                }
                break;
        }
    }

    public enum SampleSlotType
    {
        Empty=0,
        Left=2,
        Right=4,
        Double=8
    }
}
