using System.Collections.Generic;
using UnityEngine;

namespace TalnoDex.Scripts.NonPlayer
{
    /// <summary>
    /// One spawn point of a wave. It spawns its enemies under the spawn root (the WaveController's
    /// _SpawnRoot, whose child order the load relies on), counts the dead and saves the spawned
    /// enemies in spawn order.
    /// </summary>
    public class NonPlayerRespawn : MonoBehaviour
    {
        [SerializeField] private GameObject _EnemyPrefab;
        [SerializeField] private int _EnemyAmount = 1;
        [SerializeField] private Transform _SpawnRoot;

        /// <summary>
        /// Minimum player distance before this point spawns; -1 uses the WaveController's distance.
        /// </summary>
        [SerializeField] public float MinDistSpawnToOverride = -1f;

        private readonly List<NonPlayerController> spawnedEnemies = new List<NonPlayerController>();

        private bool isSpawned;

        /// <summary>
        /// Spawns the whole group now and starts each enemy's spawn animation; the AI wakes when
        /// the animation calls OnRespawnEnd.
        /// </summary>
        public void ForceSpawn()
        {
            isSpawned = true;
            for (int i = 0; i < _EnemyAmount; i++)
            {
                NonPlayerController enemy = SpawnEnemy();
                if (enemy != null)
                {
                    enemy.Spawn();
                    enemy.SpawnFromWave();
                }
            }
        }

        /// <summary>
        /// Spawns the saved number of enemies without animation; the WaveController then loads
        /// their records and sets them.
        /// </summary>
        public void ForceSpawnFromLoad(int count)
        {
            isSpawned = count > 0;
            for (int i = 0; i < count; i++)
            {
                SpawnEnemy();
            }
        }

        private NonPlayerController SpawnEnemy()
        {
            GameObject enemyObject = Instantiate(_EnemyPrefab, transform.position, transform.rotation, _SpawnRoot);
            NonPlayerController enemy = enemyObject.GetComponent<NonPlayerController>();
            if (enemy != null)
                spawnedEnemies.Add(enemy);
            return enemy;
        }

        /// <summary>
        /// Destroyed enemies are left out, so a load spawns only the ones that still exist.
        /// </summary>
        public NonPlayerRespawnSaveData GetSaveData()
        {
            NonPlayerRespawnSaveData data = new NonPlayerRespawnSaveData();
            for (int i = 0; i < spawnedEnemies.Count; i++)
            {
                if (spawnedEnemies[i] != null)
                    data.waveEnemeiesList.Add(spawnedEnemies[i].GetSaveData());
            }
            return data;
        }

        /// <summary>
        /// True once this point has spawned and every enemy it spawned is dead or destroyed; before
        /// its spawn it is never all dead, so a wave does not end during its countdown.
        /// </summary>
        public bool IsAllDead(out int deadCount)
        {
            deadCount = 0;
            for (int i = 0; i < spawnedEnemies.Count; i++)
            {
                if (spawnedEnemies[i] == null)
                {
                    deadCount++;
                    continue;
                }

                Health health = spawnedEnemies[i].GetComponent<Health>();
                if (health != null && health.IsDead)
                    deadCount++;
            }

            return isSpawned && deadCount == spawnedEnemies.Count;
        }

        /// <summary>
        /// Removes the finished group (the bodies too) before the next wave spawns here again.
        /// </summary>
        public void ClearAll()
        {
            for (int i = 0; i < spawnedEnemies.Count; i++)
            {
                if (spawnedEnemies[i] != null)
                    Destroy(spawnedEnemies[i].gameObject);
            }
            spawnedEnemies.Clear();
            isSpawned = false;
        }

        /// <summary>
        /// The number of enemies one spawn of this point brings, counted before it happens.
        /// </summary>
        public int GetEnemyAmount()
        {
            return _EnemyAmount;
        }
    }
}
