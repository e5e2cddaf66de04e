/*
 * Refreshes the level statistics panel every frame and hands each figure out as a formatted string
 * through UnityEvents, leaving the display to their listeners. In the HUB it shows the
 * not-available placeholder and emits only the timer, secrets and level name. Elsewhere it also
 * counts collected cards from the item collection and the datapads already stored under the HUB's
 * PDA keys. The timer comes from _ExpeditionTimer on expedition levels and from _LevelTimer
 * otherwise, and the level name joins a translated name, a level-type suffix and the difficulty.
 */
using System.Collections.Generic;
using System.Text;
using I2.Loc;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Events;

public class InventoryStatisticPopupSetter : MonoBehaviour
{
    [SerializeField] private IntVariable _SecretCounter;
    [SerializeField] private IntVariable _LevelSecretAmount;
    [SerializeField] private BoolVariable _intruderMode;
    [SerializeField] private IntCollection _ItemCollection;
    [SerializeField] private IntVariable _LevelCardsAmount;
    [SerializeField] private StringCollection _CurrentLevelDatapadIds;
    [SerializeField] private IntVariable _LevelTimer;
    [SerializeField] private IntVariable _ExpeditionTimer;
    [SerializeField] private LevelInfoVariable _LevelInfo;
    [SerializeField] private TierTypeVariable _TierTypeVariable;
    [SerializeField] private DifficultyLevelVariable _difficultyLevelVariable;
    [SerializeField] private GameObject notAvailableGameObject;
    [SerializeField] private GameObject statisticGameObject;
    
