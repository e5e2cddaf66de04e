/*
 * ScriptableObject game event asset whose payload is a DinoPoint.
 */
using UnityEngine;
using ScriptableObjectArchitecture;

[CreateAssetMenu(fileName = "DinoPointEvent.asset", menuName = "Game Events/Dino Poin Event", order = 121)]
public class DinoPointEvent : GameEventBase<DinoPoint> { }
