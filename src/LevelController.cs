/*
 * Builds a level at runtime from a LevelInfo asset, then keeps its objects cheap to draw.
 * InitLevel resets shared game variables through Clear and applies the level's sky, fog, camera
 * and overlay settings. It then instantiates every element, caches one LevelObjectModelData entry
 * per element in _tmpObject, and starts a coroutine that calls UpdateLevelObject every 0.05
 * seconds. That pass caches renderers, lights, enemies and video players per object the first time
 * it sees them, then fades or toggles them by distance, camera frustum and height difference,
 * using limits from GetDist. Update scales the static FOG_START and FOG_END by fog quality into
 * RenderSettings, and ResetFog changes those statics for another fog type.
 */
using Cinemachine;
using Doozy.Engine.Soundy;
using DTT.Utils.Extensions;
using FXV;
using TalnoDex.Scripts;
using TalnoDex.Scripts.NonPlayer;
using TalnoDex.Scripts.UI;
using JetBrains.Annotations;
using ScriptableObjectArchitecture;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;

public class LevelController : MonoBehaviour
{
    [BackgroundColorELVARO(0f, 0f, 1f, 1f)] [SerializeField] public LevelInfo level;
    /// <summary>
    /// Holds the LevelInfo being built. InitLevel(int) writes it, and every later step reads the
    /// level data from here.
    /// </summary>
    public LevelInfoVariable tmpLevel;

    /// <summary>
    /// Draw limits per object type: drawDistX is the distance cutoff and drawDistY the allowed
    /// height difference. A level can overwrite matching entries in InitLevel, and GetDist falls
    /// back to (20, 20) for a type with no entry.
    /// </summary>
    [BackgroundColorELVARO(1f, 0f, 0f, 1f)] [SerializeField] public List<DistSettings> distSettings;
    /// <summary>
    /// Material given to every generated LOD proxy cube.
    /// </summary>
    [BackgroundColorELVARO] [SerializeField] public Material deafultMaterial;
    /// <summary>
    /// Parent of the generated LOD proxy cubes. Clear reaches them through model_LOD in _tmpObject.
    /// </summary>
    [SerializeField] public GameObject lodParent;
    /// <summary>
    /// Prefab instantiated under mapParent once for each entry in the level's mapObjects.
    /// </summary>
    [SerializeField] public GameObject defaultMapObject;
    [SerializeField] public Transform mapParent;
    [SerializeField] public Transform mapPrefabParent;

    [BackgroundColorELVARO(0f, 0f, 1f, 1f)] [SerializeField] public GameEvent onLevelLoad;
    [SerializeField] public StringGameEvent onLevelNameShow;

    /// <summary>
    /// Decides whether colliders on non-static elements start enabled; static elements are always
    /// created with physics on.
    /// </summary>
    [SerializeField] public BoolReference isPhysicEnabled;
    /// <summary>
    /// When false, UpdateLevelObject treats every cached object as visible and shows every enemy
    /// body.
    /// </summary>
    [SerializeField] public BoolVariable isDynamicLODEnabled;
    [SerializeField] public BoolVariable isHUDDisabledOnLevel;

    [SerializeField] public IntVariable currentRoomIndex;

    [SerializeField] public IntVariable playerHealth;

    [SerializeField] public BoolVariable m_IsFlashLight;

    /// <summary>
    /// InitLevel sets this true for Expedition levels and false otherwise, and for expeditions it
    /// also lifts the tier from Default to Tier1.
    /// </summary>
    [SerializeField] public BoolVariable isExpedtionLevel;
    [SerializeField] public TierTypeVariable tierTypeVariable;

    /// <summary>
    /// Counts collectables of the four key card types as CreateObject spawns them.
    /// </summary>
    [SerializeField] public IntVariable levelCardsAmount;
    /// <summary>
    /// Datapad ids of the LevelObjectPDA components in the level, kept without duplicates.
    /// </summary>
    [SerializeField] public StringCollection CurrentLevelDatapadIds;

    [SerializeField] public BoolVariable levelEnded;

    /// <summary>
    /// Clear zeroes these counters. levelEnemyAmount then becomes the number of objects with a
    /// NonPlayerController plus each WaveController's GetEnemyAmount, and levelSecretAmount counts
    /// SecretObject components.
    /// </summary>
    [SerializeField] public IntVariable levelKillCounter;
    [SerializeField] public IntVariable levelEnemyAmount;
    [SerializeField] public IntVariable levelSecretAmount;

    /// <summary>
    /// UI selection indexes; Clear sets all four to -1.
    /// </summary>
    [SerializeField] public IntVariable selectedUIMemoIndex;

    [SerializeField] public IntVariable selectedUIWeaponIndex;

    [SerializeField] public IntVariable selectedUIEnemyIndex;

    [SerializeField] public IntVariable selectedUIInventoryMenuIndex;

    [SerializeField] public StringVariable playerKilledBy;

    [SerializeField] public HUBDataVariable HubDataVariable;

    [SerializeField] public FloatVariable playerStressLevelVariable;

    [SerializeField] public BoolVariable allowPlayerStressInhabitVariable;

    /// <summary>
    /// While true, distance checks in UpdateLevelObject use playerPositionBeforeMount instead of
    /// the camera position.
    /// </summary>
    [SerializeField] public BoolVariable isVehicleMounted;

    [SerializeField] public Vector3Variable playerPositionBeforeMount;
    
    /// <summary>
    /// Copied from the level's forcePlayerHealth flag at load.
    /// </summary>
    [SerializeField] public BoolVariable forcePlayerHealth;

    [SerializeField] public AudioClipVariable ambientLevelAudioClip;

    /// <summary>
    /// Overlay color used when the level does not force its own.
    /// </summary>
    [SerializeField] public Color32Variable defaultLevelColorOverlay;

    [BackgroundColorELVARO] [SerializeField] public MeshRenderer SkyboxRenderer;
    [SerializeField] public MeshRenderer SkyboxDepthRenderer;
    [SerializeField] public GameObject Moon;
    [SerializeField] public GameObject Sun;
    [SerializeField] public BoundaryManager BoundaryManager;

    [SerializeField] public Image OverLayColor;

    /// <summary>
    /// Supplies the reference position for distance checks while StartLevelEndCutscene.isPlaying.
    /// </summary>
    [SerializeField] public Camera CutsceneCamera;

    /// <summary>
    /// Clear destroys the children of this object on every call, using deferred Destroy instead of
    /// the immediate destruction used for level objects.
    /// </summary>
    [SerializeField] public GameObject CombinedMeshes;
    /// <summary>
    /// Receives each spawned object that carries an ISaveLoadObject component; Clear empties it.
    /// </summary>
    [BackgroundColorELVARO(0f, 0f, 1f, 1f)] [SerializeField] private SaveLoadObjectCollection saveLoadObjectCollection;
    /// <summary>
    /// Collectables found on spawned objects, including a collectable under a LevelObjecLeaver
    /// whose _hasItemCheck is false.
    /// </summary>
    [SerializeField] private CollectableCollection collectableCollection;
    [SerializeField] private GameObjectCollection enemyArrowTargets;
    [SerializeField] private GameObjectCollection missionTargets;
    [SerializeField] private GameObjectCollection waveResupplyPositions;
    
