/*
 * Builds the difficulty selection list and the intruder mode toggle. Start resets intruder mode to
 * off and creates one item for each DifficultyLevel value. Extreme uses its own prefab. Picking an
 * item starts fresh progress: it replaces the hub data with a new HubSaveData that has only the
 * flashlight unlocked, clears the player save string, stores the chosen difficulty and its
 * multiplier, and sets the flag to move to the next level. Last, it raises onDifficulitySelected.
 */
using I2.Loc;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class DifficultyPopupSetter : MonoBehaviour
{
    [SerializeField] private SaveItem intruderModeButton;
    [SerializeField] private BoolVariable intruderModeEnabled;

    [SerializeField] private RectTransform contentRectTransform;

    [SerializeField] private GameObject itemUnlockedPrefab;
    [SerializeField] private GameObject itemUnlockedPrefab_Hard;

    [SerializeField] private FloatVariable difficulityMultiplier;
    [SerializeField] private DifficultyLevelVariable selectedDifficultyLevel;

    [SerializeField] private HUBDataVariable hubDataVariable;
    [SerializeField] private StringVariable playerSaveData;
    [SerializeField] private BoolVariable _IsMoveToNextLevel;

    [SerializeField] private UnityEvent onDifficulitySelected;

    private void Start()
    {
        if(intruderModeEnabled != null)
        {
            // Intruder mode always starts off when the popup opens, whatever value it had before.
            intruderModeEnabled.Value = false;
            SetIntruderModeButton();
        }

        foreach (var difficulty in System.Enum.GetValues(typeof(DifficultyLevel)))
        {
            SelectItem selectItem = null;

            // Every difficulty except Extreme uses the normal prefab.
            if ((DifficultyLevel)difficulty != DifficultyLevel.Extreme)
            {
                selectItem = Instantiate(itemUnlockedPrefab, contentRectTransform.gameObject.transform).GetComponent<SelectItem>();
            }
            else
            {
                selectItem = Instantiate(itemUnlockedPrefab_Hard, contentRectTransform.gameObject.transform).GetComponent<SelectItem>();
            }

            string itemName = string.Empty;

            // These are per-iteration locals, so each item's click callback captures its own
            // difficulty and multiplier rather than a shared loop value.
            DifficultyLevel cachedDifficulty = (DifficultyLevel)difficulty;

            float cachedMultiplier = 1f;

            if (difficulty is DifficultyLevel)
            {
                switch ((DifficultyLevel)difficulty)
                {
                    case DifficultyLevel.Casual:
                        itemName = LocalizationManager.GetTranslation("CASUAL");
                        break;
                    case DifficultyLevel.Standard:
                        itemName = LocalizationManager.GetTranslation("STANDARD");
                        break;
                    case DifficultyLevel.Hard:
                        itemName = LocalizationManager.GetTranslation("HARD");
                        break;
                    case DifficultyLevel.VeryHard:
                        itemName = LocalizationManager.GetTranslation("VERY_HARD");
                        break;
                    case DifficultyLevel.Extreme:
                        itemName = LocalizationManager.GetTranslation("EXTREME");
                        break;
                    // A value that is not listed keeps an empty name, so its item shows a blank
                    // label.
                    default:
                        break;
                }
            }

            cachedMultiplier = AlgorithmsHolder.GetDifficulityMultiplier(cachedDifficulty);

            selectItem.Set(itemName.ToUpper(), () =>
            {
                // Selecting a difficulty throws away existing hub progress. The new data unlocks
                // only the flashlight, and the cleared string empties the player save.
                hubDataVariable.Value = new GameData.HubSaveData();
                hubDataVariable.Value.unlockedItems.Add(ItemID.Flashlight);
                playerSaveData.Value = string.Empty;

                selectedDifficultyLevel.Value = cachedDifficulty;
                difficulityMultiplier.Value = cachedMultiplier;

                _IsMoveToNextLevel.Value = true;

                onDifficulitySelected?.Invoke();
            });
        }
    }

    private void SetIntruderModeButton()
    {
        // Each click flips the flag and rebinds the button, so its label switches between the
        // localized ON and OFF.
        intruderModeButton?.Set(string.Empty, intruderModeEnabled.Value ? LocalizationManager.GetTranslation("ON").ToUpper() : LocalizationManager.GetTranslation("OFF").ToUpper(), () =>
        {
            intruderModeEnabled.Value = !intruderModeEnabled.Value;
            SetIntruderModeButton();
        });
    }
}
