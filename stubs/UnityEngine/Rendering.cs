// Stand-in for Unity's rendering and animation: animation states that advance their time, cameras
// that project points, and materials, textures, meshes, renderers and emitters that keep their
// values. Nothing is drawn; Gizmos and GL do nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length;
    }

    [System.Serializable]
    public class AnimationState
    {
        public string name;
        public float speed = 1, time, length;
        public bool enabled;

        public float normalizedTime { get { return length > 0 ? time / length : 0; } set { time = value * length; } }
    }

    public class Animation : Behaviour
    {
        [SerializeField] List<AnimationState> mStates = new List<AnimationState>();

        public AnimationState this[string name] { get { return mStates.Find(s => s.name == name); } }

        public void AddClip(AnimationClip clip, string name) { mStates.Add(new AnimationState { name = name, length = clip.length }); }

        public void Play(string name) { CrossFade(name, 0); }

        // Starts the state and stops the others (at once: nothing is drawn in between).
        public void CrossFade(string name, float fadeLength)
        {
            if (Find(name) == null) return;
            foreach (var s in mStates) s.enabled = s.name == name;
        }

        /// <summary>
        /// Ignores targetWeight and fadeLength and only enables the state, whereas Unity fades the
        /// state's weight to targetWeight over fadeLength seconds.
        /// </summary>
        public void Blend(string name, float targetWeight, float fadeLength)
        {
            AnimationState s = Find(name);
            if (s == null) return;
            s.enabled = true;
        }

        AnimationState Find(string name)
        {
            AnimationState s = this[name];
            if (s == null) Debug.LogError("The animation state " + name + " could not be played because it couldn't be found!");
            return s;
        }

        void Update()
        {
            foreach (var s in mStates)
            {
                if (!s.enabled) continue;
                s.time += s.speed * Time.deltaTime;
                if (s.length > 0 && (s.time < 0 || s.time > s.length)) s.time = Mathf.Repeat(s.time, s.length);
            }
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60, farClipPlane = 1000;
        public int cullingMask = -1;


        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType(typeof(Camera)))
                    if (c.enabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = transform.InverseTransformDirection(position - transform.position);
            float f = 0.5f * Screen.height / Mathf.Tan(0.5f * fieldOfView * Mathf.Deg2Rad);
            return new Vector3(0.5f * Screen.width + f * v.x / v.z, 0.5f * Screen.height + f * v.y / v.z, v.z);
        }
    }

    public class Shader : Object { }

    public class Material : Object
    {
        public Shader shader;
        Dictionary<string, Color> mColors = new Dictionary<string, Color>();
        Dictionary<string, Vector2> mOffsets = new Dictionary<string, Vector2>();

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            mColors = new Dictionary<string, Color>(source.mColors);
            mOffsets = new Dictionary<string, Vector2>(source.mOffsets);
        }

        /// <summary>
        /// The shader source is ignored and a blank Shader is made, whereas Unity compiles the
        /// source into the material's shader.
        /// </summary>
        public Material(string shaderSource) { shader = new Shader(); }

        public void SetColor(string propertyName, Color color) { mColors[propertyName] = color; }
        public void SetTextureOffset(string propertyName, Vector2 offset) { mOffsets[propertyName] = offset; }
        public Vector2 GetTextureOffset(string propertyName) { Vector2 o; mOffsets.TryGetValue(propertyName, out o); return o; }
        /// <summary>
        /// Does nothing and always returns true, whereas Unity activates the pass for immediate
        /// drawing.
        /// </summary>
        public bool SetPass(int pass) { return true; }
    }

    public enum TextureFormat { ARGB32 = 5 }

    public enum FilterMode { Point, Bilinear, Trilinear }

    public class Texture : Object
    {
        public int width, height;
        public FilterMode filterMode = FilterMode.Bilinear;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = width; this.height = height; }

        /// <summary>
        /// These three do nothing, so no pixels are kept, whereas Unity stores the pixel, uploads
        /// the pixels on Apply and compresses them.
        /// </summary>
        public void SetPixel(int x, int y, Color color) { }
        public void Apply() { }
        public void Compress(bool highQuality) { }
    }

    public class Font : Object { }

    public class Mesh : Object
    {
        /// <summary>
        /// The vertices getter returns this very array, whereas Unity's getter returns a fresh copy
        /// on each read.
        /// </summary>
        Vector3[] mVertices;
        public Vector2[] uv;
        public int[] triangles;
        public Bounds bounds;

        // Unity copies the array it is given.
        public Vector3[] vertices { get { return mVertices; } set { mVertices = value == null ? null : (Vector3[])value.Clone(); } }

        public void RecalculateBounds()
        {
            if (mVertices == null || mVertices.Length == 0) { bounds = new Bounds(); return; }
            Vector3 min = mVertices[0], max = min;
            foreach (Vector3 v in mVertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        /// <summary>
        /// Returns the shared mesh itself, whereas Unity's mesh getter makes a per-object copy on
        /// first use.
        /// </summary>
        public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
    }

    public class Renderer : Component
    {
        [SerializeField] bool mEnabled = true;
        public Material sharedMaterial;

        public bool enabled { get { return mEnabled; } set { mEnabled = value; } }
        /// <summary>
        /// Returns the shared material itself, whereas Unity's material getter makes a per-renderer
        /// copy on first use.
        /// </summary>
        public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class TrailRenderer : Renderer { }

    public class ParticleEmitter : Component
    {
        public bool emit = true;
        public Vector3 worldVelocity;

        // How many particles were emitted so far.
        public int particleCount { get; private set; }

        public void Emit() { Emit(1); }
        public void Emit(int count) { particleCount += count; }
    }

    public static class Gizmos
    {
        public static Color color = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public static class GL
    {
        public const int LINES = 1;
        public static void LoadOrtho() { }
        public static void Color(Color c) { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Vertex3(float x, float y, float z) { }
    }
}
