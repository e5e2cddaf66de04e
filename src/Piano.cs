/*
 * At Start, sets up each listed piano key by passing its SinglePiankoKey component the black or
 * white material, chosen by which list holds the key, along with that key's sound clip. Every key
 * object must carry that component.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class Piano : MonoBehaviour
{
    [SerializeField] private Material whiteMaterial;
    [SerializeField] private Material blackMaterial;
    [SerializeField] private List<PiankoKeyData> blackKeys;
    [SerializeField] private List<PiankoKeyData> whiteKeys;
    void Start()
    {
        for (int i = 0; i < blackKeys.Count; i++)
        {
            blackKeys[i].key.GetComponent<SinglePiankoKey>().Init(blackMaterial, blackKeys[i].sfx);
        }
        for (int i = 0; i < whiteKeys.Count; i++)
        {
            whiteKeys[i].key.GetComponent<SinglePiankoKey>().Init(whiteMaterial, whiteKeys[i].sfx);
        }
    }

    [Serializable]
    public class PiankoKeyData
    {
        /// <summary>
        /// Not read by this class.
        /// </summary>
        [SerializeField] public string name;
        [SerializeField] public GameObject key;
        [SerializeField] public AudioClip sfx;
    }
}
