using System;
using UnityEngine;

/// <summary>
/// A grass tuft that GrassBendManager drives: it is shown only while the player is within
/// visibilityRadius and leans away from the closest target within detectionRadius. The lean is saved.
/// </summary>
public class LevelObjectBendGrass : MonoBehaviour
{
    [Serializable]
    public class BendGrassSaveData : BaseSaveData
    {
        [SerializeField] public float bend;
    }

    public float visibilityRadius = 30f;
    public float detectionRadius = 1.5f;
    [SerializeField] private float maxBendAngle = 60f;
    [SerializeField] private float bendSpeed = 180f;

    [HideInInspector] public Vector3 cachedPosition;

    private Quaternion startRotation;
    private Vector3 bendAxis = Vector3.right;
    private Transform bendingTarget;
    private bool isPlayerInRange = true;
    private float bend;

    private void Awake()
    {
        cachedPosition = transform.position;
        startRotation = transform.rotation;
    }

    private void Start()
    {
        if (GrassBendManager.Instance != null) GrassBendManager.Instance.RegisterGrass(this);
    }

    private void OnDestroy()
    {
        if (GrassBendManager.Instance != null) GrassBendManager.Instance.UnregisterGrass(this);
    }

    public void SetPlayerInRange(bool inRange)
    {
        if (isPlayerInRange == inRange) return;
        isPlayerInRange = inRange;
        foreach (var r in GetComponentsInChildren<Renderer>()) r.enabled = inRange;
    }

    public void SetBendingTarget(Transform target)
    {
        bendingTarget = target;
        if (target == null) return;
        // The tuft tips over the horizontal axis at right angles to the direction to the target.
        Vector3 away = cachedPosition - target.position;
        away.y = 0f;
        if (away.sqrMagnitude > 0f) bendAxis = Vector3.Cross(Vector3.up, away.normalized);
    }

    private void Update()
    {
        if (!isPlayerInRange) return;
        bend = Mathf.MoveTowards(bend, bendingTarget != null ? maxBendAngle : 0f, bendSpeed * Time.deltaTime);
        transform.rotation = Quaternion.AngleAxis(bend, bendAxis) * startRotation;
    }

    public BaseSaveData GetSaveData() => new BendGrassSaveData { bend = bend };

    public void LoadFromString(BendGrassSaveData data)
    {
        bend = data.bend;
        transform.rotation = Quaternion.AngleAxis(bend, bendAxis) * startRotation;
    }
}
