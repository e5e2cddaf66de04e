using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every weapon of the game in inventory order.
/// </summary>
[CreateAssetMenu(fileName = "WeaponCollection", menuName = "ELVARO/WeaponCollection")]
public class WeaponCollection : ScriptableObject
{
    public List<WeaponDetails> WeaponDetailsList = new List<WeaponDetails>();

    [Serializable]
    public class WeaponDetails
    {
        public Weapon WeaponScriptableObject;
    }
}
