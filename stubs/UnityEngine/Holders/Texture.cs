// Stand-in for the engine's textures (UnityEngine: Texture, Texture2D, RenderTexture, FilterMode, TextureWrapMode,
// TextureFormat, RenderTextureFormat): holders of pixels in memory. Nothing is drawn, so a render texture keeps the
// pixels it was cleared to; ReadPixels copies from the active one. EncodeToPNG writes a real PNG and LoadImage reads
// one back (other image data keeps the texture's pixels and answers false).
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1,
        Mirror = 2,
        MirrorOnce = 3
    }

    public enum TextureFormat
    {
        Alpha8 = 1,
        ARGB4444 = 2,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        RGB565 = 7,
        BGRA32 = 14
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Depth = 1,
        ARGBHalf = 2,
        Default = 7,
        ARGBFloat = 11
    }

    public enum RenderTextureReadWrite
    {
        Default = 0,
        Linear = 1,
        sRGB = 2
    }

    public class Texture : Object
    {
        protected int m_Width;
        protected int m_Height;

        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }

        #region Pixels (shared by the kinds of texture that hold some)

        private Color[] m_Pixels;

        internal Color[] Pixels
        {
            get
            {
                int n = Math.Max(0, m_Width) * Math.Max(0, m_Height);
                if (m_Pixels == null || m_Pixels.Length != n)
                {
                    m_Pixels = new Color[n];
                }
                return m_Pixels;
            }
            set { m_Pixels = value; }
        }

        #endregion
    }

    public class Texture2D : Texture
    {
        private static Texture2D s_White;

        // For the stand-in's readers (Resources).
        private Texture2D()
            : this(2, 2)
        {
        }

        public Texture2D(int width, int height)
            : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            m_Width = width;
            m_Height = height;
            // The format is only recorded, and pixels stay full float colours. An RGB24 or Alpha8
            // texture here therefore keeps the alpha, colour and precision that Unity's would
            // drop. For example, GetPixel on RGB24 keeps the alpha that was set, where Unity gives
            // 1.
            format = textureFormat;
            mipmapCount = mipChain ? 1 + (int)Math.Floor(Math.Log(Math.Max(1, Math.Max(width, height)), 2)) : 1;
            Color[] pixels = Pixels;
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = Color.white;
            }
        }

        /// <summary>
        /// linear is ignored here; in Unity it marks the texture as holding linear rather than sRGB
        /// colour data.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
            : this(width, height, textureFormat, mipChain)
        {
        }

        public TextureFormat format { get; private set; }
        public int mipmapCount { get; private set; }

        public static Texture2D whiteTexture
        {
            get
            {
                if (s_White == null)
                {
                    s_White = new Texture2D(4, 4);
                    s_White.name = "UnityWhite";
                }
                return s_White;
            }
        }

        #region Pixels

        public Color GetPixel(int x, int y)
        {
            if (m_Width <= 0 || m_Height <= 0)
            {
                return Color.clear;
            }
            x = wrapMode == TextureWrapMode.Clamp ? Mathf.Clamp(x, 0, m_Width - 1) : ((x % m_Width) + m_Width) % m_Width;
            y = wrapMode == TextureWrapMode.Clamp ? Mathf.Clamp(y, 0, m_Height - 1) : ((y % m_Height) + m_Height) % m_Height;
            return Pixels[y * m_Width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < m_Width && y < m_Height)
            {
                Pixels[y * m_Width + x] = color;
            }
        }

        public Color[] GetPixels()
        {
            return (Color[])Pixels.Clone();
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] result = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
            {
                for (int i = 0; i < blockWidth; i++)
                {
                    result[j * blockWidth + i] = Pixels[(y + j) * m_Width + x + i];
                }
            }
            return result;
        }

        public Color32[] GetPixels32()
        {
            Color[] pixels = Pixels;
            Color32[] result = new Color32[pixels.Length];
            for (int i = 0; i < pixels.Length; i++)
            {
                result[i] = pixels[i];
            }
            return result;
        }

        public void SetPixels(Color[] colors)
        {
            Color[] pixels = Pixels;
            if (colors.Length != pixels.Length)
            {
                throw new ArgumentException("Texture2D.SetPixels: array size does not match the texture size");
            }
            Array.Copy(colors, pixels, pixels.Length);
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
            {
                for (int i = 0; i < blockWidth; i++)
                {
                    SetPixel(x + i, y + j, colors[j * blockWidth + i]);
                }
            }
        }

        public void SetPixels32(Color32[] colors)
        {
            Color[] pixels = Pixels;
            if (colors.Length != pixels.Length)
            {
                throw new ArgumentException("Texture2D.SetPixels32: array size does not match the texture size");
            }
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = colors[i];
            }
        }

        /// <summary>No graphics device: the pixels in memory are already what there is.</summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
        {
        }

        /// <summary>As the engine: the new size's contents are undefined (here cleared).</summary>
        public bool Resize(int width, int height)
        {
            m_Width = width;
            m_Height = height;
            Pixels = null;
            return true;
        }

        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
        {
            this.format = format;
            return Resize(width, height);
        }

        /// <summary>Copies the rectangle from the active render texture (its pixels as cleared; nothing is drawn).</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            RenderTexture active = RenderTexture.active;
            for (int j = 0; j < (int)source.height; j++)
            {
                for (int i = 0; i < (int)source.width; i++)
                {
                    int sx = (int)source.x + i;
                    int sy = (int)source.y + j;
                    // With no active render texture, every pixel reads as clear. In Unity a null
                    // RenderTexture.active means ReadPixels reads from the screen.
                    Color c = active != null && sx >= 0 && sy >= 0 && sx < active.width && sy < active.height
                        ? active.Pixels[sy * active.width + sx]
                        : Color.clear;
                    SetPixel(destX + i, destY + j, c);
                }
            }
        }

        #endregion

        #region Image files

        public byte[] EncodeToPNG()
        {
            return Png.Encode(m_Width, m_Height, Pixels);
        }

        /// <summary>There is no JPEG coder here: the bytes are a PNG, which LoadImage reads as the engine reads both.</summary>
        public byte[] EncodeToJPG(int quality = 75)
        {
            return EncodeToPNG();
        }

        /// <summary>Reads a PNG into the texture (taking its size); other data leaves the texture as it is and answers false.</summary>
        public bool LoadImage(byte[] data, bool markNonReadable = false)
        {
            // markNonReadable is ignored, so the pixels stay readable. In Unity, passing true
            // makes later GetPixels calls on the texture fail. The format is also left as it was.
            int w, h;
            Color[] pixels;
            if (data == null || !Png.TryDecode(data, out w, out h, out pixels))
            {
                return false;
            }
            m_Width = w;
            m_Height = h;
            Pixels = pixels;
            return true;
        }

        #endregion
    }

    public class RenderTexture : Texture
    {
        private static RenderTexture s_Active;

        public RenderTexture(int width, int height, int depth)
            : this(width, height, depth, RenderTextureFormat.Default)
        {
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_Width = width;
            m_Height = height;
            this.depth = depth;
            this.format = format;
        }

        /// <summary>
        /// readWrite is ignored here; in Unity it picks the colour space conversion of the render
        /// texture.
        /// </summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
            : this(width, height, depth, format)
        {
        }

        public static RenderTexture active
        {
            get { return s_Active; }
            set { s_Active = value; }
        }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }

        /// <summary>
        /// Nothing is allocated: the pixel array is made on first read. Create always answers true
        /// and Release frees nothing, unlike Unity, where they allocate and free the GPU surface.
        /// </summary>
        public bool Create()
        {
            return true;
        }

        public void Release()
        {
        }
    }

    // The PNG coder behind EncodeToPNG/LoadImage: 8-bit RGBA written unfiltered; 8-bit gray/RGB/RGBA (all filters) read.
    internal static class Png
    {
        private static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        private static uint[] s_CrcTable;

        internal static byte[] Encode(int width, int height, Color[] pixels)
        {
            byte[] raw = new byte[height * (width * 4 + 1)];
            int p = 0;
            for (int y = height - 1; y >= 0; y--)
            {
                raw[p++] = 0;
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[y * width + x];
                    raw[p++] = c.r;
                    raw[p++] = c.g;
                    raw[p++] = c.b;
                    raw[p++] = c.a;
                }
            }
            using (MemoryStream output = new MemoryStream())
            {
                output.Write(Signature, 0, Signature.Length);
                byte[] header = new byte[13];
                WriteInt(header, 0, width);
                WriteInt(header, 4, height);
                header[8] = 8;
                header[9] = 6;
                WriteChunk(output, "IHDR", header);
                WriteChunk(output, "IDAT", Deflate(raw));
                WriteChunk(output, "IEND", new byte[0]);
                return output.ToArray();
            }
        }

        internal static bool TryDecode(byte[] data, out int width, out int height, out Color[] pixels)
        {
            width = height = 0;
            pixels = null;
            if (data.Length < 33)
            {
                return false;
            }
            for (int i = 0; i < Signature.Length; i++)
            {
                if (data[i] != Signature[i])
                {
                    return false;
                }
            }
            int colorType = 0;
            int bitDepth = 0;
            int interlace = 0;
            MemoryStream idat = new MemoryStream();
            int pos = 8;
            while (pos + 8 <= data.Length)
            {
                int length = ReadInt(data, pos);
                string type = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
                int start = pos + 8;
                if (length < 0 || start + length > data.Length)
                {
                    return false;
                }
                if (type == "IHDR")
                {
                    width = ReadInt(data, start);
                    height = ReadInt(data, start + 4);
                    bitDepth = data[start + 8];
                    colorType = data[start + 9];
                    interlace = data[start + 12];
                }
                else if (type == "IDAT")
                {
                    idat.Write(data, start, length);
                }
                else if (type == "IEND")
                {
                    break;
                }
                pos = start + length + 4;
            }
            int channels = colorType == 0 ? 1 : colorType == 2 ? 3 : colorType == 4 ? 2 : colorType == 6 ? 4 : 0;
            // Only 8-bit, non-interlaced grey, grey-alpha, RGB and RGBA images pass. Palette,
            // 16-bit or interlaced PNGs, and all JPEGs, give false. Unity's LoadImage decodes
            // those too.
            if (bitDepth != 8 || channels == 0 || interlace != 0 || width <= 0 || height <= 0 || idat.Length < 2)
            {
                return false;
            }
            byte[] raw;
            using (MemoryStream inflated = new MemoryStream())
            {
                using (DeflateStream inflater = new DeflateStream(new MemoryStream(idat.ToArray(), 2, (int)idat.Length - 2), CompressionMode.Decompress))
                {
                    inflater.CopyTo(inflated);
                }
                raw = inflated.ToArray();
            }
            int stride = width * channels;
            if (raw.Length < height * (stride + 1))
            {
                return false;
            }
            byte[] previous = new byte[stride];
            byte[] line = new byte[stride];
            pixels = new Color[width * height];
            for (int row = 0; row < height; row++)
            {
                int offset = row * (stride + 1);
                byte filter = raw[offset];
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= channels ? line[i - channels] : 0;
                    int b = previous[i];
                    int c = i >= channels ? previous[i - channels] : 0;
                    int x = raw[offset + 1 + i];
                    switch (filter)
                    {
                        case 1: x += a; break;
                        case 2: x += b; break;
                        case 3: x += (a + b) / 2; break;
                        case 4: x += Paeth(a, b, c); break;
                    }
                    line[i] = (byte)x;
                }
                int y = height - 1 - row;
                for (int px = 0; px < width; px++)
                {
                    int s = px * channels;
                    byte r, g, bl, al;
                    if (channels <= 2)
                    {
                        r = g = bl = line[s];
                        al = channels == 2 ? line[s + 1] : (byte)255;
                    }
                    else
                    {
                        r = line[s];
                        g = line[s + 1];
                        bl = line[s + 2];
                        al = channels == 4 ? line[s + 3] : (byte)255;
                    }
                    pixels[y * width + px] = new Color32(r, g, bl, al);
                }
                byte[] swap = previous;
                previous = line;
                line = swap;
            }
            return true;
        }

        private static int Paeth(int a, int b, int c)
        {
            int p = a + b - c;
            int pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
        }

        private static byte[] Deflate(byte[] raw)
        {
            using (MemoryStream output = new MemoryStream())
            {
                output.WriteByte(0x78);
                output.WriteByte(0x9C);
                using (DeflateStream deflater = new DeflateStream(output, CompressionLevel.Optimal, true))
                {
                    deflater.Write(raw, 0, raw.Length);
                }
                uint s1 = 1, s2 = 0;
                foreach (byte b in raw)
                {
                    s1 = (s1 + b) % 65521;
                    s2 = (s2 + s1) % 65521;
                }
                byte[] adler = new byte[4];
                WriteInt(adler, 0, (int)((s2 << 16) | s1));
                output.Write(adler, 0, 4);
                return output.ToArray();
            }
        }

        private static void WriteChunk(Stream output, string type, byte[] data)
        {
            byte[] length = new byte[4];
            WriteInt(length, 0, data.Length);
            output.Write(length, 0, 4);
            byte[] typeBytes = System.Text.Encoding.ASCII.GetBytes(type);
            output.Write(typeBytes, 0, 4);
            output.Write(data, 0, data.Length);
            uint crc = Crc(Crc(0xFFFFFFFFu, typeBytes), data) ^ 0xFFFFFFFFu;
            byte[] crcBytes = new byte[4];
            WriteInt(crcBytes, 0, (int)crc);
            output.Write(crcBytes, 0, 4);
        }

        private static uint Crc(uint crc, byte[] data)
        {
            if (s_CrcTable == null)
            {
                uint[] table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++)
                    {
                        c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    }
                    table[n] = c;
                }
                s_CrcTable = table;
            }
            foreach (byte b in data)
            {
                crc = s_CrcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }
            return crc;
        }

        private static void WriteInt(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static int ReadInt(byte[] buffer, int offset)
        {
            return (buffer[offset] << 24) | (buffer[offset + 1] << 16) | (buffer[offset + 2] << 8) | buffer[offset + 3];
        }
    }
}
