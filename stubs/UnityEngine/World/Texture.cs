// Stand-in for UnityEngine.Texture and Texture2D: real RGBA pixels (row 0 at the bottom, as in Unity),
// PNG/JPG encoding by StbImageWriteSharp and decoding by StbImageSharp. Nothing is uploaded to a GPU.
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Keeps a texture as a flat Color array indexed y * width + x, with row 0 at the bottom.
    /// Allocate sizes and fills that array. Read wraps or clamps coordinates by wrapMode, while
    /// Write drops any that fall outside. Texture2D builds its public pixel calls, its encoding
    /// (which flips rows for stb) and its decoding on these.
    /// </summary>
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, BGRA32 = 14 }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum FilterMode { Point, Bilinear, Trilinear }

    public class Texture : Object
    {
        [SerializeField] internal int m_Width, m_Height;
        [SerializeField] internal Color[] m_Pixels = new Color[0];
        public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
        public FilterMode filterMode = FilterMode.Bilinear;

        public int width => m_Width;
        public int height => m_Height;

        // Pixel access for the other stand-ins (a painter, Camera.Render): not Unity API.
        internal void Allocate(int w, int h, Color fill)
        {
            m_Width = Mathf.Max(w, 0); m_Height = Mathf.Max(h, 0);
            m_Pixels = new Color[m_Width * m_Height];
            Fill(fill);
        }
        internal void Fill(Color c) { for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = c; }
        internal Color Read(int x, int y)
        {
            if (m_Width == 0 || m_Height == 0) return Color.clear;
            if (wrapMode == TextureWrapMode.Repeat) { x = ((x % m_Width) + m_Width) % m_Width; y = ((y % m_Height) + m_Height) % m_Height; }
            else { x = Mathf.Clamp(x, 0, m_Width - 1); y = Mathf.Clamp(y, 0, m_Height - 1); }
            return m_Pixels[y * m_Width + x];
        }
        internal virtual void Write(int x, int y, Color c)
        {
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
            m_Pixels[y * m_Width + x] = c;
        }
        /// <summary>Bilinear sample at normalized (u, v), honouring wrapMode.</summary>
        internal Color Sample(float u, float v)
        {
            float x = u * m_Width - 0.5f, y = v * m_Height - 0.5f;
            int x0 = Mathf.FloorToInt(x), y0 = Mathf.FloorToInt(y);
            float fx = x - x0, fy = y - y0;
            Color a = Color.Lerp(Read(x0, y0), Read(x0 + 1, y0), fx);
            Color b = Color.Lerp(Read(x0, y0 + 1), Read(x0 + 1, y0 + 1), fx);
            return Color.Lerp(a, b, fy);
        }
    }

    public class Texture2D : Texture
    {
        [SerializeField] TextureFormat m_Format = TextureFormat.RGBA32;

        /// <summary>Blank placeholder (what Resources.Load gives for art no one registered).</summary>
        public Texture2D() : this(2, 2) { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// The mipmap flag is ignored and only one pixel level is kept, unlike Unity, which builds
        /// a mip chain when the flag is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            m_Format = format;
            Allocate(width, height, HasAlpha ? Color.clear : Color.black);
        }

        bool HasAlpha => m_Format != TextureFormat.RGB24 && m_Format != TextureFormat.RGB565;

        internal override void Write(int x, int y, Color c)
        {
            if (!HasAlpha) c.a = 1f;
            base.Write(x, y, c);
        }

        public Color GetPixel(int x, int y) => Read(x, y);
        public Color[] GetPixels() => (Color[])m_Pixels.Clone();
        public void SetPixel(int x, int y, Color color) => Write(x, y, color);
        public void SetPixels(Color[] colors)
        {
            for (int y = 0; y < m_Height; y++)
                for (int x = 0; x < m_Width; x++) Write(x, y, colors[y * m_Width + x]);
        }
        /// <summary>Unity uploads to the GPU here; the pixels are already live.</summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }

        /// <summary>Copies a rectangle of RenderTexture.active (the screen when none: nothing is drawn there, so black).</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            var src = RenderTexture.active;
            int sx = (int)source.x, sy = (int)source.y, w = (int)source.width, h = (int)source.height;
            for (int j = 0; j < h; j++)
                for (int i = 0; i < w; i++)
                {
                    int x = sx + i, y = sy + j;
                    if (src == null) { if (x < Screen.width && y < Screen.height && x >= 0 && y >= 0) Write(destX + i, destY + j, Color.black); }
                    else if (x >= 0 && y >= 0 && x < src.width && y < src.height) Write(destX + i, destY + j, src.m_Pixels[y * src.width + x]);
                }
        }

        // Encoding: stb wants rows top first; Unity keeps row 0 at the bottom.
        byte[] ToBytes(int channels)
        {
            var data = new byte[m_Width * m_Height * channels];
            for (int y = 0; y < m_Height; y++)
                for (int x = 0; x < m_Width; x++)
                {
                    Color32 c = m_Pixels[y * m_Width + x];
                    int o = ((m_Height - 1 - y) * m_Width + x) * channels;
                    data[o] = c.r; data[o + 1] = c.g; data[o + 2] = c.b;
                    if (channels == 4) data[o + 3] = c.a;
                }
            return data;
        }

        public byte[] EncodeToPNG()
        {
            using var ms = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WritePng(ToBytes(4), m_Width, m_Height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
            return ms.ToArray();
        }

        public byte[] EncodeToJPG(int quality = 75)
        {
            using var ms = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WriteJpg(ToBytes(3), m_Width, m_Height, StbImageWriteSharp.ColorComponents.RedGreenBlue, ms, quality);
            return ms.ToArray();
        }

        /// <summary>Decodes PNG/JPG bytes into this texture, resizing it; false if they are not an image.</summary>
        public bool LoadImage(byte[] data, bool markNonReadable = false)
        {
            StbImageSharp.ImageResult img;
            try { img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch { return false; }
            if (img == null) return false;
            Allocate(img.Width, img.Height, Color.clear);
            for (int y = 0; y < m_Height; y++)
                for (int x = 0; x < m_Width; x++)
                {
                    int o = ((m_Height - 1 - y) * m_Width + x) * 4;
                    m_Pixels[y * m_Width + x] = new Color32(img.Data[o], img.Data[o + 1], img.Data[o + 2], img.Data[o + 3]);
                }
            return true;
        }
    }
}
