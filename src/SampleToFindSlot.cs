/*
 * Shows one target column of the sample puzzle: up to three left markers and three right markers,
 * each a mesh renderer whose material shows whether that part of the target is met.
 * SampleButtonPanel calls Check with the current type of this column's slot in each of its three
 * rows. Check resets every marker to the find material, shows as many markers per side as
 * sumtToFind1 and sumtToFind2 ask for, then counts the rows' contributions and paints that many of
 * the visible markers with the right material.
 */
using UnityEngine;

/// <summary>
/// przyklad jak madele maja wygladac
/// </summary>
public class SampleToFindSlot : MonoBehaviour
{
    [SerializeField] public MeshRenderer l1;
    [SerializeField] public MeshRenderer l2;
    [SerializeField] public MeshRenderer l3;

    [SerializeField] public MeshRenderer r1;
    [SerializeField] public MeshRenderer r2;
    [SerializeField] public MeshRenderer r3;

    [SerializeField] public Material find;
    [SerializeField] public Material wrong;
    [SerializeField] public Material right;


    /// <summary>
    /// How many left and right markers to show; the switches handle 0 to 3, and any other value
    /// leaves the markers' active states as they were.
    /// </summary>
    [SerializeField] public int sumtToFind1 = 0;
    [SerializeField] public int sumtToFind2 = 0;

    public void Check(SingleSampleSlot.SampleSlotType row1_type, SingleSampleSlot.SampleSlotType row2_type, SingleSampleSlot.SampleSlotType row3_type)
    {
        // Resetting first makes a marker painted right on an earlier call return to find when the
        // count drops.
        l1.material = find;
        l2.material = find;
        l3.material = find;
        r1.material = find;
        r2.material = find;
        r3.material = find;

        switch (sumtToFind1)
        {
            case 0:
                l1.gameObject.SetActive(false);
                l2.gameObject.SetActive(false);
                l3.gameObject.SetActive(false);
                break;
            case 1:
                l1.gameObject.SetActive(true);
                l2.gameObject.SetActive(false);
                l3.gameObject.SetActive(false);
                break;

            case 2:
                l1.gameObject.SetActive(true);
                l2.gameObject.SetActive(true);
                l3.gameObject.SetActive(false);

                break;

            case 3:
                l1.gameObject.SetActive(true);
                l2.gameObject.SetActive(true);
                l3.gameObject.SetActive(true);
                break;
        }

        switch (sumtToFind2)
        {
            case 0:
                r1.gameObject.SetActive(false);
                r2.gameObject.SetActive(false);
                r3.gameObject.SetActive(false);
                break;

            case 1:
                r1.gameObject.SetActive(true);
                r2.gameObject.SetActive(false);
                r3.gameObject.SetActive(false);
                break;

            case 2:
                r1.gameObject.SetActive(true);
                r2.gameObject.SetActive(true);
                r3.gameObject.SetActive(false);
                break;

            case 3:
                r1.gameObject.SetActive(true);
                r2.gameObject.SetActive(true);
                r3.gameObject.SetActive(true);
                break;
        }

        // Left adds one to the left count and Double adds one to both counts; Right and Empty add
        // nothing. Each row adds at most one per side, so the totals range from 0 to 3.
        int row1Left = 0;
        int row1Right = 0;

        if (row1_type == SingleSampleSlot.SampleSlotType.Left)
        {
            row1Left++;
        }
        if (row1_type == SingleSampleSlot.SampleSlotType.Double)
        {
            row1Left++;
            row1Right++;
        }

        int row2Left = 0;
        int row2Right = 0;

        if (row2_type == SingleSampleSlot.SampleSlotType.Left)
        {
            row2Left++;
        }
        if (row2_type == SingleSampleSlot.SampleSlotType.Double)
        {
            row2Left++;
            row2Right++;
        }

        int row3Left = 0;
        int row3Right = 0;

        if (row3_type == SingleSampleSlot.SampleSlotType.Left)
        {
            row3Left++;
        }
        if (row3_type == SingleSampleSlot.SampleSlotType.Double)
        {
            row3Left++;
            row3Right++;
        }

        // A total of N marks markers 1 to N, skipping hidden ones; 0 changes nothing. Example:
        // rows Left, Double, Empty give left 2 and right 1; with sumtToFind1 = 3, l1 and l2 become
        // right and l3 stays find.
        var resultLeft = row1Left + row2Left + row3Left;
        switch (resultLeft)
        {
            case 1:
                // The activeSelf test keeps hidden markers from being painted, so a total above
                // the shown count only marks the visible ones.
                if (l1.gameObject.activeSelf)
                {
                    l1.material = right;
                }
                break;
            case 2:
                if (l1.gameObject.activeSelf)
                {
                    l1.material = right;
                }
                if (l2.gameObject.activeSelf)
                {
                    l2.material = right;
                }
                break;
            case 3:
                if (l1.gameObject.activeSelf)
                {
                    l1.material = right;
                }
                if (l2.gameObject.activeSelf)
                {
                    l2.material = right;
                }
                if (l3.gameObject.activeSelf)
                {
                    l3.material = right;
                }
                break;
        }

        // Same rule for the right side, which only Double rows feed.
        var resultRight = row1Right + row2Right + row3Right;
        switch (resultRight)
        {
            case 1:
                if (r1.gameObject.activeSelf)
                {
                    r1.material = right;
                }
                break;
            case 2:
                if (r1.gameObject.activeSelf)
                {
                    r1.material = right;
                }
                if (r2.gameObject.activeSelf)
                {
                    r2.material = right;
                }
                break;
            case 3:
                if (r1.gameObject.activeSelf)
                {
                    r1.material = right;
                }
                if (r2.gameObject.activeSelf)
                {
                    r2.material = right;
                }
                if (r3.gameObject.activeSelf)
                {
                    r3.material = right;
                }
                break;
        }
    }
}
