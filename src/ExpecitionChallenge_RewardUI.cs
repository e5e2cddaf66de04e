/*
 * A reward row that shows exactly one of three panels: an item reward with its localized name and
 * amount, a points total, or a failed state. Each setter switches the panels itself, while showing
 * and hiding are left to events assigned in the inspector.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Events;
using UnityEngine.UI;

public class ExpecitionChallenge_RewardUI : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _RewardName;
    [SerializeField] private Text _PointsText;

    [SerializeField] private GameObject _PointsPivot;
    [SerializeField] private GameObject _ItemPivot;
    [SerializeField] private GameObject _FailedPivot;
    [SerializeField] private UnityEvent onShow;
    [SerializeField] private UnityEvent onHide;
    [SerializeField] private UnityEvent onFailed;
    public void SetItemInfoReward(ChallengeLevelInfo.ChallengeRewardInfo challengeRewardInfo)
    {
        // Builds text such as "SWORD x3" from the translated, upper-cased name. If the translation
        // is null, the name part is empty and only " x3" remains.
        _RewardName.text = $"{I2.Loc.LocalizationManager.GetTranslation(challengeRewardInfo.item.ItemNameKey)?.ToUpper()} x{challengeRewardInfo.amount}";
        _ItemPivot.SetActive(true);
        _PointsPivot.SetActive(false);
        _FailedPivot.SetActive(false);
    }
    public void SetPointsReward(int points)
    {
        _PointsText.text = points.ToString();
        _ItemPivot.SetActive(false);
        _PointsPivot.SetActive(true);
        _FailedPivot.SetActive(false);
    }

    /// <summary>
    /// Failure overrides any reward set before it: both reward panels are hidden and onFailed
    /// fires.
    /// </summary>
    public void SetRewardFailed()
    {
        _ItemPivot.SetActive(false);
        _PointsPivot.SetActive(false);
        _FailedPivot.SetActive(true);
        onFailed?.Invoke();
    }
    public void Show()
    {
        onShow?.Invoke();
    }
    public void Hide()
    {
        onHide?.Invoke();
    }
}
