/*
 * Spawns ripple objects on a water plane under moving sources. A per-source record of the last
 * ripple position throttles spawning. Ripples are parented to this manager, and the most recently
 * awakened manager becomes the static Instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class RippleManager : MonoBehaviour
{
    public static RippleManager Instance;
    public GameObject ripplePrefab;
    public float minDistance = 0.1f;
    public bool enableSpawn = true;

    private readonly Dictionary<Transform, Vector3> lastRipplePos = new Dictionary<Transform, Vector3>();

    private void Awake()
    {
        Instance = this;
    }

    public void AddRipple(Vector3 worldPos, Transform plane, Transform source, float colliderRadius, float forwardOffset = 0.5f)
    {
        float planeY = plane.position.y;
        Vector3 forwardOffsetVec = source.forward * forwardOffset;
        // The ripple sits at the source's horizontal position, at the plane's height, pushed along
        // the source's forward direction by forwardOffset.
        Vector3 ripplePos = new Vector3(source.position.x, planeY, source.position.z) + forwardOffsetVec;

        if (!lastRipplePos.TryGetValue(source, out Vector3 lastPos))
        {
            // A source with no previous ripple gets an infinite distance, so its first call always
            // spawns.
            lastPos = Vector3.positiveInfinity;
        }

        // Проверяем расстояние с учётом маленького радиуса
        if (Vector3.Distance(ripplePos, lastPos) < minDistance + colliderRadius * 0.2f)
        {
            return; // рябь не добавляем, если слишком близко
        }

        // Создаём рябь
        var ripple = Instantiate(ripplePrefab, ripplePos, Quaternion.identity, transform);
        // Radius 0.5 gives a scale of 1.25, and radius 0 keeps the prefab's unit scale.
        ripple.transform.localScale = Vector3.one * (1f + colliderRadius * 0.5f);

        // Запоминаем позицию
        lastRipplePos[source] = ripplePos;
    }
}