    [BackgroundColorELVARO] [SerializeField] private string _debug;

    /// <summary>
    /// Resource path prefix for level assets: level id 3 loads "LevelConfig_3" from a Resources
    /// folder.
    /// </summary>
    public static string LEVEL_CONFIG_PREFIX = "LevelConfig_";

    /// <summary>
    /// One cache entry per spawned level element, keyed by its LevelObjectInfo. Dictionary.Add
    /// throws on a repeated key, so the same info object must not appear twice in a level's
    /// elements.
    /// </summary>
    private Dictionary<LevelObjectInfo, LevelObjectModelData> _tmpObject = new Dictionary<LevelObjectInfo, LevelObjectModelData>();

    /// <summary>
    /// Shader property id looked up once and reused for every alpha read and write.
    /// </summary>
    private static readonly int ColorProperty = Shader.PropertyToID("_Color");

    /// <summary>
    /// Handle of the running UpdateCoroutine, kept so that both InitLevel and Clear can stop it.
    /// </summary>
    private Coroutine _updateCoroutine;

    /// <summary>
    /// Light draw limits from GetDist, computed in InitLevel after the level's overrides are
    /// applied. x bounds the distance from the camera and y bounds the height difference.
    /// </summary>
    private Vector3 ligthDist;
    private Vector3 shadowDist;

    /// <summary>
    /// Last fog distances written to RenderSettings, so Update writes only when a scaled value
    /// changes.
    /// </summary>
    private float _prevStart;
    private float _prevEnd;

    /// <summary>
    /// Unscaled fog distances shared by all instances. InitLevel and ResetFog set them, and Update
    /// applies them.
    /// </summary>
    public static float FOG_START;
    public static float FOG_END;

    /// <summary>
    /// Copied from the level. When true, UpdateLevelObject scales distance cutoffs by the current
    /// distance quality.
    /// </summary>
    private bool distQualityOptimization;
    /// <summary>
    /// Cached in InitLevel; UpdateLevelObject does nothing while it is null.
    /// </summary>
    private Camera mainCamera;

    public void OnDestroy()
    {
        // Passes true so Clear resets all state but does not destroy the cached models and LOD
        // objects one by one.
        Clear(true);
    }

    public void InitLevel(int levelId)
    {
        // Cursor locking is withdrawn while loading and granted again in OnLevelLoadEnd.
        CursorManager.ReportCursorLockingAuthorisation(this, false);

        // If no asset has this name, or it is not a LevelInfo, the cast yields null and nothing is
        // built; cursor locking stays withdrawn.
        LevelInfo info = Resources.Load(LEVEL_CONFIG_PREFIX + levelId) as LevelInfo;

        if (info != null)
        {
            tmpLevel.Value = info;
            InitLevel();
        }
    }

    /// <summary>
    /// Runs until Clear or a later InitLevel stops it. The 0.05 second wait means visibility and
    /// fades update about twenty times a second, not every frame.
    /// </summary>
    public IEnumerator UpdateCoroutine()
    {
        while (true)
        {
            UpdateLevelObject();
            yield return new WaitForSeconds(0.05f);
        }
    }

