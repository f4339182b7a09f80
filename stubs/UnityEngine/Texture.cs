// Stand-in for the Unity engine: textures, with pixels kept in memory, 8 bits a channel.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity textures by keeping every texture's pixels in one managed byte array, four
    /// bytes a pixel whatever the format, where Unity stores Alpha8 in one byte a pixel and RGB24
    /// in three; this enum has only three of Unity's formats, with Unity's numbers for them.
    /// </summary>
    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4
    }

    public class Texture : Object
    {
        internal int m_width;
        internal int m_height;

        public int width
        {
            get { return m_width; }
        }

        public int height
        {
            get { return m_height; }
        }
    }

    public class Texture2D : Texture
    {
        readonly TextureFormat m_format;
        // Four bytes a pixel (r, g, b, a), row after row from the bottom one.
        byte[] m_data;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true, false)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            if (width <= 0 || height <= 0)
            {
                throw new ArgumentException("Failed to create texture because of invalid parameters.");
            }
            // mipChain and linear are ignored here: no mipmap levels are made and no colour space
            // is applied, unlike Unity, which builds a mipmap chain when mipChain is true.
            m_format = textureFormat;
            Allocate(width, height);
        }

        void Allocate(int width, int height)
        {
            m_width = width;
            m_height = height;
            m_data = new byte[width * height * 4];
            byte[] blank = Encode(Color.clear);
            for (int i = 0; i < m_data.Length; i += 4)
            {
                Buffer.BlockCopy(blank, 0, m_data, i, 4);
            }
        }

        static byte ToByte(float f)
        {
            return (byte)Math.Round(Mathf.Clamp01(f) * 255f);
        }

        /// <summary>
        /// The bytes the format keeps of a colour: RGB24 has no alpha (read as 1), Alpha8 only
        /// alpha (colour read as white).
        /// </summary>
        byte[] Encode(Color c)
        {
            switch (m_format)
            {
                case TextureFormat.Alpha8:
                    return new byte[] { 255, 255, 255, ToByte(c.a) };
                case TextureFormat.RGB24:
                    return new byte[] { ToByte(c.r), ToByte(c.g), ToByte(c.b), 255 };
                default:
                    return new byte[] { ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a) };
            }
        }

        Color Read(int x, int y)
        {
            int i = (y * m_width + x) * 4;
            return new Color(m_data[i] / 255f, m_data[i + 1] / 255f, m_data[i + 2] / 255f, m_data[i + 3] / 255f);
        }

        void Write(int x, int y, Color c)
        {
            int i = (y * m_width + x) * 4;
            if (m_format == TextureFormat.Alpha8)
            {
                m_data[i] = 255;
                m_data[i + 1] = 255;
                m_data[i + 2] = 255;
                m_data[i + 3] = ToByte(c.a);
                return;
            }
            m_data[i] = ToByte(c.r);
            m_data[i + 1] = ToByte(c.g);
            m_data[i + 2] = ToByte(c.b);
            m_data[i + 3] = m_format == TextureFormat.RGB24 ? (byte)255 : ToByte(c.a);
        }

        /// <summary>
        /// Sets one pixel; (0, 0) is the bottom-left one. Outside the texture nothing happens.
        /// </summary>
        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_width || y >= m_height)
            {
                return;
            }
            Write(x, y, color);
        }

        /// <summary>
        /// One pixel; coordinates outside the texture are clamped to its edge.
        /// </summary>
        public Color GetPixel(int x, int y)
        {
            // Coordinates are always clamped here, and so are those of GetPixelBilinear, which
            // reads through this method; Unity clamps or repeats them depending on the texture's
            // wrap mode.
            return Read(ClampIndex(x, m_width), ClampIndex(y, m_height));
        }

        static int ClampIndex(int i, int size)
        {
            return i < 0 ? 0 : (i >= size ? size - 1 : i);
        }

        public Color[] GetPixels()
        {
            Color[] pixels = new Color[m_width * m_height];
            for (int y = 0; y < m_height; y++)
            {
                for (int x = 0; x < m_width; x++)
                {
                    pixels[y * m_width + x] = Read(x, y);
                }
            }
            return pixels;
        }

        /// <summary>
        /// Colour at normalised coordinates (u, v), blended between the four nearest pixel
        /// centres; outside the texture the edge pixels are used.
        /// </summary>
        public Color GetPixelBilinear(float u, float v)
        {
            float x = u * m_width - 0.5f;
            float y = v * m_height - 0.5f;
            int x0 = (int)Math.Floor(x);
            int y0 = (int)Math.Floor(y);
            float fx = x - x0;
            float fy = y - y0;
            Color c00 = GetPixel(x0, y0);
            Color c10 = GetPixel(x0 + 1, y0);
            Color c01 = GetPixel(x0, y0 + 1);
            Color c11 = GetPixel(x0 + 1, y0 + 1);
            Color bottom = Color.LerpUnclamped(c00, c10, fx);
            Color top = Color.LerpUnclamped(c01, c11, fx);
            return Color.LerpUnclamped(bottom, top, fy);
        }

        /// <summary>
        /// Pixels are always current here: nothing to upload.
        /// </summary>
        public void Apply()
        {
        }

        /// <summary>
        /// Packs the textures into this one, which is resized to the smallest power-of-two atlas
        /// found by a shelf packer (tallest first, padding pixels apart); if they cannot fit within
        /// maximumAtlasSize they are all scaled down by halves. Returns each texture's rect in
        /// 0..1 atlas coordinates (an empty rect for a null texture).
        /// </summary>
        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize, bool makeNoLongerReadable)
        {
            // makeNoLongerReadable is ignored here, so the atlas stays readable; in Unity, passing
            // true frees the texture's memory copy after packing.
            if (textures == null)
            {
                throw new ArgumentNullException("textures");
            }
            int n = textures.Length;
            Rect[] rects = new Rect[n];
            if (n == 0)
            {
                return rects;
            }
            padding = Math.Max(0, padding);
            int maxSize = Math.Max(1, maximumAtlasSize);
            int divisor = 1;
            int[] ws = new int[n];
            int[] hs = new int[n];
            int[] xs = new int[n];
            int[] ys = new int[n];
            int atlasWidth = 0;
            int atlasHeight = 0;
            while (true)
            {
                int widest = 1;
                for (int i = 0; i < n; i++)
                {
                    Texture2D t = textures[i];
                    ws[i] = t == null ? 0 : Math.Max(1, (t.m_width + divisor - 1) / divisor);
                    hs[i] = t == null ? 0 : Math.Max(1, (t.m_height + divisor - 1) / divisor);
                    widest = Math.Max(widest, ws[i]);
                }
                long bestArea = long.MaxValue;
                for (int w = NextPowerOfTwo(widest); w <= maxSize; w *= 2)
                {
                    int[] px = new int[n];
                    int[] py = new int[n];
                    int used = Shelf(ws, hs, padding, w, px, py);
                    int h = NextPowerOfTwo(Math.Max(1, used));
                    if (used < 0 || h > maxSize)
                    {
                        continue;
                    }
                    long area = (long)w * h;
                    if (area < bestArea || (area == bestArea && Math.Abs(w - h) < Math.Abs(atlasWidth - atlasHeight)))
                    {
                        bestArea = area;
                        atlasWidth = w;
                        atlasHeight = h;
                        Array.Copy(px, xs, n);
                        Array.Copy(py, ys, n);
                    }
                }
                if (bestArea != long.MaxValue)
                {
                    break;
                }
                if (widest == 1 && Array.TrueForAll(hs, h => h <= 1))
                {
                    throw new ArgumentException("PackTextures: " + n + " textures cannot fit in a " + maxSize + " pixel atlas.");
                }
                divisor *= 2;
            }
            Allocate(atlasWidth, atlasHeight);
            for (int i = 0; i < n; i++)
            {
                Texture2D t = textures[i];
                if (t == null)
                {
                    continue;
                }
                for (int y = 0; y < hs[i]; y++)
                {
                    for (int x = 0; x < ws[i]; x++)
                    {
                        Color c = divisor == 1 ? t.Read(x, y) : t.GetPixelBilinear((x + 0.5f) / ws[i], (y + 0.5f) / hs[i]);
                        Write(xs[i] + x, ys[i] + y, c);
                    }
                }
                rects[i] = new Rect((float)xs[i] / atlasWidth, (float)ys[i] / atlasHeight, (float)ws[i] / atlasWidth, (float)hs[i] / atlasHeight);
            }
            return rects;
        }

        /// <summary>
        /// Places the boxes on shelves of the given width, tallest first; returns the height used,
        /// or -1 if a box is wider than the shelf.
        /// </summary>
        static int Shelf(int[] ws, int[] hs, int padding, int width, int[] xs, int[] ys)
        {
            List<int> order = new List<int>();
            for (int i = 0; i < ws.Length; i++)
            {
                if (ws[i] > 0)
                {
                    order.Add(i);
                }
            }
            order.Sort((a, b) => hs[a] != hs[b] ? hs[b].CompareTo(hs[a]) : a.CompareTo(b));
            int x = 0;
            int y = 0;
            int shelfHeight = 0;
            foreach (int i in order)
            {
                if (ws[i] > width)
                {
                    return -1;
                }
                if (x > 0 && x + ws[i] > width)
                {
                    y += shelfHeight + padding;
                    x = 0;
                    shelfHeight = 0;
                }
                xs[i] = x;
                ys[i] = y;
                x += ws[i] + padding;
                shelfHeight = Math.Max(shelfHeight, hs[i]);
            }
            return y + shelfHeight;
        }

        static int NextPowerOfTwo(int v)
        {
            int p = 1;
            while (p < v)
            {
                p *= 2;
            }
            return p;
        }

        internal override Object CloneObject()
        {
            Texture2D copy = (Texture2D)base.CloneObject();
            copy.m_data = (byte[])m_data.Clone();
            return copy;
        }
    }
}
