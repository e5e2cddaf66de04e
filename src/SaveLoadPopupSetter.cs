/*
 * Builds the save/load slot list. Start clears the content area and creates one SaveItem row per
 * slot, read from FBPP prefs under SaveFileKey plus the slot index. Filled slots are upgraded
 * through VersionManager, labelled with their localized level name and timestamp, and resolved to
 * a LevelInfo through GetLevel. In load mode a click first writes difficulty, level and save
 * string into shared variables, then raises onSaveSelected with the slot index; in save mode only
 * the event fires, for empty slots too.
 */
using DG.Tweening;
using Doozy.Engine.Soundy;
using Doozy.Engine.UI;
using ScriptableObjectArchitecture;
using System;
using System.Text;
using UnityEngine;

public class SaveLoadPopupSetter : BasicPopupSetter
{
    /// <summary>
    /// Slots are numbered 0 to 7, each stored under its own prefs key.
    /// </summary>
    const int MAX_SAVES = 8;

    [SerializeField]
    private RectTransform contentRectTransform;

    [SerializeField]
    private GameObject itemUnlockedPrefab;

    [SerializeField]
    private IntUnityEvent onSaveSelected;

    [SerializeField]
    private StringVariable playerSaveData;

    [SerializeField]
    private EpisodesDatabase episodesDatabase;

    [SerializeField]
    private LevelInfoVariable levelToLoad;

    [SerializeField]
    private DifficultyLevelVariable m_difficultyLevelVariable;

    [SerializeField]
    private FloatVariable difficulityMultiplier;
    [SerializeField]
    private BoolVariable _IsMoveToNextLevel;
    /// <summary>
    /// True for loading, false for saving; decides whether clicks preload data and whether empty
    /// slots react.
    /// </summary>
    public bool isLoad;
    public void Start()
    {
        Clear();

        for (int i = 0; i < MAX_SAVES; i++)
        {
            var save = FBPP.GetString(PlayerPrefsKeys.SaveFileKey + i, string.Empty);
            // Each closure needs its own copy, since the for-loop variable i is shared across
            // iterations.
            int cachedIndex = i;
            SaveItem newSaveBut = null;

            if (string.IsNullOrEmpty(save))
            {
                newSaveBut = GameObject.Instantiate(itemUnlockedPrefab, contentRectTransform.gameObject.transform).GetComponent<SaveItem>();
                newSaveBut.Set("--- " + I2.Loc.LocalizationManager.GetTranslation("EMPTY") + " ---", string.Empty, () => {
                    if (!isLoad)
                    {
                       onSaveSelected?.Invoke(cachedIndex);
                    }                   
                });
                newSaveBut.transform.SetAsLastSibling();
                continue;
            }

            var data = JsonUtility.FromJson<GameData>(save);
            bool isModified = false;
            // UPGRADE TO VERSION
            try
            {
                // If the upgrade throws, only an error is logged and the slot is still listed with
                // the data already parsed.
                save = VersionManager.Instance.UpgradeSave(save, data.saveVersion, out isModified);
                data = JsonUtility.FromJson<GameData>(save);
            }
            catch (Exception)
            {
                Debug.LogError("Can't upgrade save ");
            }

            newSaveBut = GameObject.Instantiate(itemUnlockedPrefab, contentRectTransform.gameObject.transform).GetComponent<SaveItem>();

            // The save time is seconds since the Unix epoch in UTC, so 86400 shows as "70/01/02
            // 00:00:00".
            DateTime d = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            d = d.AddSeconds(data.levelSaveData.time);

            string time = string.Empty;
            time += d.ToString("yy/MM/dd HH:mm:ss") + " ";

            var level = GetLevel(data.levelSaveData.levelName);
            string levelshowned = data.levelSaveData.levelName;

            if (level != null)
            {
                // A save that the upgrade changed gets its app version appended in yellow.
                if (!isModified)
                {
                    levelshowned = I2.Loc.LocalizationManager.GetTranslation(level.levelNameKey)?.ToUpper();
                }
                else
                {
                    levelshowned = I2.Loc.LocalizationManager.GetTranslation(level.levelNameKey)?.ToUpper() + "<color=\"yellow\"> (" + data.appVersion + ")</color>";
                }
            }
            else
            {
                // A save whose level name matches nothing in the database still gets a row, but
                // clicking it does nothing.
                levelshowned = "[NOT SUPPORTED SAVE " + data.appVersion + "]";
            }

            newSaveBut.Set(levelshowned, time, () =>
            {
                // The level is looked up again at click time, and that LevelInfo is what gets
                // preloaded.
                var l = GetLevel(data.levelSaveData.levelName);

                if (l != null)
                {
                    if (isLoad)
                    {
                        _IsMoveToNextLevel.Value= false;
                        // The shared variables are written before onSaveSelected fires, so
                        // listeners see the chosen save.
                        PreLoadData(save, data, l);
                    }
                    onSaveSelected?.Invoke(cachedIndex);
                }
            });

            newSaveBut.transform.SetAsLastSibling();
        }
    }

    private void PreLoadData(string save, GameData data, LevelInfo info)
    {
        // Difficulty values not defined in DifficultyLevel fall back to Standard; the multiplier
        // is then derived from the resolved value.
        if (Enum.IsDefined(typeof(DifficultyLevel), data.levelSaveData.difficultyLevel))
        {
            m_difficultyLevelVariable.Value = (DifficultyLevel)data.levelSaveData.difficultyLevel;
        }
        else
        {
            m_difficultyLevelVariable.Value = DifficultyLevel.Standard;
        }
        difficulityMultiplier.Value = AlgorithmsHolder.GetDifficulityMultiplier(m_difficultyLevelVariable.Value);
        levelToLoad.Value = info;
        playerSaveData.Value = save;
        SoundyController.KillAll();      
    }

    private void Clear()
    {
        if (contentRectTransform.gameObject.transform.childCount > 0)
        {
            // Destroy is deferred to the end of the frame, so iterating the children while
            // destroying them is allowed.
            foreach (Transform child in contentRectTransform.gameObject.transform)
            {
                Destroy(child.gameObject);
            }
        }
    }

    /// <summary>
    /// Scans each episode's first totalEpisodes levels, bounded by its levels list, and returns the
    /// first exact, case-sensitive name match; otherwise tries the hub level, then returns null.
    /// </summary>
    public LevelInfo GetLevel(string levelName)
    {
        if (episodesDatabase.items.Count > 0)
        {
            foreach (var episode in episodesDatabase.items)
            {
                for (int j = 0; j < episode.totalEpisodes; j++)
                {
                    if (j < episode.levels.Count)
                    {
                        var info = episode.levels[j].level;

                        if (string.Equals(info.levelName, levelName))
                        {
                            return info;
                        }
                    }
                }
            }
        }


        // dirty test if it is in hub
        if (string.Equals(episodesDatabase.hubLevel.levelName, levelName))
        {
            return episodesDatabase.hubLevel;
        }

        return null;
    }
}
