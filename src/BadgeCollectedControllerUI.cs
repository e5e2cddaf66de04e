/*
 * Keeps one badge icon per collected CollectionType inside a scroll content area. OnCollected
 * looks the type up in a CollectedItemUIDatabase, instantiates the prefab under
 * contentRectTransform, hands its sprite to BadgeCollectedUI and records it in a dictionary so
 * later calls for the same type do nothing. Start empties the content area unless InitFromSave ran
 * first, and OnDestroy empties it again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;
using static TalnoDex.Scripts.Collectable;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class BadgeCollectedControllerUI : MonoBehaviour
{
    [SerializeField]
    private CollectedItemUIDatabase inventoryItemsDatabase;
    [SerializeField]
    private RectTransform contentRectTransform;
    [SerializeField]
    private GameObject itemPrefab;
    [SerializeField]
    private ScriptableObjectArchitecture.IntCollection itemCollection;

    /// <summary>
    /// Maps each collection type to its spawned badge; a key here means the badge already exists.
    /// </summary>
    private Dictionary<CollectionType, BadgeCollectedUI> _list;

    private bool isLoadedFromSave;
    
    public void Awake()
    {
        _list = new Dictionary<CollectionType, BadgeCollectedUI>();
    }

    public void Start()
    {
        // InitFromSave must run before Start for the existing children to be kept.
        if (!isLoadedFromSave)
        {
            Clear();
        }
    }

    public void OnCollected(CollectionType collectionType)
    {
        // A type that already has a badge is ignored, and a type with no database entry creates
        // nothing.
        if (!_list.ContainsKey(collectionType))
        {
            CollectedItemUI collectedItemUI = inventoryItemsDatabase.GetItem(collectionType);

            if (collectedItemUI != null)
            {
                BadgeCollectedUI badgeCollectedUI = Instantiate(itemPrefab,
                    contentRectTransform.gameObject.transform).GetComponent<BadgeCollectedUI>();

                _list.Add(collectionType, badgeCollectedUI);

                badgeCollectedUI.Set(collectedItemUI.Sprite);

                // Moving the new badge to sibling index 0 puts the most recent one first in the
                // layout order.
                badgeCollectedUI.transform.SetAsFirstSibling();
            }
        }
    }

    public void InitFromSave(GameData gameData)
    {
        isLoadedFromSave = true;
    }

    private void Clear()
    {
        if (contentRectTransform.gameObject.transform.childCount > 0)
        {
            // The i--, i++ pair leaves i at 0, so each pass destroys the current first child
            // immediately; childCount drops by one each time until it reaches 0.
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
