/*
 * Shows which of four card types the player holds in the inventory popup, and a not-available text
 * when the player holds none. Start hides all four icons, then walks the shared int collection and
 * turns on the icon for each card value it finds.
 */
using static TalnoDex.Scripts.Collectable;
using ScriptableObjectArchitecture;
using UnityEngine;

public class InventoryCardsPopupSetter : MonoBehaviour
{
    [SerializeField]
    private GameObject notAvailableText;

    [SerializeField]
    private IntCollection itemCollection;

    [SerializeField]
    private GameObject redCardIcon;
    [SerializeField]
    private GameObject blueCardIcon;
    [SerializeField]
    private GameObject yellowCardIcon;
    [SerializeField]
    private GameObject blackCardIcon;

    private void Start()
    {
        redCardIcon.SetActive(false);
        blueCardIcon.SetActive(false);
        yellowCardIcon.SetActive(false);
        blackCardIcon.SetActive(false);

        bool anyAvailable = false;

        for (int i = 0; i < itemCollection.List.Count; i++)
        {
            // Only ints that name a CollectionType member are cast; other numbers and non-card
            // collectable types are skipped, and a repeated value just activates the same icon
            // again.
            if (System.Enum.IsDefined(typeof(CollectionType), itemCollection.List[i]))
            {
                switch ((CollectionType)itemCollection.List[i])
                {
                    case CollectionType.RedCard:
                        redCardIcon.SetActive(true);
                        anyAvailable = true;
                        break;
                    case CollectionType.BlueCard:
                        blueCardIcon.SetActive(true);
                        anyAvailable = true;
                        break;
                    case CollectionType.YellowCard:
                        yellowCardIcon.SetActive(true);
                        anyAvailable = true;
                        break;
                    case CollectionType.BlackCard:
                        blackCardIcon.SetActive(true);
                        anyAvailable = true;
                        break;
                    default:
                        break;
                }
            }
        }

        // The text is shown only when no card value turned up, for example when the collection is
        // empty.
        notAvailableText.SetActive(!anyAvailable);
    }
}
