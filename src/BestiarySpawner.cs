/*
 * Shows one enemy model under a pivot for a viewer camera. SpawnPrefab clears the pivot,
 * instantiates the prefab looked up by name and stores that enemy's lens shift as the camera
 * target. Update then eases the camera's field of view and lens shift toward the stored targets
 * every frame. Start copies the camera's current values in as the first targets, so the camera
 * stays still until SetFov, SetLensShift or a spawn changes them.
 */
using TalnoDex.Scripts.NonPlayer;
using UnityEngine;

public class BestiarySpawner : MonoBehaviour
{
    [SerializeField] private EnemyDatabase enemyDatabase;
    [SerializeField] private Transform pivot;
    [SerializeField] private Camera bestiaryCamera;
    private float CamerFov;
    private Vector2 LensShift;
    private NonPlayerController cachedEnemy;

    public void Start()
    {
        CamerFov = bestiaryCamera.fieldOfView;
        LensShift = bestiaryCamera.lensShift;
    }

    public void SpawnPrefab(string name)
    {
        if (pivot.childCount > 0)
        {
            // The update step subtracts and then adds one, so i stays 0 and each pass destroys the
            // first child until childCount reaches 0. DestroyImmediate is needed here, because a
            // deferred Destroy would leave childCount unchanged and the loop would never end.
            for (int i = 0; i < pivot.childCount; i--, i++)
            {
                DestroyImmediate(pivot.GetChild(i).gameObject);
            }
        }

        EnemyInfo info = enemyDatabase.GetEnemyInfo(name);

        if (info != null)
        {
            GameObject enemyObj = Instantiate(info.prefab.Value, pivot);
            NonPlayerController nonPlayerController = enemyObj.GetComponent<NonPlayerController>();

            nonPlayerController.transform.position = Vector3.zero;
            nonPlayerController.transform.localPosition = Vector3.zero;
            nonPlayerController.transform.localScale = Vector3.one;
            
            nonPlayerController.name = name;
            
            // Kept so ChangeMovementMode can reach the most recently spawned enemy; it is only
            // replaced when a lookup succeeds.
            cachedEnemy = nonPlayerController;
           
            nonPlayerController.SpawnOnIdle();
            SetLensShift(info.lensShift);
        }
    }

    public void SetFov(float fovValue)
    {
        CamerFov = fovValue;
    }
    public void SetLensShift(Vector2 shiftValue)
    {
        LensShift = shiftValue;
    }
    

    private void Update()
    {
        // Blends a fraction of the remaining gap each frame, so the value approaches the target
        // without overshoot: at a delta of 0.02 the factor is 0.1, so a 60 to 40 change reaches 58
        // after one frame.
        bestiaryCamera.fieldOfView = Mathf.Lerp(bestiaryCamera.fieldOfView, CamerFov, TimeScaleController.DeltaTime * 5);
        bestiaryCamera.lensShift = new Vector2(
            Mathf.Lerp(bestiaryCamera.lensShift.x, LensShift.x, TimeScaleController.DeltaTime * 5),
            Mathf.Lerp(bestiaryCamera.lensShift.y, LensShift.y, TimeScaleController.DeltaTime * 5));
    }

    public void ChangeMovementMode(NonPlayerController.MovementMode movementModeSkin)
    {
        if (cachedEnemy != null)
        {
            cachedEnemy.OverrideSkin(movementModeSkin);
        }
    }
}
