/*
 * Serializable record holding an expedition challenge's type, an amount and an integer tag.
 */
using System;
using static TalnoDex.Scripts.Collectable;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class ExpeditionChallengeData
{
	public ExpeditionChallengeType ChallengeType;

	public int Amount;

	public int Tag;
}
