/*
 * Each frame it copies Time.deltaTime into a static field, sets the time scale to 0 or 1 from the
 * static pause flag, and reports that cursor locking is allowed only while the game is not paused.
 */
using UnityEngine;
using DG.Tweening;
using I2.Loc;

public class TimeScaleController : MonoBehaviour
{
    public static bool IsGamePaused { get; set; } = false;

    // In sake of optimization
    public static float DeltaTime = 0.001f;

    private void Awake()
    {
        IsGamePaused = false;
    }

    private void Update()
    {
        DeltaTime = Time.deltaTime;
        if (IsGamePaused)
        {
            if (Time.timeScale != 0) Time.timeScale = 0;
        }
        else
        {
            if (Time.timeScale != 1f) Time.timeScale = 1f;
        }

        TalnoDex.Scripts.CursorManager.ReportCursorLockingAuthorisation(this, !IsGamePaused);
    } 
}
