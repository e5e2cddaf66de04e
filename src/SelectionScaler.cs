/*
 * Handles the records for a destroyed enemy and builds its names. SaveDeathInPrefs stores the dino
 * tag in FBPP prefs and the bestiary, and raises a bestiary update when either entry is new. Once
 * per NonPlayerController, it also raises a DinoPoint, adds player stress, and reports one hunting
 * count. GetSourceName builds a tag_mode identifier. EnemyLifeUpdateText raises the localized
 * enemy name in upper case.
 */
using UnityEngine;
using Popcron;
using ScriptableObjectArchitecture;
using TalnoDex.Scripts.NonPlayer;
using TalnoDex.Scripts;
using I2.Loc;

public class SelectionScaler : MonoBehaviour
{
    [SerializeField]
    public Vector2 scale;
    [SerializeField]
    public Vector3 offset;

    [SerializeField]
    public EnemyInfo.DinoTag _DinoTag;
    [SerializeField]
    public EnemyDatabase _EnemyDatabase;
    [SerializeField]
    private GameEvent OnBestiaryUpdated;
    [SerializeField]
    private StringGameEvent OnEnemyLifeUpdateText;
    [SerializeField]
	private DinoPointEvent _DinoPointEvent;
	[SerializeField]
	private FloatVariable _PlayerStressLevelVariable;
    [SerializeField]
	private GameObjectVariable _PlayerTarget;
    [SerializeField]
    private ExpeditionChallengeDataEvent challengeDataEvent;

    private NonPlayerController _nonPlayerController;

	private void Awake()
	{
        _nonPlayerController = GetComponent<NonPlayerController>();
    }

    //saving into localprefs that dino was destroyed
    public void SaveDeathInPrefs()
    {
        var keyExists = FBPP.HasKey(_DinoTag.ToString());
        if(!keyExists)
        {
            FBPP.SetString(_DinoTag.ToString(), string.Empty);
        }

        // This is checked before AddBestiaryTag, so the update event can tell a first entry from a
        // repeat.
        var bestiaryHasKey = HUBController.HasKey(_DinoTag.ToString(), HUBController.HUBPrefType.Bestiary);
        HUBController.AddBestiaryTag(_DinoTag);
        if (!keyExists || !bestiaryHasKey)
        {
            OnBestiaryUpdated?.Raise();
        }

		// The controller's flags stop points, stress and the challenge count from being granted
		// twice when this runs again for the same enemy.
		if (_nonPlayerController._IsPointsGained == false)
		{
			var movementMode = _nonPlayerController._MovementMode;
            var dinoPoint = new DinoPoint { _DinoTag = _DinoTag, _MovementMode = movementMode };
            _DinoPointEvent?.Raise(dinoPoint);
			_nonPlayerController._IsPointsGained = true;
			// The stress added is 0.25 times the intensity level: 0.25 for these two tags, 0.125
			// for Triceratops, and for other tags 0.0125 beyond 3 units from the player or 0.05
			// within that distance.
			if (_DinoTag == EnemyInfo.DinoTag.Tyrannosaurus || _DinoTag == EnemyInfo.DinoTag.Spinosaurus)
			{
				//max stress
				_PlayerStressLevelVariable.Value += 0.25f * StressController.GetIntensivityLevel(StressController.IntensityType.EXTREME);
			}
			else if (_DinoTag == EnemyInfo.DinoTag.Triceratops)
			{
				//high stress
				_PlayerStressLevelVariable.Value += 0.25f * StressController.GetIntensivityLevel(StressController.IntensityType.HIGH);
			}
			else if (_PlayerTarget.Value != null)
			{
                // This runs only when a player target exists, so without one the other tags add no
                // stress. A distance of exactly 3 counts as moderate.
                var distance = Vector3.Distance(_PlayerTarget.Value.transform.position, gameObject.transform.position);
                if (distance > 3f)
                {
					//mild stress
					_PlayerStressLevelVariable.Value += 0.25f * StressController.GetIntensivityLevel(StressController.IntensityType.MILD);
				}
				else
				{
					//moderate stress
					_PlayerStressLevelVariable.Value += 0.25f * StressController.GetIntensivityLevel(StressController.IntensityType.MODERATE);
				}
			}
		}

        if (_nonPlayerController._IsChallengeUpdated == false)
        {
            // Tag carries the dino tag enum's integer value, and Amount counts one per enemy.
            challengeDataEvent?.Raise(new ExpeditionChallengeData { ChallengeType = ExpeditionChallengeType.Hunting, Amount = 1, Tag = (int)_DinoTag });
            _nonPlayerController._IsChallengeUpdated = true;
        }
	}

	public string GetSourceName()
	{
		var movementMode = _nonPlayerController != null ? _nonPlayerController._MovementMode : NonPlayerController.MovementMode.Normal;
		// Example: tag Triceratops in Normal mode gives "Triceratops_Normal". Normal mode is also
		// used when no controller was found.
		return _DinoTag.ToString() + '_' + movementMode.ToString();
    }

    public void EnemyLifeUpdateText()
    {
	    var bestiaryName = _DinoTag.ToString();
	    // The ?. passes a null translation on as null instead of throwing.
	    var finalname = LocalizationManager.GetTranslation("Dinosaurs/" + bestiaryName)?.ToUpper();
        OnEnemyLifeUpdateText?.Raise(finalname);
    }
}
