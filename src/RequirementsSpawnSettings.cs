/*
 * Serializable requirement record holding a crisis level, an expedition tier and a list of
 * collection types, with no logic of its own.
 */
using TalnoDex.Scripts;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class RequirementsSpawnSettings
{
    [SerializeField]
    public int CrisisLevel;

    [SerializeField]
    public TierType ExpeditionTier;

    [SerializeField]
    public List<Collectable.CollectionType> Items;
}
