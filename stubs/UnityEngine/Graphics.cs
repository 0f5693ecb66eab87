// Stand-in for the engine's rendering, physics and audio components (meshes, materials,
// textures, lights, particles, colliders, audio): plain holders of what the plugin sets, with
// nothing drawn or played. Written from the plugin's calls and the engine's public documentation.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];

        public IndexFormat indexFormat { get; set; }
        public Bounds bounds { get; private set; }
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector3[] normals { get; private set; } = new Vector3[0];
        public int[] triangles { get; private set; } = new int[0];
        public Vector3[] vertices => (Vector3[])_vertices.Clone();

        public void SetVertices(List<Vector3> inVertices) => _vertices = inVertices.ToArray();
        public void SetUVs(int channel, List<Vector2> uvs) => uv = uvs.ToArray();
        public void SetNormals(List<Vector3> inNormals) => normals = inNormals.ToArray();
        public void SetTriangles(List<int> inTriangles, int submesh) => triangles = inTriangles.ToArray();
        /// <summary>
        /// Every normal becomes up here, while Unity computes normals from the triangles.
        /// </summary>
        public void RecalculateNormals() => normals = _vertices.Select(_ => Vector3.up).ToArray();

        public void RecalculateBounds()
        {
            if (_vertices.Length == 0) { bounds = default; return; }
            var b = new Bounds { min = _vertices[0], max = _vertices[0] };
            foreach (var v in _vertices) b.Encapsulate(new Bounds { min = v, max = v });
            bounds = b;
        }
    }

    /// <summary>
    /// Unity's Shader.Find gives null for a name it cannot find; here no name fails.
    /// </summary>
    public sealed class Shader : Object
    {
        /// <summary>Every shader name is found: the stand-in draws nothing.</summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    /// <summary>Holds the properties set on it; a property counts as present once it is set.</summary>
    public sealed class Material : Object
    {
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();
        private readonly HashSet<string> _keywords = new HashSet<string>();

        public Material(Shader shader) => this.shader = shader;

        public Shader shader { get; }
        public int renderQueue { get; set; }
        public Color color { get => (Color)_properties["_Color"]; set => _properties["_Color"] = value; }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => _properties["_MainTex"] = value; }

        /// <summary>
        /// In Unity, HasProperty asks the material's shader. A property the shader declares is
        /// present before anything is set, and one it lacks stays absent even after SetFloat.
        /// </summary>
        public bool HasProperty(string name) => _properties.ContainsKey(name);
        public void SetFloat(string name, float value) => _properties[name] = value;
        public void SetColor(string name, Color value) => _properties[name] = value;
        public void SetTexture(string name, Texture value) => _properties[name] = value;
        public Texture GetTexture(string name) => _properties.TryGetValue(name, out var t) ? t as Texture : null;
        public void SetOverrideTag(string tag, string value) => _properties["tag:" + tag] = value;
        public void EnableKeyword(string keyword) => _keywords.Add(keyword);
        public void DisableKeyword(string keyword) => _keywords.Remove(keyword);
    }

    public enum TextureFormat { RGBA32 = 4 }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum FilterMode { Point, Bilinear, Trilinear }

    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        private Color[] _pixels;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        public void SetPixels(Color[] colors) => _pixels = colors;
        /// <summary>
        /// Nothing is uploaded. Only makeNoLongerReadable has an effect here, dropping the stored
        /// pixels.
        /// </summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { if (makeNoLongerReadable) _pixels = null; }
    }

    public static class ImageConversion
    {
        /// <summary>Reads a PNG's size from its header and resizes the texture to it; false for
        /// bytes that are no PNG. The stand-in keeps no pixels.</summary>
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            byte[] signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            // JPG data, which Unity's LoadImage also decodes, gives false here. For a PNG, only
            // the header is read.
            if (data == null || data.Length < 24 || !data.Take(8).SequenceEqual(signature)) return false;
            tex.width = BigEndian(data, 16);
            tex.height = BigEndian(data, 20);
            return true;
        }

        private static int BigEndian(byte[] data, int at) => data[at] << 24 | data[at + 1] << 16 | data[at + 2] << 8 | data[at + 3];
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial { get; set; }
    }

    public sealed class MeshRenderer : Renderer { }

    public enum LightType { Spot, Directional, Point }
    public enum LightShadows { None, Hard, Soft }

    public sealed class Light : Behaviour
    {
        public LightType type { get; set; }
        public Color color { get; set; }
        public float range { get; set; }
        public float intensity { get; set; }
        public LightShadows shadows { get; set; }
    }

    public sealed class PhysicMaterial : Object { }

    public class Collider : Component
    {
        public PhysicMaterial sharedMaterial { get; set; }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 center { get; set; }
    }

    public sealed class Rigidbody : Component { }

    public enum GradientMode { Blend, Fixed }

    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    public struct GradientAlphaKey
    {
        public float alpha, time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    public sealed class Gradient
    {
        public GradientColorKey[] colorKeys { get; set; } = new GradientColorKey[0];
        public GradientAlphaKey[] alphaKeys { get; set; } = new GradientAlphaKey[0];
        public GradientMode mode { get; set; }
    }

    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    public sealed class AnimationCurve
    {
        public AnimationCurve(params Keyframe[] keys) => this.keys = keys;
        public Keyframe[] keys { get; }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
            => new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
    }

    public sealed class AudioClip : Object
    {
        private float[] _data;

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, _data = new float[lengthSamples * channels] };

        public bool SetData(float[] data, int offsetSamples)
        {
            System.Array.Copy(data, 0, _data, offsetSamples * channels, System.Math.Min(data.Length, _data.Length - offsetSamples * channels));
            return true;
        }
    }

    /// <summary>Plays nothing: it is playing from Play until Stop.</summary>
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public float volume { get; set; } = 1f;
        public bool ignoreListenerPause { get; set; }
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Unity stops a clip that is not looping when it reaches its end. Here isPlaying stays
        /// true until Stop.
        /// </summary>
        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
    }
}

namespace UnityEngine.Rendering
{
    public enum IndexFormat { UInt16, UInt32 }
    public enum BlendMode { Zero = 0, One = 1, SrcAlpha = 5 }
}
