// Stand-in for the Unity engine's player loop and scene loading (UnityEngine): the part that a host drives.
// Scenes are built in code by the host; loading one sends Awake/OnEnable, then Start before each first Update.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal class Invocation
        {
            public string method;
            public float due;
            public float repeat;
        }

        static readonly List<GameObject> scene = new List<GameObject>();
        static readonly List<KeyValuePair<string, Action>> buildSettings = new List<KeyValuePair<string, Action>>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static bool building;
        static int pendingScene = -1;
        static AsyncOperation pendingOperation;
        static float fixedTimeAccumulator;
        static GameObject mouseOver;

        public static int ActiveSceneIndex { get; private set; } = -1;
        public static string ActiveSceneName { get { return ActiveSceneIndex < 0 ? "" : buildSettings[ActiveSceneIndex].Key; } }
        public static int SceneCount { get { return buildSettings.Count; } }

        /// <summary>Adds a scene to the build settings, in build order; build creates its objects.</summary>
        public static void AddScene(string name, Action build) { buildSettings.Add(new KeyValuePair<string, Action>(name, build)); }

        public static int SceneIndex(string name) { return buildSettings.FindIndex(s => s.Key == name); }

        /// <summary>Forgets every object, scene and setting, for a fresh start.</summary>
        public static void Reset()
        {
            foreach (GameObject go in scene.Where(g => g.transform.parentTransform == null).ToList())
                DestroyNow(go);
            scene.Clear();
            buildSettings.Clear();
            destroyQueue.Clear();
            pendingScene = -1;
            pendingOperation = null;
            fixedTimeAccumulator = 0f;
            mouseOver = null;
            ActiveSceneIndex = -1;
            Time.Reset();
            Physics.Reset();
            Input.Reset();
            PlayerPrefs.DeleteAll();
            AudioListener.pause = false;
            Application.ResetState();
        }

        /// <summary>Takes an object and its children out of the scene: Instantiate copies it in.</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            foreach (Transform t in go.transform.Hierarchy())
            {
                t.gameObject.inScene = false;
                scene.Remove(t.gameObject);
            }
            return go;
        }

        /// <summary>Finds a scene object by name or path ("Parent/Child"), active or not.</summary>
        public static GameObject Find(string path)
        {
            string[] parts = path.Split(new[] { '/' }, 2);
            foreach (GameObject go in scene)
                if (!go.destroyed && go.name == parts[0] && (parts.Length == 1 || go.transform.Find(parts[1]) != null))
                    return parts.Length == 1 ? go : go.transform.Find(parts[1]).gameObject;
            return null;
        }

        public static void LoadScene(string name) { LoadScene(SceneIndex(name)); }

        /// <summary>Loads a scene at once: every object not kept is destroyed, the scene is built, then woken.</summary>
        public static void LoadScene(int index)
        {
            if (index < 0 || index >= buildSettings.Count)
                throw new ArgumentException("Scene " + index + " is not in the build settings");
            foreach (GameObject go in scene.Where(g => g.transform.parentTransform == null && !g.keepOnLoad).ToList())
                DestroyNow(go);
            ActiveSceneIndex = index;
            building = true;
            try
            {
                buildSettings[index].Value();
            }
            finally
            {
                building = false;
            }
            Activated(scene.Where(g => g.activeInHierarchy && !g.keepOnLoad).ToList());
        }

        internal static void RequestLoad(int index, AsyncOperation op)
        {
            if (index < 0 || index >= buildSettings.Count)
            {
                Debug.LogError("Scene " + index + " couldn't be loaded because it has not been added to the build settings");
                return;
            }
            pendingScene = index;
            pendingOperation = op;
        }

        /// <summary>Runs one frame of dt unscaled seconds.</summary>
        public static void Step(float dt)
        {
            Time.BeginFrame(dt);
            StartPending();
            fixedTimeAccumulator += Time.deltaTime;
            while (Time.timeScale > 0f && fixedTimeAccumulator >= Time.fixedDeltaTime)
            {
                fixedTimeAccumulator -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                try
                {
                    Broadcast("FixedUpdate");
                    Physics.Simulate(Time.fixedDeltaTime);
                }
                finally
                {
                    Time.inFixedStep = false;
                }
            }
            MouseOver();
            Broadcast("Update");
            RunCoroutines();
            RunInvokes();
            Broadcast("LateUpdate");
            foreach (KeyValuePair<Object, float> d in destroyQueue.Where(d => d.Value <= Time.time).ToList())
            {
                destroyQueue.Remove(d);
                DestroyNow(d.Key);
            }
            Input.EndFrame();
            if (pendingOperation != null && pendingOperation.progress < 0.9f)
                pendingOperation.progress = 0.9f;
            else if (pendingScene >= 0)
            {
                int index = pendingScene;
                AsyncOperation op = pendingOperation;
                pendingScene = -1;
                pendingOperation = null;
                LoadScene(index);
                if (op != null)
                {
                    op.progress = 1f;
                    op.isDone = true;
                }
            }
        }

        /// <summary>Runs frames of dt for the given unscaled seconds.</summary>
        public static void Run(float seconds, float dt = 1f / 60f)
        {
            for (float t = 0f; t < seconds - 1e-4f; t += dt)
                Step(dt);
        }

        public static void Pause(bool paused) { Broadcast("OnApplicationPause", paused, true); }

        public static void Quit() { Broadcast("OnApplicationQuit", null, true); }

        // --- messages -------------------------------------------------------------------------------

        internal static MethodInfo Method(Type type, string name)
        {
            string key = type.FullName + "." + name;
            if (!methods.TryGetValue(key, out MethodInfo m))
            {
                for (Type t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(x => x.Name == name && x.GetParameters().Length <= 1)
                        .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                methods[key] = m;
            }
            return m;
        }

        internal static void Send(Component c, string message, object arg = null)
        {
            MethodInfo m = Method(c.GetType(), message);
            if (m == null)
                return;
            try
            {
                m.Invoke(c, m.GetParameters().Length == 1 ? new[] { arg } : null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        static IEnumerable<Behaviour> Live(bool includeDisabled = false)
        {
            return scene.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.Live).OfType<Behaviour>()
                .Where(b => includeDisabled || b.enabled).ToList();
        }

        static void Broadcast(string message, object arg = null, bool includeDisabled = false)
        {
            foreach (Behaviour b in Live(includeDisabled))
                if (!b.destroyed && b.gameObject.activeInHierarchy && (includeDisabled || b.enabled) && (b.started || message.StartsWith("OnApp")))
                    Send(b, message, arg);
        }

        /// <summary>Sends Start to the woken behaviours that have not had it; a host calls it before input arrives.</summary>
        public static void StartPending()
        {
            foreach (Behaviour b in Live())
                if (!b.started && b.awoken && !b.destroyed && b.enabled && b.gameObject.activeInHierarchy)
                {
                    b.started = true;
                    Send(b, "Start");
                }
        }

        static void Wake(IEnumerable<Component> components)
        {
            foreach (Component c in components.ToList())
            {
                if (!(c is Behaviour b) || c.destroyed || !c.gameObject.activeInHierarchy)
                    continue;
                if (!b.awoken)
                {
                    b.awoken = true;
                    Send(b, "Awake");
                }
                if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy)
                    Send(b, "OnEnable");
            }
        }

        internal static void Register(GameObject go)
        {
            go.inScene = true;
            scene.Add(go);
        }

        internal static void Added(Component c)
        {
            if (!building && c.gameObject.inScene)
                Wake(new[] { c });
        }

        internal static void Instantiated(GameObject root)
        {
            if (!building)
                Wake(root.transform.Hierarchy(false).SelectMany(t => t.gameObject.Live));
        }

        internal static void Activated(IEnumerable<GameObject> objects)
        {
            if (!building)
                Wake(objects.Where(g => g.inScene).SelectMany(g => g.Live));
        }

        internal static void Deactivated(IEnumerable<GameObject> objects)
        {
            if (building)
                return;
            foreach (GameObject g in objects.Where(o => o.inScene))
                foreach (Behaviour b in g.Live.OfType<Behaviour>().ToList())
                {
                    if (b is MonoBehaviour mb)
                        mb.StopAllCoroutines();
                    if (b.enabled && b.awoken)
                        Send(b, "OnDisable");
                }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (building || !b.gameObject.inScene || !b.gameObject.activeInHierarchy || !b.awoken)
                return;
            Send(b, b.enabled ? "OnEnable" : "OnDisable");
        }

        // --- destroying -----------------------------------------------------------------------------

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed)
                return;
            if (obj is GameObject go)
            {
                bool wasActive = go.activeInHierarchy;
                foreach (Transform t in go.transform.Hierarchy().Reverse().ToList())
                {
                    foreach (Component c in t.gameObject.Live.ToList())
                        DestroyComponent(c, wasActive && t.gameObject.activeInHierarchy);
                    t.gameObject.destroyed = true;
                    scene.Remove(t.gameObject);
                }
                go.transform.SetParent(null, false);
            }
            else if (obj is Component comp && !(comp is Transform))
            {
                DestroyComponent(comp, comp.gameObject.activeInHierarchy);
                comp.gameObject.components.Remove(comp);
            }
            else
                obj.destroyed = true;
        }

        static void DestroyComponent(Component c, bool active)
        {
            if (c is Behaviour b && b.awoken && active && !building)
            {
                if (b.enabled)
                    Send(b, "OnDisable");
                Send(b, "OnDestroy");
            }
            if (c is MonoBehaviour mb)
                mb.StopAllCoroutines();
            c.destroyed = true;
        }

        // --- coroutines and invokes -----------------------------------------------------------------

        static void RunCoroutines()
        {
            foreach (MonoBehaviour mb in Live(true).OfType<MonoBehaviour>())
                foreach (Coroutine c in mb.coroutines.ToList())
                {
                    if (c.done || !c.Ready || mb.destroyed || !mb.gameObject.activeInHierarchy)
                        continue;
                    c.Advance();
                    if (c.done)
                        mb.coroutines.Remove(c);
                }
        }

        static void RunInvokes()
        {
            foreach (MonoBehaviour mb in Live(true).OfType<MonoBehaviour>())
                foreach (Invocation i in mb.invocations.ToList())
                {
                    if (i.due > Time.time || mb.destroyed || !mb.invocations.Contains(i))
                        continue;
                    if (i.repeat > 0f)
                        i.due += i.repeat;
                    else
                        mb.invocations.Remove(i);
                    Send(mb, i.method);
                }
        }

        internal static IEnumerable<T> SceneComponents<T>()
        {
            return scene.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.Live).OfType<T>();
        }

        // --- pointer --------------------------------------------------------------------------------

        static void MouseOver()
        {
            Camera cam = Camera.main;
            GameObject hit = null;
            // Only enter and exit are sent here. Unity also sends OnMouseOver every frame the
            // pointer stays, and OnMouseDown and OnMouseUp for clicks.
            if (cam != null && Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out RaycastHit info, Mathf.Infinity))
                hit = info.collider.gameObject;
            if (hit == mouseOver)
                return;
            if (mouseOver != null)
                mouseOver.SendMessage("OnMouseExit", null, SendMessageOptions.DontRequireReceiver);
            mouseOver = hit;
            if (hit != null)
                hit.SendMessage("OnMouseEnter", null, SendMessageOptions.DontRequireReceiver);
        }
    }
}
