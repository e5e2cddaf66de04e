using System;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class PostRendererImage : MonoBehaviour
{
    [SerializeField] private float intensity, brightness = 1f, alpha = 1f;
    [SerializeField] private Texture _tex;
    [SerializeField] private Image source;
    // Use this for initialization
    void Awake () {
        source.material.SetTexture("_SecondaryTex", _tex);
        source.material.SetFloat("_OffsetPosY", 0); //Position on the Y axis
        source.material.SetFloat("_OffsetColor", 0.005f); //RGB Offset
        // Uses the screen width in pixels read once at Awake, so a later resolution change is not
        // reflected.
        source.material.SetFloat("_OffsetDistortion", (float)Screen.width); //Additional Sine distortion

        source.material.SetFloat("_Intensity", intensity); //Intensity
        source.material.SetFloat("_Brightness", brightness); //Brightness
        source.material.SetFloat("_Alpha", alpha); //Alpha (How much will the effect appear in the picture)
    }

    public void Update() {
        source.material.SetFloat("_Intensity", intensity); //Intensity
        source.material.SetFloat("_Brightness", brightness); //Brightness
        source.material.SetFloat("_Alpha", alpha); //Alpha (How much will the effect appear in the picture)
        // A fresh horizontal shift is rolled every frame in the range 0 to 0.6.
        source.material.SetFloat("_OffsetNoiseX", UnityEngine.Random.Range (0, 0.6f)); //Horizontal shift

        float offsetNoise = source.material.GetFloat("_OffsetNoiseY");
        // Vertical noise accumulates from frame to frame, drifting by up to 0.03 each step instead
        // of resetting.
        source.material.SetFloat("_OffsetNoiseY", offsetNoise + UnityEngine.Random.Range (-0.03f, 0.03f)); //Vertical shift

        
        float offset = source.material.GetFloat("_OffsetPosY"); //Position on the Y axis
        // A nonzero offset shrinks toward zero by a random amount each frame, e.g. 0.4 becomes
        // somewhere from 0 to 0.4. A new jump can only start once it is exactly zero.
        if (offset > 0)
        {
            source.material.SetFloat("_OffsetPosY", offset - UnityEngine.Random.Range (0, offset)); //Jitter on the Y axis
        }
        else if (offset < 0)
        {
            source.material.SetFloat("_OffsetPosY",  offset + UnityEngine.Random.Range (0, -offset)); //Jitter on the Y axis
        }
        else if (UnityEngine.Random.Range (0, 150) == 1)
        {
            source.material.SetFloat ("_OffsetPosY", UnityEngine.Random.Range (-0.5f, 0.5f)); //New random Y offset with probability of 1/150 per frame
        }
    }

    /// <summary>
    /// Takes effect on the next Update, which re-sends intensity to the material.
    /// </summary>
    public void SetIntensivity(float val) => intensity = val;
}
