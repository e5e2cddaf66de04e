using UnityEngine;

public class CoroutineHandler : MonoBehaviour
{
  public static CoroutineHandler Instance { get; private set; }

  private void Awake()
  {
    if ((Object) CoroutineHandler.Instance != (Object) null)
    {
      Object.Destroy((Object) ((Component) this).gameObject);
    }
    else
    {
      CoroutineHandler.Instance = this;
      Object.DontDestroyOnLoad((Object) ((Component) this).gameObject);
    }
  }
}
