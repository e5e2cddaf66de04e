/*
 * Adds helpers that run an action after a delay in seconds or on the next frame, through a
 * coroutine on the given component, and return it so callers can stop it.
 */
using System.Collections;
using UnityEngine;

public static class MonoBehaviourExtensions
{
    public static Coroutine InvokeDelayed(this MonoBehaviour mono, System.Action method, float delay)
    {
        // A delay of exactly 0 runs the action at once, even with a null component, and returns
        // null. Negative delays still go through a coroutine.
        if (delay == 0f)
        {
            method();
            return null;
        }

        // Without a component there is nothing to run the coroutine on, so the action is skipped.
        if (mono == null)
            return null;

        return mono.StartCoroutine(HelperRoutine(method, delay));
    }

    private static IEnumerator HelperRoutine(System.Action method, float delay)
    {
        yield return new WaitForSeconds(delay);
        method();
    }

    public static Coroutine InvokeOnTheNextFrame(this MonoBehaviour mono, System.Action method)
    {
        if (mono == null)
            return null;

        return mono.StartCoroutine(HelperRoutineNextFrame(method));
    }

    private static IEnumerator HelperRoutineNextFrame(System.Action method)
    {
        // Yielding null resumes the routine on the next frame.
        yield return null;
        method();
    }
}
