using System;

/// <summary>
/// A running challenge of the current level: its definition and the progress made.
/// </summary>
[Serializable]
public class ExpeditionChallengeInfoHolder
{
    public ExpeditionChallengeInfo _Info;
    public int _Progress;
}
