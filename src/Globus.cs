/*
 * Drives a globe with next and previous buttons that cycle through four pages, invoking one
 * UnityEvent per page. Turns only happen while the player is in range and WasInteracted is false.
 * The page index and the sphere's rotation form the save state. CacheSaveData refreshes that state
 * after every SetPage call. LoadFromString restores the index and the rotation, but does not fire
 * any page event.
 */
using System;
using I2.Loc;
using UnityEngine;
using UnityEngine.Events;

public class Globus : MonoBehaviour, IObjectInteractable, ISaveLoadObject
{
    [SerializeField] private GlobusButton next;
    [SerializeField] private GlobusButton previous;
    [SerializeField] private GameObject sphere;
    private bool isInRange;
    private int currentPage;
    [SerializeField] private UnityEvent onFirstPage;
    [SerializeField] private UnityEvent onSecondPage;
    [SerializeField] private UnityEvent onThirdPage;
    [SerializeField] private UnityEvent onFourthPage;
    /// <summary>
    /// While true, SetPage leaves the page unchanged.
    /// </summary>
    public bool WasInteracted { get; set; }
    public string ActionText { get; set; }
    public int RequiredPlayerLevel { get; set; }
    private GlobusSaveData saveData;

    [Serializable]
    public class GlobusSaveData : BaseSaveData
    {
        [SerializeField] public int index;
        /// <summary>
        /// Quaternion x, y, z and w packed into a Vector4 so the rotation serializes.
        /// </summary>
        [SerializeField] public Vector4 rotation;
    }

    private void Awake()
    {
        currentPage = 0;
        // Captures the starting rotation so a save taken before any page turn still holds a valid
        // rotation.
        saveData = new GlobusSaveData()
        {
            index = 0,
            rotation = new Vector4(sphere.transform.rotation.x, sphere.transform.rotation.y, sphere.transform.rotation.z,
                sphere.transform.rotation.w)
        };
    }

    void Start()
    {
        // Runs after Awake has created saveData, which receives the id.
        InitSaveID();

        next.Init(() => { SetPage(true); });
        previous.Init(() => { SetPage(false); });
    }

    public void SetIsInRange(bool inRange)
    {
        // Set from outside; SetPage ignores button presses while this is false.
        isInRange = inRange;
    }

    public bool IsInRange()
    {
        return isInRange;
    }

    public void Interact()
    {
    }
    
    public void SetPage(bool isNext)
    {
        if (isInRange && !WasInteracted)
        {
            if (isNext)
            {
                currentPage++;
            }
            else
            {
                currentPage--;
            }

            // Wraps both ways: page 3 plus one becomes 0, page 0 minus one becomes 3.
            if (currentPage >= 4)
            {
                currentPage = 0;
            }

            if (currentPage < 0)
            {
                currentPage = 3;
            }

            switch (currentPage)
            {
                case 0:
                    onFirstPage?.Invoke();
                    break;
                case 1:
                    onSecondPage?.Invoke();
                    break;
                case 2:
                    onThirdPage?.Invoke();
                    break;
                case 3:
                    onFourthPage?.Invoke();
                    break;
            }
        }

        // The cache refresh happens even when the turn was blocked.
        CacheSaveData();
    }

    public BaseSaveData GetSaveData()
    {
        return saveData;
    }

    private void InitSaveID()
    {
        var saveComponent = GetComponent<SaveIDComponent>();
        if (saveComponent != null)
        {
            saveData.saveID = saveComponent.saveID;
        }
    }

    public void LoadFromString(GameData data)
    {
        InitSaveID();
        
        if(data?.levelSaveData?.levelObjects != null)
        {
            if (data.levelSaveData?.levelObjects.Count > 0)
            {
                int index = -1;
                foreach (var dat in data.levelSaveData.levelObjects)
                {
                    index += 1;
                    if (dat.saveID == saveData.saveID)
                    {
                        // The first entry with a matching id is used; a different save type under
                        // that id makes the cast throw.
                        saveData = (GlobusSaveData) dat;
                        // Only the index and rotation are restored here; the matching page event
                        // is not invoked.
                        currentPage = saveData.index;
                        var rot = new Quaternion()
                        {
                            x = saveData.rotation.x,
                            y = saveData.rotation.y,
                            z = saveData.rotation.z,
                            w = saveData.rotation.w
                        };
                        sphere.transform.rotation = rot;
                        break;
                    }
                }
            }
        }
    }

    public void CacheSaveData()
    {
        saveData.index = currentPage;
        saveData.rotation = new Vector4(sphere.transform.rotation.x, sphere.transform.rotation.y,
            sphere.transform.rotation.z, sphere.transform.rotation.w);
    }

    public void TriggerChallengeEvent()
    {
    }
}
