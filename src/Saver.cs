/*
 * Builds a snapshot of game state from shared scriptable variables and collections, serializes it
 * to JSON and stores it in FBPP under a per-slot key. A save starts from a direct SaveToFile call
 * or from the m_OnSaveRequest event, which Awake subscribes and OnDestroy unsubscribes.
 * SaveToString raises a start event before serialization and a saved event after it; the static
 * helpers remove stored data.
 */
using Newtonsoft.Json;
using ScriptableObjectArchitecture;
using System;
using System.Collections.Generic;
using UnityEngine;
public class Saver : MonoBehaviour
{
	/// <summary>
	/// When false, SaveToFile writes nothing and raises no events.
	/// </summary>
	[BackgroundColorELVARO]
	[SerializeField]
	private bool savingEnabled = true;

	[BackgroundColorELVARO(0f, 0f, 1f, 1f)]
	[SerializeField]
	private StringVariable playerSaveData;

	[SerializeField]
	private IntVariable m_PlayerHealth;

	[SerializeField]
	private IntCollection itemCollection;

	[SerializeField]
	private IntCollection levelInventoryItemCollection;

	[SerializeField]
	private IntCollection levelInventoryItemUsed;

	[SerializeField]
	private WeaponSaveDataCollection weaponCollection;

	[SerializeField]
	private SaveLoadObjectCollection m_SaveLoadObjectCollection;

	[SerializeField]
	private LevelInfoVariable m_CurrentLevel;

	[SerializeField]
	private DifficultyLevelVariable m_difficultyLevelVariable;

	[SerializeField]
	private IntVariable m_SelectedWeapon;

	[SerializeField]
	private BoolVariable m_IsFlashLight;

	[SerializeField]
	private BoolVariable m_IsCrouching;

	[SerializeField]
	private Vector3Variable m_PlayerPosition;

	[SerializeField]
	private Vector4Variable m_PlayerRotation;

	[SerializeField]
	private Vector4Variable m_EnviroCamRotation;

	[SerializeField]
	private FloatVariable m_Stamina;

	[SerializeField]
	private FloatVariable m_FootKickStamina;

	[SerializeField]
	private FloatVariable m_Air;

	[SerializeField]
	private IntVariable m_LevelTimer;

	[SerializeField]
	private IntVariable m_TotalLevelPoints;

	[SerializeField]
	private IntVariable m_CurrentRoomIndex;

	[SerializeField]
	private HUBDataVariable m_HUBDataVariable;

	[SerializeField]
	private BoolVariable m_IntruderMode;

	[SerializeField]
	private ExpeditionChallengeCollection m_ChallengeCollections;

	[BackgroundColorELVARO(0f, 0f, 1f, 1f)]
	[SerializeField]
	private GameEvent m_OnSaveStarted;

	[SerializeField]
	private GameEvent m_OnGameSaved;

	[SerializeField]
	private IntGameEvent m_OnSaveRequest;

	/// <summary>
	/// Last snapshot built, overwritten by each SaveToString that gathers its values without error.
	/// </summary>
	private GameData m_GameData;

	public void SaveToFile(int fileIndex)
	{
		if (savingEnabled)
		{
			playerSaveData.Value = SaveToString();
			// The key is the base key with the slot number appended, so slot 2 gives SaveFileKey
			// followed by 2; playerSaveData also keeps the latest string.
			FBPP.SetString(PlayerPrefsKeys.SaveFileKey + fileIndex, playerSaveData.Value);
			Debug.LogFormat("<color=green>[SAVER]</color> Save successful!");
		}
	}

	public string SaveToString()
	{
		if (m_OnSaveStarted != null)
		{
			m_OnSaveStarted.Raise();
		}
		// Any exception while gathering values, such as an unassigned reference, returns the
		// previous playerSaveData string unchanged and skips m_OnGameSaved, although
		// m_OnSaveStarted has already fired.
		try
		{
			// The timestamp is whole seconds since 1970 measured from local time. Each 'as' cast
			// yields null if a collection's list is not that type, and float meters are truncated,
			// so stamina 37.8 is stored as 37.
			m_GameData = new GameData(m_PlayerHealth.Value, m_CurrentLevel.Value.levelName, (int)m_difficultyLevelVariable.Value, (int)(DateTime.Now - new DateTime(1970, 1, 1)).TotalSeconds, m_CurrentRoomIndex.Value, m_SaveLoadObjectCollection.List as List<ISaveLoadObject>, itemCollection.List as List<int>, levelInventoryItemCollection.List as List<int>, levelInventoryItemUsed.List as List<int>, weaponCollection.List as List<WeaponSaveData>, m_SelectedWeapon.Value, m_PlayerPosition.Value, m_PlayerRotation.Value, m_EnviroCamRotation.Value, m_IsFlashLight.Value, m_IsCrouching.Value, (int)m_Stamina.Value, (int)m_FootKickStamina.Value, (int)m_Air.Value, m_LevelTimer.Value, m_TotalLevelPoints.Value, Application.version, ELVARO_Constants.SaveVersion, m_IntruderMode.Value, m_HUBDataVariable.Value, m_ChallengeCollections.List as List<ExpeditionChallengeInfoHolder>);
		}
		catch
		{
			return playerSaveData.Value;
		}
		// Type names are written for every object so interface-typed entries such as
		// ISaveLoadObject can be rebuilt as their concrete types; self-references are skipped
		// instead of throwing.
		JsonSerializerSettings settings = new JsonSerializerSettings
		{
			TypeNameHandling = TypeNameHandling.All,
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore
		};
		string result = JsonConvert.SerializeObject(m_GameData, settings);
		if (m_OnGameSaved != null)
		{
			m_OnGameSaved.Raise();
		}
		return result;
	}

	private void Awake()
	{
		m_OnSaveRequest.AddListener(SaveToFile);
	}

	private void OnDestroy()
	{
		m_OnSaveRequest.RemoveListener(SaveToFile);
	}

	private void Update()
	{
		bool isDebugBuild = Debug.isDebugBuild;
	}

	public static void DeleteSave()
	{
		PlayerPrefs.DeleteKey("Save");
		// Removes the fixed "Save" key from both stores; the log checks only PlayerPrefs.
		FBPP.DeleteKey("Save");
		Debug.Log(((!PlayerPrefs.HasKey("Save")) ? "Removed successfully." : "The key is still there."));
	}

	public static void DeletePrefs()
	{
		PlayerPrefs.DeleteAll();
		FBPP.DeleteAll();
		Debug.Log(((!PlayerPrefs.HasKey("Save")) ? "Removed successfully." : "The key is still there."));
	}
}
