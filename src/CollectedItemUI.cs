/*
 * Serializable pairing of a collection type with the sprite shown for it.
 */
using System;
using static TalnoDex.Scripts.Collectable;
using UnityEngine;

[Serializable]
public class CollectedItemUI
{
    public CollectionType collectionType;
    public Sprite Sprite; 
}
