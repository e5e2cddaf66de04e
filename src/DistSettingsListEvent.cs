/*
 * Declares a game event asset whose payload is a list of LevelController.DistSettings, created
 * through the Game Events menu.
 */
using System.Collections.Generic;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Events;

[CreateAssetMenu(fileName = "DistSettingsListEvent.asset", menuName = "Game Events/DistSettingsList Event", order = 121)]
public class DistSettingsListEvent : GameEventBase<List<LevelController.DistSettings>>
{
}
