/*
 * Builds the HUB tape collection grid of sixteen cover slots and tracks which tape the player
 * picks. Start calls Clear, which destroys the old children of the content transform and then
 * calls RenderCovers. RenderCovers creates a found, empty or work-in-progress cover for each slot,
 * wires its selection callback, highlights the tape already held in the shared selected-tape
 * variable and writes the found-count header. A pick only updates cachedSelected, and PlayVHS is
 * what copies it into the shared variable before raising OnPlayVHS. Update sends the formatted
 * level timer each frame, and Start also sends the localized level and difficulty name once.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using I2.Loc;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class HUBVHSCollectionPopupSetter : MonoBehaviour
{
    [SerializeField]
    private VHSCollectionDatabase _vhsCollectionDatabase;

    [SerializeField]
    private HUBDataVariable _hubDataVariable;
    [SerializeField]
    private DifficultyLevelVariable difficultyLevelVariable;

    [SerializeField]
    private IntVariable _LevelTimer;
    [SerializeField]
    private LevelInfoVariable _LevelInfo;

    [SerializeField]
    private GameObject coverPrefab;
    [SerializeField]
    private GameObject empty_coverPrefab;
    [SerializeField]
    private GameObject workInProgress_coverPrefab;

    [SerializeField]
    private Text tapesHeaderText;

    [SerializeField]
    private RectTransform contentRectTransform;

    [SerializeField]
    private VHS_InfoVariable selectedVHSInfoVariable;

    /// <summary>
    /// Holds the last non-null tape picked in the grid; PlayVHS publishes this value, so whatever
    /// the inspector assigns here is used if nothing is picked first.
    /// </summary>
    [SerializeField]
    private VHS_Info cachedSelected;


    [SerializeField]
    private UnityEvent OnItemSelected;
    [SerializeField]
    private UnityEvent OnItemSelectedEmpty;

    [SerializeField]
    private UnityEvent OnPlayVHS;

    [SerializeField]
    private StringUnityEvent onLevelTimerSet;

    [SerializeField]
    private StringUnityEvent onLevelNameSet;

    private int unlockedVHS = 0;

    List<VHSCoverUI> covers = new List<VHSCoverUI>();

    private const int MAX_AMOUNT = 16;



    void Clear()
    {
        unlockedVHS = 0;
        covers.Clear();

        if (contentRectTransform.transform.childCount > 0)
            foreach (Transform c in contentRectTransform.transform)
            {
                // Unity defers Destroy until the end of the frame, so these old children still
                // exist while RenderCovers adds the new covers under the same parent.
                Destroy(c.gameObject);
            }

        RenderCovers();
    }

    void RenderCovers()
    {
        for (int i = 0; i < MAX_AMOUNT; i++)
        {
            VHSCoverUI tmpCoverUI = null;
            VHS_Info tmpVHS_Info = null;

            if (i < _vhsCollectionDatabase.vhs.Count)
            {
                // A slot counts as found when its tape type is in the saved found list, and the
                // Loreta_intro_complex type always counts as found.
                if (_hubDataVariable.Value.foundVHS.Contains(_vhsCollectionDatabase.vhs[i]._VhsType) || _vhsCollectionDatabase.vhs[i]._VhsType == VHS_Type.Loreta_intro_complex)
                {
                    tmpVHS_Info = _vhsCollectionDatabase.vhs[i];

                    tmpCoverUI = Instantiate(coverPrefab.gameObject, contentRectTransform.gameObject.transform).GetComponent<VHSCoverUI>();
                    unlockedVHS++;
                }
                else
                {
                    tmpCoverUI = Instantiate(empty_coverPrefab.gameObject, contentRectTransform.gameObject.transform).GetComponent<VHSCoverUI>();
                }
            }
            else
            {
                tmpCoverUI = Instantiate(workInProgress_coverPrefab.gameObject, contentRectTransform.gameObject.transform).GetComponent<VHSCoverUI>();
            }

            covers.Add(tmpCoverUI);
            // tmpCoverUI is declared inside the loop, so each callback highlights its own cover;
            // empty and work-in-progress covers carry null info, so they raise OnItemSelectedEmpty
            // and leave cachedSelected unchanged.
            tmpCoverUI.Set(tmpVHS_Info, (selected) =>
            {
                if (selected != null)
                {
                    cachedSelected = selected;
                }

                foreach (var item in covers)
                {
                    item.OnDeselect();
                }
                tmpCoverUI.OnSelect();

                if (selected != null)
                {
                    OnItemSelected?.Invoke();
                }
                else
                {
                    OnItemSelectedEmpty?.Invoke();
                }
            });

            covers.Add(tmpCoverUI);

            
        }

        foreach (var item in covers)
        {
            item.OnAnim();
            VHS_Info tmp = item.GetInfo();
            if (tmp!=null && tmp==selectedVHSInfoVariable.Value)
            {
                cachedSelected = tmp;
                item.OnSelect();
                OnItemSelected?.Invoke();
            }
        }


        string tapesHeaderTitle = LocalizationManager.GetTranslation("TAPES_COUNTER")?.ToUpper();

        if (!string.IsNullOrEmpty(tapesHeaderTitle))
        {
            // The translated text is used as a format string, with {0} as the found count and {1}
            // as 16; for example, 5 found tapes fill in 5 and 16.
            tapesHeaderText.text = string.Format(tapesHeaderTitle, unlockedVHS, MAX_AMOUNT);
        }
    }

    public void PlayVHS()
    {
        selectedVHSInfoVariable.Value = cachedSelected;
        OnPlayVHS?.Invoke();
    }

    private void Start()
    {
        Clear();
        if (_LevelInfo.Value != null)
        {
            // The difficulty enum name is upper-cased before the lookup as well as after it, so
            // its translation key must be the upper-case name.
            string _levelName = (LocalizationManager.GetTranslation(_LevelInfo.Value.levelNameKey)?.ToUpper()
                + "  |  " + LocalizationManager.GetTranslation(difficultyLevelVariable.Value.ToString()?.ToUpper())?.ToUpper());

            onLevelNameSet?.Invoke(_levelName);
        }
    }

    private void Update()
    {
        System.Text.StringBuilder timerText = new System.Text.StringBuilder();
        Timer.AppendFormattedTimeToStringBuilderMinutes(_LevelTimer.Value, timerText);
        onLevelTimerSet?.Invoke(timerText.ToString());
    }

    int GetCost(DifficultyLevel difficultyLevel, int value)
    {
        // The product is truncated to an int and then rounded to the nearest thousand, with 500
        // going up: 2499 becomes 2000 and 2500 becomes 3000.
        value = (int)(value * AlgorithmsHolder.GePointsMultiplier(difficultyLevel));

        if ((value % 1000) < 500)
        {
            return value - (value % 1000);
        }
        else
        {
            return value + 1000 - (value % 1000);
        }
    }
}
