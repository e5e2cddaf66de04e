/*
 * A serializable string key and value, with getters that return the fields as stored.
 */
using System;
using UnityEngine;

[Serializable]
public class KVPair
{
    public string Key;
    public string Value;

    public string GetKey() => this.Key;

    public string GetValue() => this.Value;
}
