/*
 * Provides a pressable button that stores one callback from Init and runs it on ChangeSelection.
 * Each press then briefly swaps the light for the selected object. ChangeButtonState sets the
 * locked look, showing selected and hiding the light, and cancels any flash in progress.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class GlobusButton : MonoBehaviour, IArcadeCard
{
    private UnityAction cached;

    [SerializeField] private GameObject selected;
    [SerializeField] private GameObject selectedLight;

    public bool IsLocked { get; set; }
    [SerializeField] private bool IsClickAnimEnabled = true;

    private Coroutine clickCoroutine;

    public void Init()
    {
    }

    public void Init(UnityAction act)
    {
        // A later Init call replaces the earlier callback.
        cached = act;
        if (selected != null)
        {
            selected.SetActive(false);
        }
    }

    public void ChangeSelection(Vector3 direction)
    {
        // The callback runs before any animation, even when no selected object is assigned.
        cached?.Invoke();

        if (selected != null)
        {
            // Stopping the previous flash lets rapid presses restart the 0.1 second timer instead
            // of an older flash ending the new one early.
            if (clickCoroutine != null)
            {
                StopCoroutine(clickCoroutine);
                clickCoroutine = null;
            }

            if (IsClickAnimEnabled)
            {
                clickCoroutine = StartCoroutine(ClickButton());
            }
        }
    }

    public void Select()
    {
    }
    
    private IEnumerator ClickButton()
    {
        selected.gameObject.SetActive(true);
        if (selectedLight != null)
        {
            selectedLight.gameObject.SetActive(false);
        }

        // After 0.1 seconds the normal look returns: selected hidden, light shown.
        yield return new WaitForSeconds(0.1f);
        selected.gameObject.SetActive(false);
        if (selectedLight != null)
        {
            selectedLight.gameObject.SetActive(true);
        }
    }

    public void ChangeButtonState(bool isLocked)
    {
        // A running flash is stopped first so it cannot override the lock visuals when it resumes.
        if (clickCoroutine != null)
        {
            StopCoroutine(clickCoroutine);
            clickCoroutine = null;
        }

        IsLocked = isLocked;
        if (selected != null)
        {
            selected.gameObject.SetActive(IsLocked);
        }
        if (selectedLight != null)
        {
            selectedLight.gameObject.SetActive(!IsLocked);
        }
    }

    private void OnDestroy()
    {
        if (clickCoroutine != null)
        {
            StopCoroutine(clickCoroutine);
            clickCoroutine = null;
        }
    }
}
