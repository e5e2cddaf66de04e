// Stand-in for UnityEngine rendering: cameras do the projection maths, renderers keep materials and give
// bounds from their mesh and transform, materials keep their properties, meshes keep and combine their
// arrays, lights and fog keep their settings, frustum planes come from a matrix; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering
{
    /// <summary>
    /// Only Off and On exist here; Unity also has TwoSided and ShadowsOnly.
    /// </summary>
    public enum ShadowCastingMode { Off = 0, On = 1 }
    public enum IndexFormat { UInt32 = 1 }
    public enum OpaqueSortMode { FrontToBack = 1 }
}

namespace UnityEngine
{
    /// <summary>
    /// Only None exists here; Unity also has Hard and Soft shadows.
    /// </summary>
    public enum LightShadows { None = 0 }
    public enum RenderingPath { UsePlayerSettings = -1, DeferredShading = 3 }
    [Flags] public enum DepthTextureMode { None = 0, Depth = 1 }

    /// <summary>A render target; its size can only change while it is released, as in the engine.</summary>
    public class RenderTexture : Texture
    {
        int m_Width, m_Height;
        bool m_Created;
        /// <summary>
        /// The depth argument is dropped here, while Unity keeps it as the texture's depth buffer
        /// bits.
        /// </summary>
        public RenderTexture(int width, int height, int depth) { m_Width = width; m_Height = height; }
        public override int width { get => m_Width; set => Resize(ref m_Width, value); }
        public override int height { get => m_Height; set => Resize(ref m_Height, value); }
        void Resize(ref int size, int value)
        {
            if (m_Created) { Debug.LogError("Setting size of already created render texture is not supported!"); return; }
            size = value;
        }
        public bool Create() => m_Created = true;
        public void Release() => m_Created = false;
    }

