// Stand-in for the engine's LayerMask (UnityEngine): a bit mask of layers; layer names come from a table (the engine's
// built-in layers, and each other name gets the next free index, 8 and up, when first asked for).
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    [Serializable]
    [JsonConverter(typeof(LayerMaskJsonConverter))]
    public struct LayerMask
    {
        int m_Mask;

        static readonly object s_Lock = new object();
        static readonly Dictionary<string, int> s_LayerByName = new Dictionary<string, int>
        {
            { "Default", 0 },
            { "TransparentFX", 1 },
            { "Ignore Raycast", 2 },
            { "Water", 4 },
            { "UI", 5 },
        };
        static readonly string[] s_NameByLayer = BuildNames();

        static string[] BuildNames()
        {
            string[] names = new string[32];
            foreach (KeyValuePair<string, int> pair in s_LayerByName) names[pair.Value] = pair.Key;
            return names;
        }

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }

        /// <summary>The layer's index; a name not seen before gets the next free user layer (8..31), -1 when all are taken.</summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            lock (s_Lock)
            {
                int layer;
                if (s_LayerByName.TryGetValue(layerName, out layer)) return layer;
                for (int i = 8; i < 32; i++)
                {
                    if (s_NameByLayer[i] == null)
                    {
                        s_NameByLayer[i] = layerName;
                        s_LayerByName[layerName] = i;
                        return i;
                    }
                }
                return -1;
            }
        }

        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null) throw new ArgumentNullException("layerNames");
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }

        public override string ToString() { return m_Mask.ToString(); }
    }

    /// <summary>Reads a LayerMask written as a number or as the engine's {"m_Bits": n}; writes a number.</summary>
    internal sealed class LayerMaskJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) { return objectType == typeof(LayerMask); }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JToken token = JToken.Load(reader);
            if (token.Type == JTokenType.Object)
            {
                JToken bits = token["m_Bits"] ?? token["value"] ?? token["m_Mask"];
                return (LayerMask)(bits == null ? 0 : bits.Value<int>());
            }
            if (token.Type == JTokenType.Null) return (LayerMask)0;
            return (LayerMask)token.Value<int>();
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(((LayerMask)value).value);
        }
    }
}
