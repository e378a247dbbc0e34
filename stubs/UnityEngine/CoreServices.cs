// Stand-in for the Unity engine's services (UnityEngine): Time, Input, Application, SceneManager, PlayerPrefs,
// Resources, Debug, Screen, Camera, WWW and the inspector attributes. The host sets input, platform and screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        static float frameDelta;
        internal static bool inFixedStep;
        static float scale = 1f;

        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDelta; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get { return scale; } set { scale = Math.Max(0f, value); } }

        internal static void BeginFrame(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            frameDelta = dt * scale;
            time += frameDelta;
        }

        internal static void Reset()
        {
            frameDelta = time = unscaledTime = unscaledDeltaTime = 0f;
            frameCount = 0;
            scale = 1f;
            inFixedStep = false;
        }
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, UpArrow, DownArrow, RightArrow, LeftArrow, LeftShift, LeftControl,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Mouse0, Mouse1
    }

    /// <summary>Keys, buttons, axes and the pointer, as the host sets them; "down" lasts one frame.</summary>
    public static class Input
    {
        static readonly HashSet<string> held = new HashSet<string>(), down = new HashSet<string>(), up = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; set; }

        public static void SetKey(KeyCode key, bool pressed) { SetButton("key:" + key, pressed); }

        public static void SetButton(string name, bool pressed)
        {
            if (pressed && held.Add(name))
                down.Add(name);
            else if (!pressed && held.Remove(name))
                up.Add(name);
        }

        public static void SetAxis(string name, float value) { axes[name] = value; }

        public static bool GetKey(KeyCode key) { return held.Contains("key:" + key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains("key:" + key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains("key:" + key); }
        /// <summary>
        /// An axis or button name not set by the host reads as released or 0 here, unlike Unity,
        /// which throws ArgumentException for a name not defined in its input settings.
        /// </summary>
        public static bool GetButton(string name) { return held.Contains(name); }
        public static bool GetButtonDown(string name) { return down.Contains(name); }
        public static bool GetButtonUp(string name) { return up.Contains(name); }
        public static float GetAxis(string name) { return axes.TryGetValue(name, out float v) ? v : 0f; }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
        }

        internal static void Reset()
        {
            held.Clear();
            EndFrame();
            axes.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public enum RuntimePlatform { WindowsEditor, OSXEditor, LinuxPlayer, Android, IPhonePlayer }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        /// <summary>
        /// Fixed at NotReachable in this stub, whatever the real connection, unlike Unity, which
        /// reports the device's actual network state.
        /// </summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.NotReachable; } }
        public static int targetFrameRate { get; set; } = -1;
        public static bool quitRequested { get; private set; }
        /// <summary>
        /// Always true here, whereas Unity returns false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static int loadedLevel { get { return Engine.ActiveSceneIndex; } }
        public static string loadedLevelName { get { return Engine.ActiveSceneName; } }

        /// <summary>Logs the address; nothing is opened.</summary>
        public static void OpenURL(string url) { Debug.Log("[Application] OpenURL " + url); }

        public static void Quit()
        {
            quitRequested = true;
            Debug.Log("[Application] Quit");
        }

        public static void LoadLevel(int index) { SceneManagement.SceneManager.LoadScene(index); }
        public static void LoadLevel(string name) { SceneManagement.SceneManager.LoadScene(name); }
        public static AsyncOperation LoadLevelAsync(string name) { return SceneManagement.SceneManager.LoadSceneAsync(name); }
        public static AsyncOperation LoadLevelAsync(int index) { return SceneManagement.SceneManager.LoadSceneAsync(index); }

        internal static void Raise(string message, string stack, LogType type)
        {
            logMessageReceived?.Invoke(message, stack, type);
        }

        internal static void ResetState()
        {
            quitRequested = false;
            targetFrameRate = -1;
            platform = RuntimePlatform.Android;
        }
    }

    public static class Debug
    {
        static void Write(string text, LogType type, string stack = "")
        {
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.Raise(text, stack, type);
        }

        public static void Log(object message) { Write(message?.ToString() ?? "Null", LogType.Log); }
        public static void LogWarning(object message) { Write(message?.ToString() ?? "Null", LogType.Warning); }
        public static void LogError(object message) { Write(message?.ToString() ?? "Null", LogType.Error); }
        public static void LogException(Exception e) { Write(e.GetType().Name + ": " + e.Message, LogType.Exception, e.StackTrace); }
        /// <summary>
        /// Both drawing calls have empty bodies, so nothing is drawn, unlike Unity, which draws the
        /// line in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f) { }
    }

    /// <summary>Kept in memory; when the host names a file, every change is written to it.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();
        static string file;

        public static void UseFile(string path)
        {
            file = path;
            values.Clear();
            if (File.Exists(path))
                foreach (string line in File.ReadAllLines(path))
                {
                    int tab = line.IndexOf('\t');
                    if (tab > 0)
                        values[line.Substring(0, tab)] = line.Substring(tab + 1);
                }
        }

        public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue; }
        public static void SetInt(string key, int value) { Set(key, value.ToString()); }
        public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out string v) ? v : defaultValue; }
        public static void SetString(string key, string value) { Set(key, value); }
        public static bool HasKey(string key) { return values.ContainsKey(key); }

        public static void DeleteAll()
        {
            values.Clear();
            // Clearing the file path as well means the old file keeps its contents and later
            // changes are not written, unlike Unity, where deleting all keys also removes them
            // from stored preferences.
            file = null;
        }

        public static void Save()
        {
            if (file != null)
                File.WriteAllLines(file, values.Select(kv => kv.Key + "\t" + kv.Value));
        }

        static void Set(string key, string value)
        {
            values[key] = value;
            Save();
        }
    }

    /// <summary>Loads assets from the Resources folder beside the program; animator controllers only.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            if (loaded.TryGetValue(path, out Object asset))
                return asset;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".controller");
            if (!File.Exists(file))
                return null;
            asset = new RuntimeAnimatorController { name = Path.GetFileName(path) };
            loaded[path] = asset;
            return asset;
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public static class WWW
    {
        /// <summary>Form encoding: spaces become '+'.</summary>
        public static string EscapeURL(string s) { return System.Net.WebUtility.UrlEncode(s); }
    }

    /// <summary>A perspective camera looking along its forward; main is the first enabled one tagged MainCamera.</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        public static Camera main { get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); } }

        float Tan { get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }
        float Aspect { get { return (float)Screen.width / Screen.height; } }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float z = Math.Abs(local.z) < 1e-6f ? 1e-6f : local.z;
            return new Vector3(0.5f + local.x / (2f * z * Tan * Aspect), 0.5f + local.y / (2f * z * Tan), local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 local = new Vector3((position.x / Screen.width - 0.5f) * 2f * position.z * Tan * Aspect,
                (position.y / Screen.height - 0.5f) * 2f * position.z * Tan, position.z);
            return transform.position + transform.rotation * local;
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 far = ScreenToWorldPoint(new Vector3(position.x, position.y, 1f));
            return new Ray(transform.position, far - transform.position);
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type[] Types;
        public RequireComponent(Type type) { Types = new[] { type }; }
        public RequireComponent(Type type, Type type2) { Types = new[] { type, type2 }; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } public int order; }
    public sealed class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    public sealed class MultilineAttribute : Attribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
    public sealed class HideInInspector : Attribute { }
    public sealed class SerializeField : Attribute { }
    public sealed class ExecuteInEditMode : Attribute { }
    public sealed class CreateAssetMenuAttribute : Attribute { public string menuName; public string fileName; public int order; }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
        public string name { get; internal set; }
    }

    /// <summary>Loads scenes from the host's build settings at the end of the current frame.</summary>
    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene { buildIndex = Engine.ActiveSceneIndex, name = Engine.ActiveSceneName }; }
        public static void LoadScene(int index) { Engine.RequestLoad(index, null); }
        public static void LoadScene(string name) { Engine.RequestLoad(Engine.SceneIndex(name), null); }
        public static AsyncOperation LoadSceneAsync(string name) { return LoadSceneAsync(Engine.SceneIndex(name)); }

        public static AsyncOperation LoadSceneAsync(int index)
        {
            AsyncOperation op = new AsyncOperation();
            Engine.RequestLoad(index, op);
            return op;
        }
    }
}
