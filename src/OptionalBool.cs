using System;

/// <summary>
/// A flag that may be left unset in the inspector.
/// </summary>
[Serializable]
public class OptionalBool
{
    public bool HasValue;
    public bool Value;
}
