/*
 * Shows an enemy's remaining health as a bar, a coloured fill and a percentage, and clears the
 * texts once health reaches zero.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class EnemyHealthInfoUI : MonoBehaviour
{
    [SerializeField] private Doozy.Engine.Progress.Progressor Progressor;
    [SerializeField] private Text percentageTxt;
    [SerializeField] private Text enemyNameTxt;
    [SerializeField] private Image healthImage;
    [SerializeField] private Color startColor;
    [SerializeField] private Color endColor;

    private float cachedValue = 0f;

    public void Set(float value)
    {
        // SetName checks this stored value, so a name arriving after death stays hidden.
        cachedValue = value;

        Progressor.SetValue(value);

        if (value <= 0)
        {
            healthImage.color = endColor;
            percentageTxt.text = String.Empty;
            enemyNameTxt.text= String.Empty;
            return;
        }

        // value is expected to be a fraction. 1 gives startColor and values near 0 approach
        // endColor.
        healthImage.color = Color.Lerp(endColor, startColor, value);

        // The percentage is floored to at least 1 while the enemy is alive, so 0.004 shows "1%"
        // rather than "0%".
        int percent = Mathf.Clamp((int)(value * 100f), 1, 100);
        percentageTxt.text = string.Format("{0}%", percent);
    }

    public void SetName(string name)
    {
        if(cachedValue > 0)
        {
            enemyNameTxt.text = name;
        }
    }
}
