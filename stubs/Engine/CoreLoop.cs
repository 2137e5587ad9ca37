// Stands in for the Unity engine's core: the frame loop, Time, lifecycle calls, coroutines and yield types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }

    /// <summary>An operation that finishes later; a coroutine yielding it waits until isDone.
    /// Derived classes override isDone.</summary>
    public class AsyncOperation
    {
        /// <summary>
        /// The base class always reports false, so a coroutine that yields a plain AsyncOperation
        /// never resumes. Unity's own operations report done once their work finishes.
        /// </summary>
        public virtual bool isDone => false;
    }

    /// <summary>A running coroutine: a stack of nested enumerators and what it waits for.</summary>
    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal int afterFrame;
        internal AsyncOperation op;
        internal Coroutine inner;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool Ready(bool endPhase) =>
            !endPhase && Time.frameCount > afterFrame
                && (op == null || op.isDone) && (inner == null || inner.done);
    }

    /// <summary>The frame loop the host calls.</summary>
    public static class EngineLoop
    {
        struct Message { public string target, method; public object arg; }
        struct PendingDestroy { public Object obj; public float due; }

        static readonly List<Message> messages = new List<Message>();
        static readonly List<PendingDestroy> destroys = new List<PendingDestroy>();

        /// <summary>Raised once per frame after Updates, Invokes and coroutines (tween libraries hook here).</summary>
        public static event Action AfterUpdate;

        /// <summary>Like a native-to-engine message: delivered on the next Step as
        /// GameObject.Find(objectName).SendMessage(method, arg).</summary>
        public static void QueueMessage(string objectName, string method, object arg)
        {
            lock (messages) messages.Add(new Message { target = objectName, method = method, arg = arg });
        }

        /// <summary>One frame of dt seconds.</summary>
        public static void Step(float dt)
        {
            Time.frameCount++;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;

            Message[] msgs;
            lock (messages) { msgs = messages.ToArray(); messages.Clear(); }
            foreach (Message m in msgs)
            {
                GameObject target = GameObject.Find(m.target);
                if (target == null) Console.Error.WriteLine("Message target not found: " + m.target + "." + m.method);
                else target.SendMessage(m.method, m.arg);
            }

            Lifecycle.RunStarts();
            Lifecycle.RunUpdates();
            Lifecycle.RunInvokes();
            Lifecycle.RunCoroutines(false);
            try { AfterUpdate?.Invoke(); }
            catch (Exception e) { Log(e); }
            Lifecycle.RunCoroutines(true);
            RunDestroys();
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (Object.Alive(obj)) destroys.Add(new PendingDestroy { obj = obj, due = Time.time + Math.Max(0, t) });
        }

        static void RunDestroys()
        {
            for (int pass = 0; pass < 8; pass++)
            {
                var due = new List<Object>();
                destroys.RemoveAll(d => { if (d.due > Time.time) return false; due.Add(d.obj); return true; });
                if (due.Count == 0) return;
                foreach (Object o in due) Lifecycle.DestroyNow(o);
            }
        }

        internal static void Log(Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            Console.Error.WriteLine(e);
        }
    }

    /// <summary>Lifecycle bookkeeping: behaviours, pending Starts, Invoke timers, coroutines, destruction.</summary>
    internal static class Lifecycle
    {
        internal sealed class InvokeEntry
        {
            public MonoBehaviour owner;
            public MethodInfo method;
            public float due, repeat;
            public bool dead;
        }

        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();

        /// <summary>The most derived instance method of that name, any visibility, with no parameters
        /// (or one, when allowed), declared below MonoBehaviour.</summary>
        internal static MethodInfo FindMethod(Type type, string name, bool allowOneParam)
        {
            var key = (type, name, allowOneParam);
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo mi in t.GetMethods(flags))
                    if (mi.Name == name && !mi.IsGenericMethodDefinition && mi.GetParameters().Length <= (allowOneParam ? 1 : 0))
                    { found = mi; break; }
            methods[key] = found;
            return found;
        }

        internal static object Call(MonoBehaviour m, MethodInfo mi, object[] args)
        {
            try { return mi.Invoke(m, args); }
            catch (Exception e) { EngineLoop.Log(e); return null; }
        }

        static void Message(MonoBehaviour m, string name)
        {
            MethodInfo mi = FindMethod(m.GetType(), name, false);
            if (mi == null) return;
            object r = Call(m, mi, null);
            // Here Awake, OnEnable, OnDisable or OnDestroy returning an IEnumerator would also
            // start a coroutine. Unity runs Start as a coroutine but reports an error for an Awake
            // written that way.
            if (r is IEnumerator routine) m.StartCoroutine(routine); // an IEnumerator Start runs as a coroutine
        }

        internal static void Register(MonoBehaviour m)
        {
            behaviours.Add(m);
            pendingStart.Add(m);
        }

        /// <summary>Awake once the object is first active; OnEnable/OnDisable as active-and-enabled changes.</summary>
        internal static void Reconcile(MonoBehaviour m)
        {
            if (m.destroyed || m.go == null) return;
            if (!m.awoken && !m.dying && m.go.activeInHierarchy)
            {
                m.awoken = true;
                Message(m, "Awake");
            }
            bool want = !m.destroyed && !m.dying && m._enabled && m.go.activeInHierarchy;
            if (want && !m.live) { m.live = true; Message(m, "OnEnable"); }
            else if (!want && m.live) { m.live = false; Message(m, "OnDisable"); }
        }

        static void Subtree(GameObject g, List<GameObject> list)
        {
            list.Add(g);
            foreach (Transform c in g.rt.children) Subtree(c.gameObject, list);
        }

        /// <summary>After an activity change: lifecycle calls over the subtree, parents first; coroutines of
        /// objects that are now inactive stop.</summary>
        internal static void Refresh(GameObject g)
        {
            var list = new List<GameObject>();
            Subtree(g, list);
            foreach (GameObject x in list)
                foreach (Component c in x.components.ToArray())
                    if (c is MonoBehaviour m) Reconcile(m);
            foreach (Coroutine co in coroutines)
                if (co.owner.go == null || !co.owner.go.activeInHierarchy) co.done = true;
        }

        internal static void RunStarts()
        {
            for (int pass = 0; pass < 8 && pendingStart.Count > 0; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour m in pendingStart.ToArray())
                {
                    if (m.started || m.destroyed || !m.isActiveAndEnabled) continue;
                    m.started = true;
                    pendingStart.Remove(m);
                    any = true;
                    Message(m, "Start");
                }
                if (!any) break;
            }
        }

        internal static void RunUpdates()
        {
            foreach (MonoBehaviour m in behaviours.ToArray())
            {
                if (!m.started || m.destroyed || !m.isActiveAndEnabled) continue;
                // Update is the only per-frame message. This loop never calls LateUpdate or
                // FixedUpdate, which Unity calls each frame and each physics step.
                MethodInfo mi = FindMethod(m.GetType(), "Update", false);
                if (mi != null) Call(m, mi, null);
            }
        }

        internal static void AddInvoke(MonoBehaviour m, string name, float time, float repeat)
        {
            MethodInfo mi = FindMethod(m.GetType(), name, false);
            if (mi == null)
            {
                Console.Error.WriteLine("Trying to Invoke method: " + m.GetType().Name + "." + name + " couldn't be called.");
                return;
            }
            invokes.Add(new InvokeEntry { owner = m, method = mi, due = Time.time + time, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour m)
        {
            invokes.RemoveAll(e =>
            {
                if (!ReferenceEquals(e.owner, m)) return false;
                e.dead = true;
                return true;
            });
        }

        /// <summary>Due timers fire once per frame; a repeating timer then moves on by its rate.</summary>
        internal static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (e.dead || e.due > Time.time) continue;
                if (e.repeat > 0)
                {
                    e.due += e.repeat;
                    if (e.due < Time.time) e.due = Time.time;
                }
                else
                {
                    e.dead = true;
                    invokes.Remove(e);
                }
                if (!e.owner.destroyed) Call(e.owner, e.method, null);
            }
            invokes.RemoveAll(e => e.dead || e.owner.destroyed);
        }

        internal static void RunCoroutines(bool endPhase)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.go.activeInHierarchy) { co.done = true; continue; }
                if (co.Ready(endPhase)) Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        /// <summary>Runs the coroutine to its next wait: null = next frame,
        /// another Coroutine, an AsyncOperation, or a nested IEnumerator (run in place).</summary>
        internal static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                if (co.stack.Count == 0) { co.done = true; return; }
                IEnumerator top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { EngineLoop.Log(e); co.done = true; return; }
                if (!moved) { co.stack.Pop(); continue; }
                object cur = top.Current;
                co.op = null; co.inner = null;
                co.afterFrame = Time.frameCount;
                switch (cur)
                {
                    case Coroutine c: if (c.done) continue; co.inner = c; co.afterFrame = -1; return;
                    case AsyncOperation op: co.op = op; return;
                    case IEnumerator nested: co.stack.Push(nested); continue;
                    default: return;
                }
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (!Object.Alive(o)) return;
            if (o is GameObject g) DestroyObject(g);
            else if (o is Transform) Console.Error.WriteLine("Can't destroy Transform component of '" + o.name + "'.");
            else if (o is Component c) DestroyComponent(c);
            else o.destroyed = true;
        }

        static void DestroyObject(GameObject g)
        {
            var list = new List<GameObject>();
            Subtree(g, list);
            foreach (GameObject x in list) x.dying = true;
            foreach (GameObject x in list)
                foreach (Component c in x.components.ToArray())
                    if (c is MonoBehaviour m) Reconcile(m);
            foreach (GameObject x in list)
                foreach (Component c in x.components.ToArray())
                    if (c is MonoBehaviour m && m.awoken && !m.destroyed) Message(m, "OnDestroy");
            if (g.rt._parent != null) g.rt._parent.children.Remove(g.rt);
            else GameObject.roots.Remove(g);
            foreach (GameObject x in list)
            {
                foreach (Component c in x.components) Forget(c);
                x.destroyed = true;
            }
        }

        static void DestroyComponent(Component c)
        {
            c.dying = true;
            if (c is MonoBehaviour m)
            {
                Reconcile(m);
                if (m.awoken) Message(m, "OnDestroy");
            }
            c.go.components.Remove(c);
            Forget(c);
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            if (!(c is MonoBehaviour m)) return;
            behaviours.Remove(m);
            pendingStart.Remove(m);
            foreach (InvokeEntry e in invokes) if (ReferenceEquals(e.owner, m)) e.dead = true;
            invokes.RemoveAll(e => e.dead);
            foreach (Coroutine co in coroutines) if (ReferenceEquals(co.owner, m)) co.done = true;
        }
    }
}
