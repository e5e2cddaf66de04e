/*
 * Builds the level-select list once at start. For each episode it creates totalEpisodes entries.
 * Levels with save data get an unlocked item, and so does the first level found without save data.
 * Every other level, and every slot beyond the episode's level list, gets a locked item. Save data
 * is read from the hub data variable when one is assigned, and otherwise from FBPP keys.
 */
using System;
using System.Text;
using I2.Loc;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LevelSelectPopupSetter : MonoBehaviour
{
    [SerializeField]
    private RectTransform contentRectTransform;
    [SerializeField]
    private GameObject itemUnlockedPrefab;
    [SerializeField]
    private GameObject itemLockedPrefab;
    [SerializeField]
    private LevelInfoVariable selectedLevelInfoVariable;
    [SerializeField]
    private UnityEvent onLevelSelected;
    [SerializeField]
    private HUBDataVariable hubDataVariable;
    [SerializeField]
    private EpisodesDatabase episodesDatabase;
    [SerializeField]
    private GameObject bestScores;
    [SerializeField]
    private Text levelTimeInfo;
    [SerializeField]
    private Text monstersInfo;
    [SerializeField]
    private Text secretsInfo;
    [SerializeField]
    private Text pointsInfo;

    private void Start()
    {
        // Becomes true after the first level without save data is unlocked. It is never reset, so
        // across the whole database only one unsaved level opens. For example, with A saved and B
        // and C unsaved, A and B are unlocked and C is locked. With nothing saved, only the very
        // first level is unlocked.
        bool firstItems = false;
        if (episodesDatabase.items.Count > 0)
        {
            SelectItem item;
            foreach (EpisodeInfo episode in episodesDatabase.items)
            {

                for (int i = 0; i < episode.totalEpisodes; i++)
                {
                    // Slots past the end of the level list still produce a locked placeholder, so
                    // each episode always shows totalEpisodes entries.
                    if (i < episode.levels.Count)
                    {
                        // Declared inside the loop body, so each lambda below captures its own
                        // level rather than the last one in the loop. levelKey and secretNumber
                        // are captured the same way.
                        LevelInfo cachedLevel = episode.levels[i].level;

                        int secretNumber = cachedLevel.TotalSecrets;

                        bool hasKey = HasKey(cachedLevel.levelName);

                        if (!hasKey)
                        {
                            if (!firstItems)
                            {
                                hasKey = true;
                                firstItems = true;
                            }
                        }

                        if (hasKey)
                        {
                            item = Instantiate(itemUnlockedPrefab, contentRectTransform.gameObject.transform).GetComponent<SelectItem>();
                            string localizedLevelName = LocalizationManager.GetTranslation(episode.levels[i].level.levelNameKey)?.ToUpper();
                            string levelKey = episode.levels[i].level.levelName;

                            // The second argument selects the level and fires onLevelSelected. The
                            // third fills the best-score panel. The fourth hides that panel.
                            item.Set(localizedLevelName, () =>
                            {
                                selectedLevelInfoVariable.Value = cachedLevel;
                                if (onLevelSelected != null)
                                {
                                    onLevelSelected.Invoke();
                                }
                            }, () =>
                            {
                                if (HasKey(levelKey))
                                {
                                    // int.MaxValue works as a "no recorded time" marker: when the
                                    // stored timer is missing, the panel stays hidden even though
                                    // the level has save data.
                                    var levelTimerCurrent = GetCurrentIntValue(levelKey, "levelTimer", int.MaxValue);
                                    if (levelTimerCurrent != int.MaxValue)
                                    {
                                        if (bestScores != null)
                                        {
                                            bestScores.SetActive(true);
                                        }

                                        if (levelTimeInfo != null)
                                        {
                                            StringBuilder sb = new StringBuilder();
                                            Timer.AppendFormattedTimeToStringBuilderMinutes(levelTimerCurrent, sb);
                                            levelTimeInfo.text = sb.ToString();
                                        }

                                        if (monstersInfo != null)
                                        {
                                            monstersInfo.text = GetCurrentIntValue(levelKey, "killCounter", 0).ToString();
                                        }

                                        if (secretsInfo != null)
                                        {
                                            // Shows found/total, for example "2/5".
                                            secretsInfo.text = GetCurrentIntValue(levelKey, "secretCounter", 0).ToString() + "/" + secretNumber.ToString();
                                        }

                                        if (pointsInfo != null)
                                        {
                                            pointsInfo.text = GetCurrentIntValue(levelKey, "totalPoints", 0).ToString();
                                        }
                                    }
                                    else
                                    {
                                        if (bestScores != null)
                                        {
                                            bestScores.SetActive(false);
                                        }
                                    }
                                }
                                else
                                {
                                    if (secretsInfo != null)
                                    {
                                        // With no save data, the secrets text still shows the
                                        // level's total, for example "0/5".
                                        secretsInfo.text = "0/" + secretNumber.ToString();
                                    }

                                    if (bestScores != null)
                                    {
                                        bestScores.SetActive(false);
                                    }
                                }
                            }, () =>
                            {
                                if (bestScores != null)
                                {
                                    bestScores.SetActive(false);
                                }
                            });
                        }
                        else
                        {
                            // Locked items get only the bracketed, translated LOCKED label and the
                            // callback that hides best scores, so they cannot be selected.
                            item = Instantiate(itemLockedPrefab, contentRectTransform.gameObject.transform).GetComponent<SelectItem>();
                            string lockedString = "[" + LocalizationManager.GetTranslation("LOCKED").ToUpper() + "]";

                            item.Set(lockedString, null, null, () =>
                            {
                                if (bestScores != null)
                                {
                                    bestScores.SetActive(false);
                                }
                            });
                        }
                    }
                    else
                    {
                        item = Instantiate(itemLockedPrefab, contentRectTransform.gameObject.transform).GetComponent<SelectItem>();
                        string lockedString = "[" + LocalizationManager.GetTranslation("LOCKED").ToUpper() + "]";

                        item.Set(lockedString, null, null, () =>
                        {
                            if (bestScores != null)
                            {
                                bestScores.SetActive(false);
                            }
                        });
                    }

                    // Keeps items in creation order under the content transform.
                    item.transform.SetAsLastSibling();
                }
            }
        }
    }

    /// <summary>
    /// Reads one stored statistic for a level. When hubDataVariable is assigned, it looks in that
    /// level's hub record and returns defaultValue if the record, the hub value or the valueName is
    /// missing; it does not fall back to FBPP then. Without hub data, it reads the FBPP key
    /// levelName + "_" + valueName, for example "Level1_killCounter".
    /// </summary>
    private int GetCurrentIntValue(string levelName, string valueName, int defaultValue)
    {
        if (hubDataVariable != null)
        {
            if (hubDataVariable.Value != null)
            {

                GameData.HubSaveData.FinishedLevelInfo data = hubDataVariable.Value.GetLevelInfoSaveData(levelName);
                if (data != null)
                {
                    switch (valueName)
                    {
                        case "levelTimer":
                            return data.levelTimer;
                        case "killCounter":
                            return data.killCounter;
                        case "secretCounter":
                            return data.secretCounter;
                        case "totalPoints":
                            return data.totalPoints;
                    }
                }
            }

            return defaultValue;
        }

        return FBPP.GetInt(levelName + "_" + valueName, defaultValue);
    }

    /// <summary>
    /// Uses the same source rule as GetCurrentIntValue. Note that the FBPP check uses the bare
    /// level name as the key, not one of the suffixed statistic keys.
    /// </summary>
    private bool HasKey(string levelName)
    {
        if (hubDataVariable != null)
        {
            return hubDataVariable.Value != null && hubDataVariable.Value.GetLevelInfoSaveData(levelName) != null;
        }

        return FBPP.HasKey(levelName);
    }
}
