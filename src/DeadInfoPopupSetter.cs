/*
 * Configures the death screen when it starts. The screen switches to UI input, and the objects
 * that are enabled or disabled depend on the level type.
 */
using I2.Loc;
using ScriptableObjectArchitecture;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DeadInfoPopupSetter : MonoBehaviour
{
    [SerializeField] private LevelInfoVariable _levelInfo;

    [SerializeField] private List<GameObject> gameObjectsToEnable;
    [SerializeField] private List<GameObject> gameObjectsToDisable;
    [SerializeField] private List<GameObject> gameObjectsToEnableOnWave;

    [SerializeField] private UnityEvent onSet;

    public void Start()
    {
        InputHelper.SetUIInput(true);

        // Wave levels enable only the wave list and leave the other two lists untouched. Every
        // other level type enables one list and disables the other.
        if (_levelInfo.Value.levelType == LevelType.Wave)
        {
            for (int i = 0; i < gameObjectsToEnableOnWave.Count; i++)
            {
                gameObjectsToEnableOnWave[i].SetActive(true);
            }
        }
        else
        {
            for (int i = 0; i < gameObjectsToEnable.Count; i++)
            {
                gameObjectsToEnable[i].SetActive(true);
            }

            for (int i = 0; i < gameObjectsToDisable.Count; i++)
            {
                gameObjectsToDisable[i].SetActive(false);
            }
        }

        // Raised after the lists are applied, whatever the level type is.
        onSet?.Invoke();
    }
}
