/*
 * A key that tints red and plays its clip when selected, then returns to its assigned material
 * after 0.1 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Dzwiek ktory zostaj znaleziony w automacie
/// </summary>
public class SinglePiankoKey : MonoBehaviour, IArcadeCard
{
    private Material cachedMaterial;
    private AudioSource audioSource;
    private Coroutine deselectCoroutine;

    public bool IsLocked { get; set; } = false;

    public void Init()
    {
    }

    public void Init(Material material, AudioClip clip)
    {
        cachedMaterial = material;
        // The shared material is set here and kept so it can be put back after the tint.
        GetComponent<MeshRenderer>().sharedMaterial = material;

        audioSource = GetComponent<AudioSource>();
        if (audioSource != null)
        {
            audioSource.clip = clip;
        }
    }

    public void ChangeSelection(Vector3 direction)
    {
        // Stopping the pending restore makes a quick repeat press restart the 0.1 second timer
        // instead of restoring early.
        if (deselectCoroutine != null)
        {
            StopCoroutine(deselectCoroutine);
            deselectCoroutine = null;
        }

        // Reading material gives this renderer its own material copy, so the red tint does not
        // change other renderers using the shared one.
        transform.GetComponent<MeshRenderer>().material.color = Color.red;

        audioSource.Play();

        deselectCoroutine = StartCoroutine(DeselectCoroutine(() =>
        {
            transform.GetComponent<MeshRenderer>().material = cachedMaterial;
        }, 0.1f));
    }

    public void Select()
    {
    }

    public IEnumerator DeselectCoroutine(UnityAction onDelay, float delay)
    {
        yield return new WaitForSeconds(delay);
        onDelay?.Invoke();
    }

    private void OnDestroy()
    {
        if (deselectCoroutine != null)
        {
            StopCoroutine(deselectCoroutine);
        }
    }
}
