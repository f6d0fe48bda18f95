// Stand-in for the Unity engine: meshes, renderers, materials, textures, lights and canvases as data
// holders; nothing is drawn.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum LightShadows { None, Hard, Soft }
    public enum LightType { Spot, Directional, Point }
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum RenderTextureFormat { ARGB32 = 0 }
    public enum TextureFormat { RGB24 = 3 }

    public class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private readonly Dictionary<int, List<Vector4>> m_UVs = new Dictionary<int, List<Vector4>>();
        private readonly Dictionary<int, int[]> m_Triangles = new Dictionary<int, int[]>();

        // The filter that made this mesh its own copy.
        internal MeshFilter owner;

        public Mesh() { }

        // The per-instance copy that MeshFilter.mesh hands out.
        internal Mesh(Mesh source)
        {
            m_Vertices = (Vector3[])source.m_Vertices.Clone();
            foreach (var uv in source.m_UVs) m_UVs[uv.Key] = new List<Vector4>(uv.Value);
            foreach (var t in source.m_Triangles) m_Triangles[t.Key] = (int[])t.Value.Clone();
            normals = source.normals;
            colors = source.colors;
            bounds = source.bounds;
        }

        public Bounds bounds { get; set; }
        public Vector3[] vertices { set => m_Vertices = (Vector3[])value.Clone(); }
        public Vector3[] normals { get; set; }
        public Color[] colors { get; set; }
        public Vector2[] uv { set => SetUV2(0, value); }
        public Vector2[] uv2 { set => SetUV2(1, value); }
        public int[] triangles { set => m_Triangles[0] = (int[])value.Clone(); }

        public void Clear()
        {
            m_Vertices = new Vector3[0];
            m_UVs.Clear();
            m_Triangles.Clear();
            normals = null;
            colors = null;
        }

        public void GetVertices(List<Vector3> vertices) { vertices.Clear(); vertices.AddRange(m_Vertices); }
        public void SetVertices(List<Vector3> inVertices) => m_Vertices = inVertices.ToArray();

        public void GetUVs(int channel, List<Vector4> uvs)
        {
            uvs.Clear();
            if (m_UVs.TryGetValue(channel, out var list)) uvs.AddRange(list);
        }

        public void SetUVs(int channel, List<Vector4> uvs) => m_UVs[channel] = new List<Vector4>(uvs);

        public void GetTriangles(List<int> triangles, int submesh)
        {
            triangles.Clear();
            if (m_Triangles.TryGetValue(submesh, out var t)) triangles.AddRange(t);
        }

        public void SetTriangles(List<int> triangles, int submesh) => m_Triangles[submesh] = triangles.ToArray();

        public void RecalculateBounds() => bounds = GeometryUtility.Around(m_Vertices);

        private void SetUV2(int channel, Vector2[] value) =>
            m_UVs[channel] = value.Select(v => new Vector4 { x = v.x, y = v.y }).ToList();
    }

    public class MeshFilter : Component
    {
        [SerializeField] private Mesh m_Mesh;

        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }

        // Reading it first replaces the shared mesh with a copy that only this filter uses.
        public Mesh mesh
        {
            get
            {
                if (!m_Mesh || m_Mesh.owner != this) { m_Mesh = m_Mesh ? new Mesh(m_Mesh) : new Mesh(); m_Mesh.owner = this; }
                return m_Mesh;
            }
            set { m_Mesh = value; if (value) value.owner = this; }
        }
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();

        public static int PropertyToID(string name)
        {
            if (!s_Ids.TryGetValue(name, out int id)) s_Ids[name] = id = s_Ids.Count + 1;
            return id;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();

        // The renderer that made this material its own copy.
        internal Renderer owner;

        /// <summary>
        /// The shader is not kept in this stub; a Unity material renders with it.
        /// </summary>
        public Material(Shader shader) { }

        public Material(Material source)
        {
            name = source.name;
            mainTexture = source.mainTexture;
            m_Floats = new Dictionary<int, float>(source.m_Floats);
        }

        public Texture mainTexture { get; set; }

        public void SetFloat(int nameID, float value) => m_Floats[nameID] = value;
    }

    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material m_Material;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public Material sharedMaterial { get => m_Material; set => m_Material = value; }

        // Reading it first replaces the shared material with a copy that only this renderer uses.
        public Material material
        {
            get
            {
                if (m_Material && m_Material.owner != this) m_Material = new Material(m_Material) { owner = this };
                return m_Material;
            }
            set { m_Material = value; if (value) value.owner = this; }
        }

        // World-space box around the mesh of the MeshFilter beside it; empty at the position without one.
        public Bounds bounds
        {
            get
            {
                var filter = GetComponent<MeshFilter>();
                var mesh = filter ? filter.sharedMesh : null;
                if (!mesh) return new Bounds(transform.position, Vector3.zero);
                Bounds local = mesh.bounds;
                return GeometryUtility.Around(Enumerable.Range(0, 8).Select(i =>
                {
                    var corner = local.min;
                    if ((i & 1) != 0) corner.x = local.max.x;
                    if ((i & 2) != 0) corner.y = local.max.y;
                    if ((i & 4) != 0) corner.z = local.max.z;
                    return transform.TransformPoint(corner);
                }));
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        [SerializeField] private Vector3[] m_Positions = new Vector3[0];

        public int positionCount { get => m_Positions.Length; set => Array.Resize(ref m_Positions, value); }

        public void SetPositions(Vector3[] positions) => Array.Copy(positions, m_Positions, Math.Min(positions.Length, m_Positions.Length));
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        private byte[] m_Image;
        private Color[] m_Pixels;

        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>
        /// Format and mip chain are ignored here; Unity creates the texture with them.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

        // There is no frame buffer to read from and no GPU to upload to.
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }

        public Color[] GetPixels() => (Color[])(m_Pixels ??= new Color[width * height]).Clone();

        public void SetPixels(Color[] colors)
        {
            m_Pixels = (Color[])colors.Clone();
            m_Image = null;
        }

        public bool Reinitialize(int width, int height)
        {
            this.width = width;
            this.height = height;
            m_Pixels = null;
            m_Image = null;
            return true;
        }

        // Keeps a loaded PNG file as it is and takes the size from its header (the pixels are not
        // decoded); other data is refused.
        public bool LoadImage(byte[] data)
        {
            // JPG data is refused here too, though Unity's LoadImage decodes it.
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            m_Image = data;
            m_Pixels = null;
            width = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(16));
            height = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(20));
            return true;
        }

        // The loaded file while the pixels are untouched, else the pixels as an 8-bit RGBA PNG.
        public byte[] EncodeToPNG()
        {
            if (m_Image != null) return m_Image;
            var pixels = GetPixels();
            var rows = new MemoryStream();
            using (var zlib = new ZLibStream(rows, CompressionLevel.Fastest, true))
                for (int y = height - 1; y >= 0; y--)
                {
                    zlib.WriteByte(0);
                    for (int x = 0; x < width; x++)
                    {
                        var c = pixels[y * width + x];
                        foreach (float f in new[] { c.r, c.g, c.b, c.a }) zlib.WriteByte((byte)Math.Round(Mathf.Clamp01(f) * 255f));
                    }
                }
            var header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header, width);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
            header[8] = 8;
            header[9] = 6;
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", rows.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void WriteChunk(Stream stream, string type, byte[] data)
        {
            var chunk = new byte[data.Length + 12];
            BinaryPrimitives.WriteInt32BigEndian(chunk, data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
            data.CopyTo(chunk, 8);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < chunk.Length - 4; i++)
            {
                crc ^= chunk[i];
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320u & (0u - (crc & 1)));
            }
            BinaryPrimitives.WriteUInt32BigEndian(chunk.AsSpan(chunk.Length - 4), ~crc);
            stream.Write(chunk);
        }
    }

    public class RenderTexture : Texture
    {
        /// <summary>
        /// Depth and format are dropped here; Unity allocates the texture with them.
        /// </summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { this.width = width; this.height = height; }

        public static RenderTexture active { get; set; }
    }

    public class Sprite : Object { }

    public class Light : Behaviour
    {
        [SerializeField] private LightType m_Type = LightType.Point;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private float m_Intensity = 1f;
        [SerializeField] private LightShadows m_Shadows;

        public LightType type { get => m_Type; set => m_Type = value; }
        public Color color { get => m_Color; set => m_Color = value; }
        public float intensity { get => m_Intensity; set => m_Intensity = value; }
        public LightShadows shadows { get => m_Shadows; set => m_Shadows = value; }
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_BlocksRaycasts = true;

        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public bool blocksRaycasts { get => m_BlocksRaycasts; set => m_BlocksRaycasts = value; }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public static class QualitySettings
    {
        private static int s_Level = names.Length - 1;

        // The levels of a new Unity project; the highest is in use at start.
        public static string[] names => new[] { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };

        public static int GetQualityLevel() => s_Level;
        public static void SetQualityLevel(int index) => s_Level = Mathf.Clamp(index, 0, names.Length - 1);
    }
}
