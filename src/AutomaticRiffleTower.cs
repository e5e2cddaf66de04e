/*
 * Drives a turret that, on each unpaused frame, casts a 20-unit ray from pivot, draws the laser
 * line to the hit point or to the ray's end, and moves a beam marker to the hit. When the hit
 * object or one of its ancestors has a Health component, the turret turns toward it and damages it
 * at most once per hitDelay seconds, spawning blood, a muzzle flash and a cartridge. Otherwise it
 * sweeps side to side with a yaw of sin(cachedRadians) * maxRotate. Update copies the two timers
 * and the sweep phase into save data every frame, and LoadFromString restores them.
 */
using System;
using TalnoDex.Scripts;
using TalnoDex.Scripts.Events;
using TalnoDex.Scripts.Weapon;
using I2.Loc;
using UnityEngine;
using UnityEngine.Events;

public class AutomaticRiffleTower : MonoBehaviour, ISaveLoadObject
{
	[SerializeField] private UnityEvent onInit;
	[SerializeField] private UnityEvent onHit;
	[SerializeField] private UnityEvent onAngleAchieved;
	[SerializeField] private LineRenderer laserLine;
	[SerializeField] private Transform pivot;
	[SerializeField] private Transform flashPivot;
	[SerializeField] private Transform main_pivot;
	[SerializeField] private GameObject[] BloodSplatterImpact = null;
	[SerializeField] private GameObject Flash;
	[SerializeField] private EjectedCartridge _cartridge;
	[SerializeField] private Transform _cartridgeSpawnPoint;
	[SerializeField] GameObject laserBeam;
	[SerializeField] private LayerMask _LaseyMask;

	[SerializeField] private float hitDelay = 0.5f;
	[SerializeField] private float damage = 10f;
	[SerializeField] private float delayAfterKill = 2f;

	[SerializeField] private bool flipRotateDirection;
	[SerializeField] private float maxRotate;

	/// <summary>
	/// Current target, kept across frames. When the ray later misses, the turret keeps turning
	/// toward this object until IsInRange fails.
	/// </summary>
	private GameObject cachedObject;

	/// <summary>
	/// Sweep phase in radians; yaw is its sine times maxRotate, so the turret swings between
	/// -maxRotate and +maxRotate degrees.
	/// </summary>
	private float cachedRadians;
	/// <summary>
	/// Seconds until the next shot may fire; zero means ready.
	/// </summary>
	private float cachedHitDelay;
	/// <summary>
	/// Seconds left of the post-shot slowdown, reset to delayAfterKill on each shot; it scales the
	/// sweep speed.
	/// </summary>
	private float cachedDelayAfterKill;

	[Serializable]

	public class AutomaticRiffleTowerSaveData : BaseSaveData
	{
		[SerializeField] public float delayAfterKill;
		[SerializeField] public float hitDelay;
		[SerializeField] public float radians;
	}

	private AutomaticRiffleTowerSaveData saveData;
	void Awake()
	{
		laserBeam.gameObject.SetActive(false);
		laserLine.useWorldSpace = true;
		cachedObject = null;

		onInit?.Invoke();

		laserLine.SetPosition(0, pivot.position);

		cachedHitDelay = 0f;
		cachedDelayAfterKill = 0f;

		// The zeroed save object exists before Start assigns its id, and Update writes into it
		// every frame.
		saveData = new AutomaticRiffleTowerSaveData
		{
			delayAfterKill = 0,
			radians = 0,
			hitDelay = 0
		};
	}

	void Start()
	{
        InitSaveID();
	}

	void InitSaveID()
	{
		var saveIDComponent = this.GetComponent<SaveIDComponent>();
		if (saveIDComponent != null)
		{
			saveData.saveID = saveIDComponent.saveID;
		}
	}

