// Stands in for Unity's PlayerPrefs: values live in "PlayerPrefs.json" in the current working directory,
// read on first use and rewritten after every change, as a phone keeps them across restarts.
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly object gate = new object();
        static JObject store;
        static string file;

        static JObject Store()
        {
            if (store == null)
            {
                file = Path.Combine(Directory.GetCurrentDirectory(), "PlayerPrefs.json");
                try { store = File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject(); }
                catch { store = new JObject(); }
            }
            return store;
        }

        static void Set(string key, JToken v) { lock (gate) { Store()[key] = v; Save(); } }
        static JToken Get(string key) { lock (gate) { return Store()[key]; } }

        public static void SetInt(string key, int value) => Set(key, new JValue(value));
        public static void SetFloat(string key, float value) => Set(key, new JValue(value));

        // A key stored with another type reads as the default, as in Unity.
        public static int GetInt(string key, int defaultValue = 0) { var t = Get(key); return t != null && t.Type == JTokenType.Integer ? t.Value<int>() : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { var t = Get(key); return t != null && t.Type == JTokenType.Float ? t.Value<float>() : defaultValue; }

        public static void Save() { lock (gate) { Store(); File.WriteAllText(file, store.ToString()); } }
    }
}
