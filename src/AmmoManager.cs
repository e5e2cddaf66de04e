using System;
using System.Collections.Generic;

/// <summary>
/// The player's reserve ammo (not loaded in a weapon), by the name of the ammo asset.
/// </summary>
[Serializable]
public class AmmoManager
{
    public Dictionary<string, int> TotalAmmoCounts = new Dictionary<string, int>();
}
