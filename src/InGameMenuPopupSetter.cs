/*
 * Tells the in-game menu which kind of level is running by raising one of three events based on
 * the current level's type; each type is checked separately, so at most one event fires and none
 * fires for any other type.
 */
using I2.Loc;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Events;

public class InGameMenuPopupSetter : BasicPopupSetter
{
    [SerializeField]
    private LevelInfoVariable _CurrentLevel;

    [SerializeField]
    private UnityEvent onWaveMode;
    [SerializeField]
    private UnityEvent onHubLevel;
    [SerializeField]
    private UnityEvent onExpeditionLevel;

    public void Set()
    {
        if (_CurrentLevel.Value.levelType == LevelType.Wave)
        {
            onWaveMode?.Invoke();
        }

        if (_CurrentLevel.Value.levelType == LevelType.HUB)
        {
            onHubLevel?.Invoke();
        }

        if (_CurrentLevel.Value.levelType == LevelType.Expedition)
        {
            onExpeditionLevel?.Invoke();
        }
    }
}
