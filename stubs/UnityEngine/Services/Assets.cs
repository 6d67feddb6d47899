// Stand-in for Unity's asset types TextAsset, Texture, Texture2D, Font and the texture enums: plain state holders (LoadImage reads PNG/JPEG sizes).
using System;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14,
        PVRTC_RGB2 = 30, PVRTC_RGBA2 = 31, PVRTC_RGB4 = 32, PVRTC_RGBA4 = 33, ETC_RGB4 = 34, ETC2_RGB = 45, ETC2_RGBA8 = 47
    }

    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }

    public class TextAsset : Object
    {
        private byte[] mBytes;
        private string mText;

        public TextAsset() : this("") { }

        public TextAsset(string text)
        {
            mText = text ?? "";
            mBytes = Encoding.UTF8.GetBytes(mText);
        }

        public TextAsset(string name, byte[] bytes)
        {
            this.name = name;
            mBytes = bytes ?? new byte[0];
        }

        public byte[] bytes => mBytes;
        public string text => mText ??= Encoding.UTF8.GetString(mBytes).TrimStart('\uFEFF');
        public override string ToString() => text;
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
        public int anisoLevel { get; set; } = 1;
    }

    public class Texture2D : Texture
    {
        private Color[] mPixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height, format, mipmap, false) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
        {
            this.width = width;
            this.height = height;
            this.format = format;
            mipmapCount = mipmap ? 1 + (int)Math.Floor(Math.Log(Math.Max(1, Math.Max(width, height)), 2)) : 1;
        }

        public TextureFormat format { get; private set; }
        public int mipmapCount { get; private set; }

        public Color GetPixel(int x, int y)
        {
            if (width <= 0 || height <= 0) return Color.clear;
            if (wrapMode == TextureWrapMode.Repeat)
            {
                x = ((x % width) + width) % width;
                y = ((y % height) + height) % height;
            }
            else
            {
                x = Math.Clamp(x, 0, width - 1);
                y = Math.Clamp(y, 0, height - 1);
            }
            return mPixels == null ? Color.clear : mPixels[y * width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= width || y >= height) return;
            Pixels()[y * width + x] = color;
        }

        public Color[] GetPixels() => (Color[])Pixels().Clone();
        /// <summary>
        /// The mip level is ignored and level 0 is always returned, whereas Unity returns the
        /// pixels of the requested mip level.
        /// </summary>
        public Color[] GetPixels(int miplevel) => GetPixels();

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] block = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) block[j * blockWidth + i] = GetPixel(x + i, y + j);
            return block;
        }

        public void SetPixels(Color[] colors) => SetPixels(0, 0, width, height, colors);
        /// <summary>
        /// The mip level is ignored and the colors go to level 0, where Unity writes the requested
        /// mip level.
        /// </summary>
        public void SetPixels(Color[] colors, int miplevel) => SetPixels(colors);

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            if (colors == null || colors.Length < blockWidth * blockHeight) throw new ArgumentException("Array size must be at least width*height");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }

        /// <summary>
        /// The Apply overloads do nothing in this stub: pixels live only in the managed array,
        /// where Unity uploads them to the GPU.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        public bool Resize(int width, int height) => Resize(width, height, format, mipmapCount > 1);

        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
        {
            this.width = width;
            this.height = height;
            this.format = format;
            mPixels = null;
            return true;
        }

        public bool LoadImage(byte[] data) => LoadImage(data, false);

        /// <summary>
        /// Unlike Unity, no pixels are decoded: only width and height are read, from the PNG IHDR
        /// chunk or the first JPEG frame header. Reads after a load give all-zero colors, because
        /// the pixel array is rebuilt empty at the new size. For example, a 300×200 PNG gives width
        /// 300, height 200 and RGBA32, and a JPEG gives RGB24.
        /// </summary>
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            mPixels = null;
            if (ImageSize(data, out int w, out int h, out bool png))
            {
                width = w;
                height = h;
                format = png ? TextureFormat.RGBA32 : TextureFormat.RGB24;
                return true;
            }
            width = 8;
            height = 8;
            return false;
        }

        private Color[] Pixels() => mPixels ??= new Color[Math.Max(0, width) * Math.Max(0, height)];

        private static bool ImageSize(byte[] d, out int w, out int h, out bool png)
        {
            w = h = 0;
            png = false;
            if (d == null) return false;
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G' && d[12] == 'I' && d[13] == 'H' && d[14] == 'D' && d[15] == 'R')
            {
                w = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
                h = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
                png = true;
                return w > 0 && h > 0;
            }
            if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return false;
            int p = 2;
            while (p + 9 < d.Length)
            {
                if (d[p] != 0xFF) return false;
                byte marker = d[p + 1];
                if (marker == 0xFF) { p++; continue; }
                int length = d[p + 2] << 8 | d[p + 3];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    h = d[p + 5] << 8 | d[p + 6];
                    w = d[p + 7] << 8 | d[p + 8];
                    return w > 0 && h > 0;
                }
                p += 2 + length;
            }
            return false;
        }
    }

    public class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
        public Material material { get; set; }
    }
}