	void Update()
	{
        // While the game is paused, timers, sweep and saved values all freeze.
        if (TimeScaleController.IsGamePaused)
        {
            return;
        }
        laserLine.SetPosition(0, pivot.position);

		if (Physics.Raycast(pivot.transform.position, pivot.transform.forward, out RaycastHit hit, 20f, _LaseyMask))
		{
			laserLine.SetPosition(1, hit.point);
			laserLine.transform.rotation = Quaternion.Euler(0, pivot.transform.rotation.eulerAngles.y, 0);

			cachedObject = hit.collider != null ? hit.collider.gameObject : null;

			if (!laserBeam.activeSelf)
			{
				laserBeam.gameObject.SetActive(true);
			}

			laserBeam.transform.position = hit.point;
		}
		else
		{

			if (laserBeam.activeSelf)
			{
				laserBeam.gameObject.SetActive(false);
			}

			laserLine.SetPosition(1, pivot.transform.position + pivot.transform.forward * 20f);
		}

		var health = GetHealth(cachedObject);

		if (cachedObject != null && health != null)
		{
			RotateTowards(hit.collider != null ? hit.point : cachedObject.gameObject.transform.position);



			// A shot fires only when the cooldown has run out, and each shot resets both timers.
			if (cachedHitDelay <= 0)
			{
				health.InflictDamage(damage, null, hit.point, this.gameObject.name);

				cachedHitDelay = hitDelay;
				cachedDelayAfterKill = delayAfterKill;

				// Effects need a real hit, so a shot at a target kept from an earlier frame spawns
				// none.
				if (hit.collider != null)
				{
					SpawnBlood(hit);
			}
			}

			// A target behind the turret is dropped, which sends the next frame into the sweep
			// branch unless the ray hits again.
			if (!IsInRange(hit.collider != null ? hit.point : cachedObject.gameObject.transform.position))
			{
				cachedObject = null;
			}
		}
		else
		{
			if (!flipRotateDirection)
			{
				// The sweep rate is DeltaTime times (1 - cachedDelayAfterKill). With
				// delayAfterKill at 2, the factor is -1 right after a shot, 0 when one second
				// remains and 1 once the timer is spent, so the sweep runs backwards, stops, then
				// resumes.
				cachedRadians += TimeScaleController.DeltaTime * (1f - cachedDelayAfterKill);
			}
			else
			{
				cachedRadians -= TimeScaleController.DeltaTime * (1f - cachedDelayAfterKill);
			}

			var yaw = Mathf.Sin(cachedRadians) * maxRotate;
			
			main_pivot.transform.localRotation = Quaternion.AngleAxis(yaw, Vector3.up);

			// With maxRotate at 45, this fires on every frame where the yaw is at 44 degrees or
			// beyond on either side.
			if (Mathf.Abs(yaw) >= maxRotate - 1) 
			{
				onAngleAchieved?.Invoke();
			}

			cachedObject = null;
		}

		// Both timers count down by the controller's delta time and clamp at zero.
		cachedHitDelay = Mathf.Clamp(cachedHitDelay - TimeScaleController.DeltaTime, 0f, float.MaxValue);
		cachedDelayAfterKill = Mathf.Clamp(cachedDelayAfterKill - TimeScaleController.DeltaTime, 0f, float.MaxValue);

		// Debug rays mark the two sweep limits, drawn 0.9 units above the turret's origin.
		var minSweepDir = Quaternion.AngleAxis(-maxRotate, main_pivot.transform.up) * transform.forward;
		var maxSweepDir = Quaternion.AngleAxis(maxRotate, main_pivot.transform.up) * transform.forward;
		
        Popcron.Gizmos.Ray(transform.position + Vector3.up * 0.9f, minSweepDir, Color.red);
        Popcron.Gizmos.Ray(transform.position + Vector3.up * 0.9f, maxSweepDir, Color.red);

		if (saveData != null)
		{
			saveData.radians = cachedRadians;
			saveData.delayAfterKill = cachedDelayAfterKill;
			saveData.hitDelay = cachedHitDelay;
		}
	}

