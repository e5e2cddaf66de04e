using System;
using UnityEngine;

/// <summary>
/// A challenge in a save: its tag and the progress made so far.
/// </summary>
[Serializable]
public class ChallengeSaveData
{
    [SerializeField] public ChallengeTag tag;
    [SerializeField] public int progress;
}
