// Stand-in for the engine's Resources (UnityEngine): Load reads "<path>.json" under the game's src/Resources
// (found upward from the program's folder) into a new ScriptableObject, or a text file into a TextAsset (see UnityEngine.StandIn.ResourceFiles);
// null when there is no such file. The same path gives the same instance.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            return ResourceFiles.Load(path, systemTypeInstance);
        }

        /// <summary>Every object of the type, inactive ones and prefab assets too.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            List<T> result = new List<T>();
            foreach (Object o in World.FindObjects(typeof(T), true))
            {
                result.Add((T)o);
            }
            return result.ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation operation = new AsyncOperation();
            operation.Complete();
            return operation;
        }
    }
}
