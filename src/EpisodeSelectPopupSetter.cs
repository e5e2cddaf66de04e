/*
 * Builds the episode selection list from the database, with one item for each episode in database
 * order. An episode with no levels appears as a locked "???" item. Its two callbacks raise
 * onLockedSelected with true and with false. Any other episode appears as an unlocked item.
 * Choosing it stores the episode and its first level in the shared variables and then raises
 * onEpisodeSelected.
 */
using I2.Loc;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class EpisodeSelectPopupSetter : MonoBehaviour
{
    [SerializeField] private RectTransform contentRectTransform;

    [SerializeField] private GameObject itemUnlockedPrefab;
    [SerializeField] private GameObject itemLockedPrefab;

    [SerializeField] private EpisodeInfoVariable selectedEpisodeInfoVariable;
    [SerializeField] private LevelInfoVariable selectedLevelInfoVariable;

    [SerializeField] private UnityEvent onEpisodeSelected;
    [SerializeField] private BoolUnityEvent onLockedSelected;

    [SerializeField] private EpisodesDatabase episodesDatabase;

    private void Start()
    {
        if (episodesDatabase.items.Count > 0)
        {
            foreach (var episode in episodesDatabase.items)
            {
                SelectItem selectItem = null;

                // A zero level count is what marks an episode as locked. No other flag is checked.
                if (episode.levels.Count == 0)
                {
                    selectItem = Instantiate(itemLockedPrefab, contentRectTransform.gameObject.transform).GetComponent<SelectItem>();

                    selectItem.Set("???", null, () =>
                    {
                        onLockedSelected?.Invoke(true);
                    }, () =>
                    {
                        onLockedSelected?.Invoke(false);
                    });
                }
                else
                {
                    // These are copied into locals, so each click callback keeps its own episode
                    // and first level.
                    EpisodeInfo cacheEpisode = episode;
                    LevelInfo cachedFirstLevel = episode.levels[0].level;
                    selectItem = Instantiate(itemUnlockedPrefab, contentRectTransform.gameObject.transform).GetComponent<SelectItem>();

                    string episodeName = episode.episodeName;

                    if (!string.IsNullOrEmpty(episode.episodeNameKey))
                    {
                        // Uses the uppercased translation when one exists and falls back to the
                        // raw episode name when the lookup returns null. The raw name is not
                        // uppercased.
                        episodeName = LocalizationManager.GetTranslation(episode.episodeNameKey)?.ToUpper() ?? episodeName;
                    }

                    selectItem.Set(episodeName, () =>
                    {
                        selectedEpisodeInfoVariable.Value = cacheEpisode;
                        selectedLevelInfoVariable.Value = cachedFirstLevel;
                        onEpisodeSelected?.Invoke();
                    });
                }

                // Moves each new item to the end, so the list keeps the database order.
                selectItem.transform.SetAsLastSibling();
            }
        }
    }
}
