/*
 * Keeps a single instance across scene loads: the first one to wake becomes Instance, and any
 * later copy destroys its own GameObject.
 */
using UnityEngine;

public class CoroutineHandler : MonoBehaviour
{
  public static CoroutineHandler Instance { get; private set; }

  private void Awake()
  {
    if (CoroutineHandler.Instance != null)
    {
      Object.Destroy(gameObject);
    }
    else
    {
      CoroutineHandler.Instance = this;
      Object.DontDestroyOnLoad(gameObject);
    }
  }
}
