/*
 * An asset listing VHS entries. GetVHS returns the first entry whose type equals the requested
 * one, or null if no entry in the list matches.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "VHSCollectionDatabase", menuName = "ELVARO/VHSCollectionDatabase")]
public class VHSCollectionDatabase : ScriptableObject
{
    public List<VHS_Info> vhs = new List<VHS_Info>();

    public VHS_Info GetVHS(VHS_Type vhsType)
    {
        for (int i = 0; i < vhs.Count; i++)
        {
            if (vhs[i]._VhsType == vhsType)
            {
                return vhs[i];
            }
        }
        return null;
    }
}
