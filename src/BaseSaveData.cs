/*
 * Serializable base record whose saveID the loaders below match against their own object's id.
 */
using System;
using UnityEngine;

[Serializable]
public class BaseSaveData
{
    [SerializeField] public int saveID;
}
