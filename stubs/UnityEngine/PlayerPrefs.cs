// Stand-in for the Unity engine (UnityEngine): PlayerPrefs, kept in PlayerPrefs.json in Application.persistentDataPath (written on Save and when the application quits).
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Keeps every key in one dictionary that is read from the JSON file the first time any member
    /// uses it. Integers come back as int, decimals as float and everything else as string. A
    /// getter returns the default when the key is missing or holds another type. Setters and
    /// DeleteAll change only memory until Save rewrites the whole file.
    /// </summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                    {
                        JObject json = JObject.Parse(File.ReadAllText(FilePath));
                        foreach (JProperty p in json.Properties())
                        {
                            if (p.Value.Type == JTokenType.Integer)
                                values[p.Name] = p.Value.Value<int>();
                            else if (p.Value.Type == JTokenType.Float)
                                values[p.Name] = p.Value.Value<float>();
                            else
                                values[p.Name] = p.Value.Value<string>();
                        }
                    }
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static void SetFloat(string key, float value)
        {
            Values[key] = value;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteAll()
        {
            Values.Clear();
        }

        public static void Save()
        {
            JObject json = new JObject();
            foreach (KeyValuePair<string, object> pair in Values)
            {
                if (pair.Value is float f)
                    json[pair.Key] = new JValue((double)f);   // written with a decimal point, so it reads back as a float
                else
                    json[pair.Key] = JToken.FromObject(pair.Value);
            }
            File.WriteAllText(FilePath, json.ToString(Formatting.Indented));
        }

        /// <summary>Forgets unsaved values; the file is read again on next use (EngineHost.Reset).</summary>
        internal static void Reload()
        {
            values = null;
        }
    }
}
