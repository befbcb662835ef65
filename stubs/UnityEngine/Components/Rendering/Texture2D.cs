// Stand-in for UnityEngine.Texture2D (engine rendering asset; keeps its pixels).
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    /// <summary>A texture keeping a pixel array (row 0 at the bottom); EncodeToPNG writes a real PNG.</summary>
    public class Texture2D : Texture
    {
        private Color[] pixels;

        /// <summary>A blank 1x1 texture (what the Resources loader creates for an art placeholder).</summary>
        public Texture2D() : this(1, 1)
        {
        }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>
        /// mipChain is ignored here and the texture has no mip levels; Unity builds a mip chain for
        /// the texture when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            base.width = width;
            base.height = height;
            format = textureFormat;
            pixels = new Color[width * height];
        }

        public TextureFormat format { get; }

        public override int width { get => base.width; set => throw new InvalidOperationException("Texture2D width is read-only."); }
        public override int height { get => base.height; set => throw new InvalidOperationException("Texture2D height is read-only."); }

        /// <summary>Reads a pixel; coordinates outside the texture are clamped.</summary>
        public Color GetPixel(int x, int y)
        {
            // This stub always clamps out-of-range coordinates, while Unity clamps or repeats them
            // according to the texture's wrapMode.
            x = Math.Clamp(x, 0, width - 1);
            y = Math.Clamp(y, 0, height - 1);
            return pixels[y * width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height)
            {
                pixels[y * width + x] = color;
            }
        }

        /// <summary>
        /// The body is empty here because SetPixel already writes into the array that GetPixel and
        /// EncodeToPNG read; Unity's Apply uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply()
        {
        }

        /// <summary>Reads the screen/active target into the texture; nothing is drawn here, so the region becomes opaque black.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    SetPixel(destX + x, destY + y, Color.black);
                }
            }
        }

        /// <summary>Encodes the pixels as an 8-bit RGBA PNG (RGB for RGB24).</summary>
        public byte[] EncodeToPNG()
        {
            bool alpha = format != TextureFormat.RGB24;
            int channels = alpha ? 4 : 3;
            byte[] raw = new byte[height * (width * channels + 1)];
            int i = 0;
            for (int y = height - 1; y >= 0; y--)
            {
                raw[i++] = 0;
                for (int x = 0; x < width; x++)
                {
                    Color c = pixels[y * width + x];
                    raw[i++] = ToByte(c.r);
                    raw[i++] = ToByte(c.g);
                    raw[i++] = ToByte(c.b);
                    if (alpha)
                    {
                        raw[i++] = ToByte(c.a);
                    }
                }
            }
            using MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            byte[] header = new byte[13];
            WriteInt(header, 0, width);
            WriteInt(header, 4, height);
            header[8] = 8;
            header[9] = (byte)(alpha ? 6 : 2);
            WriteChunk(png, "IHDR", header);
            using (MemoryStream compressed = new MemoryStream())
            {
                using (ZLibStream z = new ZLibStream(compressed, CompressionLevel.Optimal, true))
                {
                    z.Write(raw);
                }
                WriteChunk(png, "IDAT", compressed.ToArray());
            }
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static byte ToByte(float v) => (byte)Math.Clamp((int)Math.Round(v * 255f), 0, 255);

        private static void WriteInt(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static void WriteChunk(Stream stream, string type, byte[] data)
        {
            byte[] head = new byte[8];
            WriteInt(head, 0, data.Length);
            for (int k = 0; k < 4; k++)
            {
                head[4 + k] = (byte)type[k];
            }
            stream.Write(head);
            stream.Write(data);
            uint crc = 0xFFFFFFFFu;
            crc = Crc(crc, head, 4, 4);
            crc = Crc(crc, data, 0, data.Length);
            byte[] tail = new byte[4];
            WriteInt(tail, 0, (int)(crc ^ 0xFFFFFFFFu));
            stream.Write(tail);
        }

        private static uint Crc(uint crc, byte[] data, int offset, int count)
        {
            for (int n = offset; n < offset + count; n++)
            {
                crc ^= data[n];
                for (int b = 0; b < 8; b++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
                }
            }
            return crc;
        }
    }
}
