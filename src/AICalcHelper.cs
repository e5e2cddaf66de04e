/*
 * Reports whether every BoxEdges point of a NonPlayerController lies outside colliders; an empty
 * BoxEdges array counts as clear.
 */
using TalnoDex.Scripts.NonPlayer;
using UnityEngine;

public class AICalcHelper
{
	public static bool CheckPosition(NonPlayerController controller)
	{
		for (int i = 0; i < controller.BoxEdges.Length; i++)
		{
			if (!AICalcHelper.CeckPoints(controller.BoxEdges[i].position))
			{
				Debug.DrawLine(controller.transform.position, controller.BoxEdges[i].position, Color.red);
				// Returns at the first blocked point, so later edges get no debug line.
				return false;
			}
			Debug.DrawLine(controller.transform.position, controller.BoxEdges[i].position, Color.green);
		}
		return true;
	}

	private static bool CeckPoints(Vector3 pos)
	{
		return !Physics.CheckSphere(pos, 0.1f, 131072);
	}
}
