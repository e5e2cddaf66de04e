/*
 * Shows a camcorder-style timecode in a UI Text. When an IntVariable timer is assigned, its value
 * is shown directly. Otherwise a local count rises, or in rewind mode falls to a floor of zero, at
 * the configured speed. SetUpdatingState stops or resumes the per-frame refresh.
 */
using System.Text;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.UI;

public class VHS_TimerText : MonoBehaviour
{
    [SerializeField]
    private Text vhsTimer;
    [SerializeField]
    private float timeNow = 2880;
    [SerializeField]
    private float speed = 1;
    [SerializeField] 
    private IntVariable timer;
    [SerializeField] 
    private bool isRewind;

    private bool isUpdating = true;

    private void Awake()
    {
        // Awake renders the text once so the label is filled before the first Update.
        isUpdating = true;

        StringBuilder time = new StringBuilder();

        if (timer != null)
        {
            Timer.AppendFormattedTimeToStringBuilder(timer.Value, time);
            vhsTimer.text = $"TCR: {time}\t CAM1";
            return;
        }

        if (isRewind)
        {
            timeNow -= Time.deltaTime * speed;
            if (timeNow < 0)
                timeNow = 0;
        }
        else
            timeNow += Time.deltaTime * speed;

        // The cast truncates, so a count of 2880.9 is shown as 2880.
        Timer.AppendFormattedTimeToStringBuilder((int)timeNow, time);
        vhsTimer.text = $"TCR: {time}\t CAM1";
    }

    private void Update()
    {
        if (isUpdating)
        {
            StringBuilder time = new StringBuilder();

            if (timer != null)
            {
                Timer.AppendFormattedTimeToStringBuilder(timer.Value, time);
                vhsTimer.text = $"TCR: {time}\t CAM1";
            }
            else
            {
                if (isRewind)
                {
                    // TimeScaleController.DeltaTime follows Time.deltaTime, which is 0 while the
                    // time scale is 0, so the count freezes on pause.
                    timeNow -= TimeScaleController.DeltaTime * speed;
                    if (timeNow < 0)
                        timeNow = 0;
                }
                else
                    timeNow += TimeScaleController.DeltaTime * speed;

                Timer.AppendFormattedTimeToStringBuilder((int)timeNow, time);
                vhsTimer.text = $"TCR: {time}\t CAM1";
            }
        }
    }

    private void SetTimer()
    {
        
    }

    public void SetUpdatingState(bool state)
    {
        isUpdating = state;
    }
}