    /// <summary>Blits draw nothing; the host reads back the last one.</summary>
    public static class Graphics
    {
        public static (RenderTexture source, RenderTexture dest, Material material) LastBlit { get; private set; }
        public static void Blit(RenderTexture source, RenderTexture dest) => LastBlit = (source, dest, null);
        public static void Blit(RenderTexture source, RenderTexture dest, Material mat) => LastBlit = (source, dest, mat);
    }

    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (var go in GameObject.s_All)
                {
                    if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
                    foreach (var c in go.m_Components)
                        if (c is Camera cam && !cam.m_Destroyed && cam.enabled) return cam;
                }
                return null;
            }
        }

        [SerializeField] float m_FieldOfView = 60f, m_Near = 0.3f, m_Far = 1000f, m_OrthographicSize = 5f;
        [SerializeField] bool m_Orthographic;
        [SerializeField] Color m_BackgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);

        public float fieldOfView { get => m_FieldOfView; set => m_FieldOfView = value; }
        public float nearClipPlane { get => m_Near; set => m_Near = value; }
        public float farClipPlane { get => m_Far; set => m_Far = value; }
        public Color backgroundColor { get => m_BackgroundColor; set => m_BackgroundColor = value; }
        public RenderTexture targetTexture { get; set; }
        public RenderingPath renderingPath { get; set; } = RenderingPath.UsePlayerSettings;
        public bool useOcclusionCulling { get; set; } = true;
        public DepthTextureMode depthTextureMode { get; set; }
        public Rendering.OpaqueSortMode opaqueSortMode { get; set; }
        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
        public Vector2 lensShift { get; set; }
        /// <summary>
        /// This is read-only here and always the screen's width over height, or 1 when the screen
        /// height is 0. Unity's aspect can be set, and it follows the camera's viewport or
        /// targetTexture rather than the whole screen. Example: a 1920 by 1080 screen gives about
        /// 1.778, even for a camera drawing into a square render texture.
        /// </summary>
        public float aspect => Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;

        /// <summary>0..1 across the view in x and y; z is the distance in front of the camera.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var view = worldToCameraMatrix.MultiplyPoint3x4(position);
            var p = projectionMatrix;
            return new Vector3((p.m00 * view.x / -view.z + 1f) * 0.5f, (p.m11 * view.y / -view.z + 1f) * 0.5f, -view.z);
        }

        /// <summary>Perspective or, for an orthographic camera (set in the scene), orthographic projection
        /// (OpenGL convention: view space looks down -z, clip z in -w..w).</summary>
        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (m_Orthographic)
                    return new Matrix4x4
                    {
                        m00 = 1f / (m_OrthographicSize * aspect), m11 = 1f / m_OrthographicSize,
                        m22 = -2f / (m_Far - m_Near), m23 = -(m_Far + m_Near) / (m_Far - m_Near), m33 = 1f,
                    };
                float f = 1f / Mathf.Tan(m_FieldOfView * Mathf.Deg2Rad * 0.5f);
                return new Matrix4x4
                {
                    m00 = f / aspect, m11 = f,
                    m22 = -(m_Far + m_Near) / (m_Far - m_Near), m23 = -2f * m_Far * m_Near / (m_Far - m_Near),
                    m32 = -1f,
                };
            }
        }

        /// <summary>World to view space: the inverse of the unscaled transform, with z flipped.</summary>
        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                var m = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
                m.m20 = -m.m20; m.m21 = -m.m21; m.m22 = -m.m22; m.m23 = -m.m23;
                return m;
            }
        }
    }

    public static class GeometryUtility
    {
        // Bound by reflection in GeometryUtilityAllocFree. Planes face inwards, in the order left,
        // right, bottom, top, near, far, each taken from the rows of the world-to-clip matrix.
        static void Internal_ExtractPlanes(Plane[] planes, Matrix4x4 worldToProjectionMatrix)
        {
            var m = worldToProjectionMatrix;
            for (int i = 0; i < 6; i++)
            {
                int row = i / 2;
                float s = i % 2 == 0 ? 1f : -1f;
                var n = new Vector3(m[3, 0] + s * m[row, 0], m[3, 1] + s * m[row, 1], m[3, 2] + s * m[row, 2]);
                float d = m[3, 3] + s * m[row, 3], len = n.magnitude;
                planes[i] = len > 0f ? new Plane(n / len, d / len) : new Plane(n, d);
            }
        }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        /// <summary>A stable id per property name, for the life of the process.</summary>
        public static int PropertyToID(string name)
        {
            lock (s_Ids)
            {
                if (!s_Ids.TryGetValue(name, out var id)) s_Ids[name] = id = s_Ids.Count + 1;
                return id;
            }
        }
        /// <summary>Host side: a shader of that name (shaders are not loaded here).</summary>
        public static Shader Find(string name) => new Shader { name = name };
        static readonly Dictionary<int, float> s_Globals = new Dictionary<int, float>();
        static Shader() { EngineLoop.ResetHook += s_Globals.Clear; }
        public static void SetGlobalFloat(int nameID, float value) => s_Globals[nameID] = value;
        public static float GetGlobalFloat(int nameID) => s_Globals.TryGetValue(nameID, out var v) ? v : 0f;
    }

    public class Material : Object
    {
        static readonly int s_ColorId = Shader.PropertyToID("_Color");
        readonly Dictionary<int, object> m_Properties = new Dictionary<int, object>();
        internal Renderer m_Owner;

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            renderQueue = source.renderQueue;
            foreach (var p in source.m_Properties) m_Properties[p.Key] = p.Value;
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;
        public Color color { get => GetColor(s_ColorId); set => SetColor(s_ColorId, value); }

        /// <summary>True once the property has a value (no shader declares properties here).</summary>
        public bool HasProperty(int nameID) => m_Properties.ContainsKey(nameID);
        public Color GetColor(int nameID) => m_Properties.TryGetValue(nameID, out var v) && v is Color c ? c : default;
        public void SetColor(int nameID, Color value) => m_Properties[nameID] = value;
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetFloat(int nameID, float value) => m_Properties[nameID] = value;
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public float GetFloat(string name) => m_Properties.TryGetValue(Shader.PropertyToID(name), out var v) && v is float f ? f : 0f;
        public void SetTexture(string name, Texture value) => m_Properties[Shader.PropertyToID(name)] = value;
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }
        /// <summary>This renderer's own copy of its first material, made on first read.</summary>
        public Material material { get => Instance(0); set => sharedMaterial = value; }
        /// <summary>This renderer's own copies of all its materials (a new array each read).</summary>
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++) Instance(i);
                return (Material[])m_Materials.Clone();
            }
            set => m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
        }

        Material Instance(int i)
        {
            if (i >= m_Materials.Length || m_Materials[i] == null) return null;
            if (m_Materials[i].m_Owner != this)
                m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)", m_Owner = this };
            return m_Materials[i];
        }

        /// <summary>World bounds of the mesh on this object, or a box at the position sized by the scale.</summary>
        public Bounds bounds
        {
            get
            {
                var mesh = GetComponent<MeshFilter>()?.sharedMesh;
                if (mesh == null) return new Bounds(transform.position, transform.lossyScale);
                var local = mesh.bounds;
                var m = transform.localToWorldMatrix;
                var b = new Bounds(m.MultiplyPoint3x4(local.center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    var e = local.extents;
                    b.Encapsulate(m.MultiplyPoint3x4(local.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
                }
                return b;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
        [SerializeField] bool m_ReceiveShadows = true;
        [SerializeField] Rendering.ShadowCastingMode m_ShadowCastingMode = Rendering.ShadowCastingMode.On;
        public bool receiveShadows { get => m_ReceiveShadows; set => m_ReceiveShadows = value; }
        public Rendering.ShadowCastingMode shadowCastingMode { get => m_ShadowCastingMode; set => m_ShadowCastingMode = value; }
    }

    /// <summary>A line through points; keeps the points, draws nothing.</summary>
    public class LineRenderer : Renderer
    {
        [SerializeField] Vector3[] m_Positions = new Vector3[2];
        public bool useWorldSpace { get; set; } = true;
        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;
    }
    public class SkinnedMeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;
        bool m_Owned;

        public Mesh sharedMesh => m_Mesh;
        /// <summary>This filter's own mesh: a copy of the shared one, made on first read.</summary>
        public Mesh mesh
        {
            get
            {
                if (m_Mesh != null && !m_Owned) { m_Mesh = new Mesh(m_Mesh) { name = m_Mesh.name + " Instance" }; m_Owned = true; }
                return m_Mesh;
            }
            set { m_Mesh = value; m_Owned = true; }
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    /// <summary>Vertex data and per-submesh triangles; array getters return copies.</summary>
    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0], m_Normals = new Vector3[0];
        Vector2[] m_UV = new Vector2[0];
        readonly List<int[]> m_SubMeshes = new List<int[]>();

        public Mesh() { }
        internal Mesh(Mesh source)
        {
            m_Vertices = source.m_Vertices; m_Normals = source.m_Normals; m_UV = source.m_UV;
            m_SubMeshes.AddRange(source.m_SubMeshes);
            bounds = source.bounds;
            indexFormat = source.indexFormat;
        }

        public Rendering.IndexFormat indexFormat { get; set; }
        public Bounds bounds { get; set; }
        public Vector3[] vertices { get => (Vector3[])m_Vertices.Clone(); set { m_Vertices = (Vector3[])(value ?? new Vector3[0]).Clone(); RecalculateBounds(); } }
        public Vector3[] normals { get => (Vector3[])m_Normals.Clone(); set => m_Normals = (Vector3[])(value ?? new Vector3[0]).Clone(); }
        /// <summary>
        /// There is no setter here, so only SetUVs with channel 0 changes the UVs; Unity lets uv be
        /// assigned directly.
        /// </summary>
        public Vector2[] uv => (Vector2[])m_UV.Clone();
        /// <summary>All submeshes' triangles in order; setting them makes a single submesh.</summary>
        public int[] triangles
        {
            get => m_SubMeshes.SelectMany(t => t).ToArray();
            set { m_SubMeshes.Clear(); m_SubMeshes.Add(new int[0]); SetTriangles(value, 0); }
        }
        public int subMeshCount
        {
            get => m_SubMeshes.Count;
            set
            {
                if (value < 0) throw new ArgumentOutOfRangeException(nameof(value));
                while (m_SubMeshes.Count > value) m_SubMeshes.RemoveAt(m_SubMeshes.Count - 1);
                while (m_SubMeshes.Count < value) m_SubMeshes.Add(new int[0]);
            }
        }

        public void SetVertices(List<Vector3> inVertices) => m_Vertices = inVertices.ToArray();
        public void SetNormals(List<Vector3> inNormals) => m_Normals = inNormals.ToArray();
        /// <summary>
        /// Channels other than 0 are ignored here, while Unity stores UVs for channels 0 to 7.
        /// </summary>
        public void SetUVs(int channel, List<Vector2> uvs) { if (channel == 0) m_UV = uvs.ToArray(); }

        public void SetTriangles(int[] triangles, int submesh)
        {
            if (submesh < 0 || submesh >= m_SubMeshes.Count) { Debug.LogError("Failed setting triangles. Submesh index is out of bounds."); return; }
            if (triangles == null || triangles.Length % 3 != 0) { Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3."); return; }
            if (triangles.Any(i => i < 0 || i >= m_Vertices.Length)) { Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices."); return; }
            m_SubMeshes[submesh] = (int[])triangles.Clone();
            RecalculateBounds();
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = default; return; }
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (var v in m_Vertices) b.Encapsulate(v);
            bounds = b;
        }

        /// <summary>Each vertex gets the normalized sum of the (area-weighted) normals of its triangles.</summary>
        public void RecalculateNormals()
        {
            var n = new Vector3[m_Vertices.Length];
            foreach (var tris in m_SubMeshes)
                for (int i = 0; i + 2 < tris.Length; i += 3)
                {
                    var face = Vector3.Cross(m_Vertices[tris[i + 1]] - m_Vertices[tris[i]], m_Vertices[tris[i + 2]] - m_Vertices[tris[i]]);
                    n[tris[i]] += face; n[tris[i + 1]] += face; n[tris[i + 2]] += face;
                }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }

        /// <summary>Reorders data for the GPU in the engine; the content is unchanged, so nothing to do here.</summary>
        public void Optimize() { }

        /// <summary>
        /// Appends each instance's vertices (moved by its matrix when useMatrices) and the triangles of its
        /// submesh; one submesh in all when mergeSubMeshes, else one per instance. Normals and UVs are
        /// kept when any source has them (zero for those without).
        /// </summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
        {
            var verts = new List<Vector3>();
            var norms = new List<Vector3>();
            var uvs = new List<Vector2>();
            var subs = new List<List<int>>();
            bool anyNormals = combine.Any(c => c.mesh != null && c.mesh.m_Normals.Length > 0);
            bool anyUV = combine.Any(c => c.mesh != null && c.mesh.m_UV.Length > 0);
            foreach (var ci in combine)
            {
                var src = ci.mesh;
                if (src == null) continue;
                if (ci.subMeshIndex < 0 || ci.subMeshIndex >= src.m_SubMeshes.Count)
                {
                    Debug.LogError("Combine mesh: submesh index " + ci.subMeshIndex + " is invalid for mesh '" + src.name + "'.");
                    continue;
                }
                var m = ci.transform;
                var normalMatrix = m.inverse.transpose;
                int offset = verts.Count, count = src.m_Vertices.Length;
                for (int i = 0; i < count; i++)
                {
                    verts.Add(useMatrices ? m.MultiplyPoint3x4(src.m_Vertices[i]) : src.m_Vertices[i]);
                    if (anyNormals)
                    {
                        var n = i < src.m_Normals.Length ? src.m_Normals[i] : Vector3.zero;
                        norms.Add(useMatrices ? normalMatrix.MultiplyVector(n).normalized : n);
                    }
                    if (anyUV) uvs.Add(i < src.m_UV.Length ? src.m_UV[i] : Vector2.zero);
                }
                if (!mergeSubMeshes || subs.Count == 0) subs.Add(new List<int>());
                subs[subs.Count - 1].AddRange(src.m_SubMeshes[ci.subMeshIndex].Select(t => t + offset));
            }
            m_Vertices = verts.ToArray();
            m_Normals = norms.ToArray();
            m_UV = uvs.ToArray();
            m_SubMeshes.Clear();
            foreach (var s in subs) m_SubMeshes.Add(s.ToArray());
            RecalculateBounds();
        }
    }

    public class Light : Behaviour
    {
        [SerializeField] float m_Intensity = 1f, m_Range = 10f;
        [SerializeField] LightShadows m_Shadows = LightShadows.None;
        public float intensity { get => m_Intensity; set => m_Intensity = value; }
        public float range { get => m_Range; set => m_Range = value; }
        public LightShadows shadows { get => m_Shadows; set => m_Shadows = value; }
        public Color color { get; set; } = Color.white;
    }

    /// <summary>Scene fog settings; back to the engine's defaults on EngineLoop.Reset.</summary>
    public static class RenderSettings
    {
        static RenderSettings() { EngineLoop.ResetHook += Reset; Reset(); }
        static void Reset()
        {
            fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
            fogStartDistance = 0f;
            fogEndDistance = 300f;
            fog = false;
        }
        public static bool fog { get; set; }
        public static Color fogColor { get; set; }
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; }
    }

    /// <summary>Editor debug drawing: only the colour is kept.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawRay(Vector3 from, Vector3 direction) { }
    }
}
