// Stand-in for UnityEngine's Bounds, Rect and Plane (plain maths, no engine).
using System;
using Newtonsoft.Json;

namespace UnityEngine
{
    [Serializable]
    public struct Bounds
    {
        [JsonProperty("center")] Vector3 m_Center;
        [JsonProperty("extents")] Vector3 m_Extents;

        public Bounds(Vector3 center, Vector3 size) { m_Center = center; m_Extents = size * 0.5f; }

        /// <summary>
        /// Read-only here; Unity also lets center, extents, min and max be set.
        /// </summary>
        [JsonIgnore] public Vector3 center => m_Center;
        [JsonIgnore] public Vector3 extents => m_Extents;
        [JsonIgnore] public Vector3 min => m_Center - m_Extents;
        [JsonIgnore] public Vector3 max => m_Center + m_Extents;

        public void SetMinMax(Vector3 min, Vector3 max)
        {
            m_Extents = (max - min) * 0.5f;
            m_Center = min + m_Extents;
        }

        public void Encapsulate(Vector3 p)
        {
            Vector3 lo = min, hi = max;
            SetMinMax(new Vector3(Math.Min(lo.x, p.x), Math.Min(lo.y, p.y), Math.Min(lo.z, p.z)),
                      new Vector3(Math.Max(hi.x, p.x), Math.Max(hi.y, p.y), Math.Max(hi.z, p.z)));
        }

        public void Encapsulate(Bounds b)
        {
            Encapsulate(b.m_Center - b.m_Extents);
            Encapsulate(b.m_Center + b.m_Extents);
        }

    }

    [Serializable]
    public struct Rect
    {
        [JsonProperty("x")] float m_X;
        [JsonProperty("y")] float m_Y;
        [JsonProperty("width")] float m_Width;
        [JsonProperty("height")] float m_Height;

        public Rect(float x, float y, float width, float height) { m_X = x; m_Y = y; m_Width = width; m_Height = height; }
        public Rect(Vector2 position, Vector2 size) { m_X = position.x; m_Y = position.y; m_Width = size.x; m_Height = size.y; }

        /// <summary>
        /// Read-only here; Unity's Rect lets these be set.
        /// </summary>
        [JsonIgnore] public float x => m_X;
        [JsonIgnore] public float y => m_Y;
        [JsonIgnore] public float width => m_Width;
        [JsonIgnore] public float height => m_Height;

        [JsonIgnore] public Vector2 size => new Vector2(m_Width, m_Height);
    }

    [Serializable]
    public struct Plane
    {
        [JsonProperty("normal")] Vector3 m_Normal;
        [JsonProperty("distance")] float m_Distance;

        public Plane(Vector3 inNormal, float d) { m_Normal = inNormal.normalized; m_Distance = d; }

        [JsonIgnore] public Vector3 normal => m_Normal;
        [JsonIgnore] public float distance => m_Distance;
    }
}
