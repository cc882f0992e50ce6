// Stand-in for the engine's ScriptableObject (UnityEngine): a data asset. CreateInstance fills serialized arrays, lists
// and [Serializable] class fields as the engine's serializer leaves them, then calls Awake and OnEnable.
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = World.CreateScriptableObjectRaw(type);
            World.WakeScriptableObject(so);
            return so;
        }

        public static ScriptableObject CreateInstance(string className)
        {
            Type type = TypeNames.Find(className);
            return type != null ? CreateInstance(type) : null;
        }
    }
}
