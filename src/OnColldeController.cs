/*
 * Forwards trigger and collision enter, stay and exit events to inspector events that receive the
 * other GameObject. They fire for one layer, or for any layer when the matching flag is set. Enter
 * and exit events come straight from the physics callbacks. Stay events are raised from Update by
 * walking lists that cache objects on enter and drop them on exit, and Update skips this while the
 * pause or inventory screen is visible. isEnabled gates every callback, so objects that enter or
 * leave while it is off are not added to or removed from the lists.
 */
using TalnoDex.Scripts.UI;
using ScriptableObjectArchitecture;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class OnColldeController : MonoBehaviour
{
	/// <summary>
	/// None turns trigger stay events off and Always raises them each frame. Once switches to None
	/// after the first frame that raises one.
	/// </summary>
	public enum TrigerStayCheckMode
	{
		None = -1,
		Always,
		Once
	}

	private struct CollidingGameObject
	{
		public GameObject gameObject;

		public int layer;
	}

	[SerializeField]
	private string collideLayerName = "ThirdPerson";

	[SerializeField]
	private bool collideWithAny;

	[SerializeField]
	private bool triggerWithAny;

	[SerializeField]
	private GameObjectUnityEvent onTriggerEnter;

	[SerializeField]
	private TrigerStayCheckMode _trigerStayCheckMode;

	[SerializeField]
	private GameObjectUnityEvent onTriggerStay;

	[SerializeField]
	private GameObjectUnityEvent onTriggerExit;

	[SerializeField]
	private GameObjectUnityEvent onColliderEnter;

	[SerializeField]
	private GameObjectUnityEvent onColliderStay;

	[SerializeField]
	private GameObjectUnityEvent onColliderExit;

	[SerializeField]
	private UnityEvent onDestroy;

	[SerializeField]
	public bool isEnabled = true;

	/// <summary>
	/// Set in Awake; NameToLayer gives -1 for an unknown name, which matches no real layer.
	/// </summary>
	private int collideLayer = -1;

	private List<CollidingGameObject> cachedTriggers = new List<CollidingGameObject>();

	private List<CollidingGameObject> cachedCollisions = new List<CollidingGameObject>();

	public bool IsCharacterInTrigger { get; private set; }

	public bool IsCharacterInCollider { get; private set; }

	private void Awake()
	{
		collideLayer = LayerMask.NameToLayer(collideLayerName);
	}

	private void Start()
	{
		IsCharacterInTrigger = false;
		IsCharacterInCollider = false;
	}

	private void OnTriggerEnter(Collider other)
	{
		if (!isEnabled)
		{
			return;
		}
		GameObject otherObject = other.gameObject;
		if (triggerWithAny || otherObject.layer == collideLayer)
		{
			// The flag tracks only the latest matching enter or exit, so with two matching objects
			// inside, one leaving sets it false.
			IsCharacterInTrigger = true;
			onTriggerEnter.Invoke(otherObject);
		}
		// Every entering object is cached whether it matches or not, with its layer at entry;
		// duplicates are skipped, so one exit removes it.
		for (int i = 0; i < cachedTriggers.Count; i++)
		{
			if (cachedTriggers[i].gameObject == otherObject)
			{
				return;
			}
		}
		cachedTriggers.Add(new CollidingGameObject
		{
			gameObject = otherObject,
			layer = otherObject.layer
		});
	}

	private void OnTriggerExit(Collider other)
	{
		if (!isEnabled)
		{
			return;
		}
		GameObject otherObject = other.gameObject;
		if (triggerWithAny || otherObject.layer == collideLayer)
		{
			IsCharacterInTrigger = false;
			onTriggerExit.Invoke(otherObject);
		}
		for (int i = 0; i < cachedTriggers.Count; i++)
		{
			if (cachedTriggers[i].gameObject == otherObject)
			{
				cachedTriggers.RemoveAt(i);
				break;
			}
		}
	}

	private void OnCollisionEnter(Collision other)
	{
		if (!isEnabled)
		{
			return;
		}
		GameObject otherObject = other.gameObject;
		if (collideWithAny || otherObject.layer == collideLayer)
		{
			IsCharacterInCollider = true;
			onColliderEnter.Invoke(otherObject);
		}
		for (int i = 0; i < cachedCollisions.Count; i++)
		{
			if (cachedCollisions[i].gameObject == otherObject)
			{
				return;
			}
		}
		cachedCollisions.Add(new CollidingGameObject
		{
			gameObject = otherObject,
			layer = otherObject.layer
		});
	}

	private void OnCollisionExit(Collision other)
	{
		if (!isEnabled)
		{
			return;
		}
		GameObject otherObject = other.gameObject;
		if (collideWithAny || otherObject.layer == collideLayer)
		{
			IsCharacterInCollider = false;
			onColliderExit.Invoke(otherObject);
		}
		for (int i = 0; i < cachedCollisions.Count; i++)
		{
			if (cachedCollisions[i].gameObject == otherObject)
			{
				cachedCollisions.RemoveAt(i);
				break;
			}
		}
	}

	private void Update()
	{
		if (!Pause.IsPauseVisible && !Inventory.IsInventoryVisible)
		{
			UpdateTriggers();
			UpdateColliders();
		}
	}

	private void UpdateTriggers()
	{
		if (_trigerStayCheckMode == TrigerStayCheckMode.None || !isEnabled)
		{
			return;
		}
		for (int i = 0; i < cachedTriggers.Count; i++)
		{
			if (triggerWithAny || cachedTriggers[i].layer == collideLayer)
			{
				onTriggerStay.Invoke(cachedTriggers[i].gameObject);
				// Setting None here does not end the loop, so other matching entries in this same
				// pass still get the event.
				if (_trigerStayCheckMode == TrigerStayCheckMode.Once)
				{
					_trigerStayCheckMode = TrigerStayCheckMode.None;
				}
			}
		}
	}

	private void UpdateColliders()
	{
		if (!isEnabled)
		{
			return;
		}
		for (int i = 0; i < cachedCollisions.Count; i++)
		{
			if (collideWithAny || cachedCollisions[i].layer == collideLayer)
			{
				onColliderStay.Invoke(cachedCollisions[i].gameObject);
			}
		}
	}

	public void OnDestroy()
	{
		cachedTriggers?.Clear();
		cachedCollisions?.Clear();
		onDestroy?.Invoke();
	}

	/// <summary>
	/// Turning this off does not clear the caches, so objects cached earlier get stay events again
	/// once it is back on.
	/// </summary>
	public void SetEnableState(bool state)
	{
		isEnabled = state;
	}
}
