// Stand-in for the Unity engine's object model and frame loop, written for this project (not Unity's code):
// GameObjects with components and a transform tree, Instantiate (clones a whole tree and points references
// inside it at the clones), Destroy at the end of the frame, Awake/Start/Update/LateUpdate, coroutines and
// SendMessage. The host runs one frame per EngineHost.Frame(deltaTime).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // As in Unity, a destroyed object equals null and is false as a bool.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

        public static Object Instantiate(Object original)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject clone = EngineHost.CloneTree(source, map);
            foreach (Object o in map.Values.ToList())
                if (o is Component c) EngineHost.Remap(c, map);
            clone.transform.parentT = null;
            EngineHost.AwakeTree(clone);
            return map[original];
        }

        public static T[] FindObjectsOfType<T>() where T : Object => EngineHost.objects
            .Where(o => !o.destroyed && o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();

        public static void Destroy(Object obj)
        {
            if (obj) EngineHost.pendingDestroy.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            // Marks the root even when given a child. Unity keeps only root objects and just warns
            // for others.
            go.transform.root.gameObject.keep = true;
        }

        internal Object CloneMembers() => (Object)MemberwiseClone();
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool active = true, keep, isAsset;
        public int layer;
        public Transform transform { get; internal set; }
        public GameObject gameObject => this;

        public GameObject(string name = "New Game Object") : this(name, false, true) { }

        internal GameObject(string name, bool asset, bool withTransform)
        {
            this.name = name;
            isAsset = asset;
            if (withTransform) Attach(transform = new Transform());
            if (!asset) EngineHost.objects.Add(this);
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parentT == null || transform.parentT.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            active = value;
            // Activation runs only Awake here. Unity also calls OnEnable and OnDisable, which this
            // stub never calls.
            if (!was && activeInHierarchy) EngineHost.AwakeTree(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
            {
                var rect = new RectTransform();
                transform.MoveTo(rect);
                components[components.IndexOf(transform)] = rect;
                rect.gameObject = this;
                return transform = rect;
            }
            var c = (Component)Activator.CreateInstance(type);
            Attach(c);
            if (!isAsset && activeInHierarchy) EngineHost.Awake(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => (includeInactive || activeInHierarchy
            ? components.Where(c => !c.destroyed).OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>(includeInactive)))
            : Enumerable.Empty<T>()).ToArray();

        // The named method, public or not, on this object's behaviours, with 0 or 1 argument.
        public void SendMessage(string methodName, object value = null)
        {
            bool received = false;
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList())
            {
                MethodInfo m = EngineHost.FindMethod(b.GetType(), methodName, -1);
                if (m == null || b.destroyed) continue;
                m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { value });
                received = true;
            }
            // Only logged here. Unity's default SendMessage reports a missing receiver as an
            // error.
            if (!received) Debug.Log("SendMessage " + methodName + " has no receiver!");
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public void SendMessage(string methodName, object value = null) => gameObject.SendMessage(methodName, value);
    }

    public class Transform : Component
    {
        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => parentT; set => SetParent(value); }
        public Transform root => parentT == null ? this : parentT.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            if (!worldPositionStays) return;
            position = pos;
            rotation = rot;
            Vector3 ps = p == null ? Vector3.one : p.lossyScale;
            localScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
        }

        Vector3 FromLocal(Vector3 p) => localPosition + localRotation * Vector3.Scale(localScale, p);
        public Vector3 TransformPoint(Vector3 p) => parentT == null ? FromLocal(p) : parentT.TransformPoint(FromLocal(p));

        public Vector3 InverseTransformPoint(Vector3 world)
        {
            Vector3 p = parentT == null ? world : parentT.InverseTransformPoint(world);
            Vector3 q = Quaternion.Inverse(localRotation) * (p - localPosition);
            return new Vector3(q.x / localScale.x, q.y / localScale.y, q.z / localScale.z);
        }

        public Vector3 position
        {
            get => parentT == null ? localPosition : parentT.TransformPoint(localPosition);
            set => localPosition = parentT == null ? value : parentT.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentT == null ? localRotation : parentT.rotation * localRotation;
            set => localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }

        public Vector3 lossyScale => parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;

        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers.x, eulers.y, eulers.z);

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
                if ((t = t.children.FirstOrDefault(c => c.gameObject.name == part)) == null) return null;
            return t;
        }

        // Hands this transform's place in the tree to its replacement (a RectTransform).
        internal void MoveTo(Transform other)
        {
            other.localPosition = localPosition;
            other.localRotation = localRotation;
            other.localScale = localScale;
            other.parentT = parentT;
            if (parentT != null) parentT.children[parentT.children.IndexOf(this)] = other;
            other.children = children;
            foreach (Transform c in children) c.parentT = other;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal List<Coroutine> routines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine();
            c.stack.Push(routine);
            routines.Add(c);
            EngineHost.Step(this, c);
            return c;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public sealed class Coroutine
    {
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal double waitUntil;
        internal int lastFrame = -1;
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>The host's side of the engine: runs frames and clears the world.</summary>
    public static class EngineHost
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static int frame;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>One frame: Start, Update, coroutines, LateUpdate, then the end-of-frame destroys and scene load.</summary>
        public static void Frame(float deltaTime)
        {
            frame++;
            Time.deltaTime = deltaTime;
            Time.now += deltaTime;
            foreach (MonoBehaviour b in Live())
                if (!b.started && Runs(b))
                {
                    b.started = true;
                    if (Call(b, "Start") is IEnumerator routine) b.StartCoroutine(routine);
                }
            foreach (MonoBehaviour b in Live()) if (b.started && Runs(b)) Call(b, "Update");
            foreach (MonoBehaviour b in Live())
                foreach (Coroutine c in b.routines.ToList())
                    if (Runs(b) && c.lastFrame != frame && Time.now >= c.waitUntil - 1e-6) Step(b, c);
            foreach (MonoBehaviour b in Live()) if (b.started && Runs(b)) Call(b, "LateUpdate");
            FlushDestroy();
            SceneManager.FinishLoad();
            Input.EndFrame();
        }

        /// <summary>Forgets every object and resets time, input and the scene: a new, empty world.</summary>
        public static void Reset()
        {
            objects.Clear();
            pendingDestroy.Clear();
            Time.now = 0;
            Time.deltaTime = 0;
            Input.Reset();
            SceneManager.Reset();
        }

        static List<MonoBehaviour> Live() => objects.Where(o => !o.destroyed && o.activeInHierarchy)
            .SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();

        static bool Runs(MonoBehaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;

        internal static void Step(MonoBehaviour owner, Coroutine c)
        {
            c.lastFrame = frame;
            while (c.stack.Count > 0)
            {
                IEnumerator top = c.stack.Peek();
                if (!top.MoveNext()) { c.stack.Pop(); continue; }
                if (top.Current is IEnumerator inner) { c.stack.Push(inner); continue; }
                // Any other value, a Coroutine too, resumes next frame. Unity waits for a yielded
                // Coroutine to finish.
                c.waitUntil = top.Current is WaitForSeconds w ? Time.now + w.seconds : 0;
                return;
            }
            owner.routines.Remove(c);
        }

        internal static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && (parameters < 0 ? m.GetParameters().Length <= 1 : m.GetParameters().Length == parameters));
            return methods[(type, name)] = found;
        }

        static object Call(MonoBehaviour b, string name) => FindMethod(b.GetType(), name, 0)?.Invoke(b, null);

        internal static void Awake(Component c)
        {
            if (c is MonoBehaviour b && !b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
        }

        internal static void AwakeTree(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.components.ToList()) Awake(c);
            foreach (Transform child in go.transform.children.ToList()) AwakeTree(child.gameObject);
        }

        internal static void FlushDestroy()
        {
            while (pendingDestroy.Count > 0)
            {
                List<Object> batch = pendingDestroy.Where(o => o).Distinct().ToList();
                pendingDestroy.Clear();
                var gone = new List<Object>();
                foreach (Object o in batch)
                {
                    if (o is GameObject go) Collect(go, gone);
                    else gone.Add(o);
                }
                gone = gone.Distinct().ToList();
                foreach (MonoBehaviour b in gone.OfType<MonoBehaviour>().Where(b => b.awoken)) Call(b, "OnDestroy");
                foreach (Object o in gone)
                {
                    o.destroyed = true;
                    if (o is GameObject go)
                    {
                        objects.Remove(go);
                        go.transform.parentT?.children.Remove(go.transform);
                    }
                    else if (o is Component c) c.gameObject.components.Remove(c);
                }
            }
        }

        static void Collect(GameObject go, List<Object> gone)
        {
            gone.Add(go);
            gone.AddRange(go.components);
            foreach (Transform child in go.transform.children) Collect(child.gameObject, gone);
        }

        internal static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, false, false) { layer = source.layer, active = source.active };
            map[source] = go;
            foreach (Component c in source.components.Where(c => !c.destroyed))
            {
                // Copies every field, private ones too, and Remap copies lists and maps. Unity's
                // Instantiate copies only serialized fields.
                var clone = (Component)c.CloneMembers();
                if (clone is MonoBehaviour b)
                {
                    b.awoken = b.started = false;
                    b.routines = new List<Coroutine>();
                }
                go.Attach(clone);
                if (clone is Transform t) go.transform = t;
                map[c] = clone;
            }
            foreach (Transform child in source.transform.children) CloneTree(child.gameObject, map);
            return go;
        }

        // Points the clone's references into the cloned tree, and gives it lists and maps of its own.
        internal static void Remap(object target, Dictionary<Object, Object> map)
        {
            for (Type t = target.GetType(); t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(target);
                    if (v is Object o && map.TryGetValue(o, out Object m)) f.SetValue(target, m);
                    else if (v is Array array)
                    {
                        var copy = (Array)array.Clone();
                        for (int i = 0; i < copy.Length; i++) copy.SetValue(Mapped(copy.GetValue(i), map), i);
                        f.SetValue(target, copy);
                    }
                    else if (v is IList list)
                    {
                        var copy = (IList)Activator.CreateInstance(v.GetType());
                        foreach (object item in list) copy.Add(Mapped(item, map));
                        f.SetValue(target, copy);
                    }
                    else if (v is IDictionary dict)
                    {
                        var copy = (IDictionary)Activator.CreateInstance(v.GetType());
                        foreach (DictionaryEntry e in dict) copy.Add(e.Key, Mapped(e.Value, map));
                        f.SetValue(target, copy);
                    }
                }
        }

        static object Mapped(object item, Dictionary<Object, Object> map) =>
            item is Object o && map.TryGetValue(o, out Object m) ? m : item;
    }
}
