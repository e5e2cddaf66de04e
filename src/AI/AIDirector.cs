/*
 * Runs the enemy and pickup director for a level. Start resets every setting's cached data and
 * timer. Each Update, while the director is enabled and a player exists, ticks each enemy setting
 * (mob, wanderer, then specials) and then each item setting. Finished timers either add a group to
 * an enemy setting's pending count or try one pickup. Pending enemies then spawn at a spawn point
 * picked against the player's current position. GetSaveData takes a snapshot. LoadFromString
 * rebuilds spawned objects through the same SpawnEnemy and SpawnItem paths, so each setting's
 * spawn cache and the item lists fill again.
 */
using System.Collections.Generic;
using ScriptableObjectArchitecture;
using TalnoDex.Scripts;
using TalnoDex.Scripts.NonPlayer;
using UnityEngine;

namespace AI
{
    /// <summary>
    /// Spawns enemy groups and resupply pickups around the player. Each spawn setting counts down;
    /// when its time is up an enemy group of MinSize..MaxSize joins its pending enemies (at most
    /// MaxPending), which spawn at the nearest spawn point at least SpawnRange from the player while
    /// the setting allows it; an item setting spawns one pickup. The director tracks and saves
    /// what it spawned.
    /// </summary>
    public class AIDirector : MonoBehaviour, ISaveLoadObject
    {
        /// <summary>
        /// Where a spawn point lies seen from the player.
        /// </summary>
        public enum SpawnDirection
        {
            Front,
            Back,
            Left,
            Right
        }

        /// <summary>
        /// Update returns while this variable's Value is null, so GetSpawnPoint can read the
        /// player's transform without a check.
        /// </summary>
        [SerializeField] public GameObjectVariable _PlayerTarget;
        [SerializeField] public WeaponSpaceManagerVariable _WeaponSpaceManagerVariable;
        [SerializeField] public GameObjectCollection WaveResupplyPositions;
        [SerializeField] public int GlobalNotDeadMax = 10;
        [SerializeField] private bool _IsEnabled = true;
        /// <summary>
        /// Saved and restored as its int value.
        /// </summary>
        [SerializeField] private DirectorPhase _Phase;
        [SerializeField] private List<Transform> _SpawnPoints = new List<Transform>();
        [SerializeField] private EnemyDirectorSpawnSettings _MobSettings = new EnemyDirectorSpawnSettings();
        [SerializeField] private EnemyDirectorSpawnSettings _WandererSettings = new EnemyDirectorSpawnSettings();
        [SerializeField] private List<EnemyDirectorSpawnSettings> _SpecialsSettings = new List<EnemyDirectorSpawnSettings>();
        [SerializeField] private List<ItemDirectorSpawnSettings> _ItemSettings = new List<ItemDirectorSpawnSettings>();

        /// <summary>
        /// Reused buffer: GetAllEnemies refills it on every call, so a list a caller kept changes
        /// on the next call.
        /// </summary>
        private readonly List<AIDirectorNonPlayerControllerData> allEnemies = new List<AIDirectorNonPlayerControllerData>();
        private readonly List<GameObject> spawnedItems = new List<GameObject>();

        /// <summary>
        /// The fixed order (mob, wanderer, then specials in list order) is shared by Start, Update
        /// and GetAllEnemies.
        /// </summary>
        private IEnumerable<EnemyDirectorSpawnSettings> EnemySettings()
        {
            yield return _MobSettings;
            yield return _WandererSettings;
            foreach (EnemyDirectorSpawnSettings settings in _SpecialsSettings)
                yield return settings;
        }

        /// <summary>
        /// The enemies of every enemy setting, in one list.
        /// </summary>
        public List<AIDirectorNonPlayerControllerData> GetAllEnemies()
        {
            allEnemies.Clear();
            foreach (EnemyDirectorSpawnSettings settings in EnemySettings())
                allEnemies.AddRange(settings.GetAllEnemies());
            return allEnemies;
        }

        /// <summary>
        /// Returns the live list that SpawnItem appends to.
        /// </summary>
        public List<GameObject> GetAllSpawnedItemsObject()
        {
            return spawnedItems;
        }

        private void Start()
        {
            foreach (EnemyDirectorSpawnSettings settings in EnemySettings())
            {
                settings.ResetCachedData();
                settings.ResetTimer();
            }
            foreach (ItemDirectorSpawnSettings settings in _ItemSettings)
            {
                settings.ResetCachedData();
                settings.ResetTimer();
            }
        }

