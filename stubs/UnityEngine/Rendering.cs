// Stand-in for the Unity engine's rendering and audio, plain: cameras, lights, renderers, materials,
// textures, meshes, animators, particles and audio keep their state; nothing is drawn or heard.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Every camera here is treated as orthographic, so ScreenPointToRay and WorldToScreenPoint
    /// ignore perspective, unlike Unity, which also handles perspective cameras.
    /// </summary>
    public class Camera : Behaviour
    {
        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();
        public float orthographicSize { get; set; } = 5;
        public int pixelHeight => Screen.height;
        public int pixelWidth => Screen.width;
        float UnitsPerPixel => 2 * orthographicSize / pixelHeight;

        // Orthographic: a ray along the camera's forward from the point of the view plane under the pixel.
        public Ray ScreenPointToRay(Vector3 position) => new Ray(transform.position
            + transform.right * ((position.x - pixelWidth / 2f) * UnitsPerPixel)
            + transform.up * ((position.y - pixelHeight / 2f) * UnitsPerPixel), transform.forward);

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 d = position - transform.position;
            return new Vector3(Vector3.Dot(d, transform.right) / UnitsPerPixel + pixelWidth / 2f,
                Vector3.Dot(d, transform.up) / UnitsPerPixel + pixelHeight / 2f, Vector3.Dot(d, transform.forward));
        }
    }

    public enum LightShadows { None, Hard, Soft }

    public class Light : Behaviour
    {
        public LightShadows shadows { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Renderer : Component
    {
        Material shared;
        bool instanced;
        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get => shared;
            set { shared = value; instanced = false; }
        }

        // The first read gives the renderer its own copy of the material, as in the engine.
        public Material material
        {
            get
            {
                if (!instanced) { shared = shared == null ? new Material((Shader)null) : new Material(shared); instanced = true; }
                return shared;
            }
            set { shared = value; instanced = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here, unlike Unity, which returns null for a shader it
        /// cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        Dictionary<string, float> floats = new Dictionary<string, float>();
        public Texture mainTexture { get; set; }

        public Material(Shader shader) { name = shader?.name; }
        public Material(Material source)
        {
            name = source.name;
            mainTexture = source.mainTexture;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Color GetColor(string property) => colors.TryGetValue(property, out Color c) ? c : Color.white;
        public void SetColor(string property, Color value) { colors[property] = value; }
        public float GetFloat(string property) => floats.TryGetValue(property, out float f) ? f : 0;
        public void SetFloat(string property, float value) { floats[property] = value; }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        /// <summary>Packs the textures side by side; each gets its rect inside 0..1.</summary>
        public Rect[] PackTextures(Texture2D[] textures, int padding)
        {
            float total = textures.Sum(t => t.width), x = 0;
            height = textures.Length == 0 ? height : textures.Max(t => t.height);
            width = (int)total;
            return textures.Select(t => { var r = new Rect(x / total, 0, t.width / total, (float)t.height / height); x += t.width; return r; }).ToArray();
        }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public BoneWeight[] boneWeights { get; set; } = new BoneWeight[0];
        public Matrix4x4[] bindposes { get; set; } = new Matrix4x4[0];
        public int subMeshCount { get; set; } = 1;
        public int vertexCount => vertices.Length;
        public (Vector3 min, Vector3 max) bounds { get; private set; }

        /// <summary>Concatenates the parts, each moved by its matrix.</summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            vertices = combine.SelectMany(c => c.mesh.vertices.Select(v => useMatrices ? c.transform.MultiplyPoint(v) : v)).ToArray();
            uv = combine.SelectMany(c => c.mesh.uv).ToArray();
            subMeshCount = mergeSubMeshes ? 1 : combine.Sum(c => c.mesh.subMeshCount);
        }

        public void RecalculateBounds()
        {
            if (vertices.Length == 0) return;
            bounds = (new Vector3(vertices.Min(v => v.x), vertices.Min(v => v.y), vertices.Min(v => v.z)),
                new Vector3(vertices.Max(v => v.x), vertices.Max(v => v.y), vertices.Max(v => v.z)));
        }
    }

    public class Animator : Behaviour
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        public void SetTrigger(string name) { parameters[name] = true; }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class EllipsoidParticleEmitter : Component
    {
        public bool emit { get; set; }
        public int particleCount { get; private set; }
        public void Emit(int count) { particleCount += count; }
    }

    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float time { get; set; }
        public float volume { get; set; } = 1;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop is called, unlike Unity, where it turns false once a
        /// non-looping clip ends.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1;
    }

    public class Sprite : Object { }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
}
