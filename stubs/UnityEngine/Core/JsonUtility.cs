// Stand-in for the engine's JsonUtility (UnityEngine): JSON with the engine serializer's field rules (public and
// [SerializeField] fields of serializable types, nested [Serializable] classes, arrays and lists; enums as numbers).
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            return Json.Write(obj).ToString(prettyPrint ? Formatting.Indented : Formatting.None);
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (typeof(Object).IsAssignableFrom(type))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            }
            object target = StandIn.Serialization.NewInstance(type);
            // Empty or null json gives a new default instance in this stub; the engine returns
            // null.
            if (!string.IsNullOrEmpty(json))
            {
                // Malformed JSON throws Newtonsoft's JsonReaderException here; the engine throws
                // ArgumentException.
                Json.Populate(target, JObject.Parse(json));
            }
            return target;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (!string.IsNullOrEmpty(json))
            {
                Json.Populate(objectToOverwrite, JObject.Parse(json));
            }
        }
    }
}
