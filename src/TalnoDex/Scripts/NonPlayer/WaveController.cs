/*
 * Runs a series of enemy waves at one spot and keeps their progress savable. A wave starts through
 * Set, or when the player comes within _SetPlayerRange if _SetWhenPlayerInRange is on. NormalSet
 * then advances the wave indexes and starts two down-counters from the wave's delay. Update ticks
 * those counters, spawns the wave's respawners once the player is far enough away, and writes kill
 * counts into the shared IntVariables. When every respawner is dead it starts the next wave, and
 * each frame it copies the state into saveData, which LoadFromString reads back.
 */
using DG.Tweening;
using TalnoDex.Scripts.Data;
using TalnoDex.Scripts.Environments;
using TalnoDex.Scripts.Misc;
using TalnoDex.Scripts.Player;
using TalnoDex.Scripts.Resource;
using TalnoDex.Scripts.UI;
using TalnoDex.Utilities.General.Time;
using Rewired;
using ScriptableObjectArchitecture;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.PlayerLoop;
using UnityEngine.Scripting;
using UnityEngine.UI;
using static TalnoDex.Scripts.NonPlayer.WaveController;

namespace TalnoDex.Scripts.NonPlayer
{
    public class WaveController : MonoBehaviour, ISaveLoadObject
    {
        [SerializeField]
        [BackgroundColorELVARO(1, 0, 0, 1)]
        private Wave[] _Waves;
        [SerializeField]
        [BackgroundColorELVARO(0, 0, 1, 1)]
        private HUBDataVariable _hubDataVariable;
        [SerializeField] private IntGameEvent _StartWave;
        [SerializeField] private IntVariable _CurrentWaveNumber;
        [SerializeField] private IntVariable _TotalEnemiesInCurrentWave;
        [SerializeField] private IntVariable _EnemiesLeftInCurrentWave;
        //Currently its only used to get player position but this could also be used
        //with bosses that move around.
        [SerializeField] private GameObjectVariable playerTarget;

        //Waves controller, end waves when all monsters have been killed
        [SerializeField]
        private bool _SetWhenPlayerInRange;
        [SerializeField]
        private bool _IsLastWaveEndless;

        [SerializeField]
        private Transform _SpawnRoot;
        [SerializeField]
        private float _SetPlayerRange = 5f;
        [SerializeField]
        private float _MinDistSpawn = 2f;
        [SerializeField]
        public int RequiredPlayerLevel = 0;
        [SerializeField]
        public int RequiredCrisisLevel = 0;
        /// <summary>
        /// Counts waves started, beginning at -1 so the first NormalSet gives 0; it is never
        /// clamped, so it keeps growing while an endless wave repeats.
        /// </summary>
        private int CurrentWaveIndex = -1;
        /// <summary>
        /// Index of the running wave in _Waves; past the end without an endless last wave,
        /// GetCurrentWave gives null.
        /// </summary>
        private int TmpWaveIndex = -1;

        [SerializeField]
        private GameObjectCollection missionTargets;

        private DownCounter AutoRespawnCountDown { get; set; } = new DownCounter();
        /// <summary>
        /// Set to 2 less than the wave delay, so the wave-start event is raised before the spawn
        /// countdown ends.
        /// </summary>
        private DownCounter AutoRespawnInfo { get; set; } = new DownCounter();
        [SerializeField]
        private UnityEngine.Events.UnityEvent _OnWaveStarted;
        [SerializeField]
        private UnityEngine.Events.UnityEvent _OnWaveStartedFromLoad;

        private WaveSaveData saveData;
        /// <summary>
        /// Starts the next wave only when no proximity wait is pending and spawning is enabled;
        /// otherwise the call does nothing.
        /// </summary>
        public void Set()
        {
            if(!_SetWhenPlayerInRange && _IsSpawnEnabled)
            {
                NormalSet();
            }
        }
        public void Awake()
        {
            // Seeds the snapshot with indexes of -1, so a save taken before any wave starts
            // restores the not-yet-started state.
            saveData = new WaveSaveData() {
                currentWaveIndex = CurrentWaveIndex,
                tmpWaveIndex = TmpWaveIndex,
            };
        }