    public void InitLevel()
    {
        // Cached first because the clipping plane settings below and every UpdateLevelObject pass
        // read it.
        mainCamera = Camera.main;

        CursorManager.ReportCursorLockingAuthorisation(this, false);
        SoundyManager.StopAllSounds();

        AudioListener.volume = 1;
        AudioListener.pause = false;

        // Clear runs before any new object is spawned, so counters, collections and models from a
        // previous level are gone and the old coroutine is stopped. ResetFog then loads the
        // current level's Default fog.
        Clear();
        ResetFog();

        List<MeshFilter> combinedMeshes = new List<MeshFilter>();

        // Only a level with at least one element gets scene setup. Otherwise the load events still
        // fire and the update coroutine still starts over an empty cache.
        if (tmpLevel != null && tmpLevel.Value.elements != null && tmpLevel.Value.elements.Count > 0)
        {
            if (tmpLevel.Value.levelType == LevelType.Expedition)
            {
                // An expedition keeps a tier chosen earlier and replaces only Default with Tier1;
                // any other level type resets the tier to Default.
                if (tierTypeVariable.Value == TierType.Default)
                {
                    tierTypeVariable.Value = TierType.Tier1;
                }
                isExpedtionLevel.Value = true;
            }
            else
            {
                tierTypeVariable.Value = TierType.Default;
                isExpedtionLevel.Value = false;
            }
            
            SkyboxRenderer.sharedMaterial = tmpLevel.Value.fogInfo._SkyboxMax;
            SkyboxDepthRenderer.sharedMaterial = tmpLevel.Value.fogInfo._SkyboxMax;
            SkyboxRenderer.gameObject.SetActive(tmpLevel.Value.fogInfo._IsSkyBoxEnabled);

            Moon.gameObject.SetActive(tmpLevel.Value.fogInfo._IsMoonEnabled);
            Moon.transform.rotation = Quaternion.Euler(tmpLevel.Value.fogInfo._MoonAngleVector);

            Sun.gameObject.SetActive(tmpLevel.Value.fogInfo._IsSunEnabled);
            Sun.transform.rotation = Quaternion.Euler(tmpLevel.Value.fogInfo._SunAngleVector);

            BoundaryManager._Dimensions = tmpLevel.Value.boundaryInfo.size;
            BoundaryManager._Centre = tmpLevel.Value.boundaryInfo.postion;

            mainCamera.nearClipPlane = tmpLevel.Value.fogInfo.CameraClippingPlanes_Near;
            mainCamera.farClipPlane = tmpLevel.Value.fogInfo.CameraClippingPlanes_Far;

            mainCamera.backgroundColor = tmpLevel.Value.fogInfo._CameraClsColor;
            
            // The Default fog distances are stored here; Update turns them into RenderSettings
            // values on a later frame.
            var settings = tmpLevel.Value.fogInfo.GetFogParameters(FogDataInfo.FogType.Default);

            if (settings != null)
            {
                FOG_START = settings.MinDist;
                FOG_END = settings.MaxDist;
            }

            if (tmpLevel.Value.forceOverlayColor)
            {
                OverLayColor.color = tmpLevel.Value.overlayColor;
            }
            else
            {
                OverLayColor.color = defaultLevelColorOverlay.Value;
            }

            distQualityOptimization = tmpLevel.Value.enableDistQualityMultiplier;

            // Overrides change the matching shared DistSettings entries in place, so every entry
            // of that type takes the level's values and later GetDist calls see them. Example: an
            // override for Light with (40, 8) makes GetDist(Light) return (40, 8).
            if (tmpLevel.Value.distSettingsToOverride != null && tmpLevel.Value.distSettingsToOverride.Count > 0)
            {
                foreach (var setting in tmpLevel.Value.distSettingsToOverride)
                {
                    for (int i = 0; i < distSettings.Count; i++)
                    {
                        if (distSettings[i].type == setting.type)
                        {
                            distSettings[i].drawDistX = setting.drawDistX;
                            distSettings[i].drawDistY = setting.drawDistY;
                        }
                    }
                }
            }

            // Must come after the overrides above, or lights would use the inspector values.
            ligthDist = GetDist(GameLevelObjectType.Light);
            shadowDist = GetDist(GameLevelObjectType.Shadows);

            forcePlayerHealth.Value = tmpLevel.Value.forcePlayerHealth;
            currentRoomIndex.Value = 0;
            // Player health is derived from the hub vitality level on each load.
            playerHealth.Value = AlgorithmsHolder.GetPlayerVitalityValue(HubDataVariable.Value.vitalityLevel);

            isHUDDisabledOnLevel.Value = tmpLevel.Value.levelType == LevelType.HUB;
            
            ambientLevelAudioClip.Value = tmpLevel.Value.levelAmbient;

            // counter becomes structIndex, the element's position in the elements list.
            int counter = 0;
            
            foreach (var element in tmpLevel.Value.elements)
            {
                var data = new LevelObjectModelData();
                
                // Non-static elements get a proxy cube built from the eight stored bound points of
                // lODObjectDataInfo. UpdateLevelObject uses this cube's renderer bounds and
                // transform for its distance and frustum tests.
                if (!element.IsStatic)
                {
                    var lod_model_parent = new GameObject();
                    lod_model_parent.transform.position = new Vector3(0, 0, 0);

                    var meshRenderer = lod_model_parent.AddComponent<MeshRenderer>();
                    meshRenderer.material = deafultMaterial;
                    var filter = lod_model_parent.AddComponent<MeshFilter>();
                    filter.mesh = new Mesh();

                    filter.mesh.vertices = new Vector3[]
                    {
                        element.lODObjectDataInfo.boundPoint1,
                        element.lODObjectDataInfo.boundPoint2,
                        element.lODObjectDataInfo.boundPoint3,
                        element.lODObjectDataInfo.boundPoint4,
                        element.lODObjectDataInfo.boundPoint5,
                        element.lODObjectDataInfo.boundPoint6,
                        element.lODObjectDataInfo.boundPoint7,
                        element.lODObjectDataInfo.boundPoint8
                    };
                    // The indices refer to the vertex array above by position, so reordering the
                    // boundPoint entries changes the faces.
                    filter.mesh.triangles = new int[]
                    {
                        0, 7, 4, 0, 3, 7, 5, 1, 3, 3, 1, 7, 7, 1, 4, 4, 1, 6, 5, 3, 2, 2, 3, 0, 0, 4, 2, 2, 4, 6, 1, 5,
                        2, 6, 1, 2
                    };
                    // Normals are computed from the final triangle layout.
                    filter.mesh.Optimize();
                    filter.mesh.RecalculateNormals();

                    lod_model_parent.name = element.Tag + "_Cube";
                    lod_model_parent.transform.parent = lodParent.transform;
                    // The transform is applied after parenting, so position is in world space
                    // while rotation and scale are relative to lodParent.
                    lod_model_parent.transform.position = element.Postion;
                    lod_model_parent.transform.localEulerAngles = element.Rotation;
                    lod_model_parent.transform.localScale = element.Scale;

                    data.model_LOD = meshRenderer;
                    data.model_LOD_Transform = meshRenderer.transform;
                    data.instanceID = lod_model_parent.GetInstanceID();
                    // The proxy's instance id goes to CreateObject, and for these elements physics
                    // follows isPhysicEnabled.
                    data.model = CreateObject(element, isPhysicEnabled.Value, data.instanceID);
                }
                else
                {
                    // Static elements get no proxy cube. A throwaway GameObject is created only to
                    // obtain an instance id and is then destroyed at once. Their physics stays on,
                    // and because model_LOD stays null, UpdateLevelObject never fills their
                    // renderer cache.
                    var lod_model_parent = new GameObject();
                    data.instanceID = lod_model_parent.GetInstanceID();
                    DestroyImmediate(lod_model_parent);
                    data.model = CreateObject(element, true, data.instanceID);
                }

                // Relies on the LevelObjectType component that CreateObject always adds. The
                // meshes of Decoration objects are gathered into combinedMeshes.
                if (data.model.GetComponent<LevelObjectType>().objectType == GameLevelObjectType.Decoration)
                {
                    List<MeshFilter> meshFilters = GetAllCombinedMeshes(data.model);
                    if (meshFilters != null && meshFilters.Count > 0)
                    {
                        combinedMeshes.AddRange(meshFilters);
                    }
                }

                if (data.model.GetComponent<ISaveLoadObject>() != null)
                {
                    ISaveLoadObject saveObj = data.model.GetComponent<ISaveLoadObject>();
                    saveLoadObjectCollection.Add(saveObj, true);
                }

                // The layer is read once here. UpdateLevelObject compares this cached value, so a
                // later layer change on the model is not seen.
                data.modelLayer = data.model.layer;
                
                data.structIndex = counter;

                _tmpObject.Add(element, data);

                counter++;
            }

            // Each map entry gets a copy of defaultMapObject. A tag such as "Room12" gives the
            // MapObject id 12; a tag that is not a number after removing "Room" leaves the id
            // unchanged.
            if (tmpLevel.Value.mapObjects != null && tmpLevel.Value.mapObjects.Count > 0)
            {
                foreach (var mapObject in tmpLevel.Value.mapObjects)
                {
                    var pr = Instantiate(defaultMapObject, mapParent);
                    pr.transform.position = mapObject.Postion;
                    pr.transform.localScale = mapObject.Scale;
                    pr.transform.localEulerAngles = mapObject.Rotation;

                    pr.name = mapObject.Tag;

                    if (pr == null)
                    {
                        break;
                    }

                    MapObject mapObj = pr.GetComponent<MapObject>();
                    if (mapObj != null && int.TryParse(mapObject.Tag.Replace("Room", string.Empty), out var index))
                    {
                        mapObj.id = index;
                    }
                }
            }

            // A level map prefab, if there is one, is placed at a fixed position with no rotation
            // and unit scale.
            if (tmpLevel.Value.levelMapPrefab != null)
            {
                var obj = Instantiate(tmpLevel.Value.levelMapPrefab, mapPrefabParent);
                obj.transform.position = new Vector3(0, 0.65f, 5.5f);
                obj.transform.localScale = Vector3.one;
                obj.transform.localEulerAngles = Vector3.zero;
            }

            // This only turns the flashlight on; a level without the flag leaves the current
            // value.
            if (tmpLevel.Value.forceFlashlightEnabled)
            {
                m_IsFlashLight.Value = true;
            }
        }

        var count = combinedMeshes.Count;
        // Both events fire whether or not the level had elements.
        onLevelLoad?.Raise();
        onLevelNameShow?.Raise(tmpLevel?.Value.levelNameKey);

        // Stops any coroutine still running, then starts a fresh one by name.
        // StartCoroutine(string) finds the UpdateCoroutine method by its name.
        if (_updateCoroutine != null)
        {
            StopCoroutine(_updateCoroutine);
            _updateCoroutine = null;
        }

        _updateCoroutine = StartCoroutine("UpdateCoroutine");
    }

