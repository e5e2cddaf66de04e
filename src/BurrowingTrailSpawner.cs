/*
 * Leaves a ring of pooled trail objects behind a moving transform and shrinks them from newest to
 * oldest. A manager registers the spawner in OnEnable and Start, then calls TickUpdate, which adds
 * up the time since the last tick and spawns once spawnInterval is reached. SpawnTrail indexes the
 * pool that Start fills, so spawning relies on Start having run first. Slots are reused
 * round-robin, so the oldest trail is moved to the newest spot.
 */
using System.Collections.Generic;
using UnityEngine;

public class BurrowingTrailSpawner : MonoBehaviour
{
    [Header("References")]
    public Transform dino;
    public GameObject trailPrefab;
    public Transform spawnPoint;

    [Header("Pooling Settings")]
    public int poolSize = 10;
    public float spawnInterval = 0.5f;
    public float spawnDistance = 1.5f;
    public float groundOffset = 0.05f;

    [Header("Scaling Effect")]
    public float minScale;
    public float maxScale = 1f;

    [Header("Control")]
    public bool spawnTrails = true;

    [Header("Other")]
    [SerializeField] private SoundyProxy _DigSound;

    private List<GameObject> pool;
    /// <summary>
    /// Next slot to reuse; after a spawn it points one past the newest trail, which
    /// UpdateTrailScales counts back from.
    /// </summary>
    private int currentIndex = 0;
    private float timer = 0f;
    /// <summary>
    /// Reset in OnEnable so time spent disabled is not counted as elapsed on the first tick after
    /// re-enabling.
    /// </summary>
    private float lastTickTime;

    private void OnEnable()
    {
        lastTickTime = Time.time;
        BurrowingTrailManager.Instance?.RegisterSpawner(this);
    }

    private void OnDisable()
    {
        BurrowingTrailManager.Instance?.UnregisterSpawner(this);
    }

    void Start()
    {
        // Registered again here: every Awake has run by now, so a manager woken after this
        // spawner's OnEnable is set as the instance.
        BurrowingTrailManager.Instance?.RegisterSpawner(this);
        pool = new List<GameObject>(poolSize);

        for (int i = 0; i < poolSize; i++)
        {
            // Trails are not parented to the spawner, so they stay where they were placed in world
            // space while the dino moves on.
            GameObject trail = Instantiate(trailPrefab);

            if (BurrowingTrailManager.Instance != null)
            {
                trail.transform.SetParent(BurrowingTrailManager.Instance.transform);
            }

            trail.SetActive(false);
            pool.Add(trail);
        }
    }

    public void SetSpawnState(bool state)
    {
        spawnTrails = state;
    }

    public void TickUpdate()
    {
        float elapsed = Time.time - lastTickTime;
        lastTickTime = Time.time;
        // lastTickTime is updated before this return, so time spent with spawning off does not
        // build up and release a spawn at once when it resumes.
        if (!spawnTrails || dino == null) return;

        // The manager ticks every updateInterval, so the time since the last tick is counted. It is
        // scaled time, so spawning stops while timeScale is zero.
        timer += elapsed;
        if (timer >= spawnInterval)
        {
            // Reset to zero rather than reduced by spawnInterval, so any overshoot is dropped and
            // each tick spawns at most one trail.
            timer = 0f;
            SpawnTrail();
            UpdateTrailScales(); // update visuals
        }
    }

    void SpawnTrail()
    {
        GameObject trail = pool[currentIndex];
        // Wraps round: with poolSize 10, index 9 goes to 0, so the eleventh spawn reuses the first
        // trail.
        currentIndex = (currentIndex + 1) % poolSize;

        // Get origin position
        Vector3 origin = spawnPoint ? spawnPoint.position : dino.position;

        // Determine the dino's forward direction
        Vector3 forwardDirection = dino.forward;
        if (forwardDirection == Vector3.zero)
        {
            forwardDirection = dino.transform.TransformDirection(Vector3.forward);
        }

        // Steps back from the origin against the facing by spawnDistance, then fixes the height.
        // With origin (0,0,0), forward (0,0,1), spawnDistance 1.5 and groundOffset 0.05, the trail
        // lands at (0,0.05,-1.5).
        Vector3 pos = origin - (forwardDirection.normalized * spawnDistance);
        pos.y = origin.y + groundOffset;

        // Randomize rotation for more variety
        float randomYaw = Random.Range(0f, 360f);
        Quaternion randomRot = Quaternion.Euler(0f, randomYaw, 0f);

        // Faces the trail along the dino's forward direction, then spins it about its own up axis
        // by the random yaw.
        trail.transform.SetPositionAndRotation(pos, Quaternion.LookRotation(forwardDirection, Vector3.up)* randomRot);
        trail.transform.localScale = Vector3.one * maxScale;

        if (BurrowingTrailManager.Instance != null)
        {
            trail.transform.SetParent(BurrowingTrailManager.Instance.transform);
            _DigSound.PlayRandomSound();
        }

        trail.SetActive(true);
    }

    void UpdateTrailScales()
    {
        for (int i = 0; i < pool.Count; i++)
        {
            // Walks from newest to oldest, where i = 0 is the slot just used. Adding poolSize
            // keeps the left side non-negative, because C# % keeps the sign. With poolSize 10 and
            // currentIndex 0, i = 0 gives slot 9.
            int poolIndex = (currentIndex - 1 - i + poolSize) % poolSize;
            // t runs from 0 for the newest trail to 1 for the oldest. With poolSize 10, i = 9
            // gives t = 1 and minScale. Inactive slots are rescaled as well.
            float t = (float)i / (poolSize - 1);
            float scale = Mathf.Lerp(maxScale, minScale, t);
            pool[poolIndex].transform.localScale = Vector3.one * scale;
        }
    }
}
