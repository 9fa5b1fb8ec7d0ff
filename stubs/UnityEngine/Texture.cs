// Stand-in for the Unity engine (UnityEngine): textures (Texture, Texture2D, RenderTexture, Cubemap) holding their
// size and pixels; nothing is drawn. Texture2D writes real PNG files and reads a PNG's size.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat
    {
        ARGB32 = 5
    }

    public enum CubemapFace
    {
        PositiveX = 0,
        NegativeX = 1,
        PositiveY = 2,
        NegativeY = 3,
        PositiveZ = 4,
        NegativeZ = 5
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public int anisoLevel { get; set; } = 1;
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        public void DiscardContents()
        {
        }
    }

    public class Cubemap : Texture
    {
        public Cubemap(int size, TextureFormat format, bool mipmap)
        {
            width = size;
            height = size;
        }

        // Nothing renders into it, so every face stays clear.
        public Color[] GetPixels(CubemapFace face)
        {
            return new Color[width * height];
        }
    }

    public class Texture2D : Texture
    {
        private Color[] m_Pixels;

        public Texture2D(int width, int height)
            : this(width, height, TextureFormat.ARGB32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            Resize(width, height);
        }

        private void Resize(int w, int h)
        {
            width = w;
            height = h;
            m_Pixels = new Color[w * h];
        }

        public void SetPixels(Color[] colors)
        {
            if (colors.Length != m_Pixels.Length)
            {
                throw new UnityException("SetPixels: array size does not match the texture");
            }
            Array.Copy(colors, m_Pixels, colors.Length);
        }

        public void Apply()
        {
        }

        public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
        {
        }

        public void Compress(bool highQuality)
        {
        }

        // Takes the size from a PNG header; the pixels are not decoded (nothing draws them).
        public bool LoadImage(byte[] data)
        {
            // Only PNG data is accepted here; JPG data, which Unity's LoadImage also decodes,
            // gives false and leaves the texture's size unchanged.
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G')
            {
                return false;
            }
            Resize(BigEndian(data, 16), BigEndian(data, 20));
            return true;
        }

        // An 8-bit RGBA PNG of the pixels (row 0 is the bottom row, as in Unity).
        public byte[] EncodeToPNG()
        {
            MemoryStream raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    Color c = m_Pixels[y * width + x];
                    foreach (float f in new[] { c.r, c.g, c.b, c.a })
                    {
                        raw.WriteByte((byte)Mathf.RoundToInt(Mathf.Clamp01(f) * 255f));
                    }
                }
            }
            byte[] rawBytes = raw.ToArray();
            MemoryStream z = new MemoryStream();
            z.WriteByte(0x78);
            z.WriteByte(0x01);
            using (DeflateStream deflate = new DeflateStream(z, CompressionMode.Compress, true))
            {
                deflate.Write(rawBytes, 0, rawBytes.Length);
            }
            uint a = 1, b = 0;
            foreach (byte v in rawBytes)
            {
                a = (a + v) % 65521;
                b = (b + a) % 65521;
            }
            WriteBigEndian(z, (b << 16) | a);

            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            MemoryStream header = new MemoryStream();
            WriteBigEndian(header, (uint)width);
            WriteBigEndian(header, (uint)height);
            header.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
            WriteChunk(png, "IHDR", header.ToArray());
            WriteChunk(png, "IDAT", z.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static int BigEndian(byte[] data, int offset)
        {
            return (data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3];
        }

        private static void WriteBigEndian(Stream s, uint value)
        {
            s.Write(new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value }, 0, 4);
        }

        private static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] typed = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type).CopyTo(typed, 0);
            data.CopyTo(typed, 4);
            uint crc = 0xFFFFFFFF;
            foreach (byte v in typed)
            {
                crc ^= v;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            WriteBigEndian(s, (uint)data.Length);
            s.Write(typed, 0, typed.Length);
            WriteBigEndian(s, ~crc);
        }
    }
}
