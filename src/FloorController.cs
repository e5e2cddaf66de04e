/*
 * Builds the map view for one floor. Set picks the floor of the current room, or a floor forced by
 * ShowFloor, shows only the rooms whose visit keys exist, grows a bounding box from their meshes,
 * offsets this object by the box center and pulses the current room's color. It also shows or
 * hides hint objects based on the collected item list. Set then starts a coroutine that widens the
 * map camera's orthographic size every frame until both box corners pass the visibility test, caps
 * it at the floor's MaxZoom and raises isMapSet once both pass. The per-floor size dictionary
 * keeps that growth between calls.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using static TalnoDex.Scripts.Collectable;
using ScriptableObjectArchitecture;
using UnityEngine;

public class FloorController : MonoBehaviour
{
    [SerializeField] private FloorControllerVariable _controllerVariable;
    public List<MapLevelInfo> _LevelInfos;
    public List<MapHintsInfo> _MapHintsInfo;

    [SerializeField] public IntVariable currentRoomIndex;
    [SerializeField] public GameObjectVariable mapCameraVariable;

    [SerializeField] private LevelInfoVariable CurrentLevel;
    [SerializeField] private IntCollection _ItemCollection;

    [SerializeField] private GameObject boxEdge1;
    [SerializeField] private GameObject boxEdge2;
    [SerializeField] private GameObject boxCenter;

    private Tween tween;
    private Camera mapCamera;
    private float _MaxZoom;
    private int cachedFloorIndex;

    /// <summary>
    /// Base orthographic size per floor id; the camera shows this value plus 2, and a new floor
    /// starts from ortographicCache.
    /// </summary>
    private Dictionary<int, float> ortographicSize;
    private float ortographicCache = 0;

    /// <summary>
    /// Position at Awake; Set returns here before applying the center offset, so repeated calls do
    /// not add shifts together.
    /// </summary>
    private Vector3 cachedPosition;

    /// <summary>
    /// Start at the integer extremes so the first mesh bound always replaces them; Set resets both
    /// on each call.
    /// </summary>
    private Vector3 minVal;
    private Vector3 maxVal;

    private Coroutine updateMapCoroutine;
    public bool isMapSet;
    
    public void Awake()
    {
        ortographicSize = new Dictionary<int, float>();
        // Publishes this instance through the shared variable so other objects can call it.
        _controllerVariable.Value = this;
        minVal = new Vector3(
            int.MaxValue,
            int.MaxValue, 0);
        maxVal = new Vector3(
            int.MinValue,
            int.MinValue, 0);
        cachedPosition = this.transform.position;
        isMapSet = false;
    }

    public void Set()
    {
        isMapSet = false;
        // Stops any earlier resize coroutine, so only one coroutine changes the camera size at a
        // time.
        if (updateMapCoroutine != null)
        {
            StopCoroutine(updateMapCoroutine);
            updateMapCoroutine = null;
        }

        boxEdge1.transform.position = Vector3.zero;
        boxEdge2.transform.position = Vector3.zero;
        boxCenter.transform.position = Vector3.zero;

        this.transform.position = cachedPosition;

        minVal = new Vector3(
            int.MaxValue,
            int.MaxValue, 0);
        maxVal = new Vector3(
            int.MinValue,
            int.MinValue, 0);

        // The camera is fetched on the first Set only; its size at that moment becomes the
        // starting size for every floor not yet in the dictionary.
        if (mapCamera == null)
        {
            mapCamera = mapCameraVariable.Value.GetComponent<Camera>();
            ortographicCache = mapCamera.orthographicSize;
        }


        // Ends the previous room's color pulse before a new room is picked; the null-conditional
        // call skips the first run.
        tween?.Kill();

        GameObject chaheActive = null;

        int floorIndex = -1;
        // -1 means the floor follows the current room. The break leaves only the inner loop, so if
        // a room id appears on several floors, the last one wins; with no match, floorIndex stays
        // -1.
        if (overrideFloorId == -1)
        {
            foreach (MapLevelInfo mapInfo in _LevelInfos)
            {
                foreach (MapRoomInfo roomInfo in mapInfo._roomInfos)
                {
                    if (roomInfo.RoomID == currentRoomIndex.Value)
                    {
                        floorIndex = mapInfo.levelID;
                        break;
                    }
                }
            }
        }
        else {
            floorIndex = overrideFloorId;
        }
        
        
        cachedFloorIndex = floorIndex;


        // A floor seen before keeps its grown size instead of starting again from the cached one.
        if (!ortographicSize.ContainsKey(floorIndex))
        {
            ortographicSize.Add(floorIndex, ortographicCache);
        }

        // For example, a cached size of 10 shows the camera at 12.
        mapCamera.orthographicSize = ortographicSize[cachedFloorIndex] + 2f;


        foreach (MapLevelInfo mapInfo in _LevelInfos)
        {
            if (mapInfo.levelID == floorIndex)
            {
                foreach (MapRoomInfo roomInfo in mapInfo._roomInfos)
                {
                    // A room counts as visited when the HUB key "<levelName>_room<id>" exists,
                    // which is the key MapObject adds.
                    if (HUBController.HasKey($"{CurrentLevel.Value.levelName}_room{roomInfo.RoomID}",
                            HUBController.HUBPrefType.Room))
                    {
                        GameObject obj = roomInfo.Pivot;
                        if (!obj.activeSelf)
                        {
                            obj.SetActive(true);
                        }

                        // Every visible room is reset to black; only the current room is tweened
                        // further below.
                        roomInfo.PivotAnim.GetComponent<Renderer>().material.color = Color.black;
                        if (roomInfo.RoomID == currentRoomIndex.Value)
                        {
                            chaheActive = roomInfo.PivotAnim;
                        }

                        // The inverse and forward transforms cancel, so each corner is the
                        // transform's position plus the mesh's local bounds corner. For example,
                        // position (3,1) and bounds max (2,1) give (5,2), and a z rotation of
                        // exactly 180 turns the y value into -2.
                        foreach (MeshFilter filter in roomInfo.Pivot.GetComponentsInChildren<MeshFilter>())
                        {
                            Vector3 maxValue = filter.mesh.bounds.max;
                            Vector3 maxValueInverse =
                                filter.transform.InverseTransformPoint(maxValue);
                            Vector3 max = filter.transform.position +
                                          filter.transform.TransformPoint(maxValueInverse);
                            bool isNegative = filter.transform.rotation.eulerAngles.z == 180;
                            float maxX = max.x;
                            float maxY = isNegative ? -max.y : max.y;
                            if (maxX > maxVal.x)
                            {
                                maxVal.x = maxX;
                            }

                            if (maxY > maxVal.y)
                            {
                                maxVal.y = maxY;
                            }

                            Vector3 minValue = filter.mesh.bounds.min;
                            Vector3 minValueInverse =
                                filter.transform.InverseTransformPoint(minValue);
                            Vector3 min = filter.transform.position +
                                          filter.transform.TransformPoint(minValueInverse);
                            float minX = min.x;
                            float minY = isNegative ? -min.y : min.y;
                            if (minX < minVal.x)
                            {
                                minVal.x = minX;
                            }

                            if (minY < minVal.y)
                            {
                                minVal.y = minY;
                            }
                        }

                        // Updated only when the floor has at least one visited room; otherwise the
                        // value from an earlier Set is kept.
                        _MaxZoom = mapInfo.MaxZoom;
                    }
                    else
                    {
                        if (roomInfo.Pivot.activeSelf)
                        {
                            roomInfo.Pivot.SetActive(false);
                        }
                    }
                }
            }
            else
            {
                // Rooms on every other floor are hidden.
                foreach (MapRoomInfo roomInfo in mapInfo._roomInfos)
                {
                    if (roomInfo.Pivot.activeSelf)
                    {
                        roomInfo.Pivot.SetActive(false);
                    }
                }
            }
        }


        // A hint hides once its _Condition item is collected. Otherwise it shows only when its
        // optional enable item is collected, or always when no enable item is set.
        foreach (MapHintsInfo hintsInfo in _MapHintsInfo)
        {
            if (_ItemCollection.List.Contains((int)hintsInfo._Condition))
            {
                if (hintsInfo.Pivot.gameObject.activeSelf)
                {
                    hintsInfo.Pivot.gameObject.SetActive(false);
                }
            }
            else if (hintsInfo._EnableCondition.HasValue)
            {
                if (_ItemCollection.List.Contains((int)hintsInfo._EnableCondition.Value))
                {
                    if (!hintsInfo.Pivot.gameObject.activeSelf)
                    {
                        hintsInfo.Pivot.gameObject.SetActive(true);
                    }
                }
                else
                {
                    if (hintsInfo.Pivot.gameObject.activeSelf)
                    {
                        hintsInfo.Pivot.gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                if (!hintsInfo.Pivot.gameObject.activeSelf)
                {
                    hintsInfo.Pivot.gameObject.SetActive(true);
                }
            }
        }

        // Midpoint of the box; for example, min (-2,0) and max (6,4) give a center of (2,2).
        Vector3 center = (maxVal + minVal) / 2;

        // The corner boxes are the targets the coroutine tests against the camera frustum.
        boxEdge1.transform.position = new Vector3(minVal.x, minVal.y, 5.5f);
        boxEdge2.transform.position = new Vector3(maxVal.x, maxVal.y, 5.5f);
        boxCenter.transform.position = new Vector3(center.x, center.y, 5.5f);
        // Offsets this object from its stored position by minus the center; a center of (2,2)
        // moves it by (-2,-2).
        this.transform.position = cachedPosition + new Vector3(-center.x, -center.y, 0);

        if (chaheActive != null)
        {
            // Fades black to blue over 1 second and back, looping forever; SetUpdate(true) makes
            // the tween run independently of Unity's time scale.
            tween = chaheActive.GetComponent<Renderer>().material
                .DOColor(Color.blue, 1f)
                .SetLoops(-1, LoopType.Yoyo)
                .SetEase(Ease.Linear)
                .SetUpdate(true);
        }


        // The floor's MaxZoom always caps the displayed size, even when the stored size plus 2 is
        // larger.
        if (mapCamera.orthographicSize > _MaxZoom)
        {
            mapCamera.orthographicSize = _MaxZoom;
        }

        updateMapCoroutine = StartCoroutine(MapUpdateCoroutine());
    }

    private void OnDestroy()
    {
        if (updateMapCoroutine != null)
        {
            StopCoroutine(updateMapCoroutine);
            updateMapCoroutine = null;
        }
    }

    /// <summary>
    /// The override remains after this call; OverrideReset clears it but does not rebuild the map.
    /// </summary>
    public void ShowFloor(int index)
    {
        overrideFloorId = index;
        Set();
    }

    public void OverrideReset()
    {
        overrideFloorId = -1;
    }

    int overrideFloorId = -1;

    private IEnumerator MapUpdateCoroutine()
    {
        while (true)
        {
            // Rebuilds the frustum planes each frame and subtracts 4 from every plane distance
            // before testing the two corner boxes.
            Plane[] planes = GeometryUtilityAllocFree.CalculateFrustumPlanes(mapCamera);

            var planeDatas = new PlaneData[planes.Length];
            for (int i = 0; i < planes.Length; i++)
            {
                planeDatas[i].distance = planes[i].distance;
                planeDatas[i].normal = planes[i].normal;
                planeDatas[i].distance -= 4f;
            }

            var isVisible1 = IsTargetVisible(ref planeDatas,
                boxEdge1.GetComponent<MeshRenderer>());

            var isVisible2 = IsTargetVisible(ref planeDatas,
                boxEdge2.GetComponent<MeshRenderer>());
            if (!isVisible1 || !isVisible2)
            {
                // The growth step is (MaxZoom - 6) / 5, with a minimum of 1: a MaxZoom of 12 adds
                // 1.2 per frame, and 8 gives 0.4, which is raised to 1.
                ortographicSize[cachedFloorIndex] +=
                    Mathf.Clamp((_MaxZoom - 6) / 5, 1, int.MaxValue);
                mapCamera.orthographicSize = ortographicSize[cachedFloorIndex] + 2f;

                if (mapCamera.orthographicSize > _MaxZoom)
                {
                    mapCamera.orthographicSize = _MaxZoom;
                }
            }

            if (isVisible1 && isVisible2)
            {
                isMapSet = true;
            }

            // Runs once per frame until Set or OnDestroy stops it.
            yield return null;
        }
    }

    /// <summary>
    /// Lists, in list order, each floor id with at least one visited room; the break adds each
    /// floor at most once.
    /// </summary>
    public List<int> GetUnlockedFloorsId()
    {
        List<int> ints = new List<int>();
        foreach (MapLevelInfo mapInfo in _LevelInfos)
        {
            foreach (MapRoomInfo roomInfo in mapInfo._roomInfos)
            {
                if (HUBController.HasKey($"{CurrentLevel.Value.levelName}_room{roomInfo.RoomID}",
                        HUBController.HUBPrefType.Room))
                {
                    ints.Add(mapInfo.levelID);
                    break;
                }
            }
        }

        return ints;
    }

    /// <summary>
    /// Adds each floor that has at least one room, once; floors with an empty room list are left
    /// out.
    /// </summary>
    public List<MapLevelInfo> GetAllFloorsInfo()
    {
        List<MapLevelInfo> floors = new List<MapLevelInfo>();
        foreach (MapLevelInfo mapInfo in _LevelInfos)
        {
            foreach (MapRoomInfo roomInfo in mapInfo._roomInfos)
            {
                floors.Add(mapInfo);
                break;
            }
        }

        return floors;
    }

    /// <summary>
    /// Returns the first floor containing the current room, or 0 if none does, whereas Set takes
    /// the last match and falls back to -1.
    /// </summary>
    public int GetCurrentFloorId()
    {
        foreach (MapLevelInfo mapInfo in _LevelInfos)
        {
            foreach (MapRoomInfo roomInfo in mapInfo._roomInfos)
            {
                if (roomInfo.RoomID == currentRoomIndex.Value)
                {
                    return mapInfo.levelID;
                }
            }
        }

        return 0;
    }

    private bool IsTargetVisible(ref PlaneData[] planes, MeshRenderer go)
    {
        return RendererExtensions.IsVisibleFrom(go, ref planes);
    }
}