	/// <summary>
	/// Returns the first Health found on obj or its nearest ancestor, or null if none exists up to
	/// the root.
	/// </summary>
	Health GetHealth(GameObject obj)
	{
		if (obj != null)
		{
			var health = obj.transform.GetComponent<Health>();

			if (health != null) return health;

			if (obj.transform.parent != null)
			{
				return GetHealth(obj.transform.parent.gameObject);
			}
		}

		return null;
	}
	/// <summary>
	/// Returns true only when the target is in front of the turret (positive dot product); the
	/// caller drops a target behind it. The y component is replaced with the forward y so height
	/// does not count.
	/// </summary>
	bool IsInRange(Vector3 dest)
	{
		var dir = transform.TransformDirection(Vector3.forward);
		var res = dest - transform.position;
		res.y = dir.y;
		return Vector3.Dot(dir, res) > 0;
	}
	public void RotateTowards(Vector3 target)
	{
		// Height is dropped so the turret turns only about the vertical axis.
		var direction = (target - main_pivot.position).normalized;

		var lookRotation = Quaternion.LookRotation(new Vector3(direction.x, 0, direction.z));

		// Each frame moves a DeltaTime * 10 fraction of the way, which gives an eased turn instead
		// of a snap.
		this.main_pivot.rotation = Quaternion.Slerp(this.main_pivot.rotation, lookRotation, TimeScaleController.DeltaTime * 10f);

		// Feeds the yaw reached back into the sweep phase, in radians, for when tracking stops.
		cachedRadians = Mathf.Deg2Rad * this.main_pivot.localRotation.eulerAngles.y;
	}
	void SpawnBlood(RaycastHit hit)
	{
		if (BloodSplatterImpact != null)
		{
			// An empty array passes the null check but makes the indexing below throw.
			var index = new System.Random().Next(0, BloodSplatterImpact.Length);

			var blood = Instantiate(BloodSplatterImpact[index], hit.point, Quaternion.LookRotation(hit.normal));

			Destroy(blood, 10f);

			var flash = Instantiate(Flash, flashPivot.transform.position, Quaternion.LookRotation(hit.normal));

			Destroy(flash, 1f);

			SpawnCartridge();

			onHit?.Invoke();
		}
	}
	void SpawnCartridge()
	{
		// A small random offset (±0.05 on x and z, ±0.1 on y) plus a tilt of up to 5 degrees per
		// axis keeps cartridges from overlapping exactly.
		var difVec = new Vector3(UnityEngine.Random.Range(-0.05f, 0.05f), UnityEngine.Random.Range(-0.1f, 0.1f), UnityEngine.Random.Range(-0.05f, 0.05f));
		var cartridge = Instantiate(_cartridge.CartridgePrefab, _cartridgeSpawnPoint.position + difVec, _cartridgeSpawnPoint.rotation);

		var rndVec = new Vector3(UnityEngine.Random.Range(-5f, 5f), UnityEngine.Random.Range(-5f, 5f), UnityEngine.Random.Range(-5f, 5f));
		cartridge.transform.localRotation = Quaternion.Euler(rndVec.x, rndVec.y, rndVec.z);

		Destroy(cartridge, 5);

		// The ejection direction is the configured trajectory turned by the spawn point's
		// rotation, with a force between 3.5 and EjectionForce. The prefab needs a Rigidbody, or
		// the AddForce call throws.
		var vec = _cartridgeSpawnPoint.rotation * _cartridge.EjectionTrajectory.normalized;
		cartridge.GetComponent<Rigidbody>().AddForce(vec * UnityEngine.Random.Range(3.5f, _cartridge.EjectionForce));
	}

	public BaseSaveData GetSaveData()
	{
		return saveData;
	}

	/// <summary>
	/// Restores the timers and phase from the first entry with this id and applies the sweep yaw at
	/// once; the cast throws if that entry is of another type.
	/// </summary>
	public void LoadFromString(GameData data)
	{
		InitSaveID();
		if (data?.levelSaveData?.levelObjects != null)
		{
			if (data.levelSaveData?.levelObjects.Count > 0)
			{
				foreach (var saveData in data.levelSaveData.levelObjects)
				{
					if (saveData.saveID == this.saveData.saveID)
					{
						this.saveData = (AutomaticRiffleTowerSaveData)saveData;

						cachedRadians = this.saveData.radians;
						cachedDelayAfterKill = this.saveData.delayAfterKill;
						cachedHitDelay = this.saveData.hitDelay;

						var yaw = Mathf.Sin(cachedRadians) * maxRotate;

						main_pivot.transform.localRotation = Quaternion.AngleAxis(yaw, Vector3.up);

						break;
					}
				}
			}
		}
	}
}