        List<Coroutine> spawnCoroutines = new List<Coroutine>();
        private void Start()
        {
            InitSaveID();
        }
        private void InitSaveID()
        {
            // Copies the ID that is matched against saved level objects; without a SaveIDComponent
            // the ID keeps its default.
            var saveGUID = this.GetComponent<SaveIDComponent>();
            if(saveGUID != null)
            {
                saveData.saveID = saveGUID.saveID;
            }
        }
        public BaseSaveData GetSaveData()
        {
            return saveData;
        } 
        public void LoadFromString(GameData data)
        {
            // Called here too, so the ID is set before the saved level objects are matched below.
            InitSaveID();

            // The player's level plus one must reach RequiredPlayerLevel: with a requirement of 3,
            // level 1 gives 2 and disables the object, while level 2 gives 3 and keeps it active.
            if (_hubDataVariable.Value.GetPlayerLevel() + 1 < RequiredPlayerLevel)
            {
                this.gameObject.SetActive(false);
                return;
            }

            if (_hubDataVariable.Value.GetCrisisLevel() < RequiredCrisisLevel)
            {
                this.gameObject.SetActive(false);
                return;
            }

            if (data?.levelSaveData?.levelObjects != null)
            {
                if (data?.levelSaveData?.levelObjects.Count > 0)
                {
                    foreach (var levelObject in data.levelSaveData.levelObjects)
                    {
                        if (levelObject.saveID == saveData.saveID)
                        {
                            // The cast throws InvalidCastException if the entry with this ID is
                            // not WaveSaveData.
                            this.saveData = (WaveSaveData)levelObject;
                            this.CurrentWaveIndex = this.saveData.currentWaveIndex;
                            this.TmpWaveIndex = this.saveData.tmpWaveIndex;

                            if (this.saveData.respawns != null && this.saveData.respawns.Count > 0)
                            {
                                // Pairs respawners with saved entries by position; SetBaseSave and
                                // GetAllNonPlayerRespawnList both walk waves in order and then
                                // items in order, and the loop stops at the shorter list.
                                var respawnList = GetAllNonPlayerRespawnList();
                                for (int i = 0; i < this.saveData.respawns.Count && i < respawnList.Count; i++)
                                {
                                    respawnList[i].ForceSpawnFromLoad(this.saveData.respawns[i].waveEnemeiesList.Count);
                                }
                            }

                            var enemies = this.saveData.GetAllEnemiesSaveData();
                            // Pairs the i-th child of _SpawnRoot with the i-th saved enemy; a
                            // child without a NonPlayerController is skipped but still uses up an
                            // entry.
                            for (int i = 0; i < this._SpawnRoot.childCount && i < enemies.Count; i++)
                            {
                                var controller = this._SpawnRoot.GetChild(i)?.GetComponent<NonPlayerController>();
                                if (controller != null)
                                {
                                    controller.LoadFromSaveData(enemies[i]);
                                    controller.Set();
                                }
                            }

                            // A counter restarts from its saved remaining count when it had ended
                            // or still had time left; otherwise it stays as constructed.
                            if (this.saveData.AutoRespawnHasEnded || this.saveData.AutoRespawnCurrentCount > 0)
                            {
                                AutoRespawnCountDown.Start(this.saveData.AutoRespawnCurrentCount);
                            }
                            if (this.saveData.AutoRespawnInfoHasEnded || this.saveData.AutoRespawnInfoCurrentCount > 0)
                            {
                                AutoRespawnInfo.Start(this.saveData.AutoRespawnInfoCurrentCount);
                            }
                            this._SetWhenPlayerInRange = this.saveData.setWhenPlayerInRange;
                            if (enemies.Count > 0)
                            {
                                this._OnWaveStartedFromLoad?.Invoke();
                            }
                            // Returning here skips the mission-target registration below, which
                            // runs only when no saved entry matched.
                            return;
                        }
                    }
                }
            }

            // With spawning disabled, the object adds itself once as a mission target; the
            // Contains check prevents a second entry.
            if(!_IsSpawnEnabled && missionTargets != null)
            {
                if (!missionTargets.List.Contains(this.transform.gameObject))
                {
                    missionTargets.List.Add(this.transform.gameObject);
                }
            }
        }
        private void NormalSet()
        {
            CurrentWaveIndex++;
            TmpWaveIndex++;

            // With 3 waves and an endless last wave, the fourth call gives TmpWaveIndex 3, which
            // is clamped to 2, while CurrentWaveIndex becomes 3. Without endless, the wave is null
            // and no counters start, but _OnWaveStarted still fires.
            if (TmpWaveIndex >= _Waves.Length && _IsLastWaveEndless)
            {
                TmpWaveIndex = _Waves.Length - 1;
            }

            var wave = GetCurrentWave();
            if (wave != null)
            {
                if (this._TotalEnemiesInCurrentWave != null)
                {
                    this._TotalEnemiesInCurrentWave.Value = GetEnemyAmount(wave);
                }
                AutoRespawnCountDown.Start(wave._WaveDelay);
                // Clamped at 0: a delay of 5 gives 3, and a delay of 1 gives 0.
                AutoRespawnInfo.Start(Mathf.Clamp(wave._WaveDelay - 2f, 0, int.MaxValue));

                if(_TriggerWaveEvents)
                {
                    this._CurrentWaveNumber.Value = CurrentWaveIndex;
                }
            }
            this._OnWaveStarted?.Invoke();
        }

