// Stand-in for UnityEngine's media components (audio, animator, particles, renderers, sprites, textures, materials, GUI, Graphics, Canvas): state only, no sound or pixels (Unity is not on this machine).
using System;
using System.Collections.Generic;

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
    }
    /// <summary>Plays for the clip's length (unscaled time) unless looping.</summary>
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f;
        public bool mute, loop, playOnAwake = true;
        bool m_playing, m_paused; float m_start, m_pausedAt;
        static float Now => Time.unscaledTime;
        public bool isPlaying => m_playing && !m_paused && isActiveAndEnabled && (loop || clip != null && Now - m_start < clip.length / Math.Max(Math.Abs(pitch), 0.01f));
        public float time { get => clip == null ? 0 : ((m_paused ? m_pausedAt : Now) - m_start) * pitch % Math.Max(clip.length, 1e-3f); set => m_start = Now - value; }
        public void Play() { m_playing = true; m_paused = false; m_start = Now; }
        public void Pause() { if (m_playing && !m_paused) { m_paused = true; m_pausedAt = Now; } }
        internal override void EngineEnable() { if (playOnAwake && clip != null && !m_playing) Play(); }
        internal override void EngineDisable() { m_playing = false; m_paused = false; }
    }

    /// <summary>Keeps parameters, triggers and the last played state; nothing animates.</summary>
    public sealed class Animator : Behaviour
    {
        [NonSerialized] readonly Dictionary<string, object> m_params = new Dictionary<string, object>();
        /// <summary>Stand-in extra: every SetTrigger name, in order.</summary>
        [NonSerialized] public readonly List<string> triggerLog = new List<string>();
        string m_state;
        public void SetTrigger(string name) { m_params[name] = true; triggerLog.Add(name); }
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) => m_state = stateName;
    }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
    /// <summary>Keeps play state and module values; no particles are simulated.</summary>
    public sealed class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constant, constantMin, constantMax;
            public MinMaxCurve(float constant) { this.constant = constantMin = constantMax = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
        [Serializable]
        internal class State
        {
            public float duration = 5f, simulationSpeed = 1f;
            public bool loop = true, playOnAwake = true;
            public MinMaxCurve startLifetime = 5f, startSize = 1f;
        }
        internal State m_state = new State();
        bool m_playing; float m_start;
        public struct MainModule
        {
            readonly State s; internal MainModule(State s) { this.s = s; }
            public MinMaxCurve startSize { get => s.startSize; set => s.startSize = value; }
        }
        public MainModule main => new MainModule(m_state);
        float Elapsed => (Time.time - m_start) * m_state.simulationSpeed;
        bool Alive => m_state.loop || Elapsed < m_state.duration + m_state.startLifetime.constantMax;
        IEnumerable<ParticleSystem> Tree(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        public void Play(bool withChildren = true) { foreach (var p in Tree(withChildren)) { if (!p.m_playing || !p.Alive) p.m_start = Time.time; p.m_playing = true; } }
        /// <summary>
        /// stopBehavior is ignored, so either value only marks the systems stopped, whereas Unity's
        /// StopEmittingAndClear also removes particles already alive.
        /// </summary>
        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting) { foreach (var p in Tree(withChildren)) p.m_playing = false; }
        internal override void EngineEnable() { if (m_state.playOnAwake) Play(false); }
        internal override void EngineDisable() => m_playing = false;
    }

    public class Texture : Object
    {
    }
    public sealed class RenderTexture : Texture
    {
        internal RenderTexture() { }
    }
    public sealed class Shader : Object
    {
    }
    public class Material : Object
    {
    }
    public sealed class MaterialPropertyBlock { }
    public sealed class MeshFilter : Component { }

    public class Renderer : Component
    {
        public int sortingOrder;
        internal virtual Bounds LocalBounds => new Bounds(Vector3.zero, Vector3.one);
        /// <summary>World-space box around the local bounds.</summary>
        public Bounds bounds
        {
            get
            {
                var t = transform; var lb = LocalBounds; var e = lb.extents;
                var b = new Bounds(t.TransformPoint(lb.center), Vector3.zero);
                // Only the four xy corners at the local centre's depth are transformed, so the
                // local z extent (0.2 for a sprite) is left out, whereas Unity's world bounds
                // cover the whole box.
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
        /// <summary>
        /// The setter discards the value, unlike Unity, where setting size resizes sprites drawn in
        /// sliced or tiled mode.
        /// </summary>
        public Vector2 size { get => sprite != null ? (Vector2)sprite.bounds.size : Vector2.zero; set { } }
        internal override Bounds LocalBounds => sprite != null ? sprite.bounds : new Bounds();
    }

    /// <summary>A blank sprite is 100x100 pixels at 100 pixels per unit: 1x1 units, centred.</summary>
    public sealed class Sprite : Object
    {
        public Rect m_rect = new Rect(0, 0, 100, 100);
        public Vector2 m_pivot = new Vector2(50, 50);
        public float m_pixelsPerUnit = 100f;
        public Bounds bounds => new Bounds(new Vector3((m_rect.width / 2 - m_pivot.x) / m_pixelsPerUnit, (m_rect.height / 2 - m_pivot.y) / m_pixelsPerUnit, 0),
                                           new Vector3(m_rect.width / m_pixelsPerUnit, m_rect.height / m_pixelsPerUnit, 0.2f));
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public class GUIStyleState { public Color textColor = Color.black; }
    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public TextAnchor alignment; public int fontSize; public bool wordWrap, richText = true;
    }
    public static class GUI
    {
        /// <summary>Stand-in extra: the last text drawn at each label position (key Rect.ToString()) and the frame it was drawn in.</summary>
        public static readonly Dictionary<string, (int frame, string text)> Labels = new Dictionary<string, (int, string)>();
        public static void Label(Rect position, string text) => Labels[position.ToString()] = (Time.frameCount, text);
        public static void Label(Rect position, string text, GUIStyle style) => Label(position, text);
    }
    public static class Graphics
    {
        /// <summary>
        /// Draws nothing and leaves dest untouched, unlike Unity, which copies source into dest
        /// through the material.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }
    }

    // 3D colliders only as what CreatePrimitive adds
    public class Collider : Behaviour { public bool isTrigger; }
    public sealed class SphereCollider : Collider { public float radius = 0.5f; }
    public sealed class BoxCollider : Collider { public Vector3 size = Vector3.one; }

    // Canvas types live in namespace UnityEngine in Unity's UI module
    public sealed class Canvas : Behaviour
    {
    }
    public sealed class CanvasGroup : Behaviour { public bool interactable = true, ignoreParentGroups; }
}
