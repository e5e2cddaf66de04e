/*
 * Runs a shooting gallery as repeating waves over three lines of static and dynamic targets.
 * StartWave spawns one or two static targets from Line1 to Line3 and may add dynamic targets on
 * lines not yet covered. It then starts a coroutine that waits until no spawned target is ready to
 * shoot, then starts the next wave. Start and End stop that coroutine and reset every target, and
 * waves keep repeating until End or destruction.
 */
using System;
using System.Collections;
using System.Linq;
using ScriptableObjectArchitecture;
using UnityEngine;
using System.Collections.Generic;
using TalnoDex.Scripts;
using Random = UnityEngine.Random;

public class LevelObjectShooting : MonoBehaviour {

    [Serializable]
    public class Target
    {
        public int line;
        public LevelObjectSingleTarget[] _Items;
    }
    
    [SerializeField] private Collectable.CollectionType collectionTypeTrigger;

    [SerializeField] private List<LevelObjectSingleTarget> Line1 = new List<LevelObjectSingleTarget>();
    [SerializeField] private List<LevelObjectSingleTarget> Line2 = new List<LevelObjectSingleTarget>();
    [SerializeField] private List<LevelObjectSingleTarget> Line3 = new List<LevelObjectSingleTarget>();
    
    [SerializeField] private List<LevelObjectSingleTarget> Line1_dynamic = new List<LevelObjectSingleTarget>();
    [SerializeField] private List<LevelObjectSingleTarget> Line2_dynamic = new List<LevelObjectSingleTarget>();
    [SerializeField] private List<LevelObjectSingleTarget> Line3_dynamic = new List<LevelObjectSingleTarget>();

    /// <summary>
    /// All is a scratch list that each method rebuilds. Randomized holds the current wave's targets
    /// that are still ready to shoot.
    /// </summary>
    private List<LevelObjectSingleTarget> All = new List<LevelObjectSingleTarget>();
    private List<LevelObjectSingleTarget> Randomized = new List<LevelObjectSingleTarget>();
    
    private int spawned;

    private Coroutine shootingCoroutine;

    /// <summary>
    /// Removes every target at once at startup without starting a wave.
    /// </summary>
    public void Start()
    {
        if (shootingCoroutine != null)
        {
            StopCoroutine(shootingCoroutine);
            shootingCoroutine = null;
        }
        
        All.Clear();
        All.AddRange(Line1);
        All.AddRange(Line2);
        All.AddRange(Line3);
        All.AddRange(Line1_dynamic);
        All.AddRange(Line2_dynamic);
        All.AddRange(Line3_dynamic);
        for (int i = 0; i < All.Count; i++)
        {
            All[i].InstaDestroy();
        }
        
    }

    /// <summary>
    /// Stops the wave loop and ends every target; clearing Randomized drops the current wave.
    /// </summary>
    public void End()
    {
        if (shootingCoroutine != null)
        {
            StopCoroutine(shootingCoroutine);
            shootingCoroutine = null;
        }
        
        All.Clear();
        All.AddRange(Line1);
        All.AddRange(Line2);
        All.AddRange(Line3);
        All.AddRange(Line1_dynamic);
        All.AddRange(Line2_dynamic);
        All.AddRange(Line3_dynamic);
        for (int i = 0; i < All.Count; i++)
        {
            All[i].InstaEnd();
        }
        Randomized.Clear();
    }

    public void StartWave(Collectable.CollectionType collectionType)
    {
        // this==null uses Unity's overloaded equality, which is true once the object is destroyed.
        // Any other collection type is ignored.
        if (this==null || collectionTypeTrigger!=collectionType)
            return;

        StartWave();
        
    }

    public void StartWave()
    {
        // Integer Random.Range excludes its maximum, so the wave gets 1 or 2 static targets.
        var staticTargetCount = Random.Range(1, 3);

        spawned = staticTargetCount;
        Randomized.Clear();
        All.Clear();
        All.AddRange(Line1);
        All.AddRange(Line2);
        All.AddRange(Line3);
        
        var uniqueLines = new HashSet<int>();
        
        while (staticTargetCount > 0)
        {
            var index = Random.Range(0, All.Count);
            var rndItem = All[index];
            rndItem.InstaSpawn();
            Randomized.Add(rndItem);
            
            // Removing the chosen target from All keeps any static target from spawning twice in
            // one wave.
            All.RemoveAt(index);
            
            var lineIndex = GetLineIndex(rndItem);
            uniqueLines.Add(lineIndex);
            
            staticTargetCount--;
        }
        
        int pendingUniqueLines = 3 - uniqueLines.Count;
        if (pendingUniqueLines > 0)
        {
            for (int j = Random.Range(0, pendingUniqueLines + 1); j > 0; j--)
            {
                List<int> lines = new List<int>();
                for (int i = 0; i < 3; i++)
                {
                    if (!uniqueLines.Contains(i))
                    {
                        lines.Add(i);
                    }
                }

                var rndLine = lines[Random.Range(0,lines.Count)];
                switch (rndLine)
                {
                    case 0:
                        // The chosen line's dynamic list must be non-empty.
                        var index = Random.Range(0, Line1_dynamic.Count);
                        var rndItem1 = Line1_dynamic[index];
                        rndItem1.InstaSpawn();
                        Randomized.Add(rndItem1);
                        uniqueLines.Add(rndLine);
                        break;
                    case 1:
                        var index2 = Random.Range(0, Line2_dynamic.Count);
                        var rndItem2 = Line2_dynamic[index2];
                        rndItem2.InstaSpawn();
                        Randomized.Add(rndItem2);
                        uniqueLines.Add(rndLine);
                        break;
                    case 2:
                        var index3 = Random.Range(0, Line3_dynamic.Count);
                        var rndItem3 = Line3_dynamic[index3];
                        rndItem3.InstaSpawn();
                        Randomized.Add(rndItem3);
                        uniqueLines.Add(rndLine);
                        break;
                }
            }
        }
        if (shootingCoroutine!=null)
        {
            StopCoroutine(shootingCoroutine);
            shootingCoroutine = null;  
        }
        // Stopping any previous coroutine first keeps only one wave check running.
        shootingCoroutine = StartCoroutine(DestroyCoroutineCheck());
    }

    IEnumerator DestroyCoroutineCheck()
    {
        // At most one finished target is removed per frame. Once the list is empty the loop ends
        // and the next wave starts.
        while (Randomized.Count>0)
        {
            for (int i = 0; i < Randomized.Count; i++)
            {
                if (!Randomized[i].isReadyToShoot)
                {
                    Randomized.RemoveAt(i);
                    break;
                }
            }
            if (Randomized.Count == 0) break;
            yield return null;
        }
        StartWave();
    }

    private void OnDestroy()
    {
        if (shootingCoroutine!=null)
        {
            StopCoroutine(shootingCoroutine);
            shootingCoroutine = null;
        }
    }

    /// <summary>
    /// Maps a static target to its line, 0 to 2, or to -1 when it is in none of the static lists.
    /// </summary>
    private int GetLineIndex(LevelObjectSingleTarget item)
    {
        if (Line1.Contains(item)) return 0;
        if (Line2.Contains(item)) return 1;
        if (Line3.Contains(item)) return 2;
        return -1;

    }
}