        private void Update()
        {
            if (!_IsEnabled || _PlayerTarget.Value == null)
                return;

            foreach (EnemyDirectorSpawnSettings settings in EnemySettings())
                UpdateEnemies(settings);
            foreach (ItemDirectorSpawnSettings settings in _ItemSettings)
                UpdateItems(settings);
        }

        private void UpdateEnemies(EnemyDirectorSpawnSettings settings)
        {
            // The counter advances before HasCounterEnded is checked, so a timer that ends this
            // frame spawns this frame.
            settings.UpdateCounter();
            settings.Update(this);
            if (settings.HasCounterEnded())
            {
                // Random.Range with ints excludes its upper bound, hence the +1: MinSize 2 and
                // MaxSize 4 give 2, 3 or 4. With 3 pending, a size of 4 and MaxPending 5, pending
                // becomes 5 and the sixth enemy is dropped.
                settings._CachedSize = Random.Range(settings.MinSize, settings.MaxSize + 1);
                settings._CachedThatArePending = Mathf.Min(settings._CachedThatArePending + settings._CachedSize, settings.MaxPending);
                settings.ResetTimer();
            }

            // The point is looked up once per frame, so every enemy spawned in this frame appears
            // at the same point.
            Transform point = settings._CachedThatArePending > 0 ? GetSpawnPoint(settings) : null;
            // Spawning stops when nothing is pending, or when the setting refuses. Any enemies
            // left pending wait for a later frame.
            while (point != null && settings._CachedThatArePending > 0 && settings.IsPossibleToSpawn(this))
            {
                IDirectorSpawnSettings.SpawnInfo info = settings.GetSpawnInfo();
                // Returning here leaves the pending count untouched for the next frame.
                if (info == null)
                    return;

                NonPlayerController enemy = SpawnEnemy(settings, info.prefab, info.index, point.position, point.rotation);
                settings._CachedThatArePending--;
                settings._CachedCurrentSessionAmount++;
                enemy.Spawn();
            }
        }

        private NonPlayerController SpawnEnemy(EnemyDirectorSpawnSettings settings, GameObject prefab, int prefabId, Vector3 position, Quaternion rotation)
        {
            NonPlayerController enemy = Instantiate(prefab, position, rotation).GetComponent<NonPlayerController>();
            settings.AddCachedSpawned(enemy, prefabId);
            return enemy;
        }

        private void UpdateItems(ItemDirectorSpawnSettings settings)
        {
            settings.UpdateCounter();
            settings.Update(this);
            if (!settings.HasCounterEnded())
                return;

            // The timer is reset before the point and permission checks. A tick with no usable
            // point is lost, and items keep no pending count to retry.
            settings.ResetTimer();
            Transform point = GetSpawnPoint(settings);
            if (point == null || !settings.IsPossibleToSpawn(this))
                return;

            IDirectorSpawnSettings.SpawnInfo info = settings.GetSpawnInfo();
            SpawnItem(settings, info.prefab, info.index, point.position);
            settings._CachedCurrentSessionAmount++;
        }

        private GameObject SpawnItem(ItemDirectorSpawnSettings settings, GameObject prefab, int prefabId, Vector3 position)
        {
            GameObject item = Instantiate(prefab, position, Quaternion.identity);
            settings.AddCachedSpawned(item.GetComponent<Collectable>(), prefabId);
            spawnedItems.Add(item);
            // Also added to the shared resupply collection that other objects read.
            WaveResupplyPositions.Add(item);
            return item;
        }

        /// <summary>
        /// The nearest spawn point at least SpawnRange from the player that lies in one of the
        /// setting's directions (any direction when it names none), or null.
        /// </summary>
        private Transform GetSpawnPoint(BaseDirectorSpawnSettings settings)
        {
            Transform player = _PlayerTarget.Value.transform;
            Transform best = null;
            float bestDistance = float.MaxValue;
            foreach (Transform point in _SpawnPoints)
            {
                float distance = Vector3.Distance(player.position, point.position);
                // Points closer than SpawnRange are skipped. So are points not strictly nearer
                // than the best so far, so on equal distance the earlier point in the list wins.
                if (distance < settings.SpawnRange || distance >= bestDistance)
                    continue;

                // In the player's local space z points forward and x right. The larger axis picks
                // the side, and a tie goes to Front or Back. For example, local (3, 0, -5) has |z|
                // 5 ≥ 3 and z < 0, so it is Back.
                Vector3 local = player.InverseTransformPoint(point.position);
                SpawnDirection direction = Mathf.Abs(local.z) >= Mathf.Abs(local.x)
                    ? (local.z >= 0f ? SpawnDirection.Front : SpawnDirection.Back)
                    : (local.x >= 0f ? SpawnDirection.Right : SpawnDirection.Left);
                // A null or empty direction list accepts every side.
                if (settings._Directions != null && settings._Directions.Count > 0 && !settings._Directions.Contains(direction))
                    continue;

                best = point;
                bestDistance = distance;
            }
            return best;
        }

