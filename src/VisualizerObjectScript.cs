/*
 * Defines a MonoBehaviour whose Start and Update methods have empty bodies.
 */
using UnityEngine;

public class VisualizerObjectScript : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
