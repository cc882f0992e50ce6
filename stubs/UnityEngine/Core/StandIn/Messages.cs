// Part of the engine stand-in's runtime (no engine counterpart): finds the engine's messages (Awake, Update, ...) on a
// script by name, at any visibility, most-derived declaration first (cached per type, name and argument count), and calls
// them; an exception in a message is logged as the engine does and does not stop the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
    internal static class Messages
    {
        private const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Cache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        private static bool IsEngineBase(Type t)
        {
            return t == null || t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);
        }

        /// <summary>The most-derived method with this name taking the given number of arguments, no arguments by default (or null).</summary>
        internal static MethodInfo Find(Type type, string name, int argumentCount = 0)
        {
            Dictionary<string, MethodInfo> byName;
            if (!s_Cache.TryGetValue(type, out byName))
            {
                byName = new Dictionary<string, MethodInfo>();
                s_Cache[type] = byName;
            }
            string key = argumentCount == 0 ? name : name + "/" + argumentCount;
            MethodInfo method;
            if (!byName.TryGetValue(key, out method))
            {
                method = FindWithArguments(type, name, argumentCount);
                byName[key] = method;
            }
            return method;
        }

        /// <summary>The most-derived method with this name taking the given number of arguments (or null).</summary>
        internal static MethodInfo FindWithArguments(Type type, string name, int argumentCount)
        {
            for (Type t = type; !IsEngineBase(t); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Declared))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == argumentCount)
                    {
                        return m;
                    }
                }
            }
            return null;
        }

        /// <summary>Calls the message if the object's type has it; returns what it returned.</summary>
        internal static object Call(Object target, string name)
        {
            MethodInfo method = Find(target.GetType(), name);
            return method == null ? null : Invoke(target, method, null);
        }

        internal static object Invoke(object target, MethodInfo method, object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        /// <summary>Sends a message with arguments, as the engine's SendMessage: the method may take the arguments or none.</summary>
        internal static void Send(Object target, string name, object[] args)
        {
            MethodInfo method = Find(target.GetType(), name, args.Length);
            if (method != null)
            {
                Invoke(target, method, args);
                return;
            }
            method = Find(target.GetType(), name);
            if (method != null)
            {
                Invoke(target, method, null);
            }
        }

        internal static IEnumerator CallForEnumerator(MonoBehaviour target, string name, object value)
        {
            MethodInfo method = value != null ? FindWithArguments(target.GetType(), name, 1) : null;
            object[] args = method != null ? new[] { value } : null;
            if (method == null)
            {
                method = Find(target.GetType(), name);
            }
            if (method == null || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
            {
                Debug.LogError("Coroutine '" + name + "' couldn't be started!");
                return null;
            }
            return Invoke(target, method, args) as IEnumerator;
        }
    }
}
