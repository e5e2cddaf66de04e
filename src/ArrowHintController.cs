/*
 * Draws off-screen arrow hints that point the player toward enemies, resupply points, mission
 * targets and the level exit, as the current level's flag set allows. Each frame, Update runs
 * UpdateArrowHint once per target kind. That call keeps a cached list of ArrowData in step with
 * its GameObjectCollection, making a hint copy for each new target and destroying hints whose
 * target is gone. It then shows the nearest targets up to a cap and fades out the rest.
 * ShowPositionHint turns the flat player-to-target offset into a HUD position and arrow angle, and
 * fades a hint out once its target is close and visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class ArrowHintController : MonoBehaviour
{
    /// <summary>
    /// Caps on how many hints of each kind are shown at once. Hints past the cap are kept but faded
    /// out.
    /// </summary>
    [SerializeField] int maxEnemyHints = 10;
    [SerializeField] int maxResupplyHints = 10;
    [SerializeField] int maxMissionwHints = 4;

    [SerializeField] GameObjectVariable playerTarget;
    [SerializeField] GameObjectVariable exitTarget;
    [SerializeField] LevelInfoVariable currentLevelInfo;

    /// <summary>
    /// Shared collections that other code fills. UpdateArrowHint removes null entries from them in
    /// place.
    /// </summary>
    [SerializeField] GameObjectCollection enemyArrowTargets;
    [SerializeField] GameObjectCollection missionTargets;
    [SerializeField] GameObjectCollection waveResupplyPositions;

    /// <summary>
    /// One ArrowData per tracked target, each owning an instantiated SingleUIHint. The lists are
    /// serialized so their contents show in the inspector.
    /// </summary>
    [SerializeField] List<ArrowData> cachedRessupliesList = new List<ArrowData>();
    [SerializeField] List<ArrowData> cachedEnemyList = new List<ArrowData>();
    [SerializeField] List<ArrowData> cachedMissionList = new List<ArrowData>();

    /// <summary>
    /// Template hints. Copies are parented next to each template, and only arrow and exit are ever
    /// switched off directly.
    /// </summary>
    [SerializeField] SingleUIHint arrow;
    [SerializeField] SingleUIHint resupply;
    [SerializeField] SingleUIHint mission;
    [SerializeField] RectTransform hud;
    [SerializeField] SingleUIHint exit;
    [SerializeField] RectTransform pivotRect;

    [SerializeField] RectTransform currentRect;

    /// <summary>
    /// Read once in Awake, so later changes to the level info are not seen. A missing level info
    /// gives None, which turns off every hint.
    /// </summary>
    private ArrowHints cachedHintType;
    private Camera cachedCamera;

    void Awake()
    {
        if (currentLevelInfo.Value != null)
        {
            cachedHintType = currentLevelInfo.Value.arrowHints;
        }
        else
        {
            cachedHintType = ArrowHints.None;
        }

        cachedCamera = Camera.main;
    }

    void Update()
    {
        if (cachedHintType == ArrowHints.None)
        {
            return;
        }

        // With no player there is no origin for offsets. The enemy template is hidden and every
        // cached hint fades at speed 1. The exit hint is left as it is.
        if (playerTarget.Value == null)
        {
            arrow.gameObject.SetActive(false);

            for (int i = 0; i < cachedEnemyList.Count; i++)
            {
                cachedEnemyList[i].ResetFade(1f);
            }

            for (int i = 0; i < cachedRessupliesList.Count; i++)
            {
                cachedRessupliesList[i].ResetFade(1f);
            }

            for (int i = 0; i < cachedMissionList.Count; i++)
            {
                cachedMissionList[i].ResetFade(1f);
            }

            return;
        }

        // The lists and template are passed by ref, but UpdateArrowHint only changes their
        // contents, never the references.
        UpdateArrowHint(ArrowHints.Enemy, ref enemyArrowTargets, ref cachedEnemyList, ref arrow, maxEnemyHints);
        UpdateArrowHint(ArrowHints.Items, ref waveResupplyPositions, ref cachedRessupliesList, ref resupply,
            maxResupplyHints);
        UpdateArrowHint(ArrowHints.Missions, ref missionTargets, ref cachedMissionList, ref mission,
            maxMissionwHints);

        // The exit hint is switched on or off only when its state differs. Its distance check is
        // inverted, so being near it fades it even when it is off-screen.
        if (cachedHintType.HasFlag(ArrowHints.Exit))
        {
            if (exitTarget.Value == null)
            {
                if (exit.gameObject.activeSelf)
                {
                    exit.gameObject.SetActive(false);
                }
            }
            else
            {
                if (!exit.gameObject.activeSelf)
                {
                    exit.gameObject.SetActive(true);
                }

                ShowPositionHint(exitTarget.Value, exit, 10f, true);
            }
        }
        else
        {
            if (exit.gameObject.activeSelf)
            {
                exit.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// When hintType is in the level's flags, the cached hints for one kind are synced with the
    /// collection, ranked by distance, and shown or faded. When it is not, every hint of that kind
    /// is destroyed. After RemoveAt the index is stepped back so the element that slid into slot i
    /// is not skipped.
    /// </summary>
    void UpdateArrowHint(ArrowHints hintType, ref GameObjectCollection targetCollectionRef,
        ref List<ArrowData> arrowDataRef, ref SingleUIHint prefabRef, int maxAmount)
    {
        if (cachedHintType.HasFlag(hintType))
        {
            // No targets, so every cached hint is destroyed and there is nothing to sort.
            if (targetCollectionRef.List.Count == 0)
            {
                for (int i = 0; i < arrowDataRef.Count; i++)
                {
                    arrowDataRef[i].DestroyUI();
                    arrowDataRef.RemoveAt(i);
                    i--;
                }

                return;
            }

            // This relies on the collection's List really being a List<GameObject>. RemoveAll
            // changes the shared collection, not a copy.
            var list = targetCollectionRef.List as List<GameObject>;
            // clean out destroyed gameobjects
            list.RemoveAll((item) => item == null);

            // Clean up gameObjects that have been destroyed and not exist in the collection anymore
            for (int i = 0; i < arrowDataRef.Count; i++)
            {
                if (arrowDataRef[i].gObject == null)
                {
                    arrowDataRef[i].DestroyUI();
                    arrowDataRef.RemoveAt(i);
                    i--;
                }
                else if (!list.Contains(arrowDataRef[i].gObject))
                {
                    arrowDataRef[i].DestroyUI();
                    arrowDataRef.RemoveAt(i);
                    i--;
                }
            }

            // create UI hints for targets that do not have one yet
            for (int i = 0; i < list.Count; i++)
            {
                // The cached list is topped up until its count matches the collection's. Targets
                // are taken from index positions past the current cached count. For example, with
                // 3 cached and 5 targets, hints are made for list[3] and list[4].
                if (i >= arrowDataRef.Count)
                {
                    var tmpUiHint =
                        Instantiate(prefabRef.gameObject).GetComponent<SingleUIHint>();
                    RectTransform tmpRect = tmpUiHint.rect;
                    tmpRect.transform.SetParent(prefabRef.gameObject.transform.parent);
                    // Each new hint is the last sibling, so it draws above earlier ones. It starts
                    // at the anchor centre until ShowPositionHint moves it.
                    tmpRect.transform.SetAsLastSibling();

                    tmpRect.anchoredPosition = Vector2.zero;

                    arrowDataRef.Add(new ArrowData
                    {
                        gObject = list[i],
                        pos = list[i].transform.position,
                        id = list[i].GetInstanceID(),
                        uiHint = tmpUiHint
                    });
                }
            }


            if (arrowDataRef.Count > 0)
            {
                var playerPos = playerTarget.Value.transform.position;

                for (int i = 0; i < arrowDataRef.Count; i++)
                {
                    // Squared distance is used because it sorts the same way as real distance
                    // without a square root. The same squared value is also handed to the UI hint.
                    arrowDataRef[i].SetDistance((arrowDataRef[i].gObject.transform.position - playerPos)
                        .sqrMagnitude);
                }

                // Sorting is ascending, so with maxAmount 10 and 14 targets the 10 nearest are
                // shown and the other 4 fade at speed 5.
                var sortedArray = arrowDataRef.OrderBy(d => d.distance).ToArray();
                for (int i = 0; i < sortedArray.Length; i++)
                {
                    if (i < maxAmount)
                    {
                        ShowPositionArrowHint(sortedArray[i], 5f, false);
                    }
                    else
                    {
                        sortedArray[i].ResetFade(5f);
                    }
                }
            }
        }
        else
        {
            for (int i = 0; i < arrowDataRef.Count; i++)
            {
                arrowDataRef[i].DestroyUI();
                arrowDataRef.RemoveAt(i);
                i--;
            }
        }
    }


    void ShowPositionArrowHint(ArrowData data, float distCheck, bool invertDistCheck = false)
    {
        ShowPositionHint(data.gObject, data.uiHint, distCheck, invertDistCheck);
    }

    /// <summary>
    /// A null source fades the hint and stops. Otherwise the hint is activated and placed around
    /// the HUD edge from the player's flat offset and yaw, and its arrow is turned. Then it either
    /// fades out because the target is close, or fades in by one DeltaTime step.
    /// </summary>
    void ShowPositionHint(GameObject source, SingleUIHint dest, float distCheck, bool invertDistCheck = false)
    {
        if (source == null)
        {
            dest?.ResetFade();
            return;
        }

        dest.gameObject.SetActive(true);
        var playerPos = playerTarget.Value.transform.position;
        // Height is dropped, so a target directly above or below the player counts as zero offset.
        var flatOffset = FlatOffset(playerPos, source.transform.position);
        var anchor = CalculateBlipPosition(flatOffset, out var rot);
        dest.rect.anchoredPosition = anchor.normalized;
        // The unit direction is scaled by the HUD rect's minimum corner (rect.x, rect.y, relative
        // to its pivot) times 0.9, then negated. With direction (0.164, 0.986) and rect x = -960,
        // y = -540, the position is about (141.7, 479.2).
        dest.rect.anchoredPosition = new Vector2(-dest.rect.anchoredPosition.x * hud.rect.x * 0.9f,
            -dest.rect.anchoredPosition.y * hud.rect.y * 0.9f);

        dest.SetArrowAngle(rot);

        // Frustum planes are computed again on every call and copied into PlaneData, the form
        // IsVisibleFrom takes.
        var planes = GeometryUtilityAllocFree.CalculateFrustumPlanes(cachedCamera);
        var planesArray = new PlaneData[planes.Length];
        for (int k = 0; k < planes.Length; k++)
        {
            planesArray[k].distance = planes[k].distance;
            planesArray[k].normal = planes[k].normal;
        }

        // calculate distance
        var distance = Vector3.Distance(source.transform.position, cachedCamera.transform.position);

        if (!invertDistCheck)
        {
            // Normal hints fade out and skip the fade-in only when the target is within distCheck
            // and its first child MeshRenderer is inside the frustum.
            if (distance < distCheck && IsTargetVisible(cachedCamera.transform.position, ref planesArray,
                    source.GetComponentInChildren<MeshRenderer>(),
                    source.transform.position))
            {
                //check if closer than XX and if we look at it
                dest.ResetFade(5f);
                return;
            }
        }
        else
        {
            // The inverted check needs no visibility test. There is no return here, so the fade-in
            // below still runs the same frame. Net alpha change is -5*dt + dt, which is -4*dt.
            if (distance < distCheck)
            {
                dest.ResetFade(5f);
            }
        }

        // Alpha rises by one TimeScaleController.DeltaTime per call, so going from 0 to 1 takes
        // frames whose deltas add up to 1.
        if (dest.canvasGroup.alpha < 1f)
        {
            dest.canvasGroup.alpha += TimeScaleController.DeltaTime;
        }
    }

    /// <summary>
    /// Only the renderer is used to decide visibility. The camera position and target position are
    /// ignored.
    /// </summary>
    bool IsTargetVisible(Vector3 cameraPosition, ref PlaneData[] planes, MeshRenderer meshRenderer, Vector3 position)
    {
        return meshRenderer.IsVisibleFrom(ref planes);
    }

    Vector3 FlatOffset(Vector3 playerPos, Vector3 targetPos)
    {
        var xAxis = targetPos.x - playerPos.x;
        var zAxis = targetPos.z - playerPos.z;
        return new Vector3(xAxis, 0, zAxis);
    }

    /// <summary>
    /// Takes a flat offset and gives a unit vector for the HUD position, plus, through angle, the
    /// arrow's Z rotation in degrees. For a target 5 units straight ahead with player yaw 0:
    /// relative angle -90 gives x = 0, y = 5. Scaling gives (0, 50), so angle = atan2(0, -50) =
    /// 180. Adding 10 gives (10, 60), which normalizes to about (0.164, 0.986).
    /// </summary>
    Vector2 CalculateBlipPosition(Vector3 targetPos, out float angle)
    {
        // Calculate the angle between the target position and the player
        float angleToTarget = Mathf.Atan2(targetPos.x, targetPos.z) * Mathf.Rad2Deg;
        // Only the player's yaw matters, so pitch and roll do not move the blip.
        float playerAngle = playerTarget.Value.gameObject.transform.rotation.eulerAngles.y;

        // Adjust angleToTarget to point in the correct direction relative to player rotation
        float relativeAngle = angleToTarget - playerAngle - 90f;

        float magnitude = targetPos.magnitude;

        // Calculate the X and Y positions of the blip, with the axis mixed up
        float angleInRadians = relativeAngle * Mathf.Deg2Rad;
        float x = magnitude * Mathf.Cos(angleInRadians); // Mixed axis
        float y = -magnitude * Mathf.Sin(angleInRadians); // Mixed axis


        // scale up by radar size
        x *= 10f;
        y *= 10f;

        // The angle is taken after scaling and before the +10 shift, so the shift changes the
        // position but not the arrow rotation.
        angle = Mathf.Atan2(x, -y) * Mathf.Rad2Deg;

        // Add the radar size to the X and Y coordinates
        x += 10f;
        y += 10f;

        return new Vector2(x, y).normalized;
    }

    [Serializable]
    public class ArrowData
    {
        public SingleUIHint uiHint;
        public GameObject gObject;
        public Vector3 pos;
        public int id;
        public float distance;

        public void SetDistance(float distance)
        {
            // The hint may already be destroyed. The distance is still stored so sorting keeps
            // working.
            uiHint?.SetDistance(distance);
            this.distance = distance;
        }

        public void ResetFade(float speed = 1f)
        {
            uiHint?.ResetFade(speed);
        }


        /// <summary>
        /// uiHint is cleared after destroying it, so a second call does nothing.
        /// </summary>
        public void DestroyUI()
        {
            if (uiHint != null)
            {
                GameObject.Destroy(uiHint.gameObject);
                uiHint = null;
            }
        }
    }
}