        public BaseSaveData GetSaveData()
        {
            // A director without a SaveIDComponent saves as 0. LoadFromString uses the same
            // default, so the two still match.
            SaveIDComponent saveID = GetComponent<SaveIDComponent>();
            return new AIDirectorSaveData
            {
                saveID = saveID != null ? saveID.saveID : 0,
                phase = (int)_Phase,
                isEnabled = _IsEnabled,
                mobSettings = _MobSettings.GetSaveData(),
                wandererSettings = _WandererSettings.GetSaveData(),
                specialsSettings = _SpecialsSettings.ConvertAll(s => s.GetSaveData()).ToArray(),
                itemSettings = _ItemSettings.ConvertAll(s => s.GetSaveData()).ToArray()
            };
        }

        /// <summary>
        /// Restores the director's record (matched by saveID): its counters, and the enemies and
        /// pickups it had spawned, made again from the same prefabs and given their saved state.
        /// </summary>
        public void LoadFromString(GameData data)
        {
            SaveIDComponent saveID = GetComponent<SaveIDComponent>();
            int id = saveID != null ? saveID.saveID : 0;
            // Returns without change when the data, its level data or its object list is null.
            if (data?.levelSaveData?.levelObjects == null)
                return;

            foreach (BaseSaveData record in data.levelSaveData.levelObjects)
            {
                // Only the first record with this id and type is used; the return after it skips
                // the rest.
                if (record.saveID != id || !(record is AIDirectorSaveData))
                    continue;

                AIDirectorSaveData saveData = (AIDirectorSaveData)record;
                _Phase = (DirectorPhase)saveData.phase;
                _IsEnabled = saveData.isEnabled;
                LoadEnemies(_MobSettings, saveData.mobSettings);
                LoadEnemies(_WandererSettings, saveData.wandererSettings);
                // Settings and saved entries are paired by index up to the shorter length. Extras
                // on either side are ignored, for both specials and items.
                for (int i = 0; i < _SpecialsSettings.Count && saveData.specialsSettings != null && i < saveData.specialsSettings.Length; i++)
                    LoadEnemies(_SpecialsSettings[i], saveData.specialsSettings[i]);
                for (int i = 0; i < _ItemSettings.Count && saveData.itemSettings != null && i < saveData.itemSettings.Length; i++)
                {
                    // Each saved pickup is recreated through SpawnItem at its saved position,
                    // which also puts it back in spawnedItems and the resupply collection, then
                    // receives its saved object state.
                    _ItemSettings[i].Load(saveData.itemSettings[i]);
                    foreach (AIDirectorSaveData.AIDirectorSingleItemSaveData item in saveData.itemSettings[i].ItemsDatas)
                        SpawnItem(_ItemSettings[i], _ItemSettings[i].prefab, item.prefabSpawnerID, item.position).GetComponent<LevelObject>()?.LoadFromString(item.item);
                }
                return;
            }
        }

        private void LoadEnemies(EnemyDirectorSpawnSettings settings, AIDirectorSaveData.AIDirectorSpawnSaveData data)
        {
            // The cache is cleared before loading, so after this call it holds only the enemies
            // recreated here.
            settings.ResetCachedData();
            settings.Load(data);
            foreach (AIDirectorSaveData.AIDirectorEnemySaveData enemyData in data.EnemyDatas)
            {
                // The saved prefab index selects the prefab from _Prefabs. The enemy is created at
                // the world origin, then given its saved state and Set instead of the Spawn used
                // in normal spawning.
                NonPlayerController enemy = SpawnEnemy(settings, settings._Prefabs[enemyData.prefabSpawnerID], enemyData.prefabSpawnerID, Vector3.zero, Quaternion.identity);
                enemy.LoadFromSaveData(enemyData.enemy);
                enemy.Set();
            }
        }
    }
}
