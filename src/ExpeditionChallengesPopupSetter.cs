/*
 * Sets up the expedition tier selection popup when it starts. Each tier shows its required crisis
 * level and a localized header, and is either unlocked or dimmed depending on the hub's crisis
 * level. Choosing an unlocked tier stores that tier in the shared TierTypeVariable and then runs
 * ClickPlayButton. ClickPlayButton fills the challenge collection with randomized challenges for
 * that tier before raising onPlayButtonClick. The tier must be written first, because the
 * randomization reads it back from that variable.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.Events;
using ScriptableObjectArchitecture;

public class ExpeditionChallengesPopupSetter : MonoBehaviour
{
    [SerializeField] private LevelInfoVariable selectedLevelInfoVariable;
    [SerializeField] private HUBDataVariable hubDataVariable;
    [SerializeField] private UnityEvent onPlayButtonClick;
    [SerializeField] private ExpeditionChallengeCollection challengeCollections;
    public int tier1crisisLevel;

    [SerializeField] private SelectChallenge tier1Challenges;
    [SerializeField] private SelectChallenge tier2Challenges;
    [SerializeField] private SelectChallenge tier3Challenges;

    [SerializeField] private TextMeshProUGUI requireCrisisTier1_Header;
    [SerializeField] private ModdifierUI requiredCrisis1;
    [SerializeField] private TextMeshProUGUI requireCrisisTier2_Header;
    [SerializeField] private ModdifierUI requiredCrisis2;
    [SerializeField] private TextMeshProUGUI requireCrisisTier3_Header;
    [SerializeField] private ModdifierUI requiredCrisis3;

    [SerializeField] private CanvasGroup tier1Canvas;
    [SerializeField] private CanvasGroup tier2Canvas;
    [SerializeField] private CanvasGroup tier3Canvas;

    [SerializeField] private GameObject tier1Locked;
    [SerializeField] private GameObject tier2Locked;
    [SerializeField] private GameObject tier3Locked;

    [SerializeField] private TierTypeVariable _TierTypeVariable;
    private void Start()
    {
        // The translated EXPEDITION_TIER text is used as a format string, with the tier number as
        // argument {0}. If the key has no translation, the headers keep their existing text.
        var requiredCrisisFormat = I2.Loc.LocalizationManager.GetTranslation("EXPEDITION_TIER")?.ToUpper();

        requiredCrisis1.Set(AlgorithmsHolder.GetRequredCrisisLevelForTier(TierType.Tier1), null);
        requiredCrisis2.Set(AlgorithmsHolder.GetRequredCrisisLevelForTier(TierType.Tier2), null);
        requiredCrisis3.Set(AlgorithmsHolder.GetRequredCrisisLevelForTier(TierType.Tier3), null);

        if (!string.IsNullOrEmpty(requiredCrisisFormat))
        {
            requireCrisisTier1_Header.text = string.Format(requiredCrisisFormat, 1);
            requireCrisisTier2_Header.text = string.Format(requiredCrisisFormat, 2);
            requireCrisisTier3_Header.text = string.Format(requiredCrisisFormat, 3);
        }

        // A tier unlocks when the hub crisis level is at least its requirement. For example, with
        // a requirement of 3, crisis level 3 unlocks the tier, while level 2 leaves it at 0.25
        // alpha with the requirement and lock object shown.
        if (hubDataVariable.Value.crisisLevel >= AlgorithmsHolder.GetRequredCrisisLevelForTier(TierType.Tier1))
        {
            // The tier is stored before ClickPlayButton so that GetRandomizedChallenges receives
            // it.
            tier1Challenges.Set(() =>
            {
                _TierTypeVariable.Value = TierType.Tier1;
                ClickPlayButton();
            });
            tier1Canvas.alpha = 1;
            requiredCrisis1.gameObject.SetActive(false);
        }
        else
        {
            tier1Challenges.OnDeselect();
            tier1Canvas.alpha = 0.25f;
            requiredCrisis1.gameObject.SetActive(true);
            tier1Locked.SetActive(true);
        }

        if (hubDataVariable.Value.crisisLevel >= AlgorithmsHolder.GetRequredCrisisLevelForTier(TierType.Tier2))
        {
            tier2Challenges.Set(() =>
            {
                _TierTypeVariable.Value = TierType.Tier2;
                ClickPlayButton();
            });
            tier2Canvas.alpha = 1;
            requiredCrisis2.gameObject.SetActive(false);
        }
        else
        {
            tier2Challenges.OnDeselect();
            tier2Canvas.alpha = 0.25f;
            requiredCrisis2.gameObject.SetActive(true);
            tier2Locked.SetActive(true);
        }

        // Tier 3 is locked whatever the crisis level. Its requirement is still set above, but its
        // requiredCrisis3 object is not toggled here.
        tier3Challenges.OnDeselect();
        tier3Canvas.alpha = 0.25f;
        tier3Locked.SetActive(true);
    }
    /// <summary>
    /// Does nothing when no level is selected. The collection is cleared and refilled in place
    /// rather than replaced, so readers of this same collection see the new list. onPlayButtonClick
    /// fires only after the list is complete.
    /// </summary>
    public void ClickPlayButton()
    {
        if (selectedLevelInfoVariable.Value != null)
        {
            challengeCollections.List.Clear();
            var challenges = selectedLevelInfoVariable.Value.GetRandomizedChallenges(hubDataVariable, _TierTypeVariable.Value);
            for (int i = 0; i < challenges.Count; i++)
            {
                challengeCollections.List.Add(challenges[i]);
            }
            onPlayButtonClick?.Invoke();
        }
    }
}
