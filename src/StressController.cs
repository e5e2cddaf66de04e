/*
 * Raises a shared player stress value by graded intensities, then holds the allow-inhabit flag
 * false for a random sustain period. Increase adds the scaled intensity, caps the total at 1,
 * clears the flag and restarts a real-time delay that sets the flag back to true. Every new
 * increase restarts that delay.
 */
using ScriptableObjectArchitecture;
using System.Collections;
using UnityEngine;


public class StressController : MonoBehaviour
{
    public enum IntensityType
    {
        MILD = 0,
        MODERATE = 1,
        HIGH = 2,
        EXTREME = 3,
        MAXIMUM = 999
    }

    public FloatVariable _PlayerStressLevelVariable;
    public float _IntensityScale = 0.25f;
    public BoolVariable _AllowPlayerStressInhabitVariable;
    public int _SustainPeakMinTime = 20;
    public int _SustainPeakMaxTime = 40;

    private Coroutine inhabitCoroutine;

    public void Increase(IntensityType intensityType)
	{
        var intensity = GetIntensivityLevel(intensityType);
        // Example: HIGH with the default scale adds 0.25 * 0.5 = 0.125. MAXIMUM's 9999.9 always
        // reaches the cap.
        _PlayerStressLevelVariable.Value += _IntensityScale * intensity;
        if (_PlayerStressLevelVariable.Value > 1f)
            _PlayerStressLevelVariable.Value = 1f;
        _AllowPlayerStressInhabitVariable.Value = false;
        if (inhabitCoroutine != null)
        {
            StopCoroutine(inhabitCoroutine);
            inhabitCoroutine = null;
        }

        inhabitCoroutine = StartCoroutine(Delay(() =>
        {
            _AllowPlayerStressInhabitVariable.Value = true;
        }, Random.Range(_SustainPeakMinTime, _SustainPeakMaxTime)));
    }

    /// <summary>
    /// Static, so other classes can use the same table. A value not listed in the switch returns 0.
    /// </summary>
    public static float GetIntensivityLevel(IntensityType intensityType)
    {
        float val = 0;
        switch (intensityType)
        {
            case IntensityType.MILD:
                val = 0.05f;
                break;

            case IntensityType.MODERATE:
                val = 0.2f;
                break;

            case IntensityType.HIGH:
                val = 0.5f;
                break;

            case IntensityType.EXTREME:
                val = 1f;
                break;

            case IntensityType.MAXIMUM:
                val = 9999.9f;
                break;

        }
        return val;
    }
    
    private void OnDestroy()
    {
        if (inhabitCoroutine != null)
        {
            StopCoroutine(inhabitCoroutine);
            inhabitCoroutine = null;
        }
    }

    private IEnumerator Delay(System.Action onFullfiled, float time)
    {
        // The wait uses real time, so the sustain period still runs out while the game is paused.
        yield return new WaitForSecondsRealtime(time);
        onFullfiled?.Invoke();
    }
}
