/*
 * Keeps one instance in the static Instance field; a later duplicate destroys its own GameObject
 * in Awake.
 */
using UnityEngine;


public class VisualEffectsPivot : MonoBehaviour
{
    public static VisualEffectsPivot Instance;

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
        }
    }
}
