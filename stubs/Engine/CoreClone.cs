// Stands in for the Unity engine's core: Instantiate's copying of object trees and serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Clones a GameObject tree. Each component is created with Activator.CreateInstance (so fields that
    /// are not serialized keep their initializers) and gets the serialized fields of its original: public
    /// or [SerializeField] fields of game scripts, every field of the engine stand-in types. References
    /// into the cloned tree are pointed at the clones; UnityEvents start empty.
    /// </summary>
    internal static class Cloner
    {
        static readonly Assembly engine = typeof(Object).Assembly;
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>Clones; the clone then takes the original's active flag
        /// (running Awake/OnEnable when active).</summary>
        internal static Object Clone(Object original, Transform parent)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = (original as GameObject) ?? (original as Component)?.gameObject;
            if (src == null) return original.ShallowCopy();

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            GameObject root = Build(src, null, map, pairs);
            foreach ((Component s, Component d) in pairs) CopyFields(s, d, map, 0);
            root.name = src.name + "(Clone)";

            if (parent != null) root.rt.SetParent(parent, false);
            if (parent == null && src.rt._parent != null)
            {
                root.rt.position = src.rt.position;
                root.rt.rotation = src.rt.rotation;
            }
            Object clone = map[original];
            Activate(original, clone);
            return clone;
        }

        internal static void Activate(Object original, Object clone)
        {
            GameObject src = (original as GameObject) ?? (original as Component)?.gameObject;
            GameObject dst = (clone as GameObject) ?? (clone as Component)?.gameObject;
            if (src != null && dst != null) dst.SetActive(src._activeSelf);
        }

        /// <summary>Makes the clone tree; the root stays inactive until everything is copied.</summary>
        static GameObject Build(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var g = new GameObject(src.name) { layer = src.layer };
            if (parent == null) g._activeSelf = false;
            else
            {
                g.rt.SetParent(parent, false);
                g._activeSelf = src._activeSelf;
            }
            g.rt.CopyFrom(src.rt);
            map[src] = g;
            map[src.rt] = g.rt;
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                var d = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b) ((Behaviour)d)._enabled = b._enabled;
                g.Attach(d);
                map[c] = d;
                pairs.Add((c, d));
            }
            foreach (Transform child in src.rt.children) Build(child.gameObject, g.rt, map, pairs);
            return g;
        }

        static bool IsEngineBase(Type t) =>
            t == null || t == typeof(object) || t == typeof(Object) || t == typeof(Component)
            || t == typeof(Behaviour) || t == typeof(MonoBehaviour);

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = src.GetType(); !IsEngineBase(t); t = t.BaseType)
            {
                bool allFields = t.Assembly == engine;
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!allFields && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    if (typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType))
                    {
                        // Each UnityEvent field gets a new, empty instance, so listeners set on
                        // the original are not carried over. Unity's Instantiate instead copies an
                        // event's serialized persistent listeners to the clone.
                        f.SetValue(dst, f.FieldType.IsAbstract ? null : Activator.CreateInstance(f.FieldType, true));
                        continue;
                    }
                    if (TryCopy(f.GetValue(src), map, depth, out object v)) f.SetValue(dst, v);
                }
            }
        }

        /// <summary>The value the clone gets, or false when the field is not serialized (keeps its initializer).</summary>
        static bool TryCopy(object v, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = v;
            if (v == null) return true;
            if (v is Object o)
            {
                if (map.TryGetValue(o, out Object mapped)) result = mapped;
                return true;
            }
            if (v is Delegate) return false;
            Type vt = v.GetType();
            // Any value type is copied as it is, including a custom struct without [Serializable].
            // Unity's serializer would skip such a struct, so in Unity the clone's field would
            // keep its initializer.
            if (vt.IsValueType || v is string) return true;
            if (v is Array a)
            {
                if (a.Rank != 1) return false;
                Array copy = Array.CreateInstance(vt.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                    if (TryCopy(a.GetValue(i), map, depth, out object e)) copy.SetValue(e, i);
                result = copy;
                return true;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(vt);
                foreach (object x in (IList)v) copy.Add(TryCopy(x, map, depth, out object e) ? e : null);
                result = copy;
                return true;
            }
            string ns = vt.Namespace ?? "";
            if (vt.IsDefined(typeof(SerializableAttribute), false) && depth < 8 && !ns.StartsWith("System") && !ns.StartsWith("Newtonsoft"))
            {
                object copy;
                try { copy = Activator.CreateInstance(vt, true); }
                catch (MissingMethodException) { return false; }
                CopyFields(v, copy, map, depth + 1);
                result = copy;
                return true;
            }
            return false;
        }
    }
}
