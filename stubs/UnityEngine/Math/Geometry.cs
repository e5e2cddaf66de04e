// Stand-in for UnityEngine's Bounds, Rect, Plane and Ray (plain maths, no engine).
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

        [JsonIgnore] public Vector3 center { get => m_Center; set => m_Center = value; }
        [JsonIgnore] public Vector3 size { get => m_Extents * 2f; set => m_Extents = value * 0.5f; }
        [JsonIgnore] public Vector3 extents { get => m_Extents; set => m_Extents = value; }
        [JsonIgnore] public Vector3 min { get => m_Center - m_Extents; set => SetMinMax(value, max); }
        [JsonIgnore] public Vector3 max { get => m_Center + m_Extents; set => SetMinMax(min, value); }

        public void SetMinMax(Vector3 min, Vector3 max)
        {
            m_Extents = (max - min) * 0.5f;
            m_Center = min + m_Extents;
        }

        public bool Contains(Vector3 p)
        {
            Vector3 lo = min, hi = max;
            return p.x >= lo.x && p.x <= hi.x && p.y >= lo.y && p.y <= hi.y && p.z >= lo.z && p.z <= hi.z;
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

        [JsonIgnore] public float x { get => m_X; set => m_X = value; }
        [JsonIgnore] public float y { get => m_Y; set => m_Y = value; }
        [JsonIgnore] public float width { get => m_Width; set => m_Width = value; }
        [JsonIgnore] public float height { get => m_Height; set => m_Height = value; }

        [JsonIgnore] public Vector2 position { get => new Vector2(m_X, m_Y); set { m_X = value.x; m_Y = value.y; } }
        [JsonIgnore] public Vector2 size { get => new Vector2(m_Width, m_Height); set { m_Width = value.x; m_Height = value.y; } }
        [JsonIgnore] public Vector2 center
        {
            get => new Vector2(m_X + m_Width * 0.5f, m_Y + m_Height * 0.5f);
            set { m_X = value.x - m_Width * 0.5f; m_Y = value.y - m_Height * 0.5f; }
        }

        [JsonIgnore] public float xMin { get => m_X; set { float mx = xMax; m_X = value; m_Width = mx - value; } }
        [JsonIgnore] public float yMin { get => m_Y; set { float my = yMax; m_Y = value; m_Height = my - value; } }
        [JsonIgnore] public float xMax { get => m_X + m_Width; set => m_Width = value - m_X; }
        [JsonIgnore] public float yMax { get => m_Y + m_Height; set => m_Height = value - m_Y; }
        [JsonIgnore] public Vector2 min { get => new Vector2(xMin, yMin); set { xMin = value.x; yMin = value.y; } }
        [JsonIgnore] public Vector2 max { get => new Vector2(xMax, yMax); set { xMax = value.x; yMax = value.y; } }

        public bool Contains(Vector2 p) => p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax;

    }

    [Serializable]
    public struct Plane
    {
        [JsonProperty("normal")] Vector3 m_Normal;
        [JsonProperty("distance")] float m_Distance;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            m_Normal = inNormal.normalized;
            m_Distance = -Vector3.Dot(m_Normal, inPoint);
        }

        public Plane(Vector3 inNormal, float d) { m_Normal = inNormal.normalized; m_Distance = d; }

        [JsonIgnore] public Vector3 normal { get => m_Normal; set => m_Normal = value; }
        [JsonIgnore] public float distance { get => m_Distance; set => m_Distance = value; }

        public float GetDistanceToPoint(Vector3 p) => Vector3.Dot(m_Normal, p) + m_Distance;

        public bool Raycast(Ray ray, out float enter)
        {
            float vd = Vector3.Dot(ray.direction, m_Normal);
            float nd = -Vector3.Dot(ray.origin, m_Normal) - m_Distance;
            if (Mathf.Approximately(vd, 0f)) { enter = 0f; return false; }
            enter = nd / vd;
            return enter > 0f;
        }
    }

    [Serializable]
    public struct Ray
    {
        [JsonProperty("origin")] Vector3 m_Origin;
        [JsonProperty("direction")] Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }

        [JsonIgnore] public Vector3 origin { get => m_Origin; set => m_Origin = value; }
        [JsonIgnore] public Vector3 direction { get => m_Direction; set => m_Direction = value.normalized; }

    }
}
