// Stands in for the Unity engine's core: Object, GameObject, Component, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class HideInInspector : Attribute { }

    /// <summary>Base of every engine object. A destroyed object compares equal to null and is false.</summary>
    public class Object
    {
        static int lastId;
        int id = ++lastId;
        string _name = "";
        internal bool destroyed;

        public virtual string name { get => _name; set => _name = value; }
        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override int GetHashCode() => id;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !Alive(this);

        internal static bool Alive(Object o) => (object)o != null && !o.destroyed;
        internal Object ShallowCopy() { var c = (Object)MemberwiseClone(); c.id = ++lastId; return c; }

        public static bool operator ==(Object a, Object b)
        {
            bool la = Alive(a), lb = Alive(b);
            return la && lb ? ReferenceEquals(a, b) : la == lb;
        }
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static T Instantiate<T>(T original, Transform parent) where T : Object =>
            (T)Cloner.Clone(original, parent);

        /// <summary>Destroys at the end of the current frame, or after t seconds of game time.</summary>
        public static void Destroy(Object obj) => EngineLoop.ScheduleDestroy(obj, 0f);
        public static void Destroy(Object obj, float t) => EngineLoop.ScheduleDestroy(obj, t);
        public static void DestroyImmediate(Object obj) => Lifecycle.DestroyNow(obj);
        /// <summary>
        /// The body is empty, so the call has no effect here. In Unity it keeps the object alive
        /// across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }
    }

    /// <summary>A node of the scene: name, active flag, components; its first component is a RectTransform.</summary>
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal readonly RectTransform rt;
        internal bool _activeSelf = true;
        internal bool dying;

        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            // Every new GameObject here gets a RectTransform as its transform. Unity gives a plain
            // new GameObject an ordinary Transform.
            rt = new RectTransform { go = this };
            components.Add(rt);
            roots.Add(this);
        }

        public Transform transform => rt;
        public GameObject gameObject => this;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy =>
            !destroyed && !dying && _activeSelf && (rt._parent == null || rt._parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (value == _activeSelf || destroyed) return;
            _activeSelf = value;
            HierarchyChanged();
        }

        /// <summary>Brings Awake/OnEnable/OnDisable of this subtree in line with its activity.</summary>
        internal void HierarchyChanged() => Lifecycle.Refresh(this);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return rt;
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is MonoBehaviour m) Lifecycle.Reconcile(m);
            return c;
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour m) Lifecycle.Register(m);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t) return t;
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in components)
                if (c is T t) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        /// <summary>This object and its descendants, depth first; inactive ones only when asked.</summary>
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject g, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !g.activeInHierarchy) return;
            foreach (Component c in g.components)
                if (c is T t) list.Add(t);
            foreach (Transform child in g.rt.children) Collect(child.gameObject, includeInactive, list);
        }

        /// <summary>Calls the method of that name on every MonoBehaviour here (a params array gets the arg).</summary>
        public void SendMessage(string methodName, object value)
        {
            if (!activeInHierarchy) return;
            bool received = false;
            foreach (Component c in components.ToArray())
            {
                if (!(c is MonoBehaviour m) || m.destroyed) continue;
                var mi = Lifecycle.FindMethod(m.GetType(), methodName, true);
                if (mi == null) continue;
                received = true;
                var ps = mi.GetParameters();
                object[] args = null;
                if (ps.Length == 1)
                {
                    object arg = value;
                    Type pt = ps[0].ParameterType;
                    if (pt.IsArray && ps[0].IsDefined(typeof(ParamArrayAttribute), false) && !pt.IsInstanceOfType(value))
                    {
                        Array arr = Array.CreateInstance(pt.GetElementType(), 1);
                        arr.SetValue(value, 0);
                        arg = arr;
                    }
                    args = new[] { arg };
                }
                Lifecycle.Call(m, mi, args);
            }
            if (!received) Console.Error.WriteLine("SendMessage " + methodName + " has no receiver!");
        }

        /// <summary>An active object by name anywhere, or by a "a/b" path ("/a/b" starts at a root).</summary>
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            var active = new List<GameObject>();
            foreach (GameObject r in roots.ToArray()) AddActive(r, active);
            if (name.IndexOf('/') < 0)
            {
                foreach (GameObject g in active) if (g.name == name) return g;
                return null;
            }
            bool rootOnly = name.StartsWith("/");
            string[] parts = name.Trim('/').Split(new[] { '/' }, 2);
            foreach (GameObject g in active)
            {
                if (g.name != parts[0] || (rootOnly && g.rt._parent != null)) continue;
                Transform t = parts.Length > 1 ? g.rt.Find(parts[1]) : g.rt;
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        static void AddActive(GameObject g, List<GameObject> list)
        {
            if (!g.activeInHierarchy) return;
            list.Add(g);
            foreach (Transform c in g.rt.children) AddActive(c.gameObject, list);
        }
    }

    /// <summary>A part attached to a GameObject.</summary>
    public class Component : Object
    {
        internal GameObject go;
        internal bool dying;

        public GameObject gameObject => go;
        public Transform transform => go?.rt;
        public override string name { get => go?.name; set { if (go != null) go.name = value; } }

        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>(false);
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>(false);
    }

    /// <summary>A component that can be switched on and off.</summary>
    public class Behaviour : Component
    {
        internal bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour m) Lifecycle.Reconcile(m);
            }
        }

        public bool isActiveAndEnabled => _enabled && go != null && go.activeInHierarchy;
    }

    /// <summary>A script component: lifecycle messages, Invoke timers and coroutines.</summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, live;

        public static void print(object message) => Console.Out.WriteLine(message);

        public void Invoke(string methodName, float time) => Lifecycle.AddInvoke(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Lifecycle.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => Lifecycle.CancelInvoke(this);

        /// <summary>Runs the routine at once up to its first yield; it is resumed by the frame loop.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            if (go == null || !go.activeInHierarchy)
            {
                Console.Error.WriteLine("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            Lifecycle.coroutines.Add(co);
            Lifecycle.Advance(co);
            return co;
        }
    }
}
