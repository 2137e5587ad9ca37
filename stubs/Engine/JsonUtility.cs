// Stands in for Unity's JsonUtility on Newtonsoft.Json: only public fields and [SerializeField] fields
// are read/written (no properties), missing or null keys keep the field's default, and (as in Unity's
// serializer) fields of [Serializable] class, list or array type are never left null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        class FieldsOnly : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type t) =>
                SerializedFields(t).Cast<MemberInfo>().ToList();
            protected override JsonProperty CreateProperty(MemberInfo m, MemberSerialization ms)
            {
                var p = base.CreateProperty(m, ms);
                p.Readable = p.Writable = true;
                return p;
            }
        }

        /// <summary>
        /// Any field type passes this filter, so a public Dictionary field is read from JSON here,
        /// unlike Unity, which does not serialize dictionaries.
        /// </summary>
        static IEnumerable<FieldInfo> SerializedFields(Type t) =>
            t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
             .Where(f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)));

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsOnly(),
            NullValueHandling = NullValueHandling.Ignore,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        /// <summary>
        /// Unity throws for a type deriving from UnityEngine.Object; this stub makes no such check.
        /// </summary>
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            object o = JsonConvert.DeserializeObject(json, type, settings);
            FillNulls(o, 0);
            return o;
        }

        static bool IsPlainSerializable(Type t) =>
            t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t)
            && t != typeof(string) && !typeof(IEnumerable).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null;

        static void FillNulls(object o, int depth)
        {
            if (o == null || depth > 7) return;
            if (o is IList list) { foreach (var e in list) FillNulls(e, depth + 1); return; }
            foreach (var f in SerializedFields(o.GetType()))
            {
                var t = f.FieldType;
                object v = f.GetValue(o);
                if (v == null)
                {
                    if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                    else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(t);
                    else if (IsPlainSerializable(t)) v = Activator.CreateInstance(t);
                    if (v != null) f.SetValue(o, v);
                }
                if (v != null && (IsPlainSerializable(t) || v is IList)) FillNulls(v, depth + 1);
            }
        }
    }
}
