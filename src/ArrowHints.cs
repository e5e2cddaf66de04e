using System;

/// <summary>
/// Arrow hint flag
/// </summary>
[Flags]
public enum ArrowHints : int
{
    /// <summary>
    /// Each hint is its own bit so hints combine, e.g. Enemy | Exit is 9.
    /// </summary>
    None = 0,
    Enemy = 1 << 0,
    Items = 1 << 1,
    Missions = 1 << 2,
    Exit = 1 << 3,
}