        /// <summary>
        /// Copies the live state into saveData. The respawns list is rebuilt each call, with one
        /// entry per respawner in wave order and then item order.
        /// </summary>
        private void SetBaseSave()
        {
            this.saveData.AutoRespawnCurrentCount = AutoRespawnCountDown.CurrentCount;
            this.saveData.AutoRespawnHasEnded = AutoRespawnCountDown.HasEnded;

            this.saveData.AutoRespawnInfoCurrentCount = AutoRespawnInfo.CurrentCount;
            this.saveData.AutoRespawnInfoHasEnded = AutoRespawnInfo.HasEnded;

            this.saveData.currentWaveIndex = CurrentWaveIndex;
            this.saveData.setWhenPlayerInRange = _SetWhenPlayerInRange;
            this.saveData.tmpWaveIndex = TmpWaveIndex;
            this.saveData.respawns = new List<NonPlayerRespawnSaveData>();
            for (int i = 0; i < _Waves.Length; i++)
            {
                var wave = GetWave(i);
                if (
                    wave != null
                    &&
                    wave._Items.Length > 0
                    )
                {
                    for (int j = 0; j < wave._Items.Length; j++)
                    {
                        this.saveData.respawns.Add(wave._Items[j].GetSaveData());
                    }
                }
            }
        }
        private void Update()
        {
            // While pause or inventory is shown, nothing advances: no ticks, no spawns and no
            // snapshot.
            if (Pause.IsPauseVisible || Inventory.IsInventoryVisible)
            {
                return;
            }

            if (_SetWhenPlayerInRange && _IsSpawnEnabled)
            {
                if (playerTarget.Value != null)
                {
                    if (Vector3.Distance(playerTarget.Value.transform.position, this.transform.position) < _SetPlayerRange)
                    {
                        // Cleared first so the range check cannot start the wave again on the next
                        // frame.
                        _SetWhenPlayerInRange = false;
                        NormalSet();
                    }
                }

                SetBaseSave();
            }
            else
            {
                // No wave has started yet, so only the snapshot is taken and the counters do not
                // tick.
                if (CurrentWaveIndex < 0)
                {
                    SetBaseSave();
                    return;
                }
                if (this.AutoRespawnInfo.HasEnded && _TriggerWaveEvents)
                {
                    // Passes a one-based wave number: CurrentWaveIndex 0 raises 1.
                    this._StartWave?.Raise(CurrentWaveIndex + 1);
                }
                if (AutoRespawnCountDown.HasEnded)
                {
                    var wave = GetCurrentWave();
                    if (wave != null)
                    {
                        if (this._TotalEnemiesInCurrentWave != null)
                        {
                            var enemyAmount = GetEnemyAmount(wave);
                            if (enemyAmount != this._TotalEnemiesInCurrentWave.Value)
                            {
                                this._TotalEnemiesInCurrentWave.Value = enemyAmount;
                            }
                        }

                        // Each respawner gets a coroutine that waits until the player is at least
                        // the minimum distance away; an override of -1 means _MinDistSpawn
                        // applies.
                        foreach (var item in wave._Items)
                        {
                            Transform tWave = item.transform;
                            var tPlayer = playerTarget.Value.transform;
                            spawnCoroutines.Add(StartCoroutine(DelaySpawn(tPlayer, tWave, item.MinDistSpawnToOverride != -1f ? item.MinDistSpawnToOverride : _MinDistSpawn, () =>
                            {
                                item.ForceSpawn();
                            })));
                        }
                    }
                }
                else
                {
                    // While the countdown has not reported ended, the wave's kills are checked
                    // instead.
                    var wave = GetCurrentWave();
                    if (wave != null)
                    {
                        if (this._TotalEnemiesInCurrentWave != null)
                        {
                            var enemyAmount = GetEnemyAmount(wave);
                            if (enemyAmount != this._TotalEnemiesInCurrentWave.Value)
                            {
                                this._TotalEnemiesInCurrentWave.Value = enemyAmount;
                            }
                        }

                        int deadCount = 0;
                        // Count gives the number of respawners that are entirely dead, while the
                        // lambda sums every respawner's dead enemies into deadCount.
                        var countDead = wave._Items.Count(t =>
                        {
                            var isAllDead = t.IsAllDead(out var itemDeadCount);
                            deadCount += itemDeadCount;
                            return isAllDead;
                        });
                        if(this._EnemiesLeftInCurrentWave != null && this._TotalEnemiesInCurrentWave != null)
                        {
                            // Clamped at 0: a total of 10 with 4 dead gives 6.
                            int newEnemiesLeft = Mathf.Clamp(this._TotalEnemiesInCurrentWave.Value - deadCount, 0, int.MaxValue);
                            if (this._EnemiesLeftInCurrentWave.Value != newEnemiesLeft)
                            {
                                this._EnemiesLeftInCurrentWave.Value = newEnemiesLeft;
                            }
                        }

                        // Also true for a wave with no respawners, since 0 equals 0, so such a
                        // wave ends at once. The return skips the counter ticks for this frame.
                        if (countDead == wave._Items.Length)
                        {
                            foreach (var item in wave._Items)
                            {
                                item.ClearAll();
                            }
                            Set();

                            SetBaseSave();
                            return;
                        }
                    }
                }
            }
            AutoRespawnCountDown.Update();
            AutoRespawnInfo.Update();
            SetBaseSave();
        }
        private Wave GetCurrentWave()
        {
            return GetWave(TmpWaveIndex);
        }
        private Wave GetWave(int index)
        {
            // An out-of-range index, including the initial -1, gives null rather than throwing.
            if(index >= 0 && index < _Waves.Length)
            {
                return _Waves[index];
            }
            return null;
        }
        public int GetEnemyAmount()
        {
            int sum = 0;
            for (int i = 0; i < _Waves.Length; i++)
            {
                var wave = _Waves[i];
                if(wave._Items.Length > 0)
                {
                    foreach (var item in wave._Items)
                    {
                        sum += item.GetEnemyAmount();
                    }
                }
            }
            return sum;
        }
        public int GetEnemyAmount(Wave wave)
        {
            int sum = 0;
            // A null wave, or one without respawners, counts as 0.
            if(wave != null && wave._Items.Length > 0)
            {
                foreach (var item in wave._Items)
                {
                    sum += item.GetEnemyAmount();
                }
            }
            return sum;
        }