    /// <summary>
    /// Renumbers the render queues of all materials on child renderers. Distinct queues are sorted
    /// ascending; 3001 keeps its value and every other queue takes the next number from 3002 up.
    /// Example: queues 2000, 3001 and 3005 become 3002, 3001 and 3003. Renderer.materials returns
    /// per-renderer instances, so the shared material assets are not renumbered.
    /// </summary>
    private void UpdateMaterials()
    {
        Renderer[] renderers = GetComponentsInChildren<Renderer>();

        //sort and reset RenderQueues
        Dictionary<int, int> order = new Dictionary<int, int>();

        if (renderers.Length > 0)
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                if (renderers[i].materials != null && renderers[i].materials.Length > 0)
                {
                    foreach (var material in renderers[i].materials)
                    {
                        if (!order.ContainsKey(material.renderQueue))
                        {
                            order.Add(material.renderQueue, 0);
                        }
                    }
                }
            }
        }

        if (order.Count > 0)
        {
            // Ascending order keeps the original relative order of the queues in the new
            // numbering.
            var sortedOrder = order.Select(p => p.Key).OrderBy(k => k).ToList();

            int startIndex = 3002;
            foreach (var index in sortedOrder)
            {
                if (index == 3001)
                {
                    order[index] = 3001;

                    Debug.LogError("Convert from " + index + " to " + order[index]);
                }
                else
                {
                    order[index] = startIndex;

                    Debug.LogError("Convert from " + index + " to " + order[index]);

                    startIndex++;
                }
            }

            if (renderers.Length > 0)
            {
                for (int i = 0; i < renderers.Length; i++)
                {
                    if (renderers[i].materials != null && renderers[i].materials.Length > 0)
                    {
                        foreach (var material in renderers[i].materials)
                        {
                            if (order.ContainsKey(material.renderQueue))
                            {
                                material.renderQueue = order[material.renderQueue];
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Resets every shared per-level variable and collection, destroys spawned objects and stops
    /// the update coroutine. InitLevel calls it before building, and OnDestroy calls it with
    /// isOnDestroy true.
    /// </summary>
    private void Clear(bool isOnDestroy = false)
    {
        levelEnded.Value = false;
        levelKillCounter.Value = 0;
        levelEnemyAmount.Value = 0;
        levelCardsAmount.Value = 0;
        levelSecretAmount.Value = 0;
        selectedUIMemoIndex.Value = -1;
        selectedUIWeaponIndex.Value = -1;
        selectedUIEnemyIndex.Value = -1;
        selectedUIInventoryMenuIndex.Value = -1;
        playerKilledBy.Value = string.Empty;
        allowPlayerStressInhabitVariable.Value = true;
        playerStressLevelVariable.Value = 0;

        CurrentLevelDatapadIds.List.Clear();
        collectableCollection.List.Clear();
        enemyArrowTargets.List.Clear();
        waveResupplyPositions.List.Clear();
        missionTargets.List.Clear();

        saveLoadObjectCollection.List.Clear();

        // Clear previous objects
        if (transform.childCount > 0)
        {
            // i-- followed by i++ leaves i at 0, so each pass destroys the first child.
            // DestroyImmediate removes it at once, childCount drops, and the loop ends when no
            // children remain. This removes every element model, because CreateObject parents the
            // models to this transform.
            for (var i = 0; i < transform.childCount; i--, i++)
            {
                DestroyImmediate(transform.GetChild(i).gameObject);
            }
        }
        
        // The children are copied into a list first, so the destroy loop does not walk the child
        // list while it changes. Destroy takes effect at the end of the frame.
        List<GameObject> cleanList = new List<GameObject>();

        for (int i = 0; i < CombinedMeshes.transform.childCount; i++)
        {
            cleanList.Add(CombinedMeshes.transform.GetChild(i).gameObject);
        }

        foreach (var item in cleanList)
        {
            Destroy(item);
        }

        if (_tmpObject.Count > 0)
        {
            // On destroy, only the cache is emptied; the objects are not destroyed one by one.
            if (!isOnDestroy)
            {
                foreach (var pair in _tmpObject)
                {
                    if (pair.Value.model != null)
                    {
                        DestroyImmediate(pair.Value.model);
                    }

                    if (pair.Value.model_LOD != null)
                    {
                        DestroyImmediate(pair.Value.model_LOD.gameObject);
                    }
                }
            }

            _tmpObject.Clear();
        }

        // Unloading assets and forcing a garbage collection run on every Clear, both at load and
        // at destroy.
        Resources.UnloadUnusedAssets();
        GC.Collect();

        if (_updateCoroutine != null)
        {
            StopCoroutine(_updateCoroutine);
            _updateCoroutine = null;
        }
    }

    /// <summary>
    /// Toggles colliders only on non-static elements and records the state in isPhysicEnabled;
    /// static elements keep their colliders. Entries whose model has been destroyed are skipped.
    /// </summary>
    public void SetPhysic(bool isEnabled)
    {
        foreach (var pair in _tmpObject)
        {
            if (!pair.Key.IsStatic)
            {
                _tmpObject[pair.Key].isPhysicEnabled = isEnabled;

                if (_tmpObject[pair.Key].model != null)
                {
                    var colliders = _tmpObject[pair.Key].model.GetComponentsInChildren<Collider>();
                    if (colliders != null && colliders.Length > 0)
                    {
                        for (int i = 0; i < colliders.Length; i++)
                        {
                            colliders[i].enabled = isEnabled;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Instantiates one element under this controller, applies its transform, and registers what it
    /// carries: spawn point, colliders, save id, object type, enemy, datapad, collectable, secret
    /// and wave components. It increments the shared counters, so it must run after Clear has
    /// zeroed them.
    /// </summary>
    private GameObject CreateObject(LevelObjectInfo info, bool isPhysicEnabled, int instanceID, bool onInit = false)
    {
        var newObj = Instantiate(info.Prefab, transform);
        newObj.transform.position = info.Postion;
        newObj.transform.localScale = info.Scale;
        // Position is in world space, while scale and rotation are relative to this controller.
        newObj.transform.localEulerAngles = info.Rotation;
        newObj.name = info.Tag;

        newObj.GetComponent<PlayerSpawnPointSetter>()?.Set();


        // Colliders are only switched off here; when physics is requested, the prefab's collider
        // state is kept.
        if (!isPhysicEnabled)
        {
            var colliders = newObj.GetComponentsInChildren<Collider>();
            if (colliders != null && colliders.Length > 0)
            {
                for (int i = 0; i < colliders.Length; i++)
                {
                    colliders[i].enabled = isPhysicEnabled;
                }
            }
        }

        // Both added components use HideAndDontSave, so they are hidden in the hierarchy and
        // inspector and are not saved with the scene. LevelObjectType carries the type that
        // InitLevel and UpdateLevelObject read.
        var saveIDComponent = newObj.AddComponent<SaveIDComponent>();
        saveIDComponent.saveID = info.SaveID;
        saveIDComponent.hideFlags = HideFlags.HideAndDontSave;

        var objectType = newObj.AddComponent<LevelObjectType>();
        objectType.objectType = info.ObjectType;
        objectType.hideFlags = HideFlags.HideAndDontSave;

        if (newObj.GetComponent<NonPlayerController>() != null)
        {
            levelEnemyAmount.Value += 1;
        }

        // A datapad id is added only if it is not already present.
        var objPda = newObj.GetComponent<LevelObjectPDA>();
        if (objPda != null)
        {
            if (!CurrentLevelDatapadIds.List.Contains(objPda.pda.id))
            {
                CurrentLevelDatapadIds.List.Add(objPda.pda.id);
            }
        }

        var collectable = newObj.GetComponent<Collectable>();

        if (collectable != null)
        {
            // Only the four key card types add to levelCardsAmount, but every collectable, card or
            // not, goes into collectableCollection.
            if (collectable._CollectionType == Collectable.CollectionType.BlackCard
                || collectable._CollectionType == Collectable.CollectionType.BlueCard
                || collectable._CollectionType == Collectable.CollectionType.RedCard
                || collectable._CollectionType == Collectable.CollectionType.YellowCard)
            {
                levelCardsAmount.Value += 1;
            }

            collectableCollection.List.Add(collectable);
        }

        // A leaver with _hasItemCheck false contributes the first collectable found on itself or
        // its children, without counting it as a card.
        var leaver = newObj.GetComponent<LevelObjecLeaver>();
        if (leaver != null && !leaver._hasItemCheck)
        {
            var item = leaver.GetComponentInChildren<Collectable>();

            if (item != null)
            {
                collectableCollection.List.Add(item);
            }
        }

        if (newObj.GetComponent<SecretObject>() != null)
        {
            levelSecretAmount.Value += 1;
        }

        // A wave controller adds the enemies it reports on top of any NonPlayerController on the
        // same object.
        var wc = newObj.GetComponent<WaveController>();
        if (wc != null)
        {
            levelEnemyAmount.Value += wc.GetEnemyAmount();
        }

        return newObj;
    }

    /// <summary>
    /// Runs one visibility and fade pass over all cached objects. For each entry it first does the
    /// one-time lookups guarded by the check flags. It then shows or hides renderers, sets shadows,
    /// fades lights, and toggles enemy bodies and video players relative to a reference position.
    /// </summary>
    public void UpdateLevelObject()
    {
        // Nothing changes while the pause menu or inventory is open, so fades stop there.
        if (Pause.IsPauseVisible || Inventory.IsInventoryVisible)
        {
            return;
        }

        var deltaTime = Time.deltaTime;

        float multiplier = 1;
        // The quality multiplier scales the distance cutoffs (dist.x and ligthDist.x) but not the
        // height limits.
        if (distQualityOptimization)
        {
            multiplier = AlgorithmsHolder.GetCurrentDistQuality();
        }

        if (mainCamera == null) { return; }

        // The frustum planes are copied into PlaneData structs, which IsVisibleFrom_light takes by
        // ref.
        var planes = GeometryUtilityAllocFree.CalculateFrustumPlanes(mainCamera);

        PlaneData[] planeDatas = new PlaneData[planes.Length];

        for (int i = 0; i < planes.Length; i++)
        {
            planeDatas[i].distance = planes[i].distance;
            planeDatas[i].normal = planes[i].normal;
        }

        var cameraPosition = mainCamera.transform.position;

        // While a vehicle is mounted, distances are measured from the position stored before
        // mounting. A running end cutscene overrides both with its camera position and a fixed
        // multiplier of 2.
        if (isVehicleMounted.Value)
        {
            cameraPosition = playerPositionBeforeMount.Value;
        }

        if (StartLevelEndCutscene.isPlaying)
        {
            multiplier = 2;
            cameraPosition = CutsceneCamera.transform.position;
        }

        foreach (var pair in _tmpObject)
        {
            var modelData = pair.Value;

            // Entries whose model was destroyed are skipped.
            if (modelData.model == null) continue;

            if (!modelData.renderersComponentCheck)
            {
                // Renderer caches are filled only for non-static models (those with a LOD cube)
                // without a RuntimeMeshOptimizer. For other models renderers stays null, and the
                // whole visibility section below is skipped for them.
                if (modelData.renderers == null && modelData.model_LOD != null && modelData.model.GetComponent<RuntimeMeshOptimizer>() == null)
                {
                    // Each renderer's original shadow casting and receiving are stored twice. The
                    // plain arrays keep the originals, and the Current arrays mirror what was last
                    // written, so a renderer property is set only when the wanted value differs.
                    modelData.renderers = modelData.model.GetComponentsInChildren<MeshRenderer>();
                    modelData.materials = new Material[modelData.renderers.Length];

                    modelData.reciveShadows = new bool[modelData.renderers.Length];
                    modelData.currentReceiveShadows = new bool[modelData.renderers.Length];

                    modelData.ShadowCastingModes = new UnityEngine.Rendering.ShadowCastingMode[modelData.renderers.Length];
                    modelData.CurrentShadowCastingModes = new UnityEngine.Rendering.ShadowCastingMode[modelData.renderers.Length];

                    // Models on layer 21 start fully transparent: each material with _Color has
                    // its alpha saved in renderAlpha and set to 0, then fades in later.
                    // Renderer.material returns a per-renderer instance, so the shared material is
                    // not changed.
                    if (modelData.modelLayer == 21)
                    {
                        if (modelData.renderers != null && modelData.renderers.Length > 0)
                        {
                            modelData.renderAlpha = new float[modelData.renderers.Length];
                            for (int i = 0; i < modelData.renderers.Length; i++)
                            {
                                modelData.materials[i] = modelData.renderers[i].material;

                                if (modelData.materials[i].HasProperty(ColorProperty))
                                {
                                    var color = modelData.materials[i].GetColor(ColorProperty);
                                    modelData.renderAlpha[i] = color.a;
                                    color.a = 0;
                                    modelData.materials[i].color = color;
                                }

                                modelData.reciveShadows[i] = modelData.renderers[i].receiveShadows;

                                modelData.currentReceiveShadows[i] = modelData.renderers[i].receiveShadows;

                                modelData.ShadowCastingModes[i] = modelData.renderers[i].shadowCastingMode;
                                modelData.CurrentShadowCastingModes[i] = modelData.renderers[i].shadowCastingMode;
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < modelData.renderers.Length; i++)
                        {
                            modelData.reciveShadows[i] = modelData.renderers[i].receiveShadows;

                            modelData.currentReceiveShadows[i] = modelData.renderers[i].receiveShadows;

                            modelData.ShadowCastingModes[i] = modelData.renderers[i].shadowCastingMode;
                            modelData.CurrentShadowCastingModes[i] = modelData.renderers[i].shadowCastingMode;
                        }
                    }
                }

                modelData.renderersComponentCheck = true;
            }

            // objectType is read from the LevelObjectType added in CreateObject unless it is
            // already set.
            if (!modelData.objectTypeSet)
            {
                if (modelData.objectType == GameLevelObjectType.None)
                {
                    modelData.objectType = modelData.model.GetComponent<LevelObjectType>().objectType;
                }

                modelData.objectTypeSet = true;
            }

            if (!modelData.lightComponentCheck)
            {
                // Each light's shadow mode is saved. Lights not on layer 20 also have their
                // intensity saved and set to 0, so they fade in once the reference point is in
                // range.
                if (modelData.lights == null)
                {
                    modelData.lights = modelData.model.GetComponentsInChildren<Light>();
                    if (modelData.lights != null && modelData.lights.Length > 0)
                    {
                        modelData.lightIntensivity = new float[modelData.lights.Length];
                        modelData.lightShadowType = new LightShadows[modelData.lights.Length];

                        for (int i = 0; i < modelData.lights.Length; i++)
                        {
                            modelData.lightShadowType[i] = modelData.lights[i].shadows;

                            if (modelData.lights[i].gameObject.layer != 20)
                            {
                                modelData.lightIntensivity[i] = modelData.lights[i].intensity;
                                modelData.lights[i].intensity = 0;
                            }
                            else
                            {
                                if (pair.Value.lights[i].gameObject.layer == 21)
                                {
                                    modelData.lightIntensivity[i] = modelData.lights[i].range;
                                    modelData.lights[i].range = 0;
                                }
                            }
                        }
                    }

                }

                modelData.lightComponentCheck = true;
            }

            // Objects with a LevelObjectCollider or VolumeFogGroup are marked as collider objects,
            // and the visible branch below never enables or fades in their renderers.
            if (!modelData.isColliderObjectCheck)
            {
                if (modelData.model.GetComponent<LevelObjectCollider>() != null)
                {
                    modelData.isColliderObject = true;
                }
                else if (modelData.model.GetComponent<FXV.VolumeFogGroup>() != null)
                {
                    modelData.isColliderObject = true;
                }
                else
                {
                    modelData.isColliderObject = false;
                }

                modelData.isColliderObjectCheck = true;
            }

            if (!modelData.enemyCheck)
            {
                if (modelData.enemyController == null)
                {
                    // Enemy bodies start hidden; the enemy step at the end of this pass decides
                    // whether to show them.
                    modelData.enemyController = modelData.model.GetComponent<NonPlayerController>();

                    modelData.enemyController?.SetBodyVisibilityState(false);

                    if (modelData.enemyController != null)
                    {
                        modelData.isEnemySet = true;
                    }
                }

                modelData.enemyCheck = true;
            }

            if (!modelData.videoPlayerCheck)
            {
                if (modelData.videoPlayer == null)
                {
                    // A video player on the model or a child starts disabled and is enabled only
                    // within 10 units of the reference point.
                    modelData.videoPlayer = modelData.model.GetComponentInChildren<VideoPlayer>();

                    if (modelData.videoPlayer != null)
                    {
                        modelData.isVideoPlayerSet = true;
                        modelData.videoPlayer.enabled = false;
                    }
                }

                modelData.videoPlayerCheck = true;
            }

            var renderers = modelData.renderers;
            var materials = modelData.materials;
            var renderAlpha = modelData.renderAlpha;

            var ShadowCastingModes = modelData.ShadowCastingModes;
            var CurrentShadowCastingModes = modelData.CurrentShadowCastingModes;

            var currentReceiveShadows = modelData.currentReceiveShadows;
            var reciveShadows = modelData.reciveShadows;

            var lights = modelData.lights;
            var lightIntensivity = modelData.lightIntensivity;
            var lightShadowType = modelData.lightShadowType;

            // Only entries with a renderer cache take part in the visibility section.
            bool isTargetVisiable = false;
            if (renderers != null && renderers.Length > 0)
            {
                var type = modelData.objectType;

                // The draw limits come from GetDist once per object, unless OnDistSettingOverride
                // replaces them.
                if (!modelData.distCheck)
                {
                    modelData.dist = GetDist(type);

                    modelData.distCheck = true;
                }


                // The proxy cube's world bounds are cached on the first pass and reused on every
                // later one; the position below is read on each pass.
                if (!modelData.boundsSet)
                {
                    var bounds = modelData.model_LOD.bounds;
                    modelData.boundsCenter = bounds.center;
                    modelData.boundsExtens = bounds.extents;

                    modelData.boundsSet = true;
                }

                var position = modelData.model_LOD_Transform.position;

                if (isDynamicLODEnabled.Value)
                {
                    // With dynamic LOD on, visibility depends on distance, height and the camera
                    // frustum, and the distance cutoff is scaled by multiplier.
                    isTargetVisiable = IsTargetVisible(cameraPosition, ref planeDatas, modelData.model_LOD, modelData.dist * multiplier, position, modelData.boundsCenter, modelData.boundsExtens);
                }
                else
                {
                    isTargetVisiable = true;
                }

                if (isTargetVisiable)
                {
                    for (int i = 0; i < renderers.Length; i++)
                    {
                        // Shadows are kept only near the reference point. Within 10 units each
                        // renderer gets its original casting and receiving back; beyond that, both
                        // are switched off.
                        var dist = Vector3.Distance(cameraPosition, position);

                        if (ShadowCastingModes != null && dist < 10f)
                        {
                            if (CurrentShadowCastingModes[i] != ShadowCastingModes[i])
                            {
                                renderers[i].shadowCastingMode = ShadowCastingModes[i];
                                CurrentShadowCastingModes[i] = ShadowCastingModes[i];
                            }
                        }
                        else
                        {
                            if (CurrentShadowCastingModes[i] != UnityEngine.Rendering.ShadowCastingMode.Off)
                            {
                                renderers[i].shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                                CurrentShadowCastingModes[i] = UnityEngine.Rendering.ShadowCastingMode.Off;
                            }
                        }

                        if (reciveShadows != null && dist < 10f)
                        {
                            if (currentReceiveShadows[i] != reciveShadows[i])
                            {
                                renderers[i].receiveShadows = reciveShadows[i];
                                currentReceiveShadows[i] = reciveShadows[i];
                            }
                        }
                        else
                        {
                            if (currentReceiveShadows[i])
                            {
                                renderers[i].receiveShadows = false;
                                currentReceiveShadows[i] = false;
                            }
                        }

                        // Visible non-collider renderers are enabled, or on layer 21 their alpha
                        // rises toward the saved value. Example: a saved alpha of 0.8 and
                        // deltaTime of 0.02 add 0.032 per pass, so a full fade takes 25 passes.
                        if (!modelData.isColliderObject)
                        {
                            if (modelData.modelLayer == 21)
                            {
                                if (modelData.materials[i].HasProperty(ColorProperty))
                                {
                                    var color = modelData.materials[i].GetColor(ColorProperty);
                                    color.a = Mathf.Clamp(color.a + (deltaTime * renderAlpha[i] * 2f), 0, renderAlpha[i]);
                                    modelData.materials[i].SetColor(ColorProperty, color);
                                }
                                else
                                {
                                    if (!renderers[i].enabled)
                                    {
                                        renderers[i].enabled = true;
                                    }
                                }
                            }
                            else
                            {
                                if (!renderers[i].enabled)
                                {
                                    renderers[i].enabled = true;
                                }
                            }
                        }
                    }
                }
                else if (type == GameLevelObjectType.Decoration || type == GameLevelObjectType.Door)
                {
                    // An object out of view is hidden only if it is a Decoration or a Door; other
                    // types keep whatever renderer state they had. Hiding also switches off
                    // shadows and, on layer 21, lowers alpha toward 0 at the same rate.
                    for (int i = 0; i < renderers.Length; i++)
                    {
                        if (CurrentShadowCastingModes[i] != UnityEngine.Rendering.ShadowCastingMode.Off)
                        {
                            renderers[i].shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                            CurrentShadowCastingModes[i] = UnityEngine.Rendering.ShadowCastingMode.Off;
                        }

                        if (currentReceiveShadows[i])
                        {
                            renderers[i].receiveShadows = false;
                            currentReceiveShadows[i] = false;
                        }

                        if (modelData.modelLayer == 21)
                        {
                            if (materials[i].HasProperty(ColorProperty))
                            {
                                var color = materials[i].GetColor(ColorProperty);
                                color.a = Mathf.Clamp(color.a - (deltaTime * renderAlpha[i] * 2f), 0, renderAlpha[i]);
                                materials[i].SetColor(ColorProperty, color);
                            }
                            else
                            {
                                if (renderers[i].enabled)
                                {
                                    renderers[i].enabled = false;
                                }
                            }
                        }
                        else
                        {
                            if (renderers[i].enabled)
                            {
                                renderers[i].enabled = false;
                            }
                        }
                    }
                }
            }

            // A light is in range when it is closer than ligthDist.x times multiplier and within
            // ligthDist.y in height. Lights not on layer 20 change by 15 units of intensity per
            // second of deltaTime, clamped between 0 and the saved intensity. Example: deltaTime
            // 0.02 gives a step of 0.3, so a saved intensity of 3 returns in 10 passes.
            if (lights != null && lights.Length > 0)
            {
                for (int i = 0; i < lights.Length; i++)
                {
                    var position = lights[i].transform.position;
                    bool isInLightRange = (Vector3.Distance(cameraPosition, position) < (ligthDist.x * multiplier))
                                && (Math.Abs(cameraPosition.y - position.y) < ligthDist.y);

                    if (lights[i].gameObject.layer != 20)
                    {
                        if (isInLightRange)
                        {
                            lights[i].intensity = Mathf.Clamp(lights[i].intensity + (Time.deltaTime * 15), 0, lightIntensivity[i]);
                        }
                        else
                        {
                            lights[i].intensity = Mathf.Clamp(lights[i].intensity - (Time.deltaTime * 15), 0, lightIntensivity[i]);
                        }
                    }
                    else
                    {
                        if (lights[i].gameObject.layer == 21)
                        {
                            if (isInLightRange)
                            {
                                lights[i].range = Mathf.Clamp(lights[i].range + (Time.deltaTime * 15), 0, lightIntensivity[i]);
                            }
                            else
                            {
                                lights[i].range = Mathf.Clamp(lights[i].range - (Time.deltaTime * 15), 0, lightIntensivity[i]);
                            }
                        }
                    }

                    // Shadows return only once an in-range light has some intensity, and are
                    // removed only after an out-of-range light has faded to 0.
                    if (isInLightRange)
                    {
                        if (lights[i].intensity > 0)
                        {
                            lights[i].shadows = lightShadowType[i];
                        }
                    }
                    else
                    {
                        if (lights[i].intensity <= 0)
                        {
                            lights[i].shadows = LightShadows.None;
                        }
                    }
                }
            }
            
            // Without dynamic LOD the body is always shown. With it, the body is hidden while the
            // distance is at least dist.x and below 20.77, and shown otherwise. For enemies,
            // GetDist sets dist to the fog end plus 2. Example: a fog end of 10 gives dist.x 12,
            // so a body 15 away is hidden and one 25 away is shown.
            if (pair.Value.isEnemySet) // Enemy type code
            {
                var dist = Vector3.Distance(cameraPosition, modelData.enemyController.transform.position);

                if (!isDynamicLODEnabled.Value)
                {
                    modelData.enemyController.SetBodyVisibilityState(true);
                }
                else if (dist >= pair.Value.dist.x && dist < 20.77f)
                {
                    modelData.enemyController.SetBodyVisibilityState(false);
                }
                else
                {
                    modelData.enemyController.SetBodyVisibilityState(true);
                }
            }
            
            if (modelData.isVideoPlayerSet)
            {
                if ((Vector3.Distance(cameraPosition, modelData.videoPlayer.transform.position) < 10f))
                {
                    modelData.videoPlayer.enabled = true;
                }
                else
                {
                    modelData.videoPlayer.enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Applies the fog distances every frame, scaled by fog quality. Example: FOG_START 10, FOG_END
    /// 60 and a multiplier of 0.5 write 5 and 30. RenderSettings is written only when a scaled
    /// value changes.
    /// </summary>
    private void Update()
    {
        float multiplier = AlgorithmsHolder.GetCurrentFogQuality();

        float fogStart = FOG_START * multiplier;
        float fogEnd = FOG_END * multiplier;

        if (!Mathf.Approximately(_prevStart, fogStart))
        {
            RenderSettings.fogStartDistance = fogStart;
            _prevStart = fogStart;
        }

        if (!Mathf.Approximately(_prevEnd, fogEnd))
        {
            RenderSettings.fogEndDistance = fogEnd;
            _prevEnd = fogEnd;
        }
    }

    /// <summary>
    /// Accepts the fog type as an integer; values outside FogDataInfo.FogType are ignored.
    /// </summary>
    public void ResetFog(int fogType)
    {
        if (Enum.IsDefined(typeof(FogDataInfo.FogType), fogType))
        {
            ResetFog((FogDataInfo.FogType)fogType);
        }
    }

    /// <summary>
    /// Loads the chosen fog type of the current level into FOG_START, FOG_END and the fog color.
    /// The color applies at once, while the distances reach RenderSettings through Update on a
    /// later frame. Nothing changes if there is no level or the type has no parameters.
    /// </summary>
    public void ResetFog(FogDataInfo.FogType fogType = FogDataInfo.FogType.Default)
    {
        if (tmpLevel != null && tmpLevel.Value)
        {
            var settings = tmpLevel.Value.fogInfo.GetFogParameters(fogType);
            if (settings != null)
            {
                FOG_START = settings.MinDist;
                FOG_END = settings.MaxDist;

                RenderSettings.fogColor = settings._Color;
            }
        }
    }

    /// <summary>
    /// Replaces the draw limit list and recomputes dist for every cached object from that entry's
    /// objectType.
    /// </summary>
    public void OnDistSettingOverride(List<DistSettings> dist)
    {
        distSettings = dist;

        foreach (var pair in _tmpObject)
        {
            pair.Value.dist = GetDist(pair.Value.objectType);
        }
    }

    /// <summary>
    /// Decides whether a proxy is visible. Within 7 units it is always visible, and at meshDist.x
    /// or beyond it never is. In between, it is visible when its cached bounds pass the frustum
    /// test and its height difference from the camera is at most meshDist.y. Example: with meshDist
    /// (30, 5), an in-frustum object 20 units away and 8 units higher is hidden, while one 3 units
    /// higher is shown.
    /// </summary>
    private bool IsTargetVisible(Vector3 cameraPosition, ref PlaneData[] planes, MeshRenderer go, Vector2 meshDist, Vector3 position, Vector3 cachedBoundsCenter, Vector3 cachedBoundsExtens)
    {
        float dist = Vector3.Distance(cameraPosition, position);
        if (dist < 7)
        {
            return true;
        }
        else if (dist < meshDist.x)
        {
            if (go.IsVisibleFrom_light(cachedBoundsCenter, cachedBoundsExtens, ref planes))
            {
                if ((Math.Abs(position.y - cameraPosition.y) > meshDist.y))
                {
                    return false;
                }
            }
        }
        else { return false; }

        return go.IsVisibleFrom_light(cachedBoundsCenter, cachedBoundsExtens, ref planes);
    }

    /// <summary>
    /// Collects every MeshFilter on each GameObject with a MeshRenderer, in the object or its
    /// descendants. A null object gives an empty list.
    /// </summary>
    [ItemCanBeNull]
    private List<MeshFilter> GetAllCombinedMeshes(GameObject gObject)
    {
        List<MeshFilter> meshFilters = new List<MeshFilter>();

        if (gObject != null)
        {
            List<MeshRenderer> meshRends = new List<MeshRenderer>();

            MeshRenderer[] rend = gObject.GetComponents<MeshRenderer>();
            if (rend != null && rend.Length > 0)
            {
                meshRends.AddRange(rend);
            }

            MeshRenderer[] rendInChilds = gObject.GetComponentsInChildren<MeshRenderer>();
            if (rendInChilds != null && rendInChilds.Length > 0)
            {
                meshRends.AddRange(rendInChilds);
            }

            if (meshRends.Count > 0)
            {
                for (int i = 0; i < meshRends.Count; i++)
                {
                    MeshFilter[] filter = meshRends[i].GetComponents<MeshFilter>();
                    if (filter != null && filter.Length > 0)
                    {
                        meshFilters.AddRange(filter);
                    }
                }
            }
        }

        return meshFilters;
    }

    /// <summary>
    /// Grants cursor locking back after loading, matching the withdrawal in InitLevel.
    /// </summary>
    public void OnLevelLoadEnd()
    {
        CursorManager.ReportCursorLockingAuthorisation(this, true);
    }

    /// <summary>
    /// Takes the first DistSettings entry of the given type, defaulting to (20, 20). Enemies ignore
    /// the table and use the level's Default fog end plus 2 on both axes, so a fog end of 50 gives
    /// (52, 52).
    /// </summary>
    private Vector2 GetDist(GameLevelObjectType type)
    {
        Vector2 dist = new Vector2(20, 20);

        for (int i = 0; i < distSettings.Count; i++)
        {
            if (distSettings[i].type == type)
            {
                dist = new Vector2(distSettings[i].drawDistX, distSettings[i].drawDistY);
                break;
            }
        }

        if (type == GameLevelObjectType.Enemy)
        {
            var dists = tmpLevel.Value.fogInfo.GetFogParameters(FogDataInfo.FogType.Default);
            dist = new Vector2(dists.MaxDist + 2, dists.MaxDist + 2);
        }

        return dist;
    }

    /// <summary>
    /// Cache entry for one element in _tmpObject. Each Check flag marks a one-time lookup as done,
    /// so UpdateLevelObject performs it only on the first pass. The plain arrays keep the original
    /// renderer and light values, the Current arrays hold what was last applied, and renderAlpha
    /// and lightIntensivity are the fade targets.
    /// </summary>
    public class LevelObjectModelData
    {
        public int structIndex;

        public GameObject model;
        public int modelLayer;

        public bool renderersComponentCheck;
        public MeshRenderer[] renderers;
        public Material[] materials;

        public bool[] currentReceiveShadows;
        public bool[] reciveShadows;

        public UnityEngine.Rendering.ShadowCastingMode[] ShadowCastingModes;
        public UnityEngine.Rendering.ShadowCastingMode[] CurrentShadowCastingModes;

        public float[] renderAlpha;

        public bool lightComponentCheck;
        public Light[] lights;

        public Vector3 boundsCenter;
        public Vector3 boundsExtens;

        public bool boundsSet;

        public bool enemyCheck;
        public bool isEnemySet;
        public NonPlayerController enemyController;

        public bool videoPlayerCheck;
        public bool isVideoPlayerSet;
        public VideoPlayer videoPlayer;

        public bool distCheck;
        public Vector2 dist;

        public LightShadows[] lightShadowType;
        public float[] lightIntensivity;

        public bool objectTypeSet;
        public GameLevelObjectType objectType;

        public MeshRenderer model_LOD;
        public Transform model_LOD_Transform;

        public int instanceID;

        public bool isColliderObjectCheck;
        public bool isColliderObject;

        /// <summary>
        /// Starts true; in this code only SetPhysic changes it, and CreateObject does not write it.
        /// </summary>
        public bool isPhysicEnabled = true;

        /// <summary>
        /// True only when the model exists and its renderer and current shadow caches have been
        /// filled.
        /// </summary>
        public bool IsValid()
        {
            return
                model != null &&
                renderers != null &&
                CurrentShadowCastingModes != null &&
                currentReceiveShadows != null;
        }
    }

    /// <summary>
    /// Value snapshot of one cache entry's culling inputs. The cast from Vector3 to Vector2 keeps x
    /// and y and drops z.
    /// </summary>
    public struct LevelObjectModelStruct
    {
        public Vector2 position;

        public Vector3 boundsCenter;
        public Vector3 boundsExtens;

        public Vector2 dist;

        public bool isTargetVisible;

        public LevelObjectModelStruct(LevelObjectModelData data)
        {
            this.position = (Vector2)data.model_LOD_Transform.position;

            this.boundsCenter = data.boundsCenter;
            this.boundsExtens = data.boundsExtens;

            this.dist = data.dist;

            this.isTargetVisible = false;
        }
    }

    /// <summary>
    /// Draw limits for one object type, edited in the inspector. Range limits inspector input to 1
    /// through 100, while InitLevel copies level overrides into these fields as they are.
    /// </summary>
    [Serializable]
    public class DistSettings
    {
        public GameLevelObjectType type;

        [Range(1, 100)] public int drawDistX;
        [Range(1, 100)] public int drawDistY;
    }
}
