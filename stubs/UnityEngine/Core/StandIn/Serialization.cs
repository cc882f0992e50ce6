// Part of the engine stand-in's runtime (no engine counterpart): the engine serializer's field rules. A field of a
// game type is serialized when it is public or [SerializeField], not static/readonly/[NonSerialized], and of a type the
// engine serializes (primitive, enum, string, engine struct, UnityEngine.Object reference, [Serializable] class or
// struct, or an array / List<T> of those). Used to fill new objects as the serializer leaves them, to clone
// (Instantiate), and to read/write JSON (Resources, JsonUtility).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace UnityEngine.StandIn
{
    internal static class Serialization
    {
        private const BindingFlags DeclaredInstance = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private const int MaxDepth = 10;

        private static readonly Dictionary<Type, List<FieldInfo>> s_SerializedFields = new Dictionary<Type, List<FieldInfo>>();
        private static readonly Dictionary<Type, List<FieldInfo>> s_AllFields = new Dictionary<Type, List<FieldInfo>>();

        #region Type rules

        /// <summary>Types of the engine and its packages (the stand-in assemblies): all their fields are state.</summary>
        internal static bool IsEngineType(Type t)
        {
            string assembly = t.Assembly.GetName().Name;
            return assembly == "UnityEngine" || assembly.StartsWith("UnityEngine.", StringComparison.Ordinal)
                || assembly.StartsWith("Unity.", StringComparison.Ordinal) || assembly == "DOTween";
        }

        // The stand-in's own bases, whose fields are bookkeeping that the cloner and readers handle themselves.
        internal static bool IsCoreBase(Type t)
        {
            return t == null || t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(Transform)
                || t == typeof(RectTransform) || t == typeof(GameObject) || t == typeof(ValueType);
        }

        private static bool IsSystemType(Type t)
        {
            return t.Assembly == typeof(object).Assembly || t.Namespace != null && (t.Namespace == "System" || t.Namespace.StartsWith("System.", StringComparison.Ordinal));
        }

        internal static bool IsListType(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        internal static Type ElementType(Type t)
        {
            return t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
        }

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string))
            {
                return true;
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsPointer)
            {
                return false;
            }
            if ((t.IsArray && t.GetArrayRank() == 1) || IsListType(t))
            {
                Type element = ElementType(t);
                return !element.IsArray && !IsListType(element) && IsSerializableType(element);
            }
            if (IsEngineType(t) && t.IsValueType)
            {
                return true;
            }
            if (IsSystemType(t) || t.IsAbstract || t.IsGenericTypeDefinition)
            {
                return false;
            }
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        internal static bool IsSerializedField(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
            {
                return false;
            }
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
            {
                return false;
            }
            return IsSerializableType(f.FieldType);
        }

        /// <summary>The serialized fields of the game's types in the hierarchy, base classes first (engine types' fields excluded).</summary>
        internal static List<FieldInfo> SerializedFields(Type type)
        {
            List<FieldInfo> fields;
            if (s_SerializedFields.TryGetValue(type, out fields))
            {
                return fields;
            }
            fields = new List<FieldInfo>();
            List<Type> chain = new List<Type>();
            for (Type t = type; !IsCoreBase(t); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            foreach (Type t in chain)
            {
                if (IsEngineType(t))
                {
                    continue;
                }
                foreach (FieldInfo f in t.GetFields(DeclaredInstance))
                {
                    if (IsSerializedField(f))
                    {
                        fields.Add(f);
                    }
                }
            }
            s_SerializedFields[type] = fields;
            return fields;
        }

        /// <summary>The fields an Instantiate copies: every field declared by engine types, the serialized ones of game types.</summary>
        private static List<FieldInfo> ClonedFields(Type type)
        {
            List<FieldInfo> fields;
            if (s_AllFields.TryGetValue(type, out fields))
            {
                return fields;
            }
            fields = new List<FieldInfo>();
            for (Type t = type; !IsCoreBase(t); t = t.BaseType)
            {
                bool engine = IsEngineType(t);
                foreach (FieldInfo f in t.GetFields(DeclaredInstance))
                {
                    // Every non-constant field declared by an engine type is copied, runtime state
                    // included. Unity's Instantiate copies only what its serializer writes.
                    if (engine ? !f.IsLiteral : IsSerializedField(f))
                    {
                        fields.Add(f);
                    }
                }
            }
            s_AllFields[type] = fields;
            return fields;
        }

        internal static object NewInstance(Type t)
        {
            if (t.IsValueType)
            {
                return Activator.CreateInstance(t);
            }
            if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(t, true);
            }
            return FormatterServices.GetUninitializedObject(t);
        }

        #endregion

        #region Defaults

        /// <summary>Leaves an object's serialized fields as the engine's serializer does: strings "", arrays and lists
        /// empty, [Serializable] class fields instances (recursively).</summary>
        internal static void FillDefaults(object obj)
        {
            FillDefaults(obj, 0);
        }

        private static void FillDefaults(object obj, int depth)
        {
            if (obj == null || depth > MaxDepth)
            {
                return;
            }
            foreach (FieldInfo f in SerializedFields(obj.GetType()))
            {
                object value = f.GetValue(obj);
                object filled = DefaultValue(value, f.FieldType, depth);
                if (!ReferenceEquals(filled, value) || (f.FieldType.IsValueType && !f.FieldType.IsPrimitive && !f.FieldType.IsEnum))
                {
                    f.SetValue(obj, filled);
                }
            }
        }

        private static object DefaultValue(object value, Type t, int depth)
        {
            if (t.IsPrimitive || t.IsEnum || typeof(Object).IsAssignableFrom(t))
            {
                return value;
            }
            if (t == typeof(string))
            {
                return value ?? "";
            }
            if (t.IsArray)
            {
                Array array = (Array)value ?? Array.CreateInstance(t.GetElementType(), 0);
                for (int i = 0; i < array.Length; i++)
                {
                    array.SetValue(DefaultValue(array.GetValue(i), t.GetElementType(), depth + 1), i);
                }
                return array;
            }
            if (IsListType(t))
            {
                IList list = (IList)value ?? (IList)Activator.CreateInstance(t);
                Type element = ElementType(t);
                for (int i = 0; i < list.Count; i++)
                {
                    list[i] = DefaultValue(list[i], element, depth + 1);
                }
                return list;
            }
            if (IsEngineType(t))
            {
                if (value == null && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    return Activator.CreateInstance(t);
                }
                return value;
            }
            if (depth >= MaxDepth)
            {
                return value;
            }
            if (value == null)
            {
                value = NewInstance(t);
            }
            FillDefaults(value, depth + 1);
            return value;
        }

        #endregion

        #region Cloning

        internal sealed class CloneContext
        {
            public readonly Dictionary<Object, Object> Map = new Dictionary<Object, Object>(ReferenceComparer.Instance);
            public readonly Dictionary<object, object> Copies = new Dictionary<object, object>(ReferenceComparer.Instance);
        }

        private sealed class ReferenceComparer : IEqualityComparer<object>, IEqualityComparer<Object>
        {
            public static readonly ReferenceComparer Instance = new ReferenceComparer();

            bool IEqualityComparer<object>.Equals(object x, object y)
            {
                return ReferenceEquals(x, y);
            }

            int IEqualityComparer<object>.GetHashCode(object obj)
            {
                return RuntimeHelpers.GetHashCode(obj);
            }

            bool IEqualityComparer<Object>.Equals(Object x, Object y)
            {
                return ReferenceEquals(x, y);
            }

            int IEqualityComparer<Object>.GetHashCode(Object obj)
            {
                return RuntimeHelpers.GetHashCode(obj);
            }
        }

        /// <summary>Copies the fields an Instantiate copies from one object to another of the same type.</summary>
        internal static void CopyFields(object source, object target, CloneContext context)
        {
            foreach (FieldInfo f in ClonedFields(source.GetType()))
            {
                f.SetValue(target, CloneValue(f.GetValue(source), context));
            }
        }

        /// <summary>A deep copy of a field's value: references to objects inside the cloned hierarchy point at their copies,
        /// other engine objects (assets) are shared, serialized data is copied.</summary>
        internal static object CloneValue(object value, CloneContext context)
        {
            if (value == null)
            {
                return null;
            }
            Object engineObject = value as Object;
            if (!ReferenceEquals(engineObject, null))
            {
                Object mapped;
                return context.Map.TryGetValue(engineObject, out mapped) ? mapped : engineObject;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || value is decimal || t.IsPointer || t == typeof(IntPtr))
            {
                return value;
            }
            Delegate d = value as Delegate;
            if (d != null)
            {
                return CloneDelegate(d, context);
            }
            if (t.IsValueType)
            {
                if (IsSystemType(t) || !HasReferenceFields(t))
                {
                    return value;
                }
                object boxed = RuntimeHelpers.GetObjectValue(value);
                CopyFields(value, boxed, context);
                return boxed;
            }
            object existing;
            // The Copies map makes two fields that point at one plain [Serializable] object share
            // a single copy. Unity's Instantiate goes through its serializer, which gives each
            // such field its own copy unless the field is marked [SerializeReference].
            if (context.Copies.TryGetValue(value, out existing))
            {
                return existing;
            }
            if (t.IsArray)
            {
                Array source = (Array)value;
                Array copy = (Array)source.Clone();
                context.Copies[value] = copy;
                if (source.Rank == 1)
                {
                    for (int i = 0; i < source.Length; i++)
                    {
                        copy.SetValue(CloneValue(source.GetValue(i), context), i);
                    }
                }
                return copy;
            }
            if (IsListType(t))
            {
                IList source = (IList)value;
                IList copy = (IList)Activator.CreateInstance(t);
                context.Copies[value] = copy;
                foreach (object item in source)
                {
                    copy.Add(CloneValue(item, context));
                }
                return copy;
            }
            if (value is IDictionary dictionary && t.GetConstructor(Type.EmptyTypes) != null)
            {
                IDictionary copy = (IDictionary)Activator.CreateInstance(t);
                context.Copies[value] = copy;
                foreach (DictionaryEntry entry in dictionary)
                {
                    copy[CloneValue(entry.Key, context)] = CloneValue(entry.Value, context);
                }
                return copy;
            }
            if (IsSystemType(t))
            {
                return value;
            }
            object clone = IsEngineType(t) ? FormatterServices.GetUninitializedObject(t) : NewInstance(t);
            context.Copies[value] = clone;
            CopyFields(value, clone, context);
            return clone;
        }

        private static readonly Dictionary<Type, bool> s_HasReferenceFields = new Dictionary<Type, bool>();

        private static bool HasReferenceFields(Type t)
        {
            bool result;
            if (!s_HasReferenceFields.TryGetValue(t, out result))
            {
                result = ComputeHasReferenceFields(t);
                s_HasReferenceFields[t] = result;
            }
            return result;
        }

        private static bool ComputeHasReferenceFields(Type t)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                Type ft = f.FieldType;
                if (!ft.IsPrimitive && !ft.IsEnum && (!ft.IsValueType || HasReferenceFields(ft)))
                {
                    return true;
                }
            }
            return false;
        }

        private static Delegate CloneDelegate(Delegate d, CloneContext context)
        {
            Delegate result = null;
            foreach (Delegate single in d.GetInvocationList())
            {
                Delegate copy = single;
                Object target = single.Target as Object;
                Object mapped;
                if (!ReferenceEquals(target, null) && context.Map.TryGetValue(target, out mapped))
                {
                    copy = Delegate.CreateDelegate(single.GetType(), mapped, single.Method);
                }
                result = Delegate.Combine(result, copy);
            }
            return result;
        }

        #endregion
    }
}
