using System;
using UnityEngine;

/// <summary>
/// Editor-only tint for a field's background in the inspector; white when no colour is given.
/// </summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public class BackgroundColorELVAROAttribute : PropertyAttribute
{
    public readonly Color color;

    public BackgroundColorELVAROAttribute() : this(1f, 1f, 1f, 1f) { }

    public BackgroundColorELVAROAttribute(float r, float g, float b) : this(r, g, b, 1f) { }

    public BackgroundColorELVAROAttribute(float r, float g, float b, float a)
    {
        color = new Color(r, g, b, a);
    }
}
