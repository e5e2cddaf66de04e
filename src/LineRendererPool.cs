/*
 * Holds two arrays of line renderers that Disable hides together by turning off every renderer in
 * both.
 */
using UnityEngine;

[System.Serializable]
public class LineRendererPool
{
    [SerializeField] public LineRenderer[] first;
    [SerializeField] public LineRenderer[] second;

    public void Disable()
    {
        for (int i = 0; i < first.Length; i++)
        {
            first[i].enabled = false;
        }

        for (int i = 0; i < second.Length; i++)
        {
            second[i].enabled = false;
        }
    }
}
