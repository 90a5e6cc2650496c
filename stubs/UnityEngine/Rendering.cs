// Stand-in for Unity's camera, renderers, materials, particles and audio (UnityEngine): values are kept, nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public Rect rect = new Rect(0, 0, 1, 1);

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        public float aspect => Screen.width * rect.width / (Screen.height * rect.height);

        private float PixelsPerUnit => Screen.height * rect.height / (2 * orthographicSize);
        private Vector2 PixelCenter => new Vector2(Screen.width * (rect.x + rect.width / 2), Screen.height * (rect.y + rect.height / 2));

        /// <summary>An orthographic camera looking down +z.</summary>
        public Ray ScreenPointToRay(Vector3 screenPoint)
        {
            Vector2 d = ((Vector2)screenPoint - PixelCenter) / PixelsPerUnit;
            var p = transform.position;
            return new Ray(new Vector3(p.x + d.x, p.y + d.y, p.z), Vector3.forward);
        }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Vector2 d = (Vector2)(world - transform.position) * PixelsPerUnit + PixelCenter;
            return new Vector3(d.x, d.y, world.z - transform.position.z);
        }
    }

    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class Sprite : Object { }

    public class Shader : Object
    {
        private static readonly List<string> ids = new List<string>();
        internal static readonly Dictionary<string, float> globals = new Dictionary<string, float>();

        public static int PropertyToID(string name)
        {
            if (!ids.Contains(name)) ids.Add(name);
            return ids.IndexOf(name);
        }
        public static void SetGlobalFloat(string name, float value) => globals[name] = value;
        public static float GetGlobalFloat(string name) => globals.TryGetValue(name, out var v) ? v : 0;
    }

    /// <summary>Properties by name or id, read back as set.</summary>
    public class Material : Object
    {
        private readonly Dictionary<int, object> properties = new Dictionary<int, object>();
        public Material() { }
        public Material(Material source)
        {
            name = source.name;
            properties = new Dictionary<int, object>(source.properties);
        }

        private T Get<T>(int id) => properties.TryGetValue(id, out var v) && v is T t ? t : default;
        public void SetFloat(int id, float value) => properties[id] = value;
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public float GetFloat(int id) => Get<float>(id);
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public void SetColor(int id, Color value) => properties[id] = value;
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public Color GetColor(int id) => Get<Color>(id);
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public void SetVector(int id, Vector4 value) => properties[id] = value;
        public void SetTexture(string name, Texture value) => properties[Shader.PropertyToID(name)] = value;
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        [NonSerialized] private Material instance;

        /// <summary>This renderer's own copy of the shared material, made on first use, as Unity does.</summary>
        public Material material
        {
            get
            {
                if (instance is null || !ReferenceEquals(sharedMaterial, instance))
                    sharedMaterial = instance = new Material(sharedMaterial ?? new Material());
                return instance;
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class ParticleSystemRenderer : Renderer { }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    public class ParticleSystem : Component
    {
        private MinMaxGradient startColor = new MinMaxGradient { colorMin = Color.white, colorMax = Color.white };
        private float duration = 1f;
        [NonSerialized] private bool playing;

        public bool isPlaying => playing;
        public MainModule main => new MainModule(this);

        /// <summary>
        /// A system stays playing until Stop, because duration is stored but never ends it, unlike
        /// a non-looping Unity system.
        /// </summary>
        public void Play() { foreach (var ps in GetComponentsInChildren<ParticleSystem>()) ps.playing = true; }
        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (var ps in withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this }) ps.playing = false;
        }

        public struct MainModule
        {
            private readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public MinMaxGradient startColor { get => system.startColor; set => system.startColor = value; }
            public float duration { get => system.duration; set => system.duration = value; }
        }

        public struct MinMaxGradient
        {
            public Color colorMin, colorMax;
        }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        /// <summary>Printed as "[Audio] clip volume", the volume as heard through AudioListener.volume.</summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            // A null clip is printed with an empty name here; Unity reports an error for it
            // instead.
            if (enabled && gameObject.activeInHierarchy)
                EngineHost.Print($"[Audio] {clip?.name} {volumeScale * AudioListener.volume:0.##}");
        }
    }

    public class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency = 5000f;
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
    }

    /// <summary>Draws nothing.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