        /// <summary>
        /// Flattens respawners in the same wave-then-item order SetBaseSave writes, which
        /// LoadFromString relies on for pairing.
        /// </summary>
        private List<NonPlayerRespawn> GetAllNonPlayerRespawnList()
        {
            List<NonPlayerRespawn> res = new List<NonPlayerRespawn>();
            for (int i = 0; i < _Waves.Length; i++)
            {
                var wave = GetWave(i);
                if (wave != null)
                {
                    res.AddRange(wave._Items);
                }
            }

            return res;
        }

        private void OnDestroy()
        {
            // Stops each tracked spawn coroutine, so no delayed spawn fires after this object is
            // gone.
            if(spawnCoroutines.Count > 0)
            {
                for (int i = 0; i < spawnCoroutines.Count; i++)
                {
                    if(spawnCoroutines[i] != null)
                    {
                        StopCoroutine(spawnCoroutines[i]);
                        spawnCoroutines[i] = null;
                    }
                }
            }
            spawnCoroutines.Clear();
        }

        public void SetSpawnMode(bool isEnabled)
        {
            // Enabling from a disabled state removes the mission-target entry that LoadFromString
            // added.
            if(isEnabled && !_IsSpawnEnabled && missionTargets != null && missionTargets.List.Contains(this.transform.gameObject))
            {
                missionTargets.List.Remove(this.transform.gameObject);
            }
            this._IsSpawnEnabled = isEnabled;
        }

