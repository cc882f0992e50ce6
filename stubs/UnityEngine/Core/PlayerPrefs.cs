// Stand-in for the engine's PlayerPrefs (UnityEngine): values kept in memory, read at first use from and written by
// Save to "PlayerPrefs.json" in Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> s_Values;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values == null)
                {
                    s_Values = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                    {
                        foreach (KeyValuePair<string, JToken> pair in JObject.Parse(File.ReadAllText(FilePath)))
                        {
                            switch (pair.Value.Type)
                            {
                                case JTokenType.Integer:
                                    s_Values[pair.Key] = pair.Value.Value<int>();
                                    break;
                                case JTokenType.Float:
                                    s_Values[pair.Key] = pair.Value.Value<float>();
                                    break;
                                default:
                                    s_Values[pair.Key] = pair.Value.Value<string>();
                                    break;
                            }
                        }
                    }
                }
                return s_Values;
            }
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            object value;
            return Values.TryGetValue(key, out value) && value is int i ? i : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            Values[key] = value;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            object value;
            return Values.TryGetValue(key, out value) && value is float f ? f : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            object value;
            return Values.TryGetValue(key, out value) && value is string s ? s : defaultValue;
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        /// <summary>
        /// Values reach the file only when Save is called in this stub, unlike the engine, which
        /// also writes them when the application quits.
        /// </summary>
        public static void Save()
        {
            JObject json = new JObject();
            foreach (KeyValuePair<string, object> pair in Values)
            {
                json[pair.Key] = JToken.FromObject(pair.Value);
            }
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, json.ToString());
        }

        // Forgets the values held in memory; the next use reads the saved file again (as a restarted program would).
        internal static void ResetMemory()
        {
            s_Values = null;
        }
    }
}
