/*
 * Gives a model a short recoil when hit. Flinch turns a world-space hit direction into a tilt and
 * a positional jolt. FlinchRoutine applies both, waits flinchDuration, eases back to the rest pose
 * recorded in Start, and then snaps to it exactly. isFlinching blocks new flinches until the
 * routine finishes or OnDisable restores the pose. The rest pose is captured only once, in Start.
 */
using System.Collections;
using UnityEngine;

public class SkinnedMeshFlinch : MonoBehaviour
{
    [SerializeField] private Transform modelTransform; // Assign the visual mesh here
    [SerializeField] private float flinchAngle = 12f;
    [SerializeField] private float flinchDuration = 0.1f;
    [SerializeField] private float returnSpeed = 8f;
    [SerializeField] private float joltStrength = 0.05f;

    private Quaternion originalRotation;
    private Vector3 originalPosition;
    private bool isFlinching;

    private Coroutine flinchCoroutine;

    private void Start()
    {
        if (modelTransform == null)
            modelTransform = this.transform;

        originalRotation = modelTransform.localRotation;
        originalPosition = modelTransform.localPosition;
    }

    public void Flinch(Vector3 hitDirection)
    {
        // Hits during a flinch are ignored rather than stacked, so offsets cannot build up away
        // from the rest pose.
        if (isFlinching) return;

        isFlinching = true;

        // Convert world direction to local
        Vector3 localHitDir = transform.InverseTransformDirection(hitDirection.normalized);

        // Perpendicular rotation axis
        Vector3 rotationAxis = Vector3.Cross(Vector3.up, localHitDir).normalized;

        // Flinch rotation
        Quaternion flinchRotation = Quaternion.AngleAxis(flinchAngle, rotationAxis);

        // Jolt offset in opposite local direction
        Vector3 joltOffset = -localHitDir * joltStrength;

        if (flinchCoroutine != null)
            StopCoroutine(flinchCoroutine);

        flinchCoroutine = StartCoroutine(FlinchRoutine(flinchRotation, joltOffset));
    }

    private IEnumerator FlinchRoutine(Quaternion offsetRot, Vector3 joltOffset)
    {
        // Apply rotation and jolt
        modelTransform.localRotation *= offsetRot;
        modelTransform.localPosition += joltOffset;

        yield return new WaitForSeconds(flinchDuration);

        // Return to original pose
        while (Quaternion.Angle(modelTransform.localRotation, originalRotation) > 0.1f ||
               Vector3.Distance(modelTransform.localPosition, originalPosition) > 0.001f)
        {
            modelTransform.localRotation = Quaternion.Slerp(modelTransform.localRotation, originalRotation, TimeScaleController.DeltaTime * returnSpeed);
            modelTransform.localPosition = Vector3.Lerp(modelTransform.localPosition, originalPosition, TimeScaleController.DeltaTime * returnSpeed);
            yield return null;
        }

        // Final snap to exact origin
        modelTransform.localRotation = originalRotation;
        modelTransform.localPosition = originalPosition;
        isFlinching = false;
    }

    private void OnDisable()
    {
        // The pose only needs restoring when a flinch was interrupted part way.
        if (!isFlinching) return;

        // Disabling stops the coroutine, so the rest pose is restored here.
        flinchCoroutine = null;
        modelTransform.localRotation = originalRotation;
        modelTransform.localPosition = originalPosition;
        isFlinching = false;
    }

    private void OnDestroy()
    {
        if (flinchCoroutine != null)
            StopCoroutine(flinchCoroutine);
    }
}
