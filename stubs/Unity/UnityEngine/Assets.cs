// Stand-ins for Unity's assets and rendering, audio and physics components: they hold the values
// the scripts set; nothing is drawn or played. Also the inspector attributes and Resources.Load.
using System;
using System.IO;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB = 3, RGBA = 4 }

    public class Texture2D : Texture
    {
        byte[] data;
        public Texture2D() : this(2, 2) { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        public void LoadRawTextureData(byte[] bytes) { data = bytes; }
        public void ReadPixels(Rect source, int x, int y) { }
        public void Apply() { }
        /// <summary>
        /// Gives the bytes last passed to LoadRawTextureData, or an empty array, without encoding;
        /// Unity encodes the pixels as PNG, and ReadPixels here copies nothing.
        /// </summary>
        public byte[] EncodeToPNG() { return data ?? new byte[0]; }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture() { }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public static RenderTexture active { get; set; }
        public bool Create() { return true; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; set; }
        public Rect rect { get; set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect }; }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Always gives a new shader carrying that name; Unity's Shader.Find gives null when no
        /// shader has it.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; color = source.color; mainTexture = source.mainTexture; }
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public void SetFloat(string property, float f) { }
    }

    public class Mesh : Object { }
    public class Font : Object { }
    public class TextAsset : Object
    {
        public TextAsset() { }
        public TextAsset(string text) { this.text = text; }
        public string text { get; private set; }
    }

    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)Activator.CreateInstance(typeof(T), true); }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material material { get; set; }
        /// <summary>
        /// Same object as material here; in Unity, reading material makes a per-renderer copy, so
        /// edits through it leave sharedMaterial unchanged.
        /// </summary>
        public Material sharedMaterial { get { return material; } set { material = value; } }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class LineRenderer : Renderer { }
    public class SpriteRenderer : Renderer { public Sprite sprite { get; set; } public Color color { get; set; } }
    public class MeshFilter : Component { public Mesh mesh { get; set; } }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Whatever FindObjectOfType&lt;Camera&gt; finds, without Unity's check for the MainCamera
        /// tag.
        /// </summary>
        public static Camera main { get { return FindObjectOfType<Camera>(); } }
        public float depth { get; set; }
        public void Render() { }
        /// <summary>
        /// The screen position is ignored: the ray starts at the camera and points along its
        /// forward axis.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position) { return new Ray(transform.position, transform.forward); }
    }

    public class Light : Behaviour { public float intensity { get; set; } = 1f; public Color color { get; set; } }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] float m_Volume = 1f;
        public AudioClip clip { get; set; }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }
        public float time { get; set; }
        /// <summary>
        /// isPlaying stays true until Stop or Pause because nothing advances playback; in Unity it
        /// turns false when a non-looping clip ends.
        /// </summary>
        public void Play() { isPlaying = clip != null; time = 0; }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Play(bool withChildren) { Play(); }
        public void Stop() { isPlaying = false; }
        public void Stop(bool withChildren) { Stop(); }
        public void Clear() { }
    }

    public class Animator : Behaviour
    {
        public float speed { get; set; } = 1f;
        public void SetFloat(string name, float value) { }
        public void Play(string state) { }
    }

    public class Collider : Component { public bool enabled { get; set; } = true; }
    public class BoxCollider : Collider { public Vector3 size { get; set; } = Vector3.one; public Vector3 center { get; set; } }
    public class SphereCollider : Collider { public float radius { get; set; } = 0.5f; }
    public class MeshCollider : Collider { }
    public class Rigidbody : Component { public bool isKinematic { get; set; } public Vector3 velocity { get; set; } }

    public class Canvas : Behaviour { }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    // ---- inspector attributes ----
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int min, int max) { } }
    [AttributeUsage(AttributeTargets.Field)] public class MultilineAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } public AddComponentMenu(string menuName, int order) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
    }

    public static class Resources
    {
        /// <summary>
        /// A component type gives its prefab (built once, views applied); a TextAsset reads
        /// src/Resources/path; other assets are blank placeholders named by the path.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            if (typeof(Component).IsAssignableFrom(type)) return Builder.Prefab(type);
            if (type == typeof(GameObject)) return Builder.Prefab(null, path);
            if (type == typeof(TextAsset))
            {
                var file = Directory.Exists(Builder.ResourcesPath) ? Directory.GetFiles(Builder.ResourcesPath, Path.GetFileName(path) + ".*") : new string[0];
                return file.Length == 0 ? null : new TextAsset(File.ReadAllText(file[0])) { name = path };
            }
            // Any other type gives a blank instance named by the path, with nothing loaded; Unity
            // gives null when no asset is at the path.
            var asset = (Object)Activator.CreateInstance(type == typeof(Object) ? typeof(TextAsset) : type, true);
            asset.name = path;
            return asset;
        }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        /// <summary>
        /// One element, the Load result for the path; Unity's LoadAll gives every asset at the
        /// path.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object { return new[] { Load<T>(path) }; }
    }
}
