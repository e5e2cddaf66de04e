/*
 * Stretches a vine toward the player: it aims vineTransform at the player target and eases its
 * local z scale toward a target length. Grow sets that target to maxLength, Retract sets it to
 * minLength, and Stop collapses the vine and halts updates. Once the attached Health reports dead,
 * every frame forces the length to zero before any other check runs.
 */
using UnityEngine;
using ScriptableObjectArchitecture;
using TalnoDex.Scripts;

public class VineGrowTowardsPlayer : MonoBehaviour
{
    [SerializeField] private Transform vineTransform;
    [SerializeField] private float growSpeed = 5f;
    [SerializeField] private GameObjectVariable playerTarget;
    [SerializeField] private float maxLength = 8f;
    [SerializeField] private float minLength = 0.1f;
    [SerializeField] private BoolVariable isSnared;

    private float currentTargetLength;
    private Vector3 originalScale;

    public bool isActive = false;

    private Health currentHealt;

    void Start()
    {
        currentHealt = GetComponent<Health>();
        originalScale = vineTransform.localScale;
        currentTargetLength = minLength;
        SetVineLength(minLength); // Start collapsed
    }

    void Update()
    {
        if (IsDead())
        {
            SetVineLength(0);
            return;
        }

        // A missing player target pauses both aiming and growth, and the vine keeps its current
        // length.
        if (!isActive || playerTarget.Value == null) return;

        Vector3 dirToPlayer = playerTarget.Value.transform.position - vineTransform.position;
        vineTransform.rotation = Quaternion.LookRotation(dirToPlayer);

        // Smoothly adjust length toward target
        float newLength = Mathf.Lerp(vineTransform.localScale.z, currentTargetLength, TimeScaleController.DeltaTime * growSpeed);
        SetVineLength(newLength);
    }

    private void SetVineLength(float length)
    {
        if (vineTransform == null) return;

        Vector3 newScale = vineTransform.localScale;
        // Only z changes, so the vine's thickness on x and y is kept.
        newScale.z = length;
        vineTransform.localScale = newScale;
    }

    public void Grow()
    {
        isActive = true;
        currentTargetLength = maxLength;
    }

    public void Retract()
    {
        isActive = true;
        currentTargetLength = minLength;
    }

    public void Stop()
    {
        isActive = false;
        SetVineLength(minLength);
    }

    public bool IsPlayerSnared()
    {
        return isSnared.Value;
    }

    public bool IsDead()
    {
        return currentHealt.IsDead;
    }
}
