/*
 * ScriptableObject holding an id, an episode number and two string keys.
 */
using UnityEngine;

public class PDA_Info : ScriptableObject
{
    public string id;
    public int episodeId;
    public string headerKey;
    public string detailsKey;
}
