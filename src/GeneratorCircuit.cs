/*
 * Runs a battery-ordering puzzle. Three buttons each exchange one neighbouring pair of batteries,
 * animate both along paths, and then test the color order against colorOrderConditional. When
 * every slot matches, the puzzle is marked done, the hint is raised the first time, onCompleted
 * fires and the collection type is recorded. The saved state is the colors in slot order plus the
 * done flag. LoadFromString repaints the batteries from that state and reruns the same check.
 * Awake must create saveData before Start or LoadFromString writes the save id into it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using I2.Loc;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

public class GeneratorCircuit : MonoBehaviour, ISaveLoadObject
{
    [SerializeField] private IntCollection _ItemCollection;
    [SerializeField] private TalnoDex.Scripts.Collectable.CollectionType _collectionType;
    [SerializeField] private CollectionTypeEvent ItemCollectionEvent;
    public bool IsDone { get; set; }
    [SerializeField] public string _ActionHintText;
    [SerializeField] private StringGameEvent OnActionTriggered;
    [SerializeField] private List<GeneratorBattery> batteries;
    [SerializeField] private List<BatteryColorMaterialData> materialData;
    [SerializeField] private List<Transform> batteryPivots;
    [SerializeField] private GlobusButton left;
    [SerializeField] private GlobusButton center;
    [SerializeField] private GlobusButton right;
    [SerializeField] public UnityEvent onClick;
    [SerializeField] public UnityEvent onCompleted;
    /// <summary>
    /// Check indexes this list by battery slot, so it needs at least as many entries as batteries.
    /// </summary>
    [SerializeField] public List<BatteryColor> colorOrderConditional;
    private GeneratorCircuitData saveData;

    private void Awake()
    {
        // Initial snapshot only; GetSaveData refreshes the colors before every save.
        saveData = new GeneratorCircuitData()
        {
            colors = batteries.Select(parameter => parameter.batteryColor).ToList()
        };
    }

    private void InitSaveID()
    {
        var saveComponent = GetComponent<SaveIDComponent>();
        if (saveComponent != null)
        {
            // Without a SaveIDComponent the id keeps its default of 0.
            saveData.saveID = saveComponent.saveID;
        }
    }
    
    void Start()
    {
        InitSaveID();
        
        for (int i = 0; i < batteries.Count; i++)
        {
            // Slot positions are cached once here; later swaps exchange these stored values
            // instead of reading transforms that may be mid-animation.
            batteries[i].position = batteries[i].transform.position;
        }
        
        left.Init(() =>
        {
            if (!IsDone)
            {
                // The buttons swap slots 0-1, 1-2 and 2-3, so batteries needs at least four
                // entries, and nothing happens once IsDone is set.
                SwipeBatteries(0,1);
                onClick?.Invoke();
            }
        });
        center.Init(() =>
        {
            if (!IsDone)
            {
                SwipeBatteries(1, 2);
                onClick?.Invoke();
            }
        });
        right.Init(() =>
        {
            if (!IsDone)
            {
                SwipeBatteries(2, 3);
                onClick?.Invoke();
            }
        });
    }
    
    public void SwipeBatteries(int element0, int element1)
    {
        Vector3 pos1 = batteries[element0].position;
        Vector3 pos2 = batteries[element1].position;

        var pivot1 = batteries[element0].transform.parent;
        var pivot2 = batteries[element1].transform.parent;

        var batt1 = batteries[element0];
        var batt2 = batteries[element1];

        // Each battery takes over the other's slot position and pivot parent, so slot data travels
        // with the battery.
        batteries[element0].position = pos2;
        batteries[element1].position = pos1;

        batteries[element0].transform.SetParent(pivot2);
        batteries[element1].transform.SetParent(pivot1);
        
        // Reordering the list keeps list index equal to slot index, which Check and the save
        // colors rely on.
        Swap(element0, element1);

        float radius = 0.2f;
        // Midpoint of the two slots, nudged left by radius; for slots at (0,0,0) and (1,0,0) this
        // gives (0.3,0,0).
        Vector3 axis1 = new Vector3((pos1.x + pos2.x) / 2, (pos1.y + pos2.y) / 2, (pos1.z + pos2.z) / 2);
        axis1 += Vector3.left*radius;

        Vector3[] wayPoints1 = new Vector3[6]
        {
            axis1, // center
            pos1 + Vector3.left * radius, // begin
            axis1 + Vector3.forward * radius, // side
            pos2, // end
            axis1 + Vector3.back * radius,
            pos2 + Vector3.left * radius
        };

        Vector3 axis2 = new Vector3((pos1.x + pos2.x) / 2, (pos1.y + pos2.y) / 2, (pos1.z + pos2.z) / 2);
        // The second battery's points use the same midpoint nudged right, so the two paths run on
        // opposite sides of each other.
        axis2 += Vector3.right * radius;

        Vector3[] wayPoints2 = new Vector3[6]
        {
            axis2, // center
            pos2 + Vector3.right * radius, // begin
            axis2 + Vector3.forward * radius, // side
            pos1, // end
            axis2 + Vector3.back * radius,
            pos1 + Vector3.right * radius
        };

        // One-second cubic bezier paths in full 3D with path resolution 10, started together for
        // both batteries.
        batt1.transform.DOPath(wayPoints1, 1, PathType.CubicBezier, PathMode.Full3D, 10);
        batt2.transform.DOPath(wayPoints2, 1, PathType.CubicBezier, PathMode.Full3D, 10);
        
        // Check reads list order, not transforms, so it can run at once without waiting for the
        // tweens.
        Check();
    }

    public void Swap(int indexA, int indexB)
    {
        (batteries[indexA], batteries[indexB]) = (batteries[indexB], batteries[indexA]);
    }

    public void Check()
    {
        // A single mismatch fails the test: Red,Blue,Green,White against Red,Green,Blue,White
        // fails at slot 1.
        bool cachedSatisfactoryState = true;
        for (int i = 0; i < batteries.Count; i++)
        {
            if (batteries[i].batteryColor != colorOrderConditional[i])
            {
                cachedSatisfactoryState = false;
            }
        }

        if (cachedSatisfactoryState)
        {
            // The hint is raised only on the first completion; a later matching Check still fires
            // onCompleted and the collection event.
            if (!IsDone)
            {
                if (!string.IsNullOrEmpty(_ActionHintText))
                {
                    string loc = LocalizationManager.GetTranslation(_ActionHintText);
                    OnActionTriggered?.Raise(loc);
                }
            }
            
            IsDone = true;
            onCompleted?.Invoke();
            // The Contains test keeps the collection from getting a duplicate entry.
            if(!_ItemCollection.Contains((int)_collectionType)){
                _ItemCollection.Add((int)_collectionType);
            }
            ItemCollectionEvent?.Raise(_collectionType);
        }
    }
    
    /// <summary>
    /// These values are stored in saves and compared against colorOrderConditional.
    /// </summary>
    public enum BatteryColor
    {
        None,
        Red,
        Blue,
        Green,
        White
    }
    
    [Serializable]
    public class BatteryColorMaterialData
    {
        [SerializeField] public BatteryColor color;
        [SerializeField] public Material mat;
    }

    public BaseSaveData GetSaveData()
    {
        // Colors are read in slot order at save time, so the save matches the current arrangement.
        saveData.colors = batteries.Select(parameter => parameter.batteryColor).ToList();
           saveData.isDone = IsDone;
        return saveData;
    }

    public void LoadFromString(GameData data)
    {
        InitSaveID();
        
        // Missing game data, level data or object list leaves this object unchanged.
        if(data?.levelSaveData?.levelObjects != null)
        {
            if (data.levelSaveData?.levelObjects.Count > 0)
            {
                int index = -1;
                foreach (var dat in data.levelSaveData.levelObjects)
                {
                    index += 1;
                    // The first entry with a matching id is used; the cast throws
                    // InvalidCastException if that entry is another save type.
                    if (dat.saveID == saveData.saveID)
                    {
                        saveData = (GeneratorCircuitData) dat;
                        // Set the battery colors and load each battery
                        if (saveData.colors != null && saveData.colors.Count == batteries.Count)
                        {
                            // Slot i's battery is only recolored in place, not moved; a color list
                            // of the wrong length is skipped but isDone is still loaded.
                            for (int i = 0; i < saveData.colors.Count; i++)
                            {
                                BatteryColor color = saveData.colors[i];
                                batteries[i].Set(color, GetBateryColorMat(color));
                            }
                        }
                        IsDone = saveData.isDone;
                        // Rerunning Check on loaded colors fires onCompleted and the collection
                        // event again whenever they match.
                        Check();
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the first material mapped to the color, or null when no entry matches.
    /// </summary>
    private Material GetBateryColorMat(BatteryColor col)
    {
        for (int i = 0; i < materialData.Count; i++)
        {
            if (col == materialData[i].color)
            {
                return materialData[i].mat;
            }
        }        return null;
    }

    [Serializable]
    public class GeneratorCircuitData : BaseSaveData
    {
        [SerializeField] public List<BatteryColor> colors;
        [SerializeField] public bool isDone;
    }
}
