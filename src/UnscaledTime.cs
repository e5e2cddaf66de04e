/*
 * Each frame, writes the unscaled seconds since the last scene load to the global shader float
 * UnscaledTime, so shaders can animate independently of timeScale.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class UnscaledTime : MonoBehaviour
{
    private int propertyID;
    private float startTime;

    void Awake()
    {
        propertyID = Shader.PropertyToID("UnscaledTime");
        SceneManager.sceneLoaded += OnSceneLoaded;
        startTime = Time.unscaledTime;
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        startTime = Time.unscaledTime;
    }

    void Update()
    {
        Shader.SetGlobalFloat(propertyID, Time.unscaledTime - startTime);
    }
}
