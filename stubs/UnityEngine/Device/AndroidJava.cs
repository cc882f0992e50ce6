// Stand-in for the engine's AndroidJavaObject and AndroidJavaClass (UnityEngine): there is no Android (no Java VM) on
// this machine, so nothing throws: a call or field read asking for a Java object answers an empty stand-in object
// (named after what was asked), any other type its default value.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
            ClassName = className;
        }

        internal string ClassName { get; private set; }

        public ReturnType Call<ReturnType>(string methodName, params object[] args) { return Answer<ReturnType>(methodName); }

        public FieldType GetStatic<FieldType>(string fieldName) { return Answer<FieldType>(fieldName); }

        public void Dispose()
        {
        }

        static T Answer<T>(string memberName)
        {
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                return (T)(object)new AndroidJavaObject(memberName);
            }
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
