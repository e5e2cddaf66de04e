/*
 * Serializable tuning values: an intensity threshold, a relax interval range and an inhibit time,
 * each with a default set in code.
 */
using System;
using UnityEngine;

[Serializable]
public class StressSettings
{
    [SerializeField]
    public float IntensityRelaxThreshold = 0.99f;

    [SerializeField]
    public int RelaxMinInterval = 30;

    [SerializeField]
    public int RelaxMaxInterval = 45;

    // Used if no mobs are awake
    [SerializeField]
    public int StressInhabitTime = 20;
}
