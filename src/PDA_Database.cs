/*
 * An asset holding PDA entries. GetPDA scans them in order and returns the first whose id equals
 * the given string by ordinal comparison, or null when there is none.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "PDA_Database", menuName = "ELVARO/PDA_Database")]
public class PDA_Database : ScriptableObject
{
    public List<PDA_Info> pdas = new List<PDA_Info>();

    public PDA_Info GetPDA(string id)
    {
        for (int i = 0; i < pdas.Count; i++)
        {
            if (string.Equals(pdas[i].id, id))
            {
                return pdas[i];
            }
        }
        return null;
    }
}
