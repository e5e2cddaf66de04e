/*
 * An asset describing one episode: its identifiers, map image, unlock requirement and a list of
 * positioned level entries. A second list of extra entries adds, per entry, its own set of
 * required levels and a flag for drawing a UI line.
 */
using System.Collections.Generic;
using UnityEngine;

public class EpisodeInfo : ScriptableObject
{
    public int episodeID;
    public string episodeName;
    public string episodeNameKey;

    public int totalEpisodes = 8;
    public Sprite mapImage;
    public LevelInfo requiredToUnlock;

    public List<LevelInfoWrapper> levels;
    public List<LevelInfoExtraWrapper> other;

    [System.Serializable]
    public class LevelInfoWrapper
    {
        public Vector2 uiPosition;
        public LevelInfo level;
        public OptionalInt levelUINumber = -1;
    }
    
    [System.Serializable]
    public class LevelInfoExtraWrapper : LevelInfoWrapper
    {
        public LevelInfo[] requiredToUnlock;
        public bool drawUILine = true;
    }
}
