// Stand-in for UnityEngine's media components (audio, animator, particles, renderers, sprites, textures, materials, GUI, Graphics, Canvas, Android bridge): state only, no sound or pixels (Unity is not on this machine).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float m_length = 1f;
        public float length => m_length;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip { name = name, m_length = lengthSamples / (float)frequency };
    }
    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
    /// <summary>Plays for the clip's length (unscaled time) unless looping.</summary>
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f, spatialBlend;
        public bool mute, loop, playOnAwake = true;
        public int priority = 128;
        bool m_playing, m_paused; float m_start, m_pausedAt;
        /// <summary>Stand-in extra: clips passed to PlayOneShot, in order.</summary>
        [NonSerialized] public readonly List<AudioClip> oneShots = new List<AudioClip>();
        static float Now => Time.unscaledTime;
        public bool isPlaying => m_playing && !m_paused && isActiveAndEnabled && (loop || clip != null && Now - m_start < clip.length / Math.Max(Math.Abs(pitch), 0.01f));
        public float time { get => clip == null ? 0 : ((m_paused ? m_pausedAt : Now) - m_start) * pitch % Math.Max(clip.length, 1e-3f); set => m_start = Now - value; }
        public void Play() { m_playing = true; m_paused = false; m_start = Now; }
        public void PlayDelayed(float delay) { Play(); m_start += delay; }
        public void Stop() { m_playing = false; m_paused = false; }
        public void Pause() { if (m_playing && !m_paused) { m_paused = true; m_pausedAt = Now; } }
        public void UnPause() { if (m_paused) { m_paused = false; m_start += Now - m_pausedAt; } }
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip != null) oneShots.Add(clip); }
        internal override void EngineEnable() { if (playOnAwake && clip != null && !m_playing) Play(); }
        internal override void EngineDisable() { m_playing = false; m_paused = false; }
    }

    public class RuntimeAnimatorController : Object { }
    public struct AnimatorStateInfo
    {
        internal string m_name;
        public bool IsName(string name) => m_name == name;
        public float normalizedTime => 1f;
        public float length => 1f;
    }
    /// <summary>Keeps parameters, triggers and the last played state; nothing animates.</summary>
    public sealed class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;
        public bool keepAnimatorControllerStateOnDisable;
        [NonSerialized] readonly Dictionary<string, object> m_params = new Dictionary<string, object>();
        /// <summary>Stand-in extra: every SetTrigger name, in order.</summary>
        [NonSerialized] public readonly List<string> triggerLog = new List<string>();
        string m_state;
        /// <summary>Stand-in extra: the state last passed to Play.</summary>
        public string currentState => m_state;
        public static int StringToHash(string name) { unchecked { int h = 0; foreach (var c in name) h = h * 31 + c; return h; } }
        static string K(int id) => "#" + id;
        public void SetTrigger(string name) { m_params[name] = true; triggerLog.Add(name); }
        public void SetTrigger(int id) => SetTrigger(K(id));
        public void ResetTrigger(string name) => m_params.Remove(name);
        public void SetBool(string name, bool v) => m_params[name] = v;
        public void SetBool(int id, bool v) => m_params[K(id)] = v;
        public bool GetBool(string name) => m_params.TryGetValue(name, out var v) && v is bool b && b;
        public void SetFloat(string name, float v) => m_params[name] = v;
        public void SetFloat(int id, float v) => m_params[K(id)] = v;
        public float GetFloat(string name) => m_params.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public void SetInteger(string name, int v) => m_params[name] = v;
        public void SetInteger(int id, int v) => m_params[K(id)] = v;
        public int GetInteger(string name) => m_params.TryGetValue(name, out var v) && v is int i ? i : 0;
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) => m_state = stateName;
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f) => m_state = K(stateNameHash);
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { m_name = m_state };
        public void Rebind() { m_params.Clear(); m_state = null; }
    }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
    /// <summary>Keeps play state and module values; no particles are simulated.</summary>
    public sealed class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constant, constantMin, constantMax;
            public MinMaxCurve(float constant) { this.constant = constantMin = constantMax = constant; }
            public MinMaxCurve(float min, float max) { constant = constantMax = max; constantMin = min; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
        [Serializable]
        internal class State
        {
            public float duration = 5f, simulationSpeed = 1f;
            public bool loop = true, playOnAwake = true, emission = true;
            public MinMaxCurve startLifetime = 5f, startSpeed = 5f, startSize = 1f, startDelay = 0f, rateOverTime = 10f;
            public MinMaxGradient startColor = Color.white;
            public int maxParticles = 1000;
        }
        internal State m_state = new State();
        bool m_playing, m_paused; float m_start;
        public struct MainModule
        {
            readonly State s; internal MainModule(State s) { this.s = s; }
            public float duration { get => s.duration; set => s.duration = value; }
            public bool loop { get => s.loop; set => s.loop = value; }
            public bool playOnAwake { get => s.playOnAwake; set => s.playOnAwake = value; }
            public float simulationSpeed { get => s.simulationSpeed; set => s.simulationSpeed = value; }
            public MinMaxCurve startLifetime { get => s.startLifetime; set => s.startLifetime = value; }
            public MinMaxCurve startSpeed { get => s.startSpeed; set => s.startSpeed = value; }
            public MinMaxCurve startSize { get => s.startSize; set => s.startSize = value; }
            public MinMaxCurve startDelay { get => s.startDelay; set => s.startDelay = value; }
            public MinMaxGradient startColor { get => s.startColor; set => s.startColor = value; }
            public int maxParticles { get => s.maxParticles; set => s.maxParticles = value; }
        }
        public struct EmissionModule
        {
            readonly State s; internal EmissionModule(State s) { this.s = s; }
            public bool enabled { get => s.emission; set => s.emission = value; }
            public MinMaxCurve rateOverTime { get => s.rateOverTime; set => s.rateOverTime = value; }
        }
        public MainModule main => new MainModule(m_state);
        public EmissionModule emission => new EmissionModule(m_state);
        float Elapsed => (Time.time - m_start) * m_state.simulationSpeed;
        bool Alive => m_state.loop || Elapsed < m_state.duration + m_state.startLifetime.constantMax;
        public bool isPlaying => m_playing && !m_paused && Alive && gameObject.activeInHierarchy;
        public bool isEmitting => isPlaying && m_state.emission && (m_state.loop || Elapsed < m_state.duration);
        public bool isStopped => !m_playing || !Alive;
        public bool isPaused => m_paused;
        public float time => m_playing ? Elapsed : 0;
        IEnumerable<ParticleSystem> Tree(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        public void Play(bool withChildren = true) { foreach (var p in Tree(withChildren)) { if (!p.m_playing || !p.Alive) p.m_start = Time.time; p.m_playing = true; p.m_paused = false; } }
        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting) { foreach (var p in Tree(withChildren)) p.m_playing = p.m_paused = false; }
        public void Pause(bool withChildren = true) { foreach (var p in Tree(withChildren)) p.m_paused = true; }
        public void Clear(bool withChildren = true) { }
        public void Emit(int count) { }
        public bool IsAlive(bool withChildren = true) => Tree(withChildren).Any(p => p.isPlaying);
        internal override void EngineEnable() { if (m_state.playOnAwake) Play(false); }
        internal override void EngineDisable() => m_playing = false;
    }

    public class Texture : Object
    {
        public int m_width = 1, m_height = 1;
        public int width => m_width;
        public int height => m_height;
    }
    public sealed class Texture2D : Texture { public Texture2D(int width, int height) { m_width = width; m_height = height; } internal Texture2D() { } public void Apply() { } }
    public sealed class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { m_width = width; m_height = height; }
        internal RenderTexture() { }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0) => new RenderTexture(width, height, depthBuffer);
        public static void ReleaseTemporary(RenderTexture temp) { }
    }
    public sealed class Shader : Object
    {
        public static Shader Find(string name) => new Shader { name = name };
        public static int PropertyToID(string name) => Animator.StringToHash(name);
    }
    /// <summary>Shader property values kept by name (ids as "#id").</summary>
    public class PropertyBag
    {
        internal readonly Dictionary<string, object> m_props = new Dictionary<string, object>();
        T Get<T>(string n, T d) => m_props.TryGetValue(n, out var v) && v is T t ? t : d;
        public void SetFloat(string name, float v) => m_props[name] = v;
        public void SetFloat(int id, float v) => m_props["#" + id] = v;
        public float GetFloat(string name) => Get(name, 0f);
        public void SetInt(string name, int v) => m_props[name] = (float)v;
        public void SetColor(string name, Color v) => m_props[name] = v;
        public void SetColor(int id, Color v) => m_props["#" + id] = v;
        public Color GetColor(string name) => Get(name, Color.white);
        public void SetTexture(string name, Texture v) => m_props[name] = v;
        public Texture GetTexture(string name) => Get<Texture>(name, null);
    }
    public class Material : Object
    {
        [NonSerialized] internal PropertyBag m_bag = new PropertyBag();
        public Shader shader;
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source?.shader; if (source != null) foreach (var kv in source.m_bag.m_props) m_bag.m_props[kv.Key] = kv.Value; }
        internal Material() { }
        public Color color { get => m_bag.GetColor("_Color"); set => m_bag.SetColor("_Color", value); }
        public Texture mainTexture { get => m_bag.GetTexture("_MainTex"); set => m_bag.SetTexture("_MainTex", value); }
        public bool HasProperty(string name) => true;
        public void SetFloat(string name, float v) => m_bag.SetFloat(name, v);
        public void SetFloat(int id, float v) => m_bag.SetFloat(id, v);
        public float GetFloat(string name) => m_bag.GetFloat(name);
        public void SetColor(string name, Color v) => m_bag.SetColor(name, v);
        public Color GetColor(string name) => m_bag.GetColor(name);
        public void SetTexture(string name, Texture v) => m_bag.SetTexture(name, v);
    }
    public sealed class MaterialPropertyBlock : PropertyBag
    {
        public bool isEmpty => m_props.Count == 0;
        public void Clear() => m_props.Clear();
        internal void CopyFrom(PropertyBag o) { m_props.Clear(); foreach (var kv in o.m_props) m_props[kv.Key] = kv.Value; }
    }
    public sealed class MeshFilter : Component { }

    public class Renderer : Component
    {
        bool m_enabled = true;
        public Material sharedMaterial;
        public int sortingOrder;
        public string sortingLayerName = "Default";
        [NonSerialized] MaterialPropertyBlock m_block;
        public bool enabled { get => m_enabled; set => m_enabled = value; }
        public bool isVisible => m_enabled && gameObject.activeInHierarchy;
        public Material material { get => sharedMaterial ??= new Material((Shader)null) { name = "Default-Material" }; set => sharedMaterial = value; }
        public void SetPropertyBlock(MaterialPropertyBlock p) { if (p == null) m_block = null; else (m_block ??= new MaterialPropertyBlock()).CopyFrom(p); }
        public void GetPropertyBlock(MaterialPropertyBlock dest) { if (m_block != null) dest.CopyFrom(m_block); else dest.Clear(); }
        internal virtual Bounds LocalBounds => new Bounds(Vector3.zero, Vector3.one);
        /// <summary>World-space box around the local bounds.</summary>
        public Bounds bounds
        {
            get
            {
                var t = transform; var lb = LocalBounds; var e = lb.extents;
                var b = new Bounds(t.TransformPoint(lb.center), Vector3.zero);
                for (int i = 0; i < 4; i++) b.Encapsulate(t.TransformPoint(lb.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y)));
                return b;
            }
        }
    }
    public sealed class MeshRenderer : Renderer { }
    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX, flipY;
        public Vector2 size { get => sprite != null ? (Vector2)sprite.bounds.size : Vector2.zero; set { } }
        internal override Bounds LocalBounds => sprite != null ? sprite.bounds : new Bounds();
    }

    /// <summary>A blank sprite is 100x100 pixels at 100 pixels per unit: 1x1 units, centred.</summary>
    public sealed class Sprite : Object
    {
        public Texture2D m_texture;
        public Rect m_rect = new Rect(0, 0, 100, 100);
        public Vector2 m_pivot = new Vector2(50, 50);
        public float m_pixelsPerUnit = 100f;
        public Texture2D texture => m_texture;
        public Rect rect => m_rect;
        public Vector2 pivot => m_pivot;
        public float pixelsPerUnit => m_pixelsPerUnit;
        public Bounds bounds => new Bounds(new Vector3((m_rect.width / 2 - m_pivot.x) / m_pixelsPerUnit, (m_rect.height / 2 - m_pivot.y) / m_pixelsPerUnit, 0),
                                           new Vector3(m_rect.width / m_pixelsPerUnit, m_rect.height / m_pixelsPerUnit, 0.2f));
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
            => new Sprite { m_texture = texture, m_rect = rect, m_pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), m_pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public class Font : Object { }
    public class GUIStyleState { public Color textColor = Color.black; }
    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public TextAnchor alignment; public int fontSize; public FontStyle fontStyle; public bool wordWrap, richText = true;
    }
    public class GUIContent { public string text = ""; public GUIContent() { } public GUIContent(string text) { this.text = text; } }
    public static class GUI
    {
        /// <summary>Stand-in extra: the last text drawn at each label position (key Rect.ToString()) and the frame it was drawn in.</summary>
        public static readonly Dictionary<string, (int frame, string text)> Labels = new Dictionary<string, (int, string)>();
        public static Color color { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;
        public static void Label(Rect position, string text) => Labels[position.ToString()] = (Time.frameCount, text);
        public static void Label(Rect position, string text, GUIStyle style) => Label(position, text);
        public static void Label(Rect position, GUIContent content, GUIStyle style = null) => Label(position, content?.text);
        public static bool Button(Rect position, string text) => false;
    }
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }
    }
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
    public static class SystemInfo { public static string deviceUniqueIdentifier => "standin-device-0001"; public static string deviceModel => "StandIn Phone"; }

    // 3D colliders only as what CreatePrimitive adds
    public class Collider : Behaviour { public bool isTrigger; }
    public sealed class SphereCollider : Collider { public float radius = 0.5f; }
    public sealed class BoxCollider : Collider { public Vector3 size = Vector3.one; }

    // Canvas types live in namespace UnityEngine in Unity's UI module
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
        public float scaleFactor = 1f, planeDistance = 100f;
        public int sortingOrder;
        public bool overrideSorting;
    }
    public sealed class CanvasGroup : Behaviour { public float alpha = 1f; public bool interactable = true, blocksRaycasts = true, ignoreParentGroups; }

    // Android bridge: only reached on a device
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }
        public void Call(string methodName, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) => default;
        public T GetStatic<T>(string fieldName) => default;
        public T CallStatic<T>(string methodName, params object[] args) => default;
        public void Dispose() { }
    }
    public class AndroidJavaClass : AndroidJavaObject { public AndroidJavaClass(string className) : base(className) { } }
}
