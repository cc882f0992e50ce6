// Stand-in for the engine's NetworkWriter (UnityEngine.Networking): writes real bytes, little-endian; strings and byte arrays carry a ushort
// length; packed integers are 7-bit varints.
using System;
using System.Text;

namespace UnityEngine.Networking
{
    public class NetworkWriter
    {
        private const int k_MaxStringLength = 1024 * 32;
        private static readonly UTF8Encoding s_Encoding = new UTF8Encoding();

        private byte[] m_Buffer;
        private int m_Position;

        public NetworkWriter()
        {
            m_Buffer = new byte[64];
        }

        public NetworkWriter(byte[] buffer)
        {
            m_Buffer = buffer ?? new byte[64];
        }

        public int Position
        {
            get { return m_Position; }
        }

        /// <summary>A copy of the bytes written so far.</summary>
        public byte[] ToArray()
        {
            byte[] result = new byte[m_Position];
            Array.Copy(m_Buffer, result, m_Position);
            return result;
        }

        public void SeekZero()
        {
            m_Position = 0;
        }

        /// <summary>Starts a framed message: a ushort size (filled in by FinishMessage), then the message type.</summary>
        public void StartMessage(short msgType)
        {
            SeekZero();
            Write((ushort)0);
            Write(msgType);
        }

        /// <summary>Writes the payload size (everything after the 4 header bytes) into the header.</summary>
        public void FinishMessage()
        {
            int size = m_Position - 4;
            m_Buffer[0] = (byte)(size & 0xff);
            m_Buffer[1] = (byte)((size >> 8) & 0xff);
        }

        private void Reserve(int count)
        {
            int needed = m_Position + count;
            if (needed <= m_Buffer.Length)
            {
                return;
            }

            int newLength = Math.Max(needed, m_Buffer.Length * 2);
            Array.Resize(ref m_Buffer, newLength);
        }

        private void WriteRaw(ulong value, int byteCount)
        {
            Reserve(byteCount);
            for (int i = 0; i < byteCount; i++)
            {
                m_Buffer[m_Position++] = (byte)(value >> (8 * i));
            }
        }

        public void Write(byte value)
        {
            WriteRaw(value, 1);
        }

        public void Write(sbyte value)
        {
            WriteRaw((byte)value, 1);
        }

        /// <summary>
        /// Writes a char as two little-endian bytes in this stub, unlike the engine's
        /// NetworkWriter, which writes a char as one byte. Data that holds chars therefore has a
        /// different size and layout from the engine's.
        /// </summary>
        public void Write(char value)
        {
            WriteRaw(value, 2);
        }

        public void Write(bool value)
        {
            WriteRaw(value ? 1UL : 0UL, 1);
        }

        public void Write(short value)
        {
            WriteRaw((ushort)value, 2);
        }

        public void Write(ushort value)
        {
            WriteRaw(value, 2);
        }

        public void Write(int value)
        {
            WriteRaw((uint)value, 4);
        }

        public void Write(uint value)
        {
            WriteRaw(value, 4);
        }

        public void Write(long value)
        {
            WriteRaw((ulong)value, 8);
        }

        public void Write(ulong value)
        {
            WriteRaw(value, 8);
        }

        public void Write(float value)
        {
            WriteRaw((uint)BitConverter.SingleToInt32Bits(value), 4);
        }

        public void Write(double value)
        {
            WriteRaw((ulong)BitConverter.DoubleToInt64Bits(value), 8);
        }

        /// <summary>A ushort byte count, then the UTF-8 bytes; null is written as the empty string.</summary>
        public void Write(string value)
        {
            if (value == null)
            {
                Write((ushort)0);
                return;
            }

            byte[] bytes = s_Encoding.GetBytes(value);
            if (bytes.Length >= k_MaxStringLength)
            {
                throw new IndexOutOfRangeException("Serialize(string) too long: " + bytes.Length);
            }

            Write((ushort)bytes.Length);
            Write(bytes, 0, bytes.Length);
        }

        /// <summary>The first count bytes of buffer, without a size.</summary>
        public void Write(byte[] buffer, int count)
        {
            Write(buffer, 0, count);
        }

        /// <summary>count bytes of buffer from offset, without a size.</summary>
        public void Write(byte[] buffer, int offset, int count)
        {
            if (count <= 0)
            {
                return;
            }

            Reserve(count);
            Array.Copy(buffer, offset, m_Buffer, m_Position, count);
            m_Position += count;
        }

        /// <summary>A ushort count, then the first count bytes (null or 0: just the count 0).</summary>
        public void WriteBytesAndSize(byte[] buffer, int count)
        {
            if (buffer == null || count == 0)
            {
                Write((ushort)0);
                return;
            }

            if (count > ushort.MaxValue)
            {
                Debug.LogError("NetworkWriter WriteBytesAndSize: buffer is too large (" + count + ") bytes. The maximum buffer size is 64K bytes.");
                return;
            }

            Write((ushort)count);
            Write(buffer, 0, count);
        }

        /// <summary>A ushort length, then the whole array (null: just the length 0).</summary>
        public void WriteBytesFull(byte[] buffer)
        {
            if (buffer == null)
            {
                Write((ushort)0);
                return;
            }

            if (buffer.Length > ushort.MaxValue)
            {
                Debug.LogError("NetworkWriter WriteBytes: buffer is too large (" + buffer.Length + ") bytes. The maximum buffer size is 64K bytes.");
                return;
            }

            Write((ushort)buffer.Length);
            Write(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// The engine packs a uint with its own variable-length layout, in which small values fit
        /// in one byte and larger ones take a lead byte and then more bytes. This stub uses 7-bit
        /// groups instead, so the packed bytes match the engine's only for values up to 127.
        /// </summary>
        public void WritePackedUInt32(uint value)
        {
            WritePackedUInt64(value);
        }

        /// <summary>7 bits per byte, lowest first; the high bit says another byte follows.</summary>
        public void WritePackedUInt64(ulong value)
        {
            do
            {
                byte b = (byte)(value & 0x7f);
                value >>= 7;
                if (value != 0)
                {
                    b |= 0x80;
                }
                Write(b);
            }
            while (value != 0);
        }

        public void Write(Vector2 value)
        {
            Write(value.x);
            Write(value.y);
        }

        public void Write(Vector3 value)
        {
            Write(value.x);
            Write(value.y);
            Write(value.z);
        }

        public void Write(Vector4 value)
        {
            Write(value.x);
            Write(value.y);
            Write(value.z);
            Write(value.w);
        }

        public void Write(Quaternion value)
        {
            Write(value.x);
            Write(value.y);
            Write(value.z);
            Write(value.w);
        }

        public void Write(Color value)
        {
            Write(value.r);
            Write(value.g);
            Write(value.b);
            Write(value.a);
        }

        public void Write(Color32 value)
        {
            Write(value.r);
            Write(value.g);
            Write(value.b);
            Write(value.a);
        }

        public void Write(MessageBase msg)
        {
            msg.Serialize(this);
        }
    }
}
