// Stand-in for the engine's NetworkReader (UnityEngine.Networking): reads what NetworkWriter wrote, from a byte array; reading past the end throws.
using System;
using System.Text;

namespace UnityEngine.Networking
{
    public class NetworkReader
    {
        private const int k_MaxStringLength = 1024 * 32;
        private static readonly UTF8Encoding s_Encoding = new UTF8Encoding();

        private readonly byte[] m_Buffer;
        private int m_Position;

        public NetworkReader()
        {
            m_Buffer = new byte[0];
        }

        public NetworkReader(byte[] buffer)
        {
            m_Buffer = buffer ?? new byte[0];
        }

        /// <summary>Reads what the writer has written so far (a copy).</summary>
        public NetworkReader(NetworkWriter writer)
        {
            m_Buffer = writer.ToArray();
        }

        public int Position
        {
            get { return m_Position; }
        }

        public int Length
        {
            get { return m_Buffer.Length; }
        }

        public void SeekZero()
        {
            m_Position = 0;
        }

        private ulong ReadRaw(int byteCount, string what)
        {
            if (m_Position + byteCount > m_Buffer.Length)
            {
                throw new IndexOutOfRangeException("NetworkReader:" + what + " out of range:" + ToString());
            }

            ulong value = 0;
            for (int i = 0; i < byteCount; i++)
            {
                value |= (ulong)m_Buffer[m_Position++] << (8 * i);
            }
            return value;
        }

        public byte ReadByte()
        {
            return (byte)ReadRaw(1, "ReadByte");
        }

        public sbyte ReadSByte()
        {
            return (sbyte)ReadRaw(1, "ReadSByte");
        }

        public char ReadChar()
        {
            // Reads two bytes, low byte first, here. The engine's reader and writer carry a char
            // as a single byte, so characters above 255 keep their value only in this stub.
            return (char)ReadRaw(2, "ReadChar");
        }

        public bool ReadBoolean()
        {
            return ReadRaw(1, "ReadBoolean") != 0;
        }

        public short ReadInt16()
        {
            return (short)ReadRaw(2, "ReadInt16");
        }

        public ushort ReadUInt16()
        {
            return (ushort)ReadRaw(2, "ReadUInt16");
        }

        public int ReadInt32()
        {
            return (int)ReadRaw(4, "ReadInt32");
        }

        public uint ReadUInt32()
        {
            return (uint)ReadRaw(4, "ReadUInt32");
        }

        public long ReadInt64()
        {
            return (long)ReadRaw(8, "ReadInt64");
        }

        public ulong ReadUInt64()
        {
            return ReadRaw(8, "ReadUInt64");
        }

        public float ReadSingle()
        {
            return BitConverter.Int32BitsToSingle((int)ReadRaw(4, "ReadSingle"));
        }

        public double ReadDouble()
        {
            return BitConverter.Int64BitsToDouble((long)ReadRaw(8, "ReadDouble"));
        }

        public string ReadString()
        {
            ushort numBytes = ReadUInt16();
            if (numBytes == 0)
            {
                return string.Empty;
            }

            if (numBytes >= k_MaxStringLength)
            {
                throw new IndexOutOfRangeException("ReadString() too long: " + numBytes);
            }

            byte[] bytes = ReadBytes(numBytes);
            return s_Encoding.GetString(bytes);
        }

        public byte[] ReadBytes(int count)
        {
            if (count < 0)
            {
                throw new IndexOutOfRangeException("NetworkReader ReadBytes " + count);
            }

            if (m_Position + count > m_Buffer.Length)
            {
                throw new IndexOutOfRangeException("NetworkReader:ReadBytes out of range: (" + count + ") " + ToString());
            }

            byte[] value = new byte[count];
            Array.Copy(m_Buffer, m_Position, value, 0, count);
            m_Position += count;
            return value;
        }

        /// <summary>A ushort count, then that many bytes (count 0 gives an empty array).</summary>
        public byte[] ReadBytesAndSize()
        {
            ushort sz = ReadUInt16();
            if (sz == 0)
            {
                return new byte[0];
            }
            return ReadBytes(sz);
        }

        public uint ReadPackedUInt32()
        {
            ulong value = ReadPackedUInt64();
            if (value > uint.MaxValue)
            {
                throw new IndexOutOfRangeException("ReadPackedUInt32() value too large: " + value);
            }
            return (uint)value;
        }

        /// <summary>
        /// Reads 7 bits per byte, lowest group first, and a set top bit means another byte follows:
        /// bytes 0xAC 0x02 give 0x2C + (2 &lt;&lt; 7) = 300. The engine's packed format differs,
        /// since a first byte below 241 is the value itself, so data from the engine's writer does
        /// not read back correctly here.
        /// </summary>
        public ulong ReadPackedUInt64()
        {
            ulong value = 0;
            int shift = 0;
            while (true)
            {
                byte b = ReadByte();
                value |= (ulong)(b & 0x7f) << shift;
                if ((b & 0x80) == 0)
                {
                    return value;
                }

                shift += 7;
                if (shift > 63)
                {
                    throw new IndexOutOfRangeException("ReadPackedUInt64() malformed value");
                }
            }
        }

        public Vector2 ReadVector2()
        {
            float x = ReadSingle();
            float y = ReadSingle();
            return new Vector2(x, y);
        }

        public Vector3 ReadVector3()
        {
            float x = ReadSingle();
            float y = ReadSingle();
            float z = ReadSingle();
            return new Vector3(x, y, z);
        }

        public Vector4 ReadVector4()
        {
            float x = ReadSingle();
            float y = ReadSingle();
            float z = ReadSingle();
            float w = ReadSingle();
            return new Vector4(x, y, z, w);
        }

        public Quaternion ReadQuaternion()
        {
            float x = ReadSingle();
            float y = ReadSingle();
            float z = ReadSingle();
            float w = ReadSingle();
            return new Quaternion(x, y, z, w);
        }

        public Color ReadColor()
        {
            float r = ReadSingle();
            float g = ReadSingle();
            float b = ReadSingle();
            float a = ReadSingle();
            return new Color(r, g, b, a);
        }

        public Color32 ReadColor32()
        {
            byte r = ReadByte();
            byte g = ReadByte();
            byte b = ReadByte();
            byte a = ReadByte();
            return new Color32(r, g, b, a);
        }

        public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
        {
            TMsg msg = new TMsg();
            msg.Deserialize(this);
            return msg;
        }

        public override string ToString()
        {
            return string.Format("NetBuf sz:{0} pos:{1}", m_Buffer.Length, m_Position);
        }
    }
}
