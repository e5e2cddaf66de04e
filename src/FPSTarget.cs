/*
 * A component that exposes an inspector-set integer target, which defaults to 30.
 */
using UnityEngine;

public class FPSTarget : MonoBehaviour
{
  public int target = 30;

  private void Awake()
  {
  }

  public void SetFPS(int fps)
  {
  }
}
