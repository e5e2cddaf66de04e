/*
 * Per-level record of collected coin and elixir indices, best time, stars and completion. Sync
 * merges in a new run and keeps the better of each result.
 */
using System.Collections.Generic;
[System.Serializable]
public class LevelSaveData
{
    public List<int> coinsCollected;
    public List<int> elixirsCollected;
    public int bestTime;
    public bool isCompleted;
    public int starsCollected;

    public LevelSaveData(List<int> coinsCollected, List<int> elixirsCollected, int bestTime, int starsCollected,
        bool isCompleted)
    {
        this.coinsCollected = coinsCollected;
        this.elixirsCollected = elixirsCollected;
        this.bestTime = bestTime;
        this.starsCollected = starsCollected;
        this.isCompleted = isCompleted;
    }

    /// <summary>
    /// Replaces the coin and elixir lists outright. It keeps the lower bestTime and the higher
    /// starsCollected, and completion can only go from false to true. For example, a stored best
    /// time of 90 with a new time of 120 stays 90. Three stored stars with a new value of 2 stays
    /// 3.
    /// </summary>
    public void Sync(List<int> coinsCollected, List<int> elixirsCollected, int bestTime, int starsCollected,
        bool isCompleted)
    {
        this.coinsCollected = coinsCollected;
        this.elixirsCollected = elixirsCollected;

        if (bestTime < this.bestTime)
            this.bestTime = bestTime;
        if (starsCollected > this.starsCollected)
            this.starsCollected = starsCollected;
        if (isCompleted)
            this.isCompleted = isCompleted;
    }
}
