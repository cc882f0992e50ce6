// Part of the engine stand-in's runtime (no engine counterpart): the assets behind Resources.Load. "<path>.json" under
// the resources root becomes a ScriptableObject (the requested type, or the one named by an optional "$type" entry:
// full or plain class name), populated as the engine's serializer would; "<path>.txt"/".json"/".bytes" become a
// TextAsset. Loaded assets are cached, so the same path gives the same instance; the host may register others.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine.StandIn
{
    internal static class ResourceFiles
    {
        private static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        private static string s_Root;
        private static bool s_RootSearched;

        internal static string Root
        {
            get
            {
                if (s_Root == null && !s_RootSearched)
                {
                    s_RootSearched = true;
                    s_Root = SearchUpward(AppContext.BaseDirectory) ?? SearchUpward(Directory.GetCurrentDirectory());
                }
                return s_Root;
            }
            set
            {
                s_Root = value;
                s_RootSearched = true;
            }
        }

        private static string SearchUpward(string start)
        {
            for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                // Assets come from this one src/Resources folder, found by walking up from the
                // base directory and then from the current directory. Unity gathers every folder
                // named Resources in the project.
                string candidate = Path.Combine(dir.FullName, "src", "Resources");
                if (Directory.Exists(candidate))
                {
                    return candidate;
                }
            }
            return null;
        }

        internal static void Register(string path, Object asset)
        {
            s_Cache[path] = asset;
        }

        internal static string PathOf(Object asset)
        {
            if (ReferenceEquals(asset, null))
            {
                return null;
            }
            foreach (KeyValuePair<string, Object> pair in s_Cache)
            {
                if (ReferenceEquals(pair.Value, asset))
                {
                    return pair.Key;
                }
            }
            return null;
        }

        /// <summary>A reference written in an asset's JSON: "" means none.</summary>
        internal static Object LoadReference(string path, Type type)
        {
            return string.IsNullOrEmpty(path) ? null : Load(path, type);
        }

        internal static Object Load(string path, Type type)
        {
            Object cached;
            if (s_Cache.TryGetValue(path, out cached) && !cached.IsNullish)
            {
                return type.IsInstanceOfType(cached) ? cached : null;
            }
            string root = Root;
            if (root == null)
            {
                return null;
            }
            string basePath = Path.Combine(root, path);
            string jsonFile = basePath + ".json";
            bool wantsText = type == typeof(TextAsset) || type == typeof(Object);
            if (File.Exists(jsonFile) && type != typeof(TextAsset))
            {
                JObject json = JObject.Parse(File.ReadAllText(jsonFile));
                Type actual = AssetType(json, type, path);
                if (actual != null)
                {
                    return LoadScriptableObject(path, actual, json);
                }
            }
            if (wantsText)
            {
                // Only .txt, .json and .bytes files become a TextAsset in this stub. Unity also
                // imports other text files, such as .xml, .csv, .html and .yaml, as TextAsset.
                foreach (string extension in new[] { ".txt", ".json", ".bytes" })
                {
                    if (File.Exists(basePath + extension))
                    {
                        TextAsset text = new TextAsset(File.ReadAllBytes(basePath + extension));
                        text.name = Path.GetFileName(path);
                        s_Cache[path] = text;
                        return text;
                    }
                }
            }
            return null;
        }

        private static Type AssetType(JObject json, Type requested, string path)
        {
            Type actual = requested;
            JToken typeName = json["$type"];
            if (typeName != null)
            {
                actual = TypeNames.Find((string)typeName);
                if (actual == null || !requested.IsAssignableFrom(actual))
                {
                    Debug.LogError("Resources.Load: asset '" + path + "' has type '" + (string)typeName + "', not a " + requested.Name);
                    return null;
                }
            }
            if (!typeof(ScriptableObject).IsAssignableFrom(actual) || actual.IsAbstract)
            {
                return null;
            }
            return actual;
        }

        private static ScriptableObject LoadScriptableObject(string path, Type type, JObject json)
        {
            ScriptableObject asset = World.CreateScriptableObjectRaw(type);
            asset.name = Path.GetFileName(path);
            s_Cache[path] = asset;
            Json.Populate(asset, json);
            Serialization.FillDefaults(asset);
            World.WakeScriptableObject(asset);
            return asset;
        }

        internal static void ClearCache()
        {
            s_Cache.Clear();
        }
    }
}
