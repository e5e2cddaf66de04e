/*
 * Plain serializable records for the AI director. The two small records pair a spawned collectable
 * or enemy with a component fetched from it and the prefab index it was registered with, and the
 * settings classes keep lists of them at runtime. AIDirectorSaveData nests one snapshot per spawn
 * group, which the settings classes build in GetSaveData and read back in Load.
 */
using TalnoDex.Scripts;
using TalnoDex.Scripts.NonPlayer;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AIDirectorCollectableData
{
    public Collectable collectable;

    public LevelObject levelObject;

    /// <summary>
    /// Kept exactly as passed to AddCachedSpawned and copied into prefabSpawnerID when a snapshot
    /// is built.
    /// </summary>
    public int prefabID;
}


[Serializable]
public class AIDirectorNonPlayerControllerData
{
    public NonPlayerController controller;
    public NonPlayerDeath nonPlayerDeath;

    public int prefabID;
}


[Serializable]
public class AIDirectorSaveData : BaseSaveData
{
    [SerializeField]
    public int phase;

    [SerializeField]
    public bool isEnabled;

    [SerializeField]
    public AIDirectorSpawnSaveData mobSettings;

    [SerializeField]
    public AIDirectorSpawnSaveData wandererSettings;

    [SerializeField]
    public AIDirectorSpawnSaveData[] specialsSettings;

    [SerializeField]
    public AIDirectorItemSpawnSaveData[] itemSettings;


    [Serializable]
    public abstract class AIDirectorBaseSpawnSaveData
    {
        /// <summary>
        /// Counters shared by enemy and item snapshots; Load restores them and restarts the
        /// countdown from AutoRespawnInfoCurrentCount, not from CachedSpawnTime, so the countdown
        /// resumes from the value it had when saved.
        /// </summary>
        [SerializeField]
        public int CachedSize;

        [SerializeField]
        public int CachedThatArePending;

        [SerializeField]
        public float CachedSpawnTime;

        [SerializeField]
        public int CurremtSessionAmount;

        [SerializeField]
        public float AutoRespawnInfoCurrentCount;
    }

    [Serializable]
    public class AIDirectorSpawnSaveData : AIDirectorBaseSpawnSaveData
    {
        [SerializeField]
        public List<AIDirectorEnemySaveData> EnemyDatas;
    }

    public class AIDirectorItemSpawnSaveData : AIDirectorBaseSpawnSaveData
    {
        public List<AIDirectorSingleItemSaveData> ItemsDatas;
    }

    public class AIDirectorEnemySaveData : BaseSaveData
    {
        [SerializeField]
        public NonPlayerController.EnemySaveData enemy;

        [SerializeField]
        public int prefabSpawnerID;
    }

    public class AIDirectorSingleItemSaveData : BaseSaveData
    {
        [SerializeField]
        public LevelObjectSaveData item;

        [SerializeField]
        public int prefabSpawnerID;

        [SerializeField]
        public Vector3 position;

        [SerializeField]
        public Collectable.CollectionType collectionType;
    }
}
