/*
 * Each frame, invokes onTap on the frame Rewired reports that mouse button 0 went down, provided a
 * mouse is present and onTap is set.
 */
using Rewired;
using UnityEngine;
using UnityEngine.Events;

public class InputClickHidePrefabHandler : MonoBehaviour
{
  [SerializeField]
  public UnityEvent onTap;

  private void Update()
  {
    if (ReInput.controllers.Mouse == null || !ReInput.controllers.Mouse.GetButtonDown(0) || this.onTap == null)
      return;
    this.onTap.Invoke();
  }
}
