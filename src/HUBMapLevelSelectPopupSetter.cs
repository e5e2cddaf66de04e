/*
 * Builds the hub's level-select map for the chosen episode and drives the detail panel beside it.
 * Start restores the saved episode tab and calls InitEpisodeUI, which clears the map, lays out
 * story levels and then side levels as SelectItem nodes joined by line objects, and refreshes the
 * icon row and modifier strip. Clicking an unlocked node writes its level into
 * selectedLevelInfoVariable. The detail methods DefaultBestScoreInfo, SetSaveAndMapIcon and
 * SetModdifiers all read that shared variable, so it must be set before they run. allItems and
 * cachedLevels are rebuilt on every episode switch, and ClickPlayButton turns the current
 * selection into a challenge list and raises one of two play events.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using I2.Loc;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// MonoBehaviour whose serialized references are wired in the scene. Most state lives in shared
/// variable assets; the only non-serialized state is the two collections at the end of the field
/// list.
/// </summary>
public class HUBMapLevelSelectPopupSetter : MonoBehaviour
{
    /// <summary>
    /// Shared flag that Start resets to false whenever the map opens. The null check lets the field
    /// be left empty.
    /// </summary>
    [SerializeField] private BoolVariable intruderModeEnabled;

    /// <summary>
    /// Challenge list handed to the next run. ClickPlayButton clears it and, for non-expedition
    /// levels, refills it.
    /// </summary>
    [SerializeField] private ExpeditionChallengeCollection challengeCollections;
    /// <summary>
    /// Parent of every map node and connecting line. Its rect size is the target area that the 1652
    /// by 918 reference coordinates are scaled into.
    /// </summary>
    [SerializeField] public RectTransform contentRectTransform;

    /// <summary>
    /// Unlocked story nodes use this prefab, or the boss prefab for Boss levels. The wave and
    /// expedition prefabs are used for side levels.
    /// </summary>
    [SerializeField] public GameObject itemNormalUnlockedPrefab;
    [SerializeField] public GameObject itemBossUnlockedPrefab;
    [SerializeField] public GameObject itemWaveUnlockedPrefab;
    [SerializeField] public GameObject itemExpeditionUnlockedPrefab;

    /// <summary>
    /// Set to true by ClickPlayButton before either play event is raised.
    /// </summary>
    [SerializeField] private BoolVariable _IsMoveToNextLevel;

    [SerializeField] public Image mapImage;
    [SerializeField] private DifficultyLevelVariable difficultyLevelVariable;
    /// <summary>
    /// Current run timer, read every frame by Update.
    /// </summary>
    [SerializeField] private IntVariable _LevelTimer;
    /// <summary>
    /// Read only in Start to build the "name  |  difficulty" header. When its value is null, no
    /// header event is raised.
    /// </summary>
    [SerializeField] private LevelInfoVariable _LevelInfo;
    [SerializeField] private TierTypeVariable _TierTypeVariable;

    /// <summary>
    /// Shared by locked story slots, placeholder slots beyond the level list, and locked side
    /// levels.
    /// </summary>
    [SerializeField] private GameObject itemLockedPrefab;
    [SerializeField] private GameObject itemWorkInProgressPrefab;

    /// <summary>
    /// Each instance is given two nodes through SetObjects.
    /// </summary>
    [SerializeField] private GameObject mapLinePrefab;

    [SerializeField] private GameObject playButton;
    [SerializeField] private GameObject chooseButton;
    /// <summary>
    /// Widget showing the crisis level needed for Tier1. Start fills it once, and the click
    /// handlers show or hide it by comparing against the hub's crisis level.
    /// </summary>
    [SerializeField] private ModdifierUI requiredCrisis;

    [SerializeField] private GameObject levelWorkInProgressInfo;
    
    [SerializeField] private GameObject saveIcon;
    [SerializeField] private GameObject mapIcon;
    [SerializeField] private GameObject randomIcon;
    [SerializeField] private GameObject weaponIcon;
    [SerializeField] private GameObject timeIcon;
    
    
    /// <summary>
    /// Level currently picked on the map. The node click handlers write it, and ClickPlayButton and
    /// all the detail refresh methods read it.
    /// </summary>
    [SerializeField] private LevelInfoVariable selectedLevelInfoVariable;
    /// <summary>
    /// Episode whose map is shown. Start and the episode tab handlers set it before calling
    /// InitEpisodeUI.
    /// </summary>
    [SerializeField] private EpisodeInfoVariable selectedEpisodeInfo;
    
    /// <summary>
    /// Save data holder. Its per-level records decide which levels count as finished, and
    /// selectedEpisodeUI stores the last chosen tab.
    /// </summary>
    [SerializeField] private HUBDataVariable hubDataVariable;

    [SerializeField] public EpisodesDatabase episodesDatabase;
    
    [SerializeField] private Image levelMiniature;

    [SerializeField] private VerticalLayoutGroup bestScoressLayoutGroup;
    [SerializeField] private Text levelNameInfo;
    [SerializeField] private Text levelTimeInfo;
    [SerializeField] private Text monstersInfo;
    [SerializeField] private Text secretsInfo;
    [SerializeField] private Text pointsInfo;
    
    [SerializeField] private Text episode1Text;
    [SerializeField] private Text episode2Text;
    [SerializeField] private Text episode3Text;
    
    [SerializeField] private SelectItem episode1Button;
    [SerializeField] private SelectItem episode2Button;
    [SerializeField] private SelectItem episode3Button;

    /// <summary>
    /// For player-level modifiers, the prefab is chosen by icon count: single for 1 icon up to
    /// fourth for 4. Every other modifier type uses the crisis prefab.
    /// </summary>
    [SerializeField] private GameObject moddifierUI_single_prefab;
    [SerializeField] private GameObject moddifierUI_double_prefab;
    [SerializeField] private GameObject moddifierUI_triple_prefab;
    [SerializeField] private GameObject moddifierUI_fourth_prefab;
    [SerializeField] private GameObject moddifierUI_crisis_prefab;

    /// <summary>
    /// Spacer placed between visible modifiers, never after the last one.
    /// </summary>
    [SerializeField] private GameObject moddifierSpacing;

    [SerializeField] private RectTransform moddifierContentRectTransform;


    /// <summary>
    /// Raised by every unlocked node's click handler, right after the selected level is written.
    /// </summary>
    [SerializeField] private UnityEvent onLevelSelected; 
    /// <summary>
    /// ClickPlayButton raises this one or the expedition one below once the challenge list is
    /// ready.
    /// </summary>
    [SerializeField] private UnityEvent onPlayButtonClick;
    [SerializeField] private UnityEvent onExpeditionPlayButtonClick;

    /// <summary>
    /// Receives the formatted run timer text every frame from Update.
    /// </summary>
    [SerializeField] private StringUnityEvent onLevelTimerSet;
    [SerializeField] private StringUnityEvent onLevelNameSet;
    
    /// <summary>
    /// Unlocked, clickable nodes of the current episode, story nodes first and then side nodes.
    /// Click handlers deselect all of them before selecting their own node.
    /// </summary>
    private List<SelectItem> allItems = new List<SelectItem>();
    /// <summary>
    /// Maps each story level name to its map node, including locked and work-in-progress nodes.
    /// SetOtherLevels looks up required levels here to draw lines. Dictionary.Add throws if two
    /// story levels share a name.
    /// </summary>
    private Dictionary<string, SelectItem> cachedLevels = new Dictionary<string, SelectItem>();

    /// <summary>
    /// Resets the panel to an empty state, then picks the episode. The saved tab index is used only
    /// when hub data exists and the index lies within 0 to items.Count - 1; otherwise episode 0 is
    /// shown. For example, a saved 1 with two episodes selects the second tab, while a saved 5
    /// falls back to 0.
    /// </summary>
    private void Start()
    {
        // Play, choose and crisis widgets stay hidden until a level is clicked, because the click
        // handlers decide which of them applies.
        levelWorkInProgressInfo.SetActive(false);
        
        cachedLevels.Clear();
        
        if (intruderModeEnabled != null) intruderModeEnabled.Value = false;

        playButton.SetActive(false);
        chooseButton.SetActive(false);

        requiredCrisis.gameObject.SetActive(false);
        
        allItems.Clear();

        // The translated label is used as a format string, with the episode number as argument
        // {0}, and the result is upper-cased.
        episode1Text.text = string.Format(LocalizationManager.GetTranslation("EPISODE_LABEL"), 1).ToUpper();
        episode2Text.text = string.Format(LocalizationManager.GetTranslation("EPISODE_LABEL"), 2).ToUpper();
        episode3Text.text = string.Format(LocalizationManager.GetTranslation("EPISODE_LABEL"), 3).ToUpper();

        // Filled once here; the click handlers only show or hide it afterwards.
        requiredCrisis.Set(AlgorithmsHolder.GetRequredCrisisLevelForTier(TierType.Tier1), null);
        
        // Default tab look, overwritten below when the saved index is 0 or 1.
        episode1Button.OnSelect();
        episode2Button.OnDeselect();
        episode3Button.OnDeselect();
        
        
        var savedEpisodeUIndex = 0;
        if (hubDataVariable.Value != null && hubDataVariable.Value.selectedEpisodeUI >= 0 &&
            hubDataVariable.Value.selectedEpisodeUI < episodesDatabase.items.Count)
        {
            savedEpisodeUIndex = hubDataVariable.Value.selectedEpisodeUI;
        }
        
        // ElementAt throws when the database has no episodes, since index 0 is then out of range.
        selectedEpisodeInfo.Value = episodesDatabase.items.ElementAt(savedEpisodeUIndex);

        switch (savedEpisodeUIndex)
        {
            case 0:
            {
                episode1Button.OnSelect();
                episode2Button.OnDeselect();
                episode3Button.OnDeselect();
                break;
            }
            case 1:
            {
                episode1Button.OnDeselect();
                episode2Button.OnSelect();
                episode3Button.OnDeselect();
                break;
            }
        }
        
        // Builds the map for the restored episode before the tab handlers are attached, so the
        // first build does not go through a tab click.
        InitEpisodeUI();
        
        // Tab handler: updates the tab visuals, switches the episode, stores index 0 in the save
        // data when it exists, and rebuilds the whole map.
        episode1Button.Set(() =>
        {
            episode1Button.OnSelect();
            episode2Button.OnDeselect();
            episode3Button.OnDeselect();
            
            selectedEpisodeInfo.Value = episodesDatabase.items.ElementAt(0);

            if (hubDataVariable.Value != null)
            {
                hubDataVariable.Value.selectedEpisodeUI = 0;
            }
            
            InitEpisodeUI();
        }, null);
        
        // Same as the first tab handler, with index 1.
        episode2Button.Set(() =>
        {
            episode1Button.OnDeselect();
            episode2Button.OnSelect();
            episode3Button.OnDeselect();
            
            selectedEpisodeInfo.Value = episodesDatabase.items.ElementAt(1);

            if (hubDataVariable.Value != null)
            {
                hubDataVariable.Value.selectedEpisodeUI = 1;
            }
            
            InitEpisodeUI();
        }, null);

        if (_LevelInfo.Value != null)
        {
            // The difficulty enum name is upper-cased and used as a translation key. Both parts go
            // through ?., so a null translation stays null and concatenation adds nothing for it.
            string levelNameWithDifficulty = LocalizationManager.GetTranslation(_LevelInfo.Value.levelNameKey)?.ToUpper()
                                             + "  |  "
                                             + LocalizationManager.GetTranslation(difficultyLevelVariable.Value.ToString().ToUpper())?.ToUpper();
                
            onLevelNameSet?.Invoke(levelNameWithDifficulty);
        }
        

    }

    /// <summary>
    /// Rebuilds the map from scratch for selectedEpisodeInfo. Both collections are cleared first;
    /// otherwise handlers and line lookups would reach nodes of the previous episode. Story levels
    /// must be laid out before side levels, so that cachedLevels is filled when SetOtherLevels
    /// draws its lines.
    /// </summary>
    private void InitEpisodeUI()
    {
        cachedLevels.Clear();
        allItems.Clear();
        
        // Unity defers Destroy to the end of the frame, so the old nodes stay in the hierarchy
        // while the new ones are created. New nodes are moved to the end with SetAsLastSibling.
        foreach (Transform child in contentRectTransform.transform)
        {
            Destroy(child.gameObject);
        }

        if (selectedEpisodeInfo.Value != null)
        {
            mapImage.sprite = selectedEpisodeInfo.Value.mapImage;
            SetStoryLevels(selectedEpisodeInfo.Value);
            SetOtherLevels(selectedEpisodeInfo.Value);

            // Refreshes the icons and modifiers for whatever level is selected now. That may be
            // the node auto-clicked in SetStoryLevels, or a level left over from the previous
            // episode if nothing was clicked.
            SetSaveAndMapIcon();

            SetModdifiers();
        }
    }

    private void OnDestroy()
    {
        cachedLevels.Clear();
    }

    /// <summary>
    /// Creates one node per slot (totalEpisodes of them) and chains them with lines in slot order.
    /// A level counts as finished when save data exists for its name. The first unfinished level
    /// unlocks only if the episode has no requiredToUnlock level or that level is finished. Example
    /// with the requirement met: A finished, B and C unfinished gives A unlocked and marked, B
    /// unlocked, C locked. With the requirement unmet, B and C are both locked.
    /// </summary>
    private void SetStoryLevels(EpisodeInfo episodeInfo)
    {
        // Becomes true once one unfinished level has been unlocked. It stays false for the whole
        // loop when the requirement is unmet, so every unfinished level then stays locked.
        var lastUnlockedLevel = false;

        var levelsGameObjects = new List<SelectItem>();
        
        if (episodeInfo != null)
        {
            // Counts unlocked story nodes minus one, so it ends as the index of the last one in
            // allItems. At this point allItems holds only story nodes.
            var indexOfLastUnlockedItem = -1;
            
            // Slots at or beyond levels.Count get a plain locked placeholder.
            for (var i = 0; i < episodeInfo.totalEpisodes; i++)
            {
                SelectItem selectItem;

                if (i < episodeInfo.levels.Count)
                {                    
                    // Declared inside the loop, so each click handler captures its own level
                    // rather than the last one.
                    var cachedLevel = episodeInfo.levels[i].level;

                    // Only the existence of a save record matters here; the recorded stats are not
                    // checked.
                    var isFinished = HasKey(cachedLevel.levelName);
                    var hasKey = isFinished;
                    
                    // The unlock check runs before the work-in-progress test. A work-in-progress
                    // level can therefore use up the single unlock and leave the next level
                    // locked.
                    if (!hasKey && !lastUnlockedLevel)
                    {
                        if (episodeInfo.requiredToUnlock != null)
                        {
                            if (HasKey(episodeInfo.requiredToUnlock.levelName))
                            {
                                hasKey = true;
                                lastUnlockedLevel = true;
                            }
                        }
                        else
                        {
                            hasKey = true;
                            lastUnlockedLevel = true;
                        }
                    }
                    
                    var isWorkInProgress = cachedLevel.isWorkInProgress;
                    
                    // Work-in-progress takes priority over both unlocked and locked. Such a node
                    // gets no click handler and is not added to allItems.
                    if (isWorkInProgress)
                    {
                        selectItem = Instantiate(itemWorkInProgressPrefab, contentRectTransform.gameObject.transform)
                            .GetComponent<SelectItem>();
                        
                        Vector2 sourceResolution = new Vector2(1652, 918); // uvek velicina 1652x918
                        Vector2 sourcePositionRatios = new Vector2(episodeInfo.levels[i].uiPosition.x / sourceResolution.x, episodeInfo.levels[i].uiPosition.y / sourceResolution.y); // procenat koliko je x i y odstoji od 1652 i 918
                        Vector2 scaledPositionInContentArea = new Vector2(sourcePositionRatios.x * contentRectTransform.rect.size.x, sourcePositionRatios.y * contentRectTransform.rect.size.y); // procenat koji predstavlja x i y pozicije u kontent oblasti 

                        // uiPosition is scaled from the reference size to the content size, then
                        // offset by half the content size. For example, uiPosition (413, 229.5)
                        // gives ratios (0.25, 0.25); in an 800 by 400 content area that is (200,
                        // 100), and adding (400, 200) gives anchoredPosition (600, 300).
                        selectItem.GetComponent<RectTransform>().anchoredPosition = scaledPositionInContentArea + contentRectTransform.rect.size / 2;
                        
                        // Shows the translated badge in brackets and passes null where unlocked
                        // nodes pass their click handler.
                        var levelName = "[" + LocalizationManager.GetTranslation("WORK_IN_PROGRESS_BADGE").ToUpper() + "]";
                        
                        selectItem.Set(levelName, null, null, null, null);
                    }
                    else if (hasKey)
                    {
                        string levelUINumber;
                        // Boss levels use their own prefab. Every other story level type,
                        // including Expedition, uses the normal prefab.
                        if (episodeInfo.levels[i].level.levelType == LevelType.Boss)
                        {
                            selectItem = Instantiate(itemBossUnlockedPrefab, contentRectTransform.gameObject.transform)
                                .GetComponent<SelectItem>();
                        }
                        else
                        {
                            selectItem = Instantiate(itemNormalUnlockedPrefab, contentRectTransform.gameObject.transform)
                                .GetComponent<SelectItem>();
                        }
                        
                        var localizedLevelName = LocalizationManager.GetTranslation(episodeInfo.levels[i].level.levelNameKey)?.ToUpper();
                        var levelName = episodeInfo.levels[i].level.levelName;
                        // Nodes without a levelUINumber get an empty label string.
                        if (episodeInfo.levels[i].levelUINumber.HasValue)
                        {
                            levelUINumber = episodeInfo.levels[i].levelUINumber.Value.ToString();
                        }
                        else
                        {
                            levelUINumber = string.Empty;
                        }

                        Vector2 sourceResolution = new Vector2(1652, 918); // uvek velicina 1652x918
                        Vector2 sourcePositionRatios = new Vector2(episodeInfo.levels[i].uiPosition.x / sourceResolution.x, episodeInfo.levels[i].uiPosition.y / sourceResolution.y); // procenat koliko je x i y odstoji od 1652 i 918
                        Vector2 scaledPositionInContentArea = new Vector2(sourcePositionRatios.x * contentRectTransform.rect.size.x, sourcePositionRatios.y * contentRectTransform.rect.size.y); // procenat koji predstavlja x i y pozicije u kontent oblasti 

                        selectItem.GetComponent<RectTransform>().anchoredPosition = scaledPositionInContentArea + contentRectTransform.rect.size / 2;
                        
                        // Click handler, run when this node is clicked or by the auto-click below.
                        // It publishes the level, fires onLevelSelected, then chooses which action
                        // button to show.
                        selectItem.Set(
                            localizedLevelName,
                            () =>
                            {
                                selectedLevelInfoVariable.Value = cachedLevel;
                                
                                onLevelSelected?.Invoke();
                                
                                levelWorkInProgressInfo.SetActive(false);
                                
                                // Expeditions need the choose button, which appears only when the
                                // hub crisis level reaches the Tier1 requirement; otherwise the
                                // requirement widget is shown in its place. All other types get
                                // the play button.
                                if (selectedLevelInfoVariable.Value.levelType == LevelType.Expedition)
                                {
                                    playButton.SetActive(false);

                                    if (hubDataVariable.Value.crisisLevel >= AlgorithmsHolder.GetRequredCrisisLevelForTier(TierType.Tier1))
                                    {
                                        requiredCrisis.gameObject.SetActive(false);
                                        chooseButton.SetActive(true);
                                    }
                                    else
                                    {
                                        requiredCrisis.gameObject.SetActive(true);
                                        chooseButton.SetActive(false);
                                    }
                                }
                                else
                                {
                                    playButton.SetActive(true);
                                    chooseButton.SetActive(false);
                                    
                                    requiredCrisis.gameObject.SetActive(false);
                                }

                                // Must run after selectedLevelInfoVariable is set, because it
                                // reads that variable.
                                DefaultBestScoreInfo();

                                // Deselects every node and then selects this one, so only this
                                // node shows as selected.
                                for (var i = 0; i < allItems.Count; i++)
                                {
                                    allItems[i].OnDeselect();
                                }
                                selectItem.OnSelect();

                                SetSaveAndMapIcon();
                                SetModdifiers();
                            }, null, null, levelUINumber);

                        // Finished levels also get the marked look. The unlocked but unfinished
                        // next level does not.
                        if (isFinished)
                        {
                            selectItem.OnMark();
                        }

                        allItems.Add(selectItem);

                        // Incremented only for unlocked story nodes, in step with the allItems.Add
                        // just above.
                        indexOfLastUnlockedItem++;
                    }
                    else
                    {
                        // Locked nodes get a bracketed label, no click handler, and are not added
                        // to allItems, so they never set the selected level.
                        selectItem = Instantiate(itemLockedPrefab, contentRectTransform.gameObject.transform)
                            .GetComponent<SelectItem>();
                        
                        Vector2 sourceResolution = new Vector2(1652, 918); // uvek velicina 1652x918
                        Vector2 sourcePositionRatios = new Vector2(episodeInfo.levels[i].uiPosition.x / sourceResolution.x, episodeInfo.levels[i].uiPosition.y / sourceResolution.y); // procenat koliko je x i y odstoji od 1652 i 918
                        Vector2 scaledPositionInContentArea = new Vector2(sourcePositionRatios.x * contentRectTransform.rect.size.x, sourcePositionRatios.y * contentRectTransform.rect.size.y); // procenat koji predstavlja x i y pozicije u kontent oblasti 

                        selectItem.GetComponent<RectTransform>().anchoredPosition = scaledPositionInContentArea + contentRectTransform.rect.size / 2;
                        
                        var levelName = "[" + LocalizationManager.GetTranslation("LOCKED").ToUpper() + "]";
                        
                        selectItem.Set(levelName, null, null, null, null);
                    }
                }
                else
                {
                    // Placeholder slots get no position here, so they keep the prefab's anchored
                    // position. They are also not added to cachedLevels.
                    selectItem = Instantiate(itemLockedPrefab, contentRectTransform.gameObject.transform)
                        .GetComponent<SelectItem>();

                    var levelName = "[" + LocalizationManager.GetTranslation("LOCKED").ToUpper() + "]";
                        
                    selectItem.Set(levelName, null, null, null, null);
                }
                
                // In Unity UI, sibling order is draw order. Nodes go last so they sit above the
                // lines, which are moved to the front of the list.
                selectItem.transform.SetAsLastSibling();

                if (i < episodeInfo.levels.Count)
                {
                    cachedLevels.Add(episodeInfo.levels[i].level.levelName, selectItem);
                }
                
                levelsGameObjects.Add(selectItem);
            }

            // Auto-clicks the last unlocked story node; with A finished and B unlocked, that is B
            // at index 1. If no story level is unlocked, nothing is clicked and the previous
            // selection stays.
            if (allItems.Count > 0 && indexOfLastUnlockedItem > -1)
            {
                allItems[indexOfLastUnlockedItem].Click();
            }
        }

        // Joins consecutive slots, so n nodes give n - 1 lines, including links to placeholder and
        // locked nodes.
        if (levelsGameObjects.Count > 0)
        {
            for (var i = 0; i <= levelsGameObjects.Count - 2; i++)
            {
                LineBetweenObjects lineBetweenObjects = Instantiate(mapLinePrefab, contentRectTransform.gameObject.transform)
                    .GetComponent<LineBetweenObjects>();
                
                lineBetweenObjects.SetObjects(levelsGameObjects[i].gameObject, levelsGameObjects[i + 1].gameObject);
                
                // Made the first sibling so the line renders behind every node.
                lineBetweenObjects.transform.SetAsFirstSibling();
            } 
        }
        
      
        
    }

    /// <summary>
    /// Rebuilds the modifier strip for the selected level. A first pass counts the visible
    /// modifiers, so the second pass knows when it reaches the last one and can skip the trailing
    /// spacer. Hidden modifiers produce nothing. With no selection, or no modifiers, the strip is
    /// just cleared.
    /// </summary>
    private void SetModdifiers()
    {
        foreach (Transform child in moddifierContentRectTransform.transform)
        {
            Destroy(child.gameObject);
        }


        if (selectedLevelInfoVariable.Value != null && selectedLevelInfoVariable.Value.modifiers != null && selectedLevelInfoVariable.Value.modifiers.Count > 0)
        {
            var counter = 0;
            int loops = 0;
            foreach (var mod in selectedLevelInfoVariable.Value.modifiers)
            {
                if (mod.isVisible)
                    loops++;
            }


            foreach (var mod in selectedLevelInfoVariable.Value.modifiers)
            {
                if (mod.isVisible)
                {
                    if (mod.icons != null)
                    {
                        switch (mod.modiffierType)
                        {
                            case ModiffierType.PlayerLevel:
                            {
                                // Player-level modifiers compare against the next player level. At
                                // player level 4, a level 5 modifier is unlocked (4 + 1 < 5 is
                                // false) but a level 6 modifier is locked.
                                var isLocked = hubDataVariable.Value.GetPlayerLevel() + 1 < mod.level;

                                // Icon counts other than 1 to 4 create no widget, but the spacer
                                // below is still added.
                                switch (mod.icons.Count)
                                {
                                    case 1:
                                    {
                                        Instantiate(moddifierUI_single_prefab, moddifierContentRectTransform.gameObject.transform)
                                            .GetComponent<ModdifierUI>().Set(mod.level, mod.icons, !isLocked, false);
                                        break;
                                    }
                                    case 2:
                                    {
                                        Instantiate(moddifierUI_double_prefab, moddifierContentRectTransform.gameObject.transform)
                                            .GetComponent<ModdifierUI>().Set(mod.level, mod.icons, !isLocked, false);
                                        break;
                                    }
                                    case 3:
                                    {
                                        Instantiate(moddifierUI_triple_prefab, moddifierContentRectTransform.gameObject.transform)
                                            .GetComponent<ModdifierUI>().Set(mod.level, mod.icons, !isLocked, false);
                                        break;
                                    }
                                    case 4:
                                    {
                                        Instantiate(moddifierUI_fourth_prefab, moddifierContentRectTransform.gameObject.transform)
                                            .GetComponent<ModdifierUI>().Set(mod.level, mod.icons, !isLocked, false);
                                        break;
                                    }
                                }
                                break;
                            }
                            default:
                            {
                                // Every other modifier type is gated by crisis level: it is
                                // unlocked once the hub crisis level is at least mod.level.
                                var isLocked = hubDataVariable.Value.GetCrisisLevel() < mod.level;
                                Instantiate(moddifierUI_crisis_prefab, moddifierContentRectTransform.gameObject.transform)
                                    .GetComponent<ModdifierUI>().Set(mod.level, mod.icons, !isLocked, false);
                                break;
                            }
                        }
                    }

                    // A spacer goes after each visible modifier except the last. Three visible
                    // modifiers get spacers after the first and second only. A spacer is added
                    // even when icons is null and no widget was made.
                    if (counter < loops -1)
                    {
                        Instantiate(moddifierSpacing, moddifierContentRectTransform.gameObject.transform);
                    }
                    
                    counter++;
                }
            }
        }
    }

    /// <summary>
    /// Adds the side levels to the map. Each one is unlocked when every level in its
    /// requiredToUnlock has save data; a null or empty list means unlocked. Unlocked nodes get a
    /// click handler and join allItems, while locked ones get a bracketed label. Lines run from
    /// each node to those of its required levels that are present in cachedLevels.
    /// </summary>
    private void SetOtherLevels(EpisodeInfo episodeInf)
    {
        if (episodeInf != null)
        {
            for (var i = 0; i < episodeInf.other.Count; i++)
            {
                SelectItem selectItem;

                // Starts unlocked and switches to locked at the first required level with no save
                // record.
                var hasKey = true;

                var cachedLevel = episodeInf.other[i].level;

                if (episodeInf.other[i].requiredToUnlock != null && episodeInf.other[i].requiredToUnlock.Length != 0)
                {
                    foreach (var level in episodeInf.other[i].requiredToUnlock)
                    {
                        if (!HasKey(level.levelName))
                        {
                            hasKey = false;
                            break;
                        }
                    }
                }

                if (hasKey)
                {
                    // Wave levels use their own prefab; every other type uses the expedition
                    // prefab.
                    if (episodeInf.other[i].level.levelType == LevelType.Wave)
                    {
                        selectItem = Instantiate(itemWaveUnlockedPrefab, contentRectTransform.gameObject.transform)
                            .GetComponent<SelectItem>();
                    }
                    else
                    {
                        selectItem = Instantiate(itemExpeditionUnlockedPrefab, contentRectTransform.gameObject.transform)
                            .GetComponent<SelectItem>();
                    }
                    
                    
                    var localizedLevelName = LocalizationManager.GetTranslation(episodeInf.other[i].level.levelNameKey)?.ToUpper();
                    var levelName = episodeInf.other[i].level.levelName;

                    Vector2 sourceResolution = new Vector2(1652, 918); // uvek velicina 1652x918
                    Vector2 sourcePositionRatios = new Vector2(episodeInf.other[i].uiPosition.x / sourceResolution.x, episodeInf.other[i].uiPosition.y / sourceResolution.y); // procenat koliko je x i y odstoji od 1652 i 918
                    Vector2 scaledPositionInContentArea = new Vector2(sourcePositionRatios.x * contentRectTransform.rect.size.x, sourcePositionRatios.y * contentRectTransform.rect.size.y); // procenat koji predstavlja x i y pozicije u kontent oblasti 

                    // Same reference-to-content scaling as the story nodes.
                    selectItem.GetComponent<RectTransform>().anchoredPosition = scaledPositionInContentArea + contentRectTransform.rect.size / 2;
                    selectItem.Set(
                        localizedLevelName,
                        () =>
                        {
                            selectedLevelInfoVariable.Value = cachedLevel;
                            onLevelSelected?.Invoke();

                            // Work-in-progress "other" levels can still be selected. They show the
                            // info panel instead of a play button, and the choose button is
                            // hidden.
                            if (!cachedLevel.isWorkInProgress)
                            {
                                levelWorkInProgressInfo.SetActive(false);
                                
                                if (selectedLevelInfoVariable.Value.levelType == LevelType.Expedition)
                                {
                                    playButton.SetActive(false);

                                    if (hubDataVariable.Value.crisisLevel >= AlgorithmsHolder.GetRequredCrisisLevelForTier(TierType.Tier1))
                                    {
                                        requiredCrisis.gameObject.SetActive(false);
                                        chooseButton.SetActive(true);
                                    }
                                    else
                                    {
                                        requiredCrisis.gameObject.SetActive(true);
                                        chooseButton.SetActive(false);
                                    }
                                }
                                else
                                {
                                    playButton.SetActive(true);
                                    chooseButton.SetActive(false);
                                    
                                    requiredCrisis.gameObject.SetActive(false);
                                }
                            }
                            else
                            {
                                levelWorkInProgressInfo.SetActive(true);
                                playButton.SetActive(false);
                                chooseButton.SetActive(false);
                                requiredCrisis.gameObject.SetActive(false);
                            }
                        
                            // Same refresh order as the story handler: details first, then single
                            // selection, then icons and modifiers.
                            DefaultBestScoreInfo();

                            for (var i = 0; i < allItems.Count; i++)
                            {
                                allItems[i].OnDeselect();
                            }

                            selectItem.OnSelect();

                            SetSaveAndMapIcon();
                            SetModdifiers();
                        
                        }, null);

                    // Not added to cachedLevels, so other side levels can't draw lines to this
                    // node.
                    allItems.Add(selectItem);
                }
                else
                {
                    selectItem = Instantiate(itemLockedPrefab, contentRectTransform.gameObject.transform)
                        .GetComponent<SelectItem>();
                        
                        
                    Vector2 sourceResolution = new Vector2(1652, 918); // uvek velicina 1652x918
                    Vector2 sourcePositionRatios = new Vector2(episodeInf.other[i].uiPosition.x / sourceResolution.x, episodeInf.other[i].uiPosition.y / sourceResolution.y); // procenat koliko je x i y odstoji od 1652 i 918
                    Vector2 scaledPositionInContentArea = new Vector2(sourcePositionRatios.x * contentRectTransform.rect.size.x, sourcePositionRatios.y * contentRectTransform.rect.size.y); // procenat koji predstavlja x i y pozicije u kontent oblasti 

                    selectItem.GetComponent<RectTransform>().anchoredPosition = scaledPositionInContentArea + contentRectTransform.rect.size / 2;
                    
                    
                    var levelName = "[" + LocalizationManager.GetTranslation("LOCKED").ToUpper() + "]";
                    
                    selectItem.Set(levelName, null, null,null, null);
                }
                    
                
                selectItem.transform.SetAsLastSibling();

                // Lines are drawn for locked and unlocked nodes alike. They go only to required
                // levels found in cachedLevels, which holds the story levels of the current
                // episode.
                if (episodeInf.other[i].drawUILine && episodeInf.other[i].requiredToUnlock != null && episodeInf.other[i].requiredToUnlock.Length != 0)
                {
                    foreach (var level in episodeInf.other[i].requiredToUnlock)
                    {
                        if (cachedLevels.ContainsKey(level.levelName))
                        {
                            LineBetweenObjects lineBetweenObjects = Instantiate(mapLinePrefab, contentRectTransform.gameObject.transform)
                                .GetComponent<LineBetweenObjects>();

                            lineBetweenObjects.SetObjects(selectItem.gameObject, cachedLevels[level.levelName].gameObject);

                            lineBetweenObjects.transform.SetAsFirstSibling();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Does nothing when no level is selected. Both branches clear the shared challenge list, but
    /// only non-expedition levels refill it, using challenges randomized at TierType.Default.
    /// </summary>
    public void ClickPlayButton()
    {
        if (selectedLevelInfoVariable.Value != null)
        {
            _IsMoveToNextLevel.Value = true;
            
            if (selectedLevelInfoVariable.Value.levelType == LevelType.Expedition)
            {
                challengeCollections.List.Clear();
                // This branch does not set _TierTypeVariable or add any challenges.
                onExpeditionPlayButtonClick?.Invoke();
            }
            else
            {
                _TierTypeVariable.Value = TierType.Default;
                challengeCollections.List.Clear();

                // Copied item by item into the shared list, in the order returned.
                var randomizedChallenges = selectedLevelInfoVariable.Value.GetRandomizedChallenges(hubDataVariable, TierType.Default);

                for (var i = 0; i < randomizedChallenges.Count; i++)
                {
                    challengeCollections.List.Add(randomizedChallenges[i]);
                }
                
                onPlayButtonClick?.Invoke();
            }
        }
    }

    /// <summary>
    /// Formats the run timer in the minutes format every frame and pushes the text to listeners, so
    /// the display follows the variable without any other caller.
    /// </summary>
    private void Update()
    {
        StringBuilder sb = new StringBuilder();
        Timer.AppendFormattedTimeToStringBuilderMinutes(_LevelTimer.Value, sb);
        onLevelTimerSet?.Invoke(sb.ToString());
    }

    /// <summary>
    /// Reads one stat from the level's save record by field name. Returns defaultValue when there
    /// is no hub data, no record, or an unknown valueName. Callers pass int.MaxValue for the timer
    /// so that a missing time can be told apart from 0.
    /// </summary>
    private int GetCurrentIntValue(string levelName, string valueName, int defaultValue)
    {
        if (hubDataVariable != null && hubDataVariable.Value != null)
        {
            var levelInfo = hubDataVariable.Value.GetLevelInfoSaveData(levelName);

            if (levelInfo != null)
            {
                switch (valueName)
                {
                    case "levelTimer":
                    {
                        return levelInfo.levelTimer;
                    }
                    case "killCounter":
                    {
                        return levelInfo.killCounter;
                    }
                    case "secretCounter":
                    {
                        return levelInfo.secretCounter;
                    }
                    case "totalPoints":
                    {
                        return levelInfo.totalPoints;
                    }
                }
            }
        }
        
        return defaultValue;
    }

    /// <summary>
    /// True only when a save record exists for the name. The map treats that as finished, and
    /// side-level requirements use the same test.
    /// </summary>
    private bool HasKey(string levelName)
    {
        if (hubDataVariable != null && hubDataVariable.Value != null)
        {
            if (hubDataVariable.Value.GetLevelInfoSaveData(levelName) != null)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Resets the four stats to placeholders, then fills in the header and, for a level with save
    /// data, the stats. The stats are filled only when the stored timer is not int.MaxValue;
    /// otherwise the placeholders stay.
    /// </summary>
    private void DefaultBestScoreInfo()
    {
        // Turned back on in case it was hidden elsewhere.
        if (!levelTimeInfo.gameObject.activeSelf)
        {
            levelTimeInfo.gameObject.SetActive(true);
        }
        
        levelTimeInfo.text = "-";
        monstersInfo.text = "-";
        secretsInfo.text = "-";
        pointsInfo.text = "0000";
        
        if (selectedLevelInfoVariable.Value != null)
        {
            
            
            string levelName = selectedLevelInfoVariable.Value.levelName;
            string levelNameInfoString = LocalizationManager.GetTranslation(selectedLevelInfoVariable.Value.levelNameKey)?.ToUpper();
            // Rich text: the name keeps the Text's own color, while the separator and type label
            // are white. The tag is closed after the switch.
            levelNameInfoString += "<color=\"white\">";
            levelNameInfoString += " | ";

            var totalSecrets = selectedLevelInfoVariable.Value.TotalSecrets;

            
            
            // Boss and every unlisted type share the story label.
            switch (selectedLevelInfoVariable.Value.levelType)
            {
                case LevelType.Expedition:
                {
                    levelNameInfoString += LocalizationManager.GetTranslation("LEVEL_TYPE_EXPEDITION")?.ToUpper();
                    break;
                }
                case LevelType.Wave:
                {
                    levelNameInfoString += LocalizationManager.GetTranslation("ENDLESS_MODE")?.ToUpper();
                    break;
                }
                case LevelType.Boss:
                {
                    levelNameInfoString += LocalizationManager.GetTranslation("LEVEL_TYPE_STORY")?.ToUpper();
                    break;
                }
                default:
                    levelNameInfoString += LocalizationManager.GetTranslation("LEVEL_TYPE_STORY")?.ToUpper();
                    break;
            }
            
            
            levelNameInfoString += "</color>";
            levelNameInfo.text = levelNameInfoString;

            levelMiniature.sprite = selectedLevelInfoVariable.Value.levelMiniature;
            
            // Levels that were never finished keep the placeholders set above.
            if (HasKey(levelName))
            {
                var levelTimer = GetCurrentIntValue(levelName, "levelTimer", int.MaxValue);
                var killCounter = GetCurrentIntValue(levelName, "killCounter", 0);
                var secretCounter = GetCurrentIntValue(levelName, "secretCounter", 0);
                var totalPoints = GetCurrentIntValue(levelName, "totalPoints", 0);

                // Formed as found/total, so 2 of 5 secrets gives "2/5".
                var secretsInfoText = secretCounter.ToString() + "/" + totalSecrets.ToString();
                
                if (levelTimer != int.MaxValue)
                {
                    
                    if (levelTimeInfo != null)
                    {
                        // Expedition times are never shown, even when saved.
                        if (selectedLevelInfoVariable.Value.levelType != LevelType.Expedition)
                        {
                            StringBuilder sb = new StringBuilder();
                           
                            Timer.AppendFormattedTimeToStringBuilderMinutes(levelTimer, sb);
                            
                            levelTimeInfo.text = sb.ToString();
                        }
                        else
                        {
                            levelTimeInfo.text = "-";
                        }
                    }

                    if (monstersInfo != null)
                    {
                        monstersInfo.text = killCounter.ToString();
                    }

                    if (secretsInfo != null)
                    {
                        secretsInfo.text = secretsInfoText;
                    }

                    if (pointsInfo != null)
                    {
                        // Points stay "0000" when zero or less. Below 1000 they are padded to four
                        // digits (42 shows "0042"); from 1000 up they print as is (1500 shows
                        // "1500").
                        if (totalPoints > 0)
                        {
                            if (totalPoints < 1000)
                            {
                                pointsInfo.text = GetCurrentIntValue(levelName, "totalPoints", 0).ToString("0000");
                            }
                            else
                            {
                                pointsInfo.text = GetCurrentIntValue(levelName, "totalPoints", 0).ToString();
                            }
                        }
                    } 
                }
            }
        }
    }

    /// <summary>
    /// Toggles the icon row from the selected level: the save icon for Expedition and Wave, the
    /// weapon icon when forceNoWeapons is set, the map icon only when the level has no mapObjects,
    /// and the random and time icons for Expedition. Each SetActive call is guarded so it runs only
    /// when the state actually changes.
    /// </summary>
    private void SetSaveAndMapIcon()
    {
        if (selectedLevelInfoVariable.Value != null)
        {
            if (selectedLevelInfoVariable.Value.levelType == LevelType.Expedition ||
                selectedLevelInfoVariable.Value.levelType == LevelType.Wave)
            {
                if (!saveIcon.activeSelf)
                {
                    saveIcon.SetActive(true);
                }
            }
            else
            {
                if (saveIcon.activeSelf)
                {
                    saveIcon.SetActive(false);
                }
            }
            
            if (selectedLevelInfoVariable.Value.forceNoWeapons)
            {
                if (!weaponIcon.activeSelf)
                {
                    weaponIcon.SetActive(true);
                }
            }
            else
            {
                if (weaponIcon.activeSelf)
                {
                    weaponIcon.SetActive(false);
                }
            }

            // The map icon works the opposite way from the others: it shows when mapObjects is
            // empty.
            if (selectedLevelInfoVariable.Value.mapObjects.Count > 0)
            {
                if (mapIcon.activeSelf)
                {
                    mapIcon.SetActive(false);
                }
            }
            else
            {
                if (!mapIcon.activeSelf)
                {
                    mapIcon.SetActive(true);
                }
            }

            if (selectedLevelInfoVariable.Value.levelType == LevelType.Expedition)
            {
                if (!randomIcon.activeSelf)
                {
                    randomIcon.SetActive(true);
                }
                
                if (!timeIcon.activeSelf)
                {
                    timeIcon.SetActive(true);
                }
            }
            else
            {
                if (randomIcon.activeSelf)
                {
                    randomIcon.SetActive(false);
                }
                
                if (timeIcon.activeSelf)
                {
                    timeIcon.SetActive(false);
                }
            }
        }
        else
        {
            // With no selection, the save, map, random and time icons are hidden, and the weapon
            // icon keeps its current state.
            if (saveIcon.activeSelf)
            {
                saveIcon.SetActive(false);
            }
            
            if (mapIcon.activeSelf)
            {
                mapIcon.SetActive(false);
            }
            
            if (randomIcon.activeSelf)
            {
                randomIcon.SetActive(false);
            }
            
            if (timeIcon.activeSelf)
            {
                timeIcon.SetActive(false);
            }
        }
    }
}
