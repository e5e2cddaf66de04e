using TalnoDex.Scripts.NonPlayer;
using System;

/*
 * Data for counting points.
 */
[Serializable]
public class DinoPoint
{
	/// <summary>
	/// Public fields, so Unity serializes both values with the event payload.
	/// </summary>
	public EnemyInfo.DinoTag _DinoTag;
	public NonPlayerController.MovementMode _MovementMode;
}
