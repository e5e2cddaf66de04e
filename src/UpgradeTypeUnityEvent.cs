/*
 * Serializable UnityEvent carrying an ItemType, so inspector-assigned callbacks receive the item
 * type.
 */
using System;
using UnityEngine.Events;

[Serializable]
public sealed class UpgradeTypeUnityEvent : UnityEvent<ItemType>
{
}
