/*
 * Supplies the listener component and serializable UnityEvent type that let scene objects react to
 * DistSettingsListEvent raises with the list payload.
 */
using System;
using System.Collections.Generic;
using ScriptableObjectArchitecture;
using UnityEngine.Events;

public class DistSettingsListEventListener : BaseGameEventListener<List<LevelController.DistSettings>, DistSettingsListEvent, DistSettingsListUnityEvent>
{
}

[Serializable]
public sealed class DistSettingsListUnityEvent : UnityEvent<List<LevelController.DistSettings>>
{
}
