// Stand-in for UnityEngine's rendering types (Camera, Renderer, MeshRenderer, LineRenderer, Material, Shader, Texture,
// Texture2D, RenderTexture, Mesh, MeshFilter): plain, holds what the code sets; no drawing. Camera projections and
// Renderer/Mesh bounds are computed for real.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2 }

    public class Camera : Behaviour
    {
        /// <summary>
        /// The field of view is fixed at 60 degrees in this stub and cannot be changed, unlike
        /// Unity's Camera, whose fieldOfView is a settable property; every perspective projection
        /// below uses this value.
        /// </summary>
        private const float FieldOfView = 60f;

        private float? aspectOverride;

        public bool orthographic;
        public float orthographicSize = 5f;
        public float depth;
        public int cullingMask = -1;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor = new Color(0.192f, 0.302f, 0.475f, 0.02f);
        public RenderTexture targetTexture;

        /// <summary>The first enabled camera tagged or named MainCamera, else the first camera.</summary>
        public static Camera main
        {
            get
            {
                Camera[] cameras = allCameras;
                // Unity's Camera.main looks only for an enabled camera tagged MainCamera and gives
                // null when there is none; this stub also accepts a camera named "MainCamera" or
                // "Main Camera", then falls back to the first enabled camera, so it gives null
                // only when no enabled camera exists.
                return cameras.FirstOrDefault(c => c.tag == "MainCamera")
                    ?? cameras.FirstOrDefault(c => c.name == "MainCamera" || c.name == "Main Camera")
                    ?? cameras.FirstOrDefault();
            }
        }

        public static Camera[] allCameras => Object.FindObjectsOfType(typeof(Camera)).Cast<Camera>().Where(c => c.enabled).ToArray();

        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;

        public float aspect
        {
            get { return aspectOverride ?? (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f); }
            set { aspectOverride = value; }
        }

        /// <summary>Old engine name of the near clip plane.</summary>
        public float near => 0.3f;

        public void CopyFrom(Camera other)
        {
            orthographic = other.orthographic;
            orthographicSize = other.orthographicSize;
            depth = other.depth;
            cullingMask = other.cullingMask;
            clearFlags = other.clearFlags;
            backgroundColor = other.backgroundColor;
            targetTexture = other.targetTexture;
            aspectOverride = other.aspectOverride;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
            transform.localScale = other.transform.localScale;
        }

        /// <summary>
        /// Render does nothing in this stub, unlike Unity, which draws the camera's view at once; a
        /// targetTexture is left as it was.
        /// </summary>
        public void Render() { }

        #region Projections

        /// <summary>Half extents of the view at distance z in the camera's space.</summary>
        private Vector2 HalfExtents(float z)
        {
            float halfHeight = orthographic ? orthographicSize : z * Mathf.Tan(FieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(halfHeight * aspect, halfHeight);
        }

        private Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector2 h = HalfExtents(v.z);
            Vector3 local = new Vector3((v.x * 2f - 1f) * h.x, (v.y * 2f - 1f) * h.y, v.z);
            return transform.position + transform.rotation * local;
        }

        private Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            Vector2 h = HalfExtents(local.z);
            float vx = h.x != 0f ? (local.x / h.x + 1f) * 0.5f : 0.5f;
            float vy = h.y != 0f ? (local.y / h.y + 1f) * 0.5f : 0.5f;
            return new Vector3(vx, vy, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(ScreenToViewportPoint(s));

        public Vector3 WorldToScreenPoint(Vector3 p) => ViewportToScreenPoint(WorldToViewportPoint(p));

        private Vector3 ScreenToViewportPoint(Vector3 s) => new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z);

        private Vector3 ViewportToScreenPoint(Vector3 v) => new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);

        #endregion
    }

    public class Renderer : Component
    {
        private Material[] shared = new Material[0];
        private bool instanced;

        public bool enabled = true;

        public Material sharedMaterial
        {
            get { return shared.Length > 0 ? shared[0] : null; }
            set { shared = new[] { value }; instanced = false; }
        }

        /// <summary>As in the engine, reading gives this renderer its own copy of the shared material.</summary>
        public Material material
        {
            get { Instance(); return sharedMaterial; }
            set { sharedMaterial = value; instanced = true; }
        }

        public Material[] materials
        {
            get { Instance(); return (Material[])shared.Clone(); }
        }

        private void Instance()
        {
            if (instanced) return;
            instanced = true;
            shared = shared.Select(m => m == null ? null : (Material)m.CloneAsset()).ToArray();
            foreach (Material m in shared.Where(m => m != null)) m.name = m.name.Replace("(Clone)", "") + " (Instance)";
        }

        /// <summary>World bounds: the mesh of a MeshFilter when there is one, otherwise a unit quad scaled by the transform.</summary>
        public virtual Bounds bounds
        {
            get
            {
                Mesh mesh = GetComponent<MeshFilter>()?.sharedMesh;
                Bounds local = mesh != null ? mesh.bounds : new Bounds(Vector3.zero, new Vector3(1f, 1f, 0f));
                Vector3 e = local.extents;
                var world = new Bounds(transform.TransformPoint(local.center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    var corner = new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
                    world.Encapsulate(transform.TransformPoint(local.center + corner));
                }
                return world;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        private Vector3[] positions = new Vector3[0];

        public void SetVertexCount(int count) => Array.Resize(ref positions, Math.Max(0, count));
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
    }

    public class MeshFilter : Component
    {
        private Mesh meshValue;

        public Mesh sharedMesh => meshValue;

        public Mesh mesh
        {
            get { return meshValue ?? (meshValue = new Mesh()); }
            set { meshValue = value; }
        }
    }

    public sealed class Mesh : Object
    {
        private int[][] subMeshes = { new int[0] };

        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public Color[] colors = new Color[0];
        public Bounds bounds;

        public Mesh() { name = ""; }

        public void Clear()
        {
            vertices = new Vector3[0];
            uv = new Vector2[0];
            colors = new Color[0];
            subMeshes = new[] { new int[0] };
        }

        public void SetTriangles(int[] tris, int submesh)
        {
            // A submesh index past the end grows the list here, and the new slots are filled with
            // empty triangle arrays; Unity instead logs an error that the submesh index is out of
            // bounds and leaves the mesh unchanged.
            if (submesh >= subMeshes.Length)
            {
                Array.Resize(ref subMeshes, submesh + 1);
                for (int i = 0; i < subMeshes.Length; i++) subMeshes[i] = subMeshes[i] ?? new int[0];
            }
            subMeshes[submesh] = (int[])tris.Clone();
        }

        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(vertices[0], Vector3.zero);
            foreach (Vector3 v in vertices) b.Encapsulate(v);
            bounds = b;
        }

        internal override Object CloneAsset()
        {
            var copy = (Mesh)base.CloneAsset();
            copy.vertices = (Vector3[])vertices.Clone();
            copy.uv = (Vector2[])uv.Clone();
            copy.colors = (Color[])colors.Clone();
            copy.subMeshes = subMeshes.Select(s => (int[])s.Clone()).ToArray();
            return copy;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public Shader shader;

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            properties = new Dictionary<string, object>(source.properties);
        }

        /// <summary>Properties by name; texture offset and scale under the texture's name + "_ST_Offset" / "_ST_Scale".</summary>
        public Color color { get => Get("_Color", Color.white); set => properties["_Color"] = value; }
        public Texture mainTexture { get => Get<Texture>("_MainTex", null); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => Get("_MainTex_ST_Offset", Vector2.zero); set => SetTextureOffset("_MainTex", value); }
        public Vector2 mainTextureScale { get => Get("_MainTex_ST_Scale", Vector2.one); set => properties["_MainTex_ST_Scale"] = value; }

        private T Get<T>(string key, T fallback) => properties.TryGetValue(key, out object v) && v is T t ? t : fallback;

        public void SetFloat(string propertyName, float value) => properties[propertyName] = value;
        public void SetTexture(string propertyName, Texture value) => properties[propertyName] = value;
        public void SetTextureOffset(string propertyName, Vector2 offset) => properties[propertyName + "_ST_Offset"] = offset;

        internal override Object CloneAsset() => new Material(this) { name = name + "(Clone)" };
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        /// <summary>Every shader name is known here (nothing is compiled).</summary>
        public static Shader Find(string name)
        {
            // An unknown name still gives a Shader here, kept by name so that later calls with the
            // same name return the same object, unlike Unity, whose Shader.Find gives null for a
            // shader it does not have.
            if (!shaders.TryGetValue(name, out Shader s)) shaders[name] = s = new Shader { name = name };
            return s;
        }

    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>Reads the size of a PNG or JPEG image (the pixels are not decoded).</summary>
        internal static Texture2D FromFile(string path)
        {
            int w = 2, h = 2;
            ReadImageSize(File.ReadAllBytes(path), ref w, ref h);
            return new Texture2D(w, h);
        }

        private static void ReadImageSize(byte[] d, ref int w, ref int h)
        {
            if (d == null) return;
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return;
            }
            if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return;
            int i = 2;
            while (i + 9 < d.Length)
            {
                if (d[i] != 0xFF) { i++; continue; }
                byte marker = d[i + 1];
                int len = (d[i + 2] << 8) | d[i + 3];
                if (marker >= 0xC0 && marker <= 0xC3)
                {
                    h = (d[i + 5] << 8) | d[i + 6];
                    w = (d[i + 7] << 8) | d[i + 8];
                    return;
                }
                i += 2 + len;
            }
        }
    }

    public sealed class RenderTexture : Texture
    {
        public int depth;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }

        public void DiscardContents() { }
    }
}
