/*
 * Shows short localized notifications, such as an item gained or used or a game saved, as entries
 * spawned under a content area. Every message method instantiates a prefab under
 * contentRectTransform, keeps the CollectableUI in _list, and sets its text from an I2
 * Localization term converted to upper case; the collect and consume variants also raise their own
 * UnityEvent. Start and OnDestroy remove all spawned entries, and LoadFromString only reports
 * whether save data was supplied.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

public class CollectableInfoUI : MonoBehaviour
{
    [SerializeField]
    private RectTransform contentRectTransform;
    
    [SerializeField]
    private GameObject itemPrefab;
    
    [SerializeField]
    private GameObject itemConsumedPrefab;

    [SerializeField]
    private UnityEngine.Events.UnityEvent onFoundSave;    
    
    [SerializeField]
    private UnityEngine.Events.UnityEvent onCollect;    
    
    [SerializeField]
    private UnityEngine.Events.UnityEvent onConsumed;

    /// <summary>
    /// Entries are only added here; nothing but Clear removes them, so the list grows with every
    /// message until Start or OnDestroy.
    /// </summary>
    private List<CollectableUI> _list;

    public void Awake()
    {
        _list = new List<CollectableUI>();
    }

    public void Start()
    {
        Clear();
    }

    public void OnCollected(string text)
    {
        CollectableUI collectableUI = Instantiate(itemPrefab, contentRectTransform.gameObject.transform).GetComponent<CollectableUI>();
        
        _list.Add(collectableUI);

        // The translated YOU_GOT text serves as the format string, so the item text fills any {0}
        // placeholder before the whole line is upper-cased with the current culture.
        collectableUI.Set(string.Format(LocalizationManager.GetTranslation("YOU_GOT"), text).ToUpper());
        
        onCollect?.Invoke();
    }
    
    public void OnConsumed(string text)
    {
        // Consumed messages use their own prefab, while every other message shares itemPrefab.
        CollectableUI collectableUI = Instantiate(itemConsumedPrefab, contentRectTransform.gameObject.transform).GetComponent<CollectableUI>();
        
        _list.Add(collectableUI);

        collectableUI.Set(string.Format(LocalizationManager.GetTranslation("YOU_USED"), text).ToUpper());
        
        onConsumed?.Invoke();
    }
    
    public void OnGameSaveText()
    {
        CollectableUI collectableUI = Instantiate(itemPrefab, contentRectTransform.gameObject.transform).GetComponent<CollectableUI>();
        
        _list.Add(collectableUI);

        collectableUI.Set(LocalizationManager.GetTranslation("GAME_SAVED").ToUpper());
    }
    
    public void OnBestiaryUpdateText()
    {
        CollectableUI collectableUI = Instantiate(itemPrefab, contentRectTransform.gameObject.transform).GetComponent<CollectableUI>();
        
        _list.Add(collectableUI);

        collectableUI.Set(LocalizationManager.GetTranslation("BESTIARY_UPDATED").ToUpper());
    }
    
    public void OnDatapadDownloadedText()
    {
        CollectableUI collectableUI = Instantiate(itemPrefab, contentRectTransform.gameObject.transform).GetComponent<CollectableUI>();
        
        _list.Add(collectableUI);

        collectableUI.Set(LocalizationManager.GetTranslation("DATA_DOWNLOADED").ToUpper());
    }
    
    public void OnGameLoadText()
    {
        CollectableUI collectableUI = Instantiate(itemPrefab, contentRectTransform.gameObject.transform).GetComponent<CollectableUI>();
        
        _list.Add(collectableUI);

        collectableUI.Set(LocalizationManager.GetTranslation("GAME_LOADED").ToUpper());
    }

    public void LoadFromString(GameData data)
    {
        // The contents of data are not read; a null value raises nothing.
        if(data != null)
        {
            onFoundSave?.Invoke();
        }
    }

    private void Clear()
    {
        if (contentRectTransform.gameObject.transform.childCount > 0)
        {
            // i--, i++ keeps i at 0, so the first child is destroyed immediately on each pass
            // until childCount reaches 0.
            for (int i = 0; i < contentRectTransform.gameObject.transform.childCount; i--, i++)
            {
                DestroyImmediate(contentRectTransform.gameObject.transform.GetChild(i).gameObject);
            }
        }

        _list.Clear();
    }

    /// <summary>
    /// Reset Manager.
    /// </summary>
    private void OnDestroy()
    {
        Clear();
    }
}