    [SerializeField] private StringUnityEvent onSecretsCounterrSet;
    [SerializeField] private StringUnityEvent onCardsCounterrSet;
    [SerializeField] private StringUnityEvent onDatapadsCounterrSet;
    [SerializeField] private StringUnityEvent onLevelTimerSet;
    [SerializeField] private StringUnityEvent onLevelNameSet;
    
    
    /// <summary>
    /// Recomputes every string and raises every event each frame, not on change, so listeners
    /// receive the same values again and again.
    /// </summary>
    public void Update()
    {
        // Through the null-conditional, a missing level falls to the else branch, where the level
        // name is then skipped.
        if (_LevelInfo.Value?.levelType == LevelType.HUB)
        {
            notAvailableGameObject.SetActive(true);
            statisticGameObject.SetActive(false);
            StringBuilder timerString = new StringBuilder();
            Timer.AppendFormattedTimeToStringBuilderMinutes(_LevelTimer.Value, timerString);
            onLevelTimerSet?.Invoke(timerString.ToString());
            onSecretsCounterrSet?.Invoke($"{_SecretCounter.Value}/{_LevelSecretAmount}");
            if (_LevelInfo.Value != null)
            {
                var levelName = LocalizationManager
                    .GetTranslation(_LevelInfo.Value.levelNameKey)
                    ?.ToUpper();

                // The translated EXPEDITION_TIER text serves as a format string whose {0} receives
                // the tier as an int; it is built for every level type but appended only for
                // expeditions.
                var tier =
                    string.Format(
                        LocalizationManager.GetTranslation("EXPEDITION_TIER")?.ToUpper(),
                        (int)_TierTypeVariable.Value);
                levelName += _LevelInfo.Value.levelType switch
                {
                    LevelType.Wave => $" - {LocalizationManager.GetTranslation("ENDLESS_MODE")?.ToUpper()}",
                    LevelType.Expedition => $" - {LocalizationManager.GetTranslation("LEVEL_TYPE_EXPEDITION")?.ToUpper()}" +
                                            $"({tier})",
                    _ => $" - {LocalizationManager.GetTranslation("LEVEL_TYPE_STORY")?.ToUpper()}"
                };
                // The difficulty key is the enum value's name in upper case, so a value named
                // Normal would look up NORMAL; the translation is then upper-cased too.
                levelName +=
                    $" | {LocalizationManager.GetTranslation(_difficultyLevelVariable.Value.ToString().ToUpper())?.ToUpper()}";
                onLevelNameSet?.Invoke(levelName);
            }
        }
        else
        {
            if (_LevelInfo.Value?.levelType == LevelType.Expedition)
            {
                StringBuilder timerString = new StringBuilder();
                Timer.AppendFormattedTimeToStringBuilderMinutes(_ExpeditionTimer.Value, timerString);
                onLevelTimerSet?.Invoke(timerString.ToString());
            }
            else
            {
                StringBuilder timerString = new StringBuilder();
                Timer.AppendFormattedTimeToStringBuilderMinutes(_LevelTimer.Value, timerString);
                onLevelTimerSet?.Invoke(timerString.ToString());
            }
            
            
            onSecretsCounterrSet?.Invoke($"{_SecretCounter.Value}/{_LevelSecretAmount}");
            
            // Only the four card item kinds count, and duplicates in the collection count each
            // time; for example, two YellowCard entries plus one RedCard give 3.
            int countedCards = 0;
            for (int i = 0; i < _ItemCollection.List.Count; i++)
            {
                // The stored ints are cast back to CollectionType so the card kinds can be picked
                // out.
                var tempItem = (TalnoDex.Scripts.Collectable.CollectionType)_ItemCollection.List[i];
                if (tempItem == TalnoDex.Scripts.Collectable.CollectionType.YellowCard ||
                    tempItem == TalnoDex.Scripts.Collectable.CollectionType.BlueCard ||
                    tempItem == TalnoDex.Scripts.Collectable.CollectionType.BlackCard ||
                    tempItem == TalnoDex.Scripts.Collectable.CollectionType.RedCard)
                {
                    countedCards++;
                }
            }

            onCardsCounterrSet?.Invoke($"{countedCards}/{_LevelCardsAmount}");
            // Null ids are skipped but still counted in the total, e.g. three ids with one null
            // and one found under the PDA key give 1/3.
            int countedDatapads = 0;
            if (_CurrentLevelDatapadIds.List != null && _CurrentLevelDatapadIds.List.Count > 0)
            {
                for (int i = 0; i < _CurrentLevelDatapadIds.List.Count; i++)
                {
                    if (_CurrentLevelDatapadIds.List[i] != null &&
                        HUBController.HasKey(_CurrentLevelDatapadIds.List[i].ToString(),
                            HUBController.HUBPrefType.PDA))
                    {
                        countedDatapads++;
                    }
                }

                onDatapadsCounterrSet?.Invoke($"{countedDatapads}/{_CurrentLevelDatapadIds.List.Count}");
            }
            else
            {
                // A null or empty id list reports 0/0 without looking up any key.
                onDatapadsCounterrSet?.Invoke($"0/0");
            }
            
            if (_LevelInfo.Value != null)
            {
                var levelName = LocalizationManager
                    .GetTranslation(_LevelInfo.Value.levelNameKey)
                    ?.ToUpper();
                var tier =
                    string.Format(
                        LocalizationManager.GetTranslation("EXPEDITION_TIER")?.ToUpper(),
                        (int)_TierTypeVariable.Value);
                // Expeditions get the tier in parentheses after the type, Wave levels the endless
                // suffix, and every other type the story suffix.
                levelName += _LevelInfo.Value.levelType switch
                {
                    LevelType.Wave => $" - {LocalizationManager.GetTranslation("ENDLESS_MODE")?.ToUpper()}",
                    LevelType.Expedition => $" - {LocalizationManager.GetTranslation("LEVEL_TYPE_EXPEDITION")?.ToUpper()}" +
                                            $" ({tier})",
                    _ => $" - {LocalizationManager.GetTranslation("LEVEL_TYPE_STORY")?.ToUpper()}"
                };
                levelName +=
                    $" | {LocalizationManager.GetTranslation(_difficultyLevelVariable.Value.ToString().ToUpper())?.ToUpper()}";
                onLevelNameSet?.Invoke(levelName);
            }
            
            
        }
    }
}
