// Stand-in for the Unity engine's media (UnityEngine) as plain state: audio (plays logged), particle systems,
// line renderer, light, mesh, renderers and materials, animation curves, gizmos, fonts and sprites.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Font : Object { }

    public class Sprite : Object { }

    public class AudioClip : Object
    {
        // Seconds; a clip of length 0 plays until stopped.
        public float length;
    }

    public class AudioListener : Behaviour
    {
        /// <summary>
        /// Nothing in this stub reads this flag, so setting it pauses no source, unlike Unity,
        /// where it pauses all audio.
        /// </summary>
        public static bool pause;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f;
        public bool loop, playOnAwake = true;
        bool playing;
        float startTime;

        public bool isPlaying
        {
            get
            {
                if (!playing || loop || clip == null || clip.length <= 0f)
                    return playing;
                return Time.unscaledTime - startTime < clip.length / System.Math.Max(System.Math.Abs(pitch), 0.01f);
            }
        }

        // A disabled source plays nothing, as in the engine.
        public void Play()
        {
            // A disabled source returns here without any message, whereas Unity logs a warning
            // that a disabled audio source cannot play. When the source does play, the only
            // effects are the timing state and an "[audio]" line through Debug.Log, which Unity
            // does not write.
            if (!isActiveAndEnabled)
                return;
            playing = true;
            startTime = Time.unscaledTime;
            Debug.Log("[audio] " + name + " plays " + (clip != null ? clip.name : "no clip"));
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            // Plays no sound and ignores volumeScale: the only effect is a log line, whereas Unity
            // plays the clip at the scaled volume.
            if (isActiveAndEnabled && clip != null)
                Debug.Log("[audio] " + name + " plays " + clip.name);
        }

        void OnEnable()
        {
            if (playOnAwake && clip != null)
                Play();
        }

        void OnDisable() { playing = false; }
    }

    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constant;

            public MinMaxCurve(float constant) { this.constant = constant; }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        // A view over its system: setting a member changes the system.
        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system) { this.system = system; }

            public float duration { set { system.duration = value; } }
            public bool loop { set { system.loop = value; } }
            public MinMaxCurve startSpeed { get { return system.startSpeed; } set { system.startSpeed = value; } }
            public MinMaxCurve startLifetime { get { return system.startLifetime; } }
            public float startLifetimeMultiplier { set { system.startLifetime.constant = value; } }
        }

        float duration = 5f;
        bool loop = true;
        MinMaxCurve startSpeed = 5f, startLifetime = 5f;
        bool playing;
        float startTime;

        public MainModule main { get { return new MainModule(this); } }

        // A looping system plays until stopped; otherwise until its last particle, emitted at the end of the
        // duration, has lived out its lifetime (scaled time).
        public bool isPlaying { get { return playing && (loop || Time.time - startTime < duration + startLifetime.constant); } }

        public void Play()
        {
            playing = true;
            startTime = Time.time;
        }

        public void Stop() { playing = false; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        Material own;

        // The first read makes this renderer's own copy of the shared material and uses it from then on.
        public Material material
        {
            get
            {
                if (own == null || own.owner != this)
                {
                    own = sharedMaterial != null ? new Material(sharedMaterial) : new Material();
                    own.name = (sharedMaterial != null ? sharedMaterial.name : "Default-Material") + " (Instance)";
                    own.owner = this;
                    sharedMaterial = own;
                }
                return own;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
    }

    public class Material : Object
    {
        internal Renderer owner;
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();

        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            floats = new Dictionary<string, float>(source.floats);
            vectors = new Dictionary<string, Vector4>(source.vectors);
        }

        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { return floats.TryGetValue(name, out float v) ? v : 0f; }
        public void SetVector(string name, Vector4 value) { vectors[name] = value; }
        public Vector4 GetVector(string name) { return vectors.TryGetValue(name, out Vector4 v) ? v : Vector4.zero; }

        // The names of the values set on it, for hosts that print them.
        public string[] GetPropertyNames(MaterialPropertyType type)
        {
            return new List<string>(type == MaterialPropertyType.Float ? floats.Keys : vectors.Keys).ToArray();
        }
    }

    public enum MaterialPropertyType { Float, Vector }

    public enum LightType { Spot, Point }

    public class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public float spotAngle = 30f, range = 10f;
        public Color color = Color.white;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Color[] colors = new Color[0];
        public int[] triangles = new int[0];
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        /// <summary>
        /// Returns the shared mesh itself, whereas Unity's mesh getter first gives the filter its
        /// own copy of the shared mesh. Edits through this property therefore reach every filter
        /// that shares the mesh.
        /// </summary>
        public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
    }

    [System.Serializable]
    public struct Keyframe
    {
        public float time, value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    [System.Serializable]
    public class AnimationCurve
    {
        Keyframe[] keyframes;

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        // Kept sorted by time.
        public Keyframe[] keys
        {
            get { return (Keyframe[])keyframes.Clone(); }
            set
            {
                keyframes = value != null ? (Keyframe[])value.Clone() : new Keyframe[0];
                System.Array.Sort(keyframes, (x, y) => x.time.CompareTo(y.time));
            }
        }

        public int length { get { return keyframes.Length; } }

        // Piecewise linear between keys, held at the first and last key's values outside them.
        public float Evaluate(float time)
        {
            // Unity evaluates between keys along cubic curves shaped by each key's tangents. This
            // stub has no tangents and interpolates linearly, so values between keys match Unity
            // only when the Unity curve is linear too.
            if (keyframes.Length == 0)
                return 0f;
            if (time <= keyframes[0].time)
                return keyframes[0].value;
            for (int i = 1; i < keyframes.Length; i++)
            {
                Keyframe a = keyframes[i - 1], b = keyframes[i];
                if (time <= b.time)
                    return b.time > a.time ? a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time) : b.value;
            }
            return keyframes[keyframes.Length - 1].value;
        }
    }

    // Editor drawing; the stand-in draws nothing.
    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
