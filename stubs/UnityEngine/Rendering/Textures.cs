// Stand-in for the Unity engine (UnityEngine): textures as plain pixel arrays (Texture, Texture2D with PNG encode/load, RenderTexture, Graphics, Sprite). Draws nothing.

using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public enum RenderTextureFormat { ARGB32 = 0 }

    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    /// <summary>Pixels are kept row by row from the bottom left, as in Unity; they start transparent black.</summary>
    public class Texture2D : Texture
    {
        Color[] pixels;

        /// <summary>A blank 100 x 100 texture (for Resources.Load placeholders).</summary>
        internal Texture2D() : this(100, 100, TextureFormat.RGBA32, false) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
        }

        public TextureFormat format { get; private set; }

        Color[] Pixels => pixels ?? (pixels = new Color[width * height]);

        public Color[] GetPixels() => (Color[])Pixels.Clone();

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] block = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                Array.Copy(Pixels, (y + j) * width + x, block, j * blockWidth, blockWidth);
            return block;
        }

        /// <summary>
        /// Here an array shorter than the texture is copied as far as it goes, and the rest of the
        /// pixels stay as they were; Unity rejects an array that is too small with an error.
        /// </summary>
        public void SetPixels(Color[] colors) { Array.Copy(colors, Pixels, Math.Min(colors.Length, Pixels.Length)); }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
                Array.Copy(colors, j * blockWidth, Pixels, (y + j) * width + x, blockWidth);
        }

        /// <summary>Nothing to upload.</summary>
        public void Apply() { }

        /// <summary>Reads the active render texture, which holds nothing drawn: the area becomes transparent black.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            int w = Math.Min((int)source.width, width - destX), h = Math.Min((int)source.height, height - destY);
            for (int j = 0; j < h; j++)
                Array.Clear(Pixels, (destY + j) * width + destX, Math.Max(0, w));
        }

        /// <summary>An 8-bit RGBA PNG of the pixels.</summary>
        public byte[] EncodeToPNG()
        {
            // Every format, RGB24 included, is written with an alpha channel here, while Unity
            // leaves alpha out of the PNG for an RGB24 texture.
            MemoryStream raw = new MemoryStream();
            for (int row = height - 1; row >= 0; row--)   // PNG rows go from the top
            {
                raw.WriteByte(0);
                for (int i = 0; i < width; i++)
                {
                    Color c = Pixels[row * width + i];
                    raw.WriteByte(ToByte(c.r)); raw.WriteByte(ToByte(c.g)); raw.WriteByte(ToByte(c.b)); raw.WriteByte(ToByte(c.a));
                }
            }
            MemoryStream zipped = new MemoryStream();
            using (ZLibStream z = new ZLibStream(zipped, CompressionLevel.Fastest, true))
                raw.WriteTo(z);

            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            byte[] header = new byte[13];
            WriteInt(header, 0, width); WriteInt(header, 4, height);
            header[8] = 8; header[9] = 6;   // 8 bits, RGBA
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", zipped.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        /// <summary>No JPEG coder here: gives the PNG bytes.</summary>
        public byte[] EncodeToJPG() => EncodeToPNG();

        /// <summary>Takes the size of a PNG and, for an 8-bit RGB/RGBA one without row filters (as EncodeToPNG writes), its pixels; other images stay blank.</summary>
        public bool LoadImage(byte[] data)
        {
            // JPEG data gives false here, while Unity's LoadImage also decodes JPEG.
            if (data == null || data.Length < 33 || data[0] != 137 || data[1] != 80)
                return false;
            int w = 0, h = 0, depth = 0, colorType = 0;
            MemoryStream idat = new MemoryStream();
            for (int pos = 8; pos + 8 <= data.Length;)
            {
                int len = ReadInt(data, pos);
                string type = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
                if (type == "IHDR")
                {
                    w = ReadInt(data, pos + 8); h = ReadInt(data, pos + 12);
                    depth = data[pos + 16]; colorType = data[pos + 17];
                }
                else if (type == "IDAT")
                    idat.Write(data, pos + 8, len);
                pos += 12 + len;
            }
            if (w <= 0 || h <= 0)
                return false;
            // The format property is left as it was here, while Unity switches the texture to the
            // format of the loaded image, ARGB32 for a PNG.
            width = w;
            height = h;
            pixels = null;
            int channels = colorType == 6 ? 4 : colorType == 2 ? 3 : 0;
            if (depth != 8 || channels == 0)
                return true;
            idat.Position = 0;
            MemoryStream raw = new MemoryStream();
            try
            {
                using (ZLibStream z = new ZLibStream(idat, CompressionMode.Decompress))
                    z.CopyTo(raw);
            }
            catch (InvalidDataException) { return true; }
            byte[] b = raw.ToArray();
            int stride = 1 + w * channels;
            for (int r = 0; r < h && (r + 1) * stride <= b.Length; r++)
            {
                if (b[r * stride] != 0)
                    continue;
                int row = h - 1 - r;
                for (int i = 0; i < w; i++)
                {
                    int p = r * stride + 1 + i * channels;
                    Pixels[row * w + i] = new Color(b[p] / 255f, b[p + 1] / 255f, b[p + 2] / 255f, channels == 4 ? b[p + 3] / 255f : 1f);
                }
            }
            return true;
        }

        internal void CopyFrom(Texture2D source) { pixels = (Color[])source.Pixels.Clone(); }

        static byte ToByte(float v) => (byte)Math.Round(Math.Clamp(v, 0f, 1f) * 255f);

        static int ReadInt(byte[] b, int i) => (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3];

        static void WriteInt(byte[] b, int i, int v)
        {
            b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v;
        }

        static void WriteChunk(Stream s, string type, byte[] content)
        {
            byte[] len = new byte[4];
            WriteInt(len, 0, content.Length);
            s.Write(len);
            byte[] body = new byte[4 + content.Length];
            System.Text.Encoding.ASCII.GetBytes(type, 0, 4, body, 0);
            content.CopyTo(body, 4);
            s.Write(body);
            byte[] crc = new byte[4];
            WriteInt(crc, 0, (int)Crc32(body));
            s.Write(crc);
        }

        static uint Crc32(byte[] data)
        {
            uint c = 0xFFFFFFFF;
            foreach (byte x in data)
            {
                c ^= x;
                for (int k = 0; k < 8; k++)
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
            }
            return c ^ 0xFFFFFFFF;
        }
    }

    /// <summary>A render target that holds nothing drawn.</summary>
    public class RenderTexture : Texture
    {
        /// <summary>What ReadPixels would read; kept only.</summary>
        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.ARGB32) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
        }

        public bool Create() => true;
    }

    public static class Graphics
    {
        /// <summary>Copies the pixels between two Texture2Ds (same size and format, as Unity requires).</summary>
        public static void CopyTexture(Texture src, Texture dst)
        {
            // A RenderTexture on either side makes this do nothing here, while Unity also copies
            // to and from render textures.
            if (src is Texture2D s && dst is Texture2D d)
                d.CopyFrom(s);
        }
    }

    public class Sprite : Object
    {
        /// <summary>A blank sprite on a blank 100 x 100 texture, one unit wide (for Resources.Load placeholders).</summary>
        internal Sprite() : this(new Texture2D(), new Rect(0f, 0f, 100f, 100f), new Vector2(0.5f, 0.5f), 100f) { }

        readonly Vector2 pivot;   // a fraction of the rect, as given to Create
        readonly float pixelsPerUnit;

        Sprite(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            this.texture = texture;
            this.rect = rect;
            this.pivot = pivot;
            this.pixelsPerUnit = pixelsPerUnit;
        }

        public Texture2D texture { get; }
        public Rect rect { get; }

        /// <summary>The sprite's box in its own space (units), around its pivot.</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
                Vector3 center = new Vector3((0.5f - pivot.x) * size.x, (0.5f - pivot.y) * size.y, 0f);
                return new Bounds(center, size);
            }
        }

        /// <summary>
        /// No check is made here that rect lies inside the texture, while Unity logs an error and
        /// returns null when it does not.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite(texture, rect, pivot, pixelsPerUnit);
    }
}
