/*
 * Shows a combo counter and a points readout, and swaps between them with a scale animation.
 * ShowCombo and ShowPoints only store values in the cached fields, and Update applies those values
 * on the next frame. Both cached fields use -1 to mean nothing is pending. When a combo is shown,
 * the combo part appears at once. After a three-second coroutine, comboAnim makes Update shrink
 * the combo rect vertically while the points rect grows. ForceResetCombo cancels the delay and
 * hides everything, and ResetComboDinosaur does so unless a particular boost is selected.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using ScriptableObjectArchitecture;
using I2.Loc;
using UnityEngine.Events;

public class ComboUISetter : MonoBehaviour
{
    [SerializeField] private GameObject main;
    [SerializeField] private Text numberText;
    [SerializeField] private Text pointsText;
    [SerializeField] private Text ptsText;
    [SerializeField] private Text comboPointsText;
    [SerializeField] private Text comboPtsText;
    [SerializeField] private RectTransform comboRect;
    [SerializeField] private RectTransform pointsRect;
    [SerializeField] private DotweenAnimationManager comboPointsAnim;
    [SerializeField] private HUBDataVariable hubDataVariable;

    [SerializeField] private GameObject comboPart;
    [SerializeField] private GameObject pointsPart;

    [SerializeField] private UnityEvent OnComboDelay;

    /// <summary>
    /// Holds the pending three-second delay so that ShowCombo and ForceResetCombo can cancel it
    /// before a new one starts.
    /// </summary>
    private Coroutine delayCoroutine;
    /// <summary>
    /// While true, Update runs the per-frame scale lerp that swaps the combo rect for the points
    /// rect.
    /// </summary>
    private bool comboAnim = false;

    /// <summary>
    /// The -1 sentinel means nothing is pending, so passing -1 to ShowPoints shows nothing.
    /// </summary>
    private int cachedPoints = -1;
    private int cachedNumber = -1;

    public void ShowCombo(int number)
    {
        comboAnim = false;

        // Restores the starting layout, with the combo rect at full height and the points rect
        // collapsed, so that a new combo never starts halfway through a swap.
        comboRect.localScale = new Vector3(comboRect.localScale.x, 1f, comboRect.localScale.z);
        pointsRect.localScale = new Vector3(pointsRect.localScale.x, 0f, pointsRect.localScale.z);

        if (delayCoroutine != null)
        {
            StopCoroutine(delayCoroutine);
            delayCoroutine = null;
        }

        cachedNumber = -1;

        // Combos of 0 or 1 leave cachedNumber at -1, so Update shows nothing for them.
        if (number < 2)
        {
            return;
        }

        cachedNumber = number;
    }

    public void SetComboPoints(int comboPoints)
    {
        comboPointsText.text = comboPoints.ToString();
    }

    public void ShowPoints(int points)
    {
        cachedPoints = points;
    }

    private void Update()
    {
        // The points block runs before the combo block. If both values arrive in the same frame,
        // the combo block then switches pointsPart off again.
        if (cachedPoints != -1)
        {

            main.SetActive(true);

            pointsText.text = cachedPoints.ToString();
            pointsText.color = new Color(pointsText.color.r, pointsText.color.g, pointsText.color.b, 1f);
            ptsText.color = new Color(ptsText.color.r, ptsText.color.g, ptsText.color.b, 1f);
            comboPointsText.color = new Color(comboPointsText.color.r, comboPointsText.color.g, comboPointsText.color.b, 1f);
            comboPtsText.color = new Color(comboPtsText.color.r, comboPtsText.color.g, comboPtsText.color.b, 1f);

            pointsPart.SetActive(true);
            cachedPoints = -1;
        }

        if(cachedNumber != -1)
        {
            comboAnim = false;
            main.SetActive(true);
            pointsPart.SetActive(false);
            comboPart.SetActive(true);
            comboPointsText.color = new Color(comboPointsText.color.r, comboPointsText.color.g, comboPointsText.color.b, 1f);
            comboPtsText.color = new Color(comboPtsText.color.r, comboPtsText.color.g, comboPtsText.color.b, 1f);

            // Pads to two digits, so a combo of 7 shows as "07" and a combo of 12 shows as "12".
            if (cachedNumber < 10)
            {
                numberText.text = "0" + cachedNumber.ToString();
            }
            else
            {
                numberText.text = cachedNumber.ToString();
            }

            // WaitForSeconds uses scaled time, so a paused time scale also holds back the swap.
            delayCoroutine = StartCoroutine(Delay(() =>
            {
                comboAnim = true;
                comboPointsAnim?.PlayAnimation();
            }));

            cachedNumber = -1;
        }

        if (comboAnim)
        {
            // Each frame moves a tenth of the remaining gap per 0.1 time units, which eases toward
            // the target without ever quite reaching it. At DeltaTime 0.016 the factor is 0.16.
            comboRect.localScale = Vector3.Lerp(comboRect.localScale, new Vector3(comboRect.localScale.x, 0f, comboRect.localScale.z), TimeScaleController.DeltaTime * 10f);
            pointsRect.localScale = Vector3.Lerp(pointsRect.localScale, new Vector3(pointsRect.localScale.x, 1f, pointsRect.localScale.z), TimeScaleController.DeltaTime * 10f);
        }
    }

    public IEnumerator Delay(UnityAction onDelay)
    {
        yield return new WaitForSeconds(3f);
     
        onDelay?.Invoke();
    }

    public void ForceResetCombo()
    {
        if (delayCoroutine != null)
        {
            StopCoroutine(delayCoroutine);
            delayCoroutine = null;
        }

        comboPart.SetActive(false);
        pointsPart.SetActive(false);

        pointsText.color = new Color(pointsText.color.r, pointsText.color.g, pointsText.color.b, 1f);
        ptsText.color = new Color(ptsText.color.r, ptsText.color.g, ptsText.color.b, 1f);
        comboPointsText.color = new Color(comboPointsText.color.r, comboPointsText.color.g, comboPointsText.color.b, 1f);
        comboPtsText.color = new Color(comboPtsText.color.r, comboPtsText.color.g, comboPtsText.color.b, 1f);

        main.SetActive(false);
    }

    /// <summary>
    /// Skips the reset while ComboGodMode is the selected boost, so the combo display stays up.
    /// </summary>
    public void ResetComboDinosaur()
    {
        if (hubDataVariable.Value.selectedBoostID != ItemID.ComboGodMode)
        {
            ForceResetCombo();
        }
    }
}
