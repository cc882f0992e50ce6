// Part of the engine stand-in's runtime (no engine counterpart): finds a type of the loaded assemblies by its full or
// plain name (for ScriptableObject.CreateInstance(string) and the "$type" entry of a Resources JSON asset).
using System;
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
    /// <summary>
    /// Looks a type up first by full name in each loaded assembly, then by plain name across every
    /// loadable type, and caches each answer, null included, by the name asked.
    /// </summary>
    internal static class TypeNames
    {
        private static readonly Dictionary<string, Type> s_Cache = new Dictionary<string, Type>();

        internal static Type Find(string name)
        {
            Type found;
            if (s_Cache.TryGetValue(name, out found))
            {
                return found;
            }
            foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                found = assembly.GetType(name, false);
                if (found != null)
                {
                    break;
                }
            }
            if (found == null)
            {
                foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    foreach (Type t in SafeTypes(assembly))
                    {
                        if (t.Name == name)
                        {
                            found = t;
                            break;
                        }
                    }
                    if (found != null)
                    {
                        break;
                    }
                }
            }
            s_Cache[name] = found;
            return found;
        }

        private static Type[] SafeTypes(System.Reflection.Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (System.Reflection.ReflectionTypeLoadException e)
            {
                return Array.FindAll(e.Types, t => t != null);
            }
        }
    }
}
