/*
 * Each frame, tells CursorManager this component does not authorise cursor locking.
 */
using TalnoDex.Scripts;
using UnityEngine;

public class MenuSceneCursorUnlocker : MonoBehaviour
{
    private void Update()
    {
        CursorManager.ReportCursorLockingAuthorisation(this, isAuthorised: false);
    }
}