        private IEnumerator DelaySpawn(Transform tPlayer, Transform tWave, float dist, Action onFullfiled)
        {
            // If either transform is null, nothing spawns. Otherwise distance is polled every 0.1
            // seconds, and the callback runs once the player is at least dist away.
            if (tPlayer != null && tWave != null)
            {
                while (Vector3.Distance(tPlayer.position, tWave.position) < dist)
                {
                    yield return new WaitForSeconds(0.1f);
                }

                onFullfiled?.Invoke();
            }
        }

        [Serializable]
        public class Wave
        {
            public float _WaveDelay;
            public NonPlayerRespawn[] _Items;
        }

        #region Backgroundcolor
        [SerializeField]
        [BackgroundColorELVARO]
        private bool _TriggerWaveEvents = true;

        /// <summary>
        /// When false, Set and the proximity start do nothing, and loading registers the object as
        /// a mission target.
        /// </summary>
        [SerializeField]
        private bool _IsSpawnEnabled = true;

        #endregion
    }
    /// <summary>
    /// Serializable snapshot of one WaveController; respawns holds one entry per respawner in the
    /// controller's flattened order.
    /// </summary>
    [System.Serializable]
    public class WaveSaveData : BaseSaveData
    {
        [SerializeField]
        public int currentWaveIndex;
        [SerializeField]
        public int tmpWaveIndex;

        [SerializeField]
        public bool AutoRespawnHasEnded, AutoRespawnInfoHasEnded, setWhenPlayerInRange;
        [SerializeField]
        public float AutoRespawnCurrentCount, AutoRespawnInfoCurrentCount;
        [SerializeField]
        public List<NonPlayerRespawnSaveData> respawns;

        /// <summary>
        /// Flattens all saved enemies in respawn order, skipping null or empty lists; it returns an
        /// empty list rather than null.
        /// </summary>
        public List<BaseSaveData> GetAllEnemiesSaveData()
        {
            var res = new List<BaseSaveData>();
            if (this.respawns != null && this.respawns.Count > 0)
            {
                foreach (var respawn in this.respawns)
                {
                    if(respawn.waveEnemeiesList != null && respawn.waveEnemeiesList.Count > 0)
                    {
                        res.AddRange(respawn.waveEnemeiesList);
                    }
                }
            }
            return res;
        }
    }
}
