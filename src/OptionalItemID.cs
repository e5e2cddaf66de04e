using System;

/// <summary>
/// An item id that may be left unset in the inspector.
/// </summary>
[Serializable]
public class OptionalItemID
{
    public bool HasValue;
    public ItemID Value;
}
