// Part of the stand-in for the engine's networking (UnityEngine.Networking): the field-by-field code the engine generates for messages, done by
// reflection. Supported field types: primitives, string, enums (as their underlying type), Vector2/3/4, Quaternion, Color, Color32, byte[],
// arrays and lists of supported types, nested messages, and other structs/classes by their public fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Networking
{
    internal static class MessageFieldSerializer
    {
        private static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>Public instance fields, base class first, each class in declaration order; [NonSerialized] and readonly fields are left out.</summary>
        private static FieldInfo[] GetFields(Type type)
        {
            lock (s_Fields)
            {
                FieldInfo[] fields;
                if (s_Fields.TryGetValue(type, out fields))
                {
                    return fields;
                }

                List<Type> chain = new List<Type>();
                for (Type t = type; t != null && t != typeof(MessageBase) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                {
                    chain.Insert(0, t);
                }

                List<FieldInfo> result = new List<FieldInfo>();
                foreach (Type t in chain)
                {
                    result.AddRange(t.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                        .Where(f => !f.IsNotSerialized && !f.IsInitOnly)
                        .OrderBy(f => f.MetadataToken));
                }

                fields = result.ToArray();
                s_Fields[type] = fields;
                return fields;
            }
        }

        public static void WriteFields(NetworkWriter writer, object target)
        {
            foreach (FieldInfo field in GetFields(target.GetType()))
            {
                WriteValue(writer, field.FieldType, field.GetValue(target));
            }
        }

        public static void ReadFields(NetworkReader reader, object target)
        {
            foreach (FieldInfo field in GetFields(target.GetType()))
            {
                field.SetValue(target, ReadValue(reader, field.FieldType));
            }
        }

        private static Type GetListElementType(Type type)
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return type.GetGenericArguments()[0];
            }
            return null;
        }

        private static void WriteValue(NetworkWriter writer, Type type, object value)
        {
            if (type.IsEnum)
            {
                WriteValue(writer, Enum.GetUnderlyingType(type), Convert.ChangeType(value, Enum.GetUnderlyingType(type)));
                return;
            }

            if (type == typeof(bool)) { writer.Write((bool)value); return; }
            if (type == typeof(byte)) { writer.Write((byte)value); return; }
            if (type == typeof(sbyte)) { writer.Write((sbyte)value); return; }
            if (type == typeof(char)) { writer.Write((char)value); return; }
            if (type == typeof(short)) { writer.Write((short)value); return; }
            if (type == typeof(ushort)) { writer.Write((ushort)value); return; }
            if (type == typeof(int)) { writer.Write((int)value); return; }
            if (type == typeof(uint)) { writer.Write((uint)value); return; }
            if (type == typeof(long)) { writer.Write((long)value); return; }
            if (type == typeof(ulong)) { writer.Write((ulong)value); return; }
            if (type == typeof(float)) { writer.Write((float)value); return; }
            if (type == typeof(double)) { writer.Write((double)value); return; }
            if (type == typeof(string)) { writer.Write((string)value); return; }
            if (type == typeof(Vector2)) { writer.Write((Vector2)value); return; }
            if (type == typeof(Vector3)) { writer.Write((Vector3)value); return; }
            if (type == typeof(Vector4)) { writer.Write((Vector4)value); return; }
            if (type == typeof(Quaternion)) { writer.Write((Quaternion)value); return; }
            if (type == typeof(Color)) { writer.Write((Color)value); return; }
            if (type == typeof(Color32)) { writer.Write((Color32)value); return; }

            if (type == typeof(byte[]))
            {
                byte[] bytes = (byte[])value;
                writer.WriteBytesAndSize(bytes, bytes != null ? bytes.Length : 0);
                return;
            }

            if (type.IsArray || GetListElementType(type) != null)
            {
                // Count + 1, so that 0 stands for null.
                IList list = (IList)value;
                Type elementType = type.IsArray ? type.GetElementType() : GetListElementType(type);
                if (list == null)
                {
                    writer.WritePackedUInt32(0);
                    return;
                }

                writer.WritePackedUInt32((uint)list.Count + 1);
                foreach (object element in list)
                {
                    WriteValue(writer, elementType, element);
                }
                return;
            }

            // The engine's NetworkWriter and NetworkReader carry a GameObject, Transform or
            // NetworkIdentity as its network instance id, so such fields can be sent there. Here
            // any engine object type throws.
            if (typeof(Object).IsAssignableFrom(type))
            {
                throw new InvalidOperationException("Message field of type " + type + " cannot be sent: engine objects have no network identity in the stand-in.");
            }

            if (!type.IsValueType)
            {
                // A presence flag, then the contents.
                writer.Write(value != null);
                if (value == null)
                {
                    return;
                }
            }

            if (value is MessageBase message)
            {
                message.Serialize(writer);
                return;
            }

            WriteFields(writer, value);
        }

        private static object ReadValue(NetworkReader reader, Type type)
        {
            if (type.IsEnum)
            {
                return Enum.ToObject(type, ReadValue(reader, Enum.GetUnderlyingType(type)));
            }

            if (type == typeof(bool)) return reader.ReadBoolean();
            if (type == typeof(byte)) return reader.ReadByte();
            if (type == typeof(sbyte)) return reader.ReadSByte();
            if (type == typeof(char)) return reader.ReadChar();
            if (type == typeof(short)) return reader.ReadInt16();
            if (type == typeof(ushort)) return reader.ReadUInt16();
            if (type == typeof(int)) return reader.ReadInt32();
            if (type == typeof(uint)) return reader.ReadUInt32();
            if (type == typeof(long)) return reader.ReadInt64();
            if (type == typeof(ulong)) return reader.ReadUInt64();
            if (type == typeof(float)) return reader.ReadSingle();
            if (type == typeof(double)) return reader.ReadDouble();
            if (type == typeof(string)) return reader.ReadString();
            if (type == typeof(Vector2)) return reader.ReadVector2();
            if (type == typeof(Vector3)) return reader.ReadVector3();
            if (type == typeof(Vector4)) return reader.ReadVector4();
            if (type == typeof(Quaternion)) return reader.ReadQuaternion();
            if (type == typeof(Color)) return reader.ReadColor();
            if (type == typeof(Color32)) return reader.ReadColor32();

            if (type == typeof(byte[]))
            {
                return reader.ReadBytesAndSize();
            }

            if (type.IsArray || GetListElementType(type) != null)
            {
                uint countPlusOne = reader.ReadPackedUInt32();
                if (countPlusOne == 0)
                {
                    return null;
                }

                int count = (int)(countPlusOne - 1);
                if (type.IsArray)
                {
                    Type elementType = type.GetElementType();
                    Array array = Array.CreateInstance(elementType, count);
                    for (int i = 0; i < count; i++)
                    {
                        array.SetValue(ReadValue(reader, elementType), i);
                    }
                    return array;
                }

                Type listElementType = GetListElementType(type);
                IList list = (IList)Activator.CreateInstance(type);
                for (int i = 0; i < count; i++)
                {
                    list.Add(ReadValue(reader, listElementType));
                }
                return list;
            }

            if (typeof(Object).IsAssignableFrom(type))
            {
                throw new InvalidOperationException("Message field of type " + type + " cannot be received: engine objects have no network identity in the stand-in.");
            }

            if (!type.IsValueType && !reader.ReadBoolean())
            {
                return null;
            }

            object value = Activator.CreateInstance(type, true);
            if (value is MessageBase message)
            {
                message.Deserialize(reader);
                return message;
            }

            ReadFields(reader, value);
            return value;
        }
    }
}
