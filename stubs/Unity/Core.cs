// Stand-in for the Unity engine: Object, GameObject, Component, Transform, RectTransform,
// MonoBehaviour, coroutines and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Base of everything the engine owns; a destroyed one compares equal to null.</summary>
    public class Object
    {
        string m_name;
        internal bool destroyed;

        public virtual string name { get => m_name; set => m_name = value; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => o != null;

        public override string ToString() => name + " (" + GetType().FullName + ")";

        /// <summary>Destroys the object at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (obj != null) EngineHost.pending.Add((obj, Time.now));
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.keep = true;
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject root in EngineHost.roots.ToArray())
            {
                Component c = Array.Find(root.GetComponentsInChildren<Component>(), type.IsInstanceOfType);
                if (c != null) return c;
            }
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static T Instantiate<T>(T original) where T : Object => (T)Clone.Make(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone.Make(original, parent);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = Instantiate(original);
            Transform t = (copy as GameObject)?.transform ?? (copy as Component).transform;
            // The copy has already been activated and awoken in Instantiate above, so its Awake
            // sees the original's position and rotation; Unity applies the given ones before Awake
            // runs.
            t.position = position;
            t.rotation = rotation;
            return copy;
        }
    }

    /// <summary>An object in the scene: a name, an active flag, a Transform and components.</summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool active = true, asset, keep;

        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool register)
        {
            this.name = name;
            transform = new Transform { go = this };
            comps.Add(transform);
            if (register) EngineHost.AddRoot(this);
        }

        public GameObject gameObject => this;

        public bool activeSelf => active;

        /// <summary>Active with all its parents, and in the scene (not an asset).</summary>
        public bool activeInHierarchy => Chain && !transform.root.gameObject.asset;

        internal bool Chain => active && (transform.parent == null || transform.parent.gameObject.Chain);

        /// <summary>
        /// Only Awake on activation and the stopping of coroutines on deactivation follow from this
        /// here; no OnEnable or OnDisable message is ever sent, unlike Unity.
        /// </summary>
        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (was && !value)
                foreach (MonoBehaviour b in GetComponentsInChildren<MonoBehaviour>(true)) EngineHost.StopAll(b);
            if (value) EngineHost.Activate(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(transform is RectTransform)) ToRect();
                return transform;
            }
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.type) == null) AddComponent(r.type);
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            comps.Add(c);
            if (c is MonoBehaviour b && activeInHierarchy) EngineHost.Awake(b);
            return c;
        }

        /// <summary>Replaces the plain Transform with a RectTransform, as adding one does in the engine.</summary>
        internal void ToRect()
        {
            Transform old = transform;
            var r = new RectTransform { go = this, p = old.p, kids = old.kids, localPosition = old.localPosition, localScale = old.localScale, rotation = old.rotation };
            foreach (Transform k in r.kids) k.p = r;
            if (old.p != null) old.p.kids[old.p.kids.IndexOf(old)] = r;
            comps[0] = transform = r;
            old.destroyed = true;
        }

        public Component GetComponent(Type type) => comps.Find(c => type.IsInstanceOfType(c));

        public T GetComponent<T>()
        {
            foreach (Component c in comps)
                if (c is T t) return t;
            return default;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            if (includeInactive || Chain) Gather(transform, list, includeInactive);
            return list.ToArray();
        }

        static void Gather<T>(Transform t, List<T> list, bool includeInactive)
        {
            if (!includeInactive && !t.gameObject.active) return;
            foreach (Component c in t.gameObject.comps)
                if (c is T x) list.Add(x);
            foreach (Transform k in t.kids) Gather(k, list, includeInactive);
        }

        /// <summary>Finds an active object by name, or by a path "a/b/c" (a leading '/' means from a root).</summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.TrimStart('/').Split('/');
            foreach (GameObject root in EngineHost.roots.ToArray())
                foreach (Transform t in root.GetComponentsInChildren<Transform>())
                    if (Matches(t, parts, name.StartsWith("/"))) return t.gameObject;
            return null;
        }

        static bool Matches(Transform t, string[] parts, bool fromRoot)
        {
            for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
                if (t == null || t.name != parts[i]) return false;
            return !fromRoot || t == null;
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }

        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
    }

    /// <summary>Position, scale and rotation relative to the parent, and the parent/child links.
    /// World position is the sum of the local positions (rotation and scale are not applied).</summary>
    public class Transform : Component
    {
        internal Transform p;
        internal List<Transform> kids = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);
        /// <summary>
        /// Rotation is kept per Transform and never combined with the parent's here, whereas in
        /// Unity this property is the world rotation built from the whole parent chain.
        /// </summary>
        public Quaternion rotation { get; set; } = Quaternion.identity;

        public Vector3 position
        {
            get => p == null ? localPosition : p.position + localPosition;
            set => localPosition = p == null ? value : value - p.position;
        }

        public Transform parent => p;
        public Transform root => p == null ? this : p.root;
        public int childCount => kids.Count;
        public Transform GetChild(int index) => kids[index];

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            Vector3 world = position;
            if (p != null) p.kids.Remove(this);
            else EngineHost.roots.Remove(gameObject);
            p = parent;
            if (parent != null) parent.kids.Add(this);
            else EngineHost.AddRoot(gameObject);
            if (worldPositionStays) position = world;
            EngineHost.Activate(gameObject);
        }

        /// <summary>A child by name or path "a/b", inactive ones included.</summary>
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
                if ((t = t.kids.Find(k => k.name == part)) == null) break;
            return t;
        }

        /// <summary>Moves along the local axes (rotation is not applied).</summary>
        public void Translate(float x, float y, float z) => localPosition += new Vector3(x, y, z);

        public void SetSiblingIndex(int index)
        {
            if (p == null) return;
            p.kids.Remove(this);
            p.kids.Insert(Math.Clamp(index, 0, p.kids.Count), this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
    }

    /// <summary>A UI Transform; anchoredPosition is the local x/y (anchors do not move it).</summary>
    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Vector2 offsetMin
        {
            get => new Vector2(anchoredPosition.x - sizeDelta.x * pivot.x, anchoredPosition.y - sizeDelta.y * pivot.y);
            set => Edges(value, offsetMax);
        }

        public Vector2 offsetMax
        {
            get => new Vector2(offsetMin.x + sizeDelta.x, offsetMin.y + sizeDelta.y);
            set => Edges(offsetMin, value);
        }

        void Edges(Vector2 min, Vector2 max)
        {
            sizeDelta = new Vector2(max.x - min.x, max.y - min.y);
            anchoredPosition = new Vector2(min.x + sizeDelta.x * pivot.x, min.y + sizeDelta.y * pivot.y);
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Changing enabled sends no OnEnable or OnDisable here, unlike Unity; it only decides
        /// whether Start and Update are sent.
        /// </summary>
        public bool enabled { get; set; } = true;
        public bool isActiveAndEnabled => enabled && go != null && go.activeInHierarchy;
    }

    /// <summary>A script. Its Awake/Start/Update/OnDestroy/OnApplicationQuit are found by name.</summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        /// <summary>Runs the routine up to its first yield now, then on later frames.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = this };
            c.stack.Push(routine);
            EngineHost.running.Add(c);
            c.Step();
            return c;
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour { }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    public sealed class CanvasRenderer : Component
    {
        float alpha = 1f;
        public void SetAlpha(float alpha) => this.alpha = alpha;
        public float GetAlpha() => alpha;
    }

    /// <summary>Uniform spacing around a layout's content.</summary>
    public class RectOffset
    {
        public int top, bottom;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    /// <summary>AddComponent adds the required component first when it is missing.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type type;
        public RequireComponent(Type requiredComponent) { type = requiredComponent; }
    }

    /// <summary>A running coroutine: a stack of nested routines and what the top one waits for.</summary>
    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal double until;
        internal int frame;
        internal bool done;

        internal bool Ready => wait switch
        {
            WaitForSeconds _ => Time.now >= until,
            Coroutine c => c.done,
            AsyncOperation a => a.isDone,
            _ => true,
        };

        internal void Step()
        {
            frame = EngineHost.frame;
            try
            {
                while (stack.Count > 0 && !done)
                {
                    IEnumerator e = stack.Peek();
                    if (!e.MoveNext())
                    {
                        stack.Pop();
                        continue;
                    }
                    wait = e.Current;
                    if (wait is IEnumerator nested)
                    {
                        stack.Push(nested);
                        continue;
                    }
                    if (wait is WaitForSeconds w) until = Time.now + w.seconds;
                    return;
                }
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
            done = true;
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>A wait checked once a frame until keepWaiting is false.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    /// <summary>An operation that a coroutine can wait for; a subclass marks it done.</summary>
    public class AsyncOperation
    {
        public bool isDone { get; protected internal set; }
    }

    /// <summary>Instantiate: a deep copy of a hierarchy with references inside it pointing into the copy.</summary>
    static class Clone
    {
        internal static Object Make(Object original, Transform parent)
        {
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject root = Tree(src, map);
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component) Copy(pair.Key, pair.Value, map);
            root.name = src.name + "(Clone)";
            if (parent != null) root.transform.SetParent(parent, false);
            else EngineHost.AddRoot(root);
            EngineHost.Activate(root);
            return map[original];
        }

        static GameObject Tree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, false) { active = src.active };
            map[src] = go;
            foreach (Component c in src.comps)
            {
                Component n;
                if (c is Transform)
                {
                    if (c is RectTransform) go.ToRect();
                    n = go.transform;
                }
                else
                {
                    n = (Component)Activator.CreateInstance(c.GetType(), true);
                    n.go = go;
                    go.comps.Add(n);
                }
                map[c] = n;
            }
            foreach (Transform k in src.transform.kids)
            {
                Transform t = Tree(k.gameObject, map).transform;
                t.p = go.transform;
                go.transform.kids.Add(t);
            }
            return go;
        }

        /// <summary>Copies serialized fields (all fields of the engine's own types) level by level.</summary>
        static void Copy(object s, object d, Dictionary<Object, Object> map)
        {
            for (Type t = s.GetType(); t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(Object) || t == typeof(Component) || t == typeof(MonoBehaviour)) continue;
                if (t == typeof(Behaviour))
                {
                    ((Behaviour)d).enabled = ((Behaviour)s).enabled;
                    continue;
                }
                if (t == typeof(Transform))
                {
                    var (a, b) = ((Transform)s, (Transform)d);
                    (b.localPosition, b.localScale, b.rotation) = (a.localPosition, a.localScale, a.rotation);
                    continue;
                }
                bool all = t.Namespace?.StartsWith("UnityEngine") == true;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((all || Ser.Field(f)) && Value(f.GetValue(s), map, out object v)) f.SetValue(d, v);
            }
        }

        /// <summary>The copy of one value; false when it is not copied (delegates, unserializable classes).</summary>
        static bool Value(object v, Dictionary<Object, Object> map, out object r)
        {
            r = v;
            switch (v)
            {
                // A null field stays null in the copy here, whereas Unity's serializer gives a
                // null field of a serializable class a new instance.
                case null:
                case string _:
                    return true;
                case Object o:
                    r = map.TryGetValue(o, out Object m) ? m : o;
                    return true;
                case Delegate _:
                    return false;
                case Array a:
                    Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++)
                        if (Value(a.GetValue(i), map, out object e)) na.SetValue(e, i);
                    r = na;
                    return true;
            }
            Type t = v.GetType();
            if (t.IsValueType) return true;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v)
                    if (Value(e, map, out object c)) nl.Add(c);
                r = nl;
                return true;
            }
            if (t.Namespace?.StartsWith("UnityEngine") != true && !Ser.Type(t)) return false;
            r = Activator.CreateInstance(t, true);
            Copy(v, r, map);
            return true;
        }
    }
}
