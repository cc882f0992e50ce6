using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;

namespace Host.Scenes
{
    /// <summary>
    /// Gives a component the objects its scene file would give it: each empty serialized reference
    /// gets a plain object of the field's type (a child object holding that component, a prefab for a
    /// field named as a prefab or template, a new asset for a ScriptableObject), filled the same way
    /// down to a few levels. Values a builder sets itself are kept.
    /// </summary>
    public static class SceneFill
    {
        private const int MaxDepth = 4;

        public static T Fill<T>(this T component) where T : Component
        {
            Fill(component, 0, new HashSet<Type>());
            return component;
        }

        private static void Fill(object target, int depth, HashSet<Type> building)
        {
            if (depth >= MaxDepth)
            {
                return;
            }
            Transform parent = (target as Component) != null ? ((Component)target).transform : null;
            for (Type type = target.GetType(); type != null && type.Assembly.GetName().Name == "Game"; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(field) || !IsEmpty(field.GetValue(target)))
                    {
                        continue;
                    }
                    object value = Make(field.FieldType, field.Name, parent, depth, building);
                    if (value != null)
                    {
                        field.SetValue(target, value);
                    }
                }
            }
        }

        private static bool IsSerialized(FieldInfo field)
        {
            return (field.IsPublic || field.IsDefined(typeof(SerializeField), true)) && !field.IsNotSerialized && !field.IsInitOnly;
        }

        private static bool IsEmpty(object value)
        {
            return value == null || (value is UnityEngine.Object o && o == null);
        }

        private static object Make(Type type, string fieldName, Transform parent, int depth, HashSet<Type> building)
        {
            string name = fieldName.StartsWith("m_") ? fieldName.Substring(2) : fieldName;
            bool prefab = name.IndexOf("Prefab", StringComparison.OrdinalIgnoreCase) >= 0 || name.IndexOf("Template", StringComparison.OrdinalIgnoreCase) >= 0;
            if (building.Contains(type) || type.IsAbstract || type.IsInterface)
            {
                return null;
            }
            if (type == typeof(GameObject))
            {
                return prefab ? Engine.CreatePrefab(name) : SceneKit.Make(name, parent);
            }
            if (type == typeof(Transform))
            {
                return SceneKit.Make(name, parent).transform;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                GameObject go = prefab ? Engine.CreatePrefab(name) : SceneKit.Make(name, parent);
                Component component = go.GetComponent(type) ?? go.AddComponent(type);
                building.Add(type);
                Fill(component, depth + 1, building);
                building.Remove(type);
                return component;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                ScriptableObject asset = ScriptableObject.CreateInstance(type);
                asset.name = name;
                return asset;
            }
            if (type == typeof(Material))
            {
                return new Material((Shader)null) { name = name };
            }
            return null;
        }
    }
}
