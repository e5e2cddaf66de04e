using System;

/// <summary>
/// An int that may be unset; a negative number assigned to it means unset.
/// </summary>
[Serializable]
public class OptionalInt
{
    public bool HasValue;
    public int Value;

    public static implicit operator OptionalInt(int value) => new OptionalInt { HasValue = value >= 0, Value = value };
}
