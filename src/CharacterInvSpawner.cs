/*
 * Replaces the character model under a shared pivot object. SpawnPrefab hides and then destroys
 * every existing child of the pivot, and instantiates the character prefab there at zero local
 * position and unit scale. OnDestroy clears the pivot the same way. The pivot is reached through a
 * GameObjectVariable, so its object is read through Value on each call.
 */
using System.Collections;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Events;

public class CharacterInvSpawner : MonoBehaviour
{
    [SerializeField] private GameObject characterPrefab;
    [SerializeField] private GameObjectVariable pivot;
    private Camera cachedCharacterCamera;
    private float CamerFov;
    private Vector2 LensShift;
    private Coroutine delayCoroutine;

    public void Start()
    {
        if (cachedCharacterCamera == null)
        {
            // The camera is looked up by tag only when none is cached; FindGameObjectWithTag
            // returns null when no object carries the tag, and GetComponent on it would then
            // throw.
            cachedCharacterCamera = GameObject.FindGameObjectWithTag("CharacterCam").GetComponent<Camera>();
        }
    }

    public void SpawnPrefab()
    {
        if (delayCoroutine != null)
        {
            StopCoroutine(delayCoroutine);
            delayCoroutine = null;
        }

        if (pivot.Value.transform.childCount > 0)
        {
            // Children are deactivated first, so none of them stays visible during the removal
            // pass that follows.
            for (int i = 0; i < pivot.Value.transform.childCount; i++)
            {
                pivot.Value.transform.GetChild(i).gameObject.SetActive(false);
            }

            // i is decremented and then incremented, so it stays 0 and child 0 is destroyed until
            // none remain; DestroyImmediate makes childCount drop at once.
            for (int i = 0; i < pivot.Value.transform.childCount; i--, i++)
            {
                DestroyImmediate(pivot.Value.transform.GetChild(i).gameObject);
            }
        }


        GameObject spawned = Instantiate(characterPrefab, pivot.Value.transform);
        spawned.transform.position = Vector3.zero;
        spawned.transform.localPosition = Vector3.zero;
        spawned.transform.localScale = Vector3.one;
    }

    public IEnumerator Delay(UnityAction onDelay)
    {
        // Waits in real time, so a Time.timeScale of 0 does not hold it back; a null callback is
        // skipped.
        yield return new WaitForSecondsRealtime(0.01f);
        onDelay?.Invoke();
    }

    private void OnDestroy()
    {
        if (delayCoroutine != null)
        {
            StopCoroutine(delayCoroutine);
            delayCoroutine = null;
        }

        // Checks the variable, its value and the child count before touching the pivot, since
        // either reference may be missing when this object is torn down.
        if (pivot != null && pivot.Value != null && pivot.Value.transform.childCount > 0)
        {
            for (int i = 0; i < pivot.Value.transform.childCount; i--, i++)
            {
                DestroyImmediate(pivot.Value.transform.GetChild(i).gameObject);
            }
        }
    }
}
