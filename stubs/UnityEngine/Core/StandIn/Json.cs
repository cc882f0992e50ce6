// Part of the engine stand-in's runtime (no engine counterpart): reads and writes objects as JSON with the engine
// serializer's field rules (see Serialization). Enums are read by name or number; a field holding a UnityEngine.Object
// is written as the Resources path of that asset and read by loading it; an engine struct/class (Vector3, Color, Rect,
// AnimationCurve with "keys", ...) is read field by field or through its settable properties.
using System;
using System.Collections;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine.Serialization;

namespace UnityEngine.StandIn
{
    internal static class Json
    {
        private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private const int MaxDepth = 10;

        #region Reading

        internal static void Populate(object target, JObject json)
        {
            Populate(target, json, 0);
        }

        private static void Populate(object target, JObject json, int depth)
        {
            Type type = target.GetType();
            if (Serialization.IsEngineType(type) && !(target is Object))
            {
                foreach (JProperty property in json.Properties())
                {
                    FieldInfo field = type.GetField(property.Name, AnyInstance);
                    if (field != null && !field.IsStatic)
                    {
                        field.SetValue(target, ReadValue(property.Value, field.FieldType, field.GetValue(target), depth));
                        continue;
                    }
                    PropertyInfo prop = type.GetProperty(property.Name, BindingFlags.Instance | BindingFlags.Public);
                    if (prop != null && prop.CanWrite && prop.GetIndexParameters().Length == 0)
                    {
                        object existing = prop.CanRead ? prop.GetValue(target) : null;
                        prop.SetValue(target, ReadValue(property.Value, prop.PropertyType, existing, depth));
                    }
                }
                return;
            }
            foreach (FieldInfo field in Serialization.SerializedFields(type))
            {
                JToken token = FindToken(json, field);
                if (token != null)
                {
                    field.SetValue(target, ReadValue(token, field.FieldType, field.GetValue(target), depth));
                }
            }
        }

        private static JToken FindToken(JObject json, FieldInfo field)
        {
            JToken token = json[field.Name];
            if (token != null)
            {
                return token;
            }
            foreach (FormerlySerializedAsAttribute former in field.GetCustomAttributes(typeof(FormerlySerializedAsAttribute), false))
            {
                token = json[former.oldName];
                if (token != null)
                {
                    return token;
                }
            }
            return null;
        }

        internal static object ReadValue(JToken token, Type t, object existing, int depth)
        {
            if (token == null || token.Type == JTokenType.Null)
            {
                return t.IsValueType ? (existing ?? Activator.CreateInstance(t)) : null;
            }
            if (t == typeof(string))
            {
                return token.Type == JTokenType.String ? (string)token : token.ToString();
            }
            if (t.IsEnum)
            {
                if (token.Type == JTokenType.String)
                {
                    // Enum names are accepted here, case-insensitively, as well as numbers;
                    // Unity's JsonUtility.FromJson reads an enum field only from its number.
                    return Enum.Parse(t, (string)token, true);
                }
                return Enum.ToObject(t, token.Value<long>());
            }
            if (t.IsPrimitive || t == typeof(decimal))
            {
                return token.ToObject(t);
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                return token.Type == JTokenType.String ? ResourceFiles.LoadReference((string)token, t) : null;
            }
            if (t.IsArray || Serialization.IsListType(t))
            {
                JArray array = token as JArray;
                if (array == null)
                {
                    return existing;
                }
                Type element = Serialization.ElementType(t);
                IList list = t.IsArray ? (IList)Array.CreateInstance(element, array.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < array.Count; i++)
                {
                    object item = ReadValue(array[i], element, null, depth + 1);
                    if (t.IsArray)
                    {
                        list[i] = item;
                    }
                    else
                    {
                        list.Add(item);
                    }
                }
                return list;
            }
            JObject obj = token as JObject;
            if (obj == null)
            {
                object converted;
                return TryImplicit(token, t, out converted) ? converted : existing;
            }
            if (depth >= MaxDepth)
            {
                return existing;
            }
            object target = existing ?? Serialization.NewInstance(t);
            Populate(target, obj, depth + 1);
            return target;
        }

        // A number or string given for an engine struct with an implicit conversion (e.g. a LayerMask as an int).
        private static bool TryImplicit(JToken token, Type t, out object result)
        {
            result = null;
            JValue value = token as JValue;
            if (value == null || value.Value == null)
            {
                return false;
            }
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                if (m.Name == "op_Implicit" && m.ReturnType == t)
                {
                    Type from = m.GetParameters()[0].ParameterType;
                    if (from.IsPrimitive || from == typeof(string))
                    {
                        result = m.Invoke(null, new[] { value.ToObject(from) });
                        return true;
                    }
                }
            }
            return false;
        }

        #endregion

        #region Writing

        internal static JObject Write(object obj)
        {
            return (JObject)WriteValue(obj, obj.GetType(), 0);
        }

        private static JToken WriteValue(object value, Type t, int depth)
        {
            if (t == typeof(string))
            {
                return new JValue((string)value ?? "");
            }
            if (t.IsEnum)
            {
                return new JValue(Convert.ToInt64(value));
            }
            if (t.IsPrimitive || t == typeof(decimal))
            {
                return new JValue(value);
            }
            if (typeof(Object).IsAssignableFrom(t) && !(depth == 0 && value != null))
            {
                // An engine object reference is written as its Resources path, or as JSON null
                // when the object has no registered path. Unity's JsonUtility.ToJson writes such a
                // reference as an object holding an instanceID, and ReadValue here reads back only
                // the path string.
                string path = ResourceFiles.PathOf(value as Object);
                return path != null ? new JValue(path) : JValue.CreateNull();
            }
            if (t.IsArray || Serialization.IsListType(t))
            {
                JArray array = new JArray();
                Type element = Serialization.ElementType(t);
                if (value != null)
                {
                    foreach (object item in (IEnumerable)value)
                    {
                        array.Add(WriteValue(item, element, depth + 1));
                    }
                }
                return array;
            }
            JObject json = new JObject();
            if (value == null || depth >= MaxDepth)
            {
                return json;
            }
            Type actual = value.GetType();
            if (Serialization.IsEngineType(actual) && !(value is Object))
            {
                FieldInfo[] fields = actual.GetFields(BindingFlags.Instance | BindingFlags.Public);
                foreach (FieldInfo f in fields)
                {
                    json[f.Name] = WriteValue(f.GetValue(value), f.FieldType, depth + 1);
                }
                if (fields.Length == 0)
                {
                    foreach (PropertyInfo p in actual.GetProperties(BindingFlags.Instance | BindingFlags.Public))
                    {
                        if (p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0)
                        {
                            json[p.Name] = WriteValue(p.GetValue(value), p.PropertyType, depth + 1);
                        }
                    }
                }
                return json;
            }
            foreach (FieldInfo f in Serialization.SerializedFields(actual))
            {
                json[f.Name] = WriteValue(f.GetValue(value), f.FieldType, depth + 1);
            }
            return json;
        }

        #endregion
    }
}
