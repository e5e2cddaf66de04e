/*
 * Drops pooled poison objects behind a transform on each timed manager tick or on ForceSpawn. Each
 * object is animated by a coroutine that grows it from zero to maxScale, holds it, shrinks it and
 * then deactivates it. Slots are reused round-robin. When a slot still has an animation running,
 * that animation is stopped through activeCoroutines, which is keyed by object, so one coroutine
 * drives each object. Growing and shrinking step by TimeScaleController.DeltaTime. The hold uses
 * WaitForSeconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PoisonTrailSpawner : MonoBehaviour
{
    [Header("References")]
    public Transform dino;
    public GameObject poisonPrefab;
    public Transform spawnPoint;

    [Header("Pooling Settings")]
    public int poolSize = 10;
    public float spawnInterval = 0.5f;
    public float spawnDistance = 1.5f;
    public float groundOffset = 0.05f;

    [Header("Scaling & Lifetime")]
    public float maxScale = 1f;
    public float growDuration = 0.5f;
    public float stayDuration = 5f;
    public float shrinkDuration = 1f;

    [Header("Control")]
    public bool spawnTrails = true;

    [Header("Other")]
    [SerializeField] private SoundyProxy _PoisonSound;

    private List<GameObject> pool;
    private int currentIndex = 0;
    private float timer = 0f;
    private float lastTickTime;
    /// <summary>
    /// Maps each pooled object to its latest animation. An entry is overwritten when its slot is
    /// reused and is not removed when the animation ends.
    /// </summary>
    private readonly Dictionary<GameObject, Coroutine> activeCoroutines = new Dictionary<GameObject, Coroutine>();

    private void OnEnable()
    {
        lastTickTime = Time.time;
        PoisonTrailManager.Instance?.RegisterSpawner(this);
    }

    private void OnDisable()
    {
        PoisonTrailManager.Instance?.UnregisterSpawner(this);
    }

    void Start()
    {
        // Registered again here: every Awake has run by now, so a manager woken after this
        // spawner's OnEnable is set as the instance.
        PoisonTrailManager.Instance?.RegisterSpawner(this);
        pool = new List<GameObject>(poolSize);

        for (int i = 0; i < poolSize; i++)
        {
            GameObject trail = Instantiate(poisonPrefab);

            if (PoisonTrailManager.Instance != null)
            {
                trail.transform.SetParent(PoisonTrailManager.Instance.transform);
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
        // lastTickTime moves on even when spawning is off, so a pause does not later count as
        // elapsed time.
        if (!spawnTrails || dino == null) return;

        timer += elapsed;
        if (timer >= spawnInterval)
        {
            // Overshoot past spawnInterval is dropped, so each tick spawns at most one object.
            timer = 0f;
            SpawnPoison();
        }
    }

    public void ForceSpawn()
    {
        // Skips the interval and leaves timer untouched, so a timed spawn can follow soon after a
        // forced one.
        if (spawnTrails)
        {
            SpawnPoison();
        }
    }

    void SpawnPoison()
    {
        GameObject trail = pool[currentIndex];
        // Wraps round: with poolSize 10, the eleventh spawn reuses slot 0 even if its animation is
        // still running.
        currentIndex = (currentIndex + 1) % poolSize;

        // Origin
        Vector3 origin = spawnPoint ? spawnPoint.position : dino.position;

        // Dino's forward direction
        Vector3 forwardDirection = dino.forward;
        if (forwardDirection == Vector3.zero)
        {
            forwardDirection = dino.transform.TransformDirection(Vector3.forward);
        }

        // Places the object spawnDistance behind the origin at origin height plus groundOffset.
        // For example, origin (2,0,0) facing (1,0,0) with the defaults gives (0.5,0.05,0).
        Vector3 pos = origin - (forwardDirection.normalized * spawnDistance);
        pos.y = origin.y + groundOffset;

        float randomYaw = UnityEngine.Random.Range(0f, 360f);
        Quaternion randomRot = Quaternion.Euler(0f, randomYaw, 0f);

        trail.transform.SetPositionAndRotation(pos, Quaternion.LookRotation(forwardDirection, Vector3.up)* randomRot);
        // Starts at zero scale so the grow phase begins from nothing, even when a slot is reused
        // mid-animation.
        trail.transform.localScale = Vector3.zero;

        // Stop any previous coroutine if exists
        if (activeCoroutines.ContainsKey(trail) && activeCoroutines[trail] != null)
        {
            StopCoroutine(activeCoroutines[trail]);
        }

        trail.SetActive(true);

        // The coroutine runs on this spawner, not on the trail object. The current field values
        // are passed in as arguments, so each animation keeps the values it had at spawn time.
        Coroutine coroutine = StartCoroutine(GrowAndShrink(trail, maxScale, growDuration, stayDuration, shrinkDuration));
        activeCoroutines[trail] = coroutine;

        _PoisonSound?.PlayRandomSound();
    }

    IEnumerator GrowAndShrink(GameObject obj, float targetScale, float growDuration, float stayDuration, float shrinkDuration)
    {
        float timer = 0f;

        // Grow
        while (timer < growDuration)
        {
            // Mathf.Lerp clamps t. With growDuration 0.5 and 0.2 s frames, t goes 0.4, 0.8, then
            // 1.2, which clamps to the full target.
            timer += TimeScaleController.DeltaTime;
            float t = timer / growDuration;
            float currentScale = Mathf.Lerp(0f, targetScale, t);
            obj.transform.localScale = Vector3.one * currentScale;
            yield return null;
        }
        // Sets the exact target, because the loop's last step may stop short of it or go past it.
        obj.transform.localScale = Vector3.one * targetScale;

        // Stay
        yield return new WaitForSeconds(stayDuration);

        // Shrink
        timer = 0f;
        while (timer < shrinkDuration)
        {
            timer += TimeScaleController.DeltaTime;
            float t = timer / shrinkDuration;
            float currentScale = Mathf.Lerp(targetScale, 0f, t);
            obj.transform.localScale = Vector3.one * currentScale;
            yield return null;
        }

        // The last shrink step clamps to zero scale before the object is hidden until its slot is
        // reused.
        obj.SetActive(false);
    }
}
