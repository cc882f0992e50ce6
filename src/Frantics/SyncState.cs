/*
 * Serializes a type's public properties, found by reflection and sorted by name, as a message of
 * one-byte index and value pairs. It tracks changes against a snapshot of the last sent values.
 * Serialize writes every property, or in changes-only mode only those differing from the snapshot.
 * Deserialize reads pairs until the buffer ends. Callers check isDirty, send, then call SetClean
 * to copy the current values into the snapshot.
 */
using Frantics.Core;
using GalvoNor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Networking;
using Random = UnityEngine.Random;

namespace Frantics
{
    /// <summary>
    /// Marks a property to leave out of the index table, the wire format and the reflection
    /// comparisons.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class IgnoreInSynchronization : Attribute { }

    public class SyncState : MessageBase, ICloneable
    {
        private Dictionary<string, byte> m_PropertyToIndex = new Dictionary<string, byte>();
        private List<PropertyInfo> m_OrderedProperties = new List<PropertyInfo>();
        /// <summary>
        /// Snapshot of the values last marked clean. It is compared against by isDirty and by
        /// changes-only serialization.
        /// </summary>
        private SyncState m_LastState;

        public byte PlayerIndex { get; set; }
        [IgnoreInSynchronization]
        public string PlayerGuid { get; set; }
        public string[] OrderedPlayersGuids { get; set; }

        public SyncState()
        {
            BuildPropertyTable();
            // This runs before any derived constructor body, so the snapshot holds field defaults:
            // nulls, zeros and false. It has the runtime type of this, so CopyState overrides can
            // cast it.
            m_LastState = (SyncState)Clone();
        }

        public object Clone()
        {
            // MemberwiseClone is shallow, so the clone shares the property lists and array
            // references. The loop reassigns the same references.
            SyncState result = (SyncState)this.MemberwiseClone();
            foreach (PropertyInfo info in m_OrderedProperties)
            {
                info.SetValue(result, info.GetValue(this, null), null);
            }
            return result;
        }

        private void BuildPropertyTable()
        {
            m_PropertyToIndex.Clear();
            byte index = 0;
            // GetType includes derived properties. Sorting by name gives both ends the same
            // indices for the same type: in BaseClientState, ActionButtonDoAttract sorts first and
            // gets index 0. The index is a byte, so the count must stay within 256.
            m_OrderedProperties = GetType().GetProperties().OrderBy(p => p.Name).Where(p => p.GetCustomAttributes(typeof(IgnoreInSynchronization), true).Count() == 0).ToList();
            foreach (var p in m_OrderedProperties)
                m_PropertyToIndex[p.Name] = index++;
        }

        public virtual bool IsEqual(SyncState s)
        {
            bool result = PlayerIndex == s.PlayerIndex;
            // If either array is null, the guid lists count as equal only when both references are
            // null.
            if (result && OrderedPlayersGuids != null && s.OrderedPlayersGuids != null)
                result &= OrderedPlayersGuids.SequenceEqual(s.OrderedPlayersGuids);
            else if (result)
                result = OrderedPlayersGuids == s.OrderedPlayersGuids;
            return result;
        }

        public virtual void CopyState(SyncState s)
        {
            PlayerIndex = s.PlayerIndex;
            // Arrays are shared by reference with the snapshot, so changing elements in place
            // leaves both sides equal. Assign a new array to mark a change.
            OrderedPlayersGuids = s.OrderedPlayersGuids;
        }

        public void SetClean()
        {
            m_LastState.CopyState(this);
        }

        public override void Deserialize(NetworkReader reader)
        {
            // The message carries no count, so pairs are read until the buffer is used up.
            // Properties absent from a changes-only message keep their current values.
            while (reader.Position < reader.Length)
            {
                byte index = reader.ReadByte();
                if (index >= m_OrderedProperties.Count)
                {
                    D.CoreError("Invalid property index: " + index);
                    // An unknown index stops reading, because the width of its value can't be
                    // known.
                    break;
                }
                PropertyInfo prop = m_OrderedProperties[index];
                object GO = null;
                if (prop.PropertyType == typeof(byte))
                {
                    GO = reader.ReadByte();
                }
                else if (prop.PropertyType == typeof(bool))
                {
                    GO = reader.ReadBoolean();
                }
                else if (prop.PropertyType == typeof(int))
                {
                    GO = reader.ReadInt32();
                }
                else if (prop.PropertyType == typeof(float))
                {
                    GO = reader.ReadSingle();
                }
                else if (prop.PropertyType == typeof(string))
                {
                    // A presence flag comes before each string, so null survives the round trip.
                    bool hasValue = reader.ReadBoolean();
                    if (hasValue) GO = reader.ReadString();
                    else GO = null;
                }
                else if (prop.PropertyType == typeof(byte[]))
                {
                    int length = reader.ReadUInt16();
                    // A zero length reads back as null, so an empty array sent becomes null here.
                    if (length > 0)
                    {
                        GO = reader.ReadBytes(length);
                    }
                    else
                        GO = null;
                }
                else if (prop.PropertyType == typeof(string[]))
                {
                    int length = reader.ReadUInt16();
                    if (length > 0)
                    {
                        string[] strings = new string[length];
                        for (int i = 0; i < length; i++)
                        {
                            strings[i] = reader.ReadString();
                        }
                        GO = strings;
                    }
                    else
                        GO = null;
                }
                else if (prop.PropertyType == typeof(Enum))
                {
                    // Properties typed as plain Enum are rebuilt as SyncEnum from one byte.
                    GO = Enum.ToObject(typeof(SyncEnum), reader.ReadByte());
                }
                else if (prop.PropertyType.IsEnum)
                {
                    GO = reader.ReadByte();
                }
                else
                {
                    D.CoreError("Unsuported property type: " + prop.PropertyType);
                }
                prop.SetValue(this, GO, null);
            }
        }

