// Stand-in for the Unity engine's object model (UnityEngine): Object, GameObject, Component, Behaviour,
// ScriptableObject, with Instantiate, Destroy and the component look-ups that the game's scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        string objectName = "";
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !(o is null) && !o.destroyed; }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        internal Object ShallowCopy() { return (Object)MemberwiseClone(); }

        public static Object Instantiate(Object original) { return Cloner.Clone(original, null, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, position, rotation, null); }
        public static Object Instantiate(Object original, Transform parent) { return Cloner.Clone(original, null, null, parent); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Cloner.Clone(original, position, rotation, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Clone(original, null, null, parent); }

        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj is null || obj.destroyed)
                return;
            Engine.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

        /// <summary>
        /// Unity only honours this call for a root GameObject or a component on one, and warns
        /// otherwise, while this stub quietly marks the root of whatever hierarchy the target sits
        /// in.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
                go.transform.root.gameObject.keepOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return Engine.SceneComponents<T>().ToArray(); }

        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = Engine.SceneComponents<Object>().Where(type.IsInstanceOfType).ToList();
            Array typed = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++)
                typed.SetValue(found[i], i);
            return (Object[])typed;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal bool inScene;
        internal bool keepOnLoad;
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Transform t = new Transform();
            t.gameObject = this;
            this.components.Add(t);
            Engine.Register(this);
            foreach (Type c in components)
                AddComponent(c);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelfFlag; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parentTransform)
                    if (!t.gameObject.activeSelfFlag)
                        return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value)
                return;
            List<GameObject> before = transform.Hierarchy().Select(t => t.gameObject).Where(g => g.activeInHierarchy).ToList();
            activeSelfFlag = value;
            if (value)
                Engine.Activated(transform.Hierarchy().Select(t => t.gameObject).Where(g => g.activeInHierarchy && !before.Contains(g)));
            else
                Engine.Deactivated(before.Where(g => !g.activeInHierarchy));
        }

        /// <summary>
        /// Unity logs an error when the tag is not defined in its tag list, while this stub only
        /// compares the strings and returns false.
        /// </summary>
        public bool CompareTag(string value) { return tag == value; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type needed in req.Types)
                    if (GetComponent(needed) == null)
                        AddComponent(needed);
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            Engine.Added(c);
            return c;
        }

        internal IEnumerable<Component> Live { get { return components.Where(c => !c.destroyed); } }

        public T GetComponent<T>() { return Live.OfType<T>().FirstOrDefault(); }
        public Component GetComponent(Type type) { return Live.FirstOrDefault(type.IsInstanceOfType); }
        public T[] GetComponents<T>() { return Live.OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy)
                return new T[0];
            return transform.Hierarchy(includeInactive).SelectMany(t => t.gameObject.Live.OfType<T>()).ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parentTransform)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                    return found;
            }
            return default(T);
        }

        /// <summary>
        /// The options argument is ignored here, so a missing receiver never raises anything,
        /// unlike Unity, which logs an error under RequireReceiver when no component has the
        /// method.
        /// </summary>
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (Component c in Live.ToList())
                if (c is Behaviour)
                    Engine.Send(c, methodName, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        internal bool awoken, started;

        public bool CompareTag(string value) { return gameObject.CompareTag(value); }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { gameObject.SendMessage(methodName, value, options); }
    }

    public class Behaviour : Component
    {
        bool enabledFlag = true;

        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value)
                    return;
                enabledFlag = value;
                Engine.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled { get { return enabledFlag && gameObject.activeInHierarchy; } }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// In Unity a new ScriptableObject gets an empty name; this stub names it after its type.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = type.Name;
            return so;
        }
    }

    /// <summary>
    /// Instantiate: copies a whole hierarchy, then points references inside it at the copies. Arrays, lists,
    /// dictionaries and serializable classes are copied; other objects are shared, as the engine does.
    /// </summary>
    static class Cloner
    {
        public static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // This branch copies the object but keeps its name, while Unity appends "(Clone)"
                // to the name of any instantiated object, not only GameObjects.
                Object copy = original.ShallowCopy();
                copy.destroyed = false;
                CopyFields(copy, new Dictionary<object, object> { { original, copy } });
                return copy;
            }
            var map = new Dictionary<object, object>();
            GameObject root = CopyTree(source, parent, map);
            root.name = source.name + "(Clone)";
            if (parent == null)
            {
                root.transform.position = position ?? source.transform.position;
                root.transform.rotation = rotation ?? source.transform.rotation;
            }
            else if (position.HasValue)
            {
                root.transform.position = position.Value;
                root.transform.rotation = rotation.Value;
            }
            foreach (Component c in root.transform.Hierarchy(true).SelectMany(t => t.gameObject.components).ToList())
                if (!(c is Transform))
                    CopyFields(c, map);
            Engine.Instantiated(root);
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            go.activeSelfFlag = source.activeSelfFlag;
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.SetParent(parent, false);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            foreach (Component c in source.Live.Where(c => !(c is Transform)))
            {
                // The member-wise copy takes every field, private and non-serialized ones too,
                // while Unity copies only serialized fields and leaves the rest at the values the
                // new instance starts with.
                Component copy = (Component)c.ShallowCopy();
                copy.gameObject = go;
                copy.awoken = copy.started = false;
                if (copy is MonoBehaviour mb)
                    mb.ResetRuntime();
                go.components.Add(copy);
                map[c] = copy;
            }
            for (int i = 0; i < source.transform.childCount; i++)
                CopyTree(source.transform.GetChild(i).gameObject, go.transform, map);
            return go;
        }

        static readonly Type[] engineBases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour) };

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && !engineBases.Contains(t) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        static void CopyFields(object target, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
                if (!f.FieldType.IsPrimitive && f.FieldType != typeof(string))
                    f.SetValue(target, Remap(f.GetValue(target), map));
        }

        static object Remap(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value is Delegate || value.GetType().IsValueType)
                return value;
            if (value is Object o)
                return map.TryGetValue(o, out object copy) ? copy : o;
            if (map.TryGetValue(value, out object done))
                return done;
            Type type = value.GetType();
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                map[value] = copy;
                for (int i = 0; i < copy.Length; i++)
                    copy.SetValue(Remap(array.GetValue(i), map), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                map[value] = copy;
                foreach (object item in (IList)value)
                    copy.Add(Remap(item, map));
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                IDictionary copy = (IDictionary)Activator.CreateInstance(type);
                map[value] = copy;
                foreach (DictionaryEntry e in (IDictionary)value)
                    copy.Add(e.Key, Remap(e.Value, map));
                return copy;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !type.IsValueType)
            {
                object copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(value, null);
                map[value] = copy;
                CopyFields(copy, map);
                return copy;
            }
            return value;
        }
    }
}
