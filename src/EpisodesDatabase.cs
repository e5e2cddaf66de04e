using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The episodes in play order, each with its levels, and the hub level between them.
/// </summary>
[CreateAssetMenu(fileName = "EpisodesDatabase", menuName = "ELVARO/EpisodesDatabase")]
public class EpisodesDatabase : ScriptableObject
{
    public List<EpisodeInfo> items;
    public LevelInfo hubLevel;

    /// <summary>
    /// The level after the current one: the next in its episode, else the first of the next
    /// episode that has levels; null after the last level or for a level in no episode.
    /// </summary>
    public LevelInfo GetNextLevel(LevelInfo current, out int episodeIndex)
    {
        bool found = false;
        for (episodeIndex = 0; episodeIndex < items.Count; episodeIndex++)
        {
            foreach (var wrapper in items[episodeIndex].levels)
            {
                if (found) return wrapper.level;
                found = wrapper.level == current;
            }
        }
        episodeIndex = 0;
        return null;
    }

    public LevelInfo GetLevelByScriptableName(string scriptableName)
    {
        foreach (var episode in items)
            foreach (var wrapper in episode.levels)
                if (wrapper.level != null && wrapper.level.name == scriptableName) return wrapper.level;
        return hubLevel != null && hubLevel.name == scriptableName ? hubLevel : null;
    }
}