        bool serializeChangesOnly = false;

        public void SerializeChangesOnly(bool changesOnly = false)
        {
            this.serializeChangesOnly = changesOnly;
        }

        public NetworkReader SerializeTest(bool changesOnly = false)
        {
            this.SerializeChangesOnly(changesOnly);

            NetworkWriter writer = new NetworkWriter();
            this.Serialize(writer);

            NetworkReader reader = new NetworkReader(writer.ToArray());
            return reader;
        }

        public override void Serialize(NetworkWriter writer)
        {
            foreach (PropertyInfo prop in m_OrderedProperties)
            {
                object value = prop.GetValue(this, null);
                object lastValue = (m_LastState != null) ? prop.GetValue(m_LastState, null) : null;
                // Arrays are compared here by reference, so a new array with equal contents is
                // still written.
                if (serializeChangesOnly && object.Equals(value, lastValue)) continue;

                // The wire index comes from the sorted table and must match the receiver's table.
                writer.Write(m_PropertyToIndex[prop.Name]);
                if (prop.PropertyType == typeof(byte))
                {
                    writer.Write((byte)value);
                }
                else if (prop.PropertyType == typeof(bool))
                {
                    writer.Write((bool)value);
                }
                else if (prop.PropertyType == typeof(int))
                {
                    writer.Write((int)value);
                }
                else if (prop.PropertyType == typeof(float))
                {
                    writer.Write((float)value);
                }
                else if (prop.PropertyType == typeof(string))
                {
                    if (value == null)
                    {
                        writer.Write(false);
                    }
                    else
                    {
                        writer.Write(true);
                        writer.Write((string)value);
                    }
                }
                else if (prop.PropertyType == typeof(byte[]))
                {
                    byte[] bytes = (byte[])value;
                    if (bytes == null) writer.Write((ushort)0);
                    else writer.WriteBytesFull(bytes);
                }
                else if (prop.PropertyType == typeof(string[]))
                {
                    string[] strings = (string[])value;
                    if (strings == null) writer.Write((ushort)0);
                    else
                    {
                        writer.Write((ushort)strings.Length);
                        for (int i = 0; i < strings.Length; i++)
                        {
                            writer.Write(strings[i]);
                        }
                    }
                }
                else if (prop.PropertyType == typeof(Enum))
                {
                    // The cast unboxes the value, so the enum's underlying type must be byte.
                    writer.Write((byte)value);
                }
                else if (prop.PropertyType.IsEnum)
                {
                    writer.Write((byte)value);
                }
                else
                {
                    D.CoreError("Unsuported property type: " + prop.PropertyType);
                }
            }
        }

        public bool isDirty()
        {
            // Uses the virtual IsEqual, so subclasses decide which properties count toward
            // dirtiness.
            return (!this.IsEqual(m_LastState));
        }

        private bool IsPropertyEqual(SyncState other, PropertyInfo prop)
        {
            object otherValue = prop.GetValue(other, null);
            object value = prop.GetValue(this, null);
            if (prop.PropertyType.IsArray)
            {
                if (prop.PropertyType == typeof(string[]))
                {
                    // A null on either side counts as equal, and only two non-null arrays are
                    // compared element by element.
                    if (otherValue != null && value != null &&
                        !((string[])otherValue).SequenceEqual((string[])value))
                        return false;
                }
                else if (prop.PropertyType == typeof(byte[]))
                {
                    if (otherValue != null && value != null &&
                        !((byte[])otherValue).SequenceEqual((byte[])value))
                        return false;
                }
                else
                    D.CoreError("Unknown array type!");
            }
            else if (!object.Equals(otherValue, value))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Compares every synchronized property via reflection; unlike IsEqual, a null array
        /// matches anything.
        /// </summary>
        public bool IsSynchronizablePartEqualTo(SyncState state)
        {
            for (int i = 0; i < m_OrderedProperties.Count; i++)
            {
                if (!IsPropertyEqual(state, m_OrderedProperties[i]))
                    return false;
            }
            return true;
        }

        public void Print()
        {
            foreach (PropertyInfo prop in m_OrderedProperties)
            {
                object value = prop.GetValue(this, null);
                Debug.LogFormat("{0}={1}", prop.Name, value);
            }
        }
    }
}
