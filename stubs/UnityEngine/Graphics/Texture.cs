// Stand-in for Unity's engine (no rendering: textures, meshes and materials hold data only; cameras do their projection math).
// Texture, Texture2D (a real pixel buffer; PNG/JPEG coded with System.Drawing), ImageConversion, Sprite.
// Pixel rows run bottom-up as in Unity: index = y * width + x, y = 0 is the bottom row.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14,
        RHalf = 15, RGHalf = 16, RGBAHalf = 17, RFloat = 18, RGFloat = 19, RGBAFloat = 20, YUY2 = 21, RGB9e5Float = 22, BC6H = 24, BC7 = 25, BC4 = 26, BC5 = 27,
        DXT1Crunched = 28, DXT5Crunched = 29, ETC_RGB4 = 34, EAC_R = 41, ETC2_RGB = 45, ETC2_RGBA8 = 47, ASTC_4x4 = 48, RG16 = 62, R8 = 63, RGBA64 = 74
    }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
    public enum SpriteMeshType { FullRect = 0, Tight = 1 }
    public enum SpritePackingMode { Tight = 0, Rectangle = 1 }
    public enum SpriteAlignment { Center = 0, TopLeft = 1, TopCenter = 2, TopRight = 3, LeftCenter = 4, RightCenter = 5, BottomLeft = 6, BottomCenter = 7, BottomRight = 8, Custom = 9 }

    public class Texture : Object
    {
        internal int m_Width, m_Height;
        protected Texture() { }
        public virtual int width { get => m_Width; set => throw new NotSupportedException("Texture.width is read-only for this texture type"); }
        public virtual int height { get => m_Height; set => throw new NotSupportedException("Texture.height is read-only for this texture type"); }
        public virtual Rendering.TextureDimension dimension { get => Rendering.TextureDimension.Tex2D; set { } }
        public virtual bool isReadable => true;
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapModeU { get; set; }
        public TextureWrapMode wrapModeV { get; set; }
        public TextureWrapMode wrapModeW { get; set; }
        public TextureWrapMode wrapMode { get => wrapModeU; set { wrapModeU = wrapModeV = wrapModeW = value; } }
        public int anisoLevel { get; set; } = 1;
        public float mipMapBias { get; set; }
        public virtual int mipmapCount => 1;
        public Vector2 texelSize => new Vector2(1f / width, 1f / height);
        public uint updateCount { get; private set; }
        public void IncrementUpdateCount() => updateCount++;
        /// <summary>
        /// Always IntPtr.Zero, since no GPU texture exists here. Unity returns the graphics API's
        /// native handle for the texture.
        /// </summary>
        public IntPtr GetNativeTexturePtr() => IntPtr.Zero;
        public static int masterTextureLimit { get; set; }
        public static AnisotropicFiltering anisotropicFiltering { get; set; } = AnisotropicFiltering.Enable;

        internal static int MipCount(int w, int h) { int n = 1; while (w > 1 || h > 1) { w = Math.Max(1, w / 2); h = Math.Max(1, h / 2); n++; } return n; }
        internal static int WrapCoord(int c, int size, TextureWrapMode mode)
        {
            switch (mode)
            {
                case TextureWrapMode.Repeat: c %= size; return c < 0 ? c + size : c;
                case TextureWrapMode.Mirror: { int p = size * 2; c %= p; if (c < 0) c += p; return c < size ? c : p - 1 - c; }
                case TextureWrapMode.MirrorOnce: c = c < 0 ? -c - 1 : c; return Math.Min(c, size - 1);
                default: return c < 0 ? 0 : c >= size ? size - 1 : c;
            }
        }
    }
    public enum AnisotropicFiltering { Disable = 0, Enable = 1, ForceEnable = 2 }

    public sealed class Texture2D : Texture
    {
        internal Color[] m_Pixels;
        bool m_Readable = true;
        int m_MipCount = 1;
        public TextureFormat format { get; private set; }
        public override int mipmapCount => m_MipCount;
        public override bool isReadable => m_Readable;
        public bool alphaIsTransparency { get; set; }
        public bool isDataSRGB => !linear;
        internal bool linear;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true, false) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
            : this(width, height, textureFormat, mipChain ? -1 : 1, linear) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, int mipCount, bool linear)
        {
            if (width <= 0 || height <= 0) throw new ArgumentException("Texture dimensions must be positive: " + width + "x" + height);
            this.linear = linear;
            Init(width, height, textureFormat, mipCount);
        }
        void Init(int w, int h, TextureFormat fmt, int mipCount)
        {
            m_Width = w; m_Height = h; format = fmt;
            m_MipCount = mipCount < 0 ? MipCount(w, h) : Math.Max(1, mipCount);
            m_Pixels = new Color[w * h];
        }

        static Texture2D s_White, s_Black, s_Gray, s_Red, s_Normal;
        static Texture2D Solid(ref Texture2D cache, string name, Color c)
        {
            if (cache != null) return cache;
            var t = new Texture2D(4, 4, TextureFormat.RGBA32, false) { name = name };
            for (int i = 0; i < t.m_Pixels.Length; i++) t.m_Pixels[i] = c;
            return cache = t;
        }
        public static Texture2D whiteTexture => Solid(ref s_White, "UnityWhite", Color.white);
        public static Texture2D blackTexture => Solid(ref s_Black, "UnityBlack", new Color(0f, 0f, 0f, 1f));
        public static Texture2D grayTexture => Solid(ref s_Gray, "UnityGrey", new Color(0.5f, 0.5f, 0.5f, 0.5f));
        public static Texture2D redTexture => Solid(ref s_Red, "UnityRed", Color.red);
        public static Texture2D normalTexture => Solid(ref s_Normal, "UnityNormalMap", new Color(0.5f, 0.5f, 1f, 0.5f));

        void CheckReadable()
        {
            if (!m_Readable) throw new ArgumentException("Texture '" + name + "' is not readable, the texture memory can not be accessed from scripts.");
        }
        bool HasAlpha => format != TextureFormat.RGB24 && format != TextureFormat.RGB565 && format != TextureFormat.DXT1 && format != TextureFormat.ETC_RGB4
                         && format != TextureFormat.ETC2_RGB && format != TextureFormat.R8 && format != TextureFormat.R16 && format != TextureFormat.RG16
                         && format != TextureFormat.RHalf && format != TextureFormat.RGHalf && format != TextureFormat.RFloat && format != TextureFormat.RGFloat && format != TextureFormat.BC4 && format != TextureFormat.BC5;
        bool IsFloat => format == TextureFormat.RHalf || format == TextureFormat.RGHalf || format == TextureFormat.RGBAHalf || format == TextureFormat.RFloat
                        || format == TextureFormat.RGFloat || format == TextureFormat.RGBAFloat || format == TextureFormat.BC6H || format == TextureFormat.RGB9e5Float;
        // What the texture's format can hold of a colour.
        internal Color Store(Color c)
        {
            if (format == TextureFormat.Alpha8) return new Color(1f, 1f, 1f, ((Color)(Color32)c).a);
            if (!IsFloat) c = (Color32)c;
            if (format == TextureFormat.R8 || format == TextureFormat.R16 || format == TextureFormat.RHalf || format == TextureFormat.RFloat || format == TextureFormat.BC4) { c.g = 0f; c.b = 0f; }
            if (format == TextureFormat.RG16 || format == TextureFormat.RGHalf || format == TextureFormat.RGFloat || format == TextureFormat.BC5) c.b = 0f;
            if (!HasAlpha) c.a = 1f;
            return c;
        }

        public Color GetPixel(int x, int y) { CheckReadable(); return m_Pixels[WrapCoord(y, m_Height, wrapModeV) * m_Width + WrapCoord(x, m_Width, wrapModeU)]; }
        /// <summary>
        /// Only one level of pixels is stored, so this overload and the other mip overloads ignore
        /// the mip level, for reads and writes alike. Unity reads or writes the level given.
        /// </summary>
        public Color GetPixel(int x, int y, int mipLevel) => GetPixel(x, y);
        public Color GetPixelBilinear(float u, float v)
        {
            float fx = u * m_Width - 0.5f, fy = v * m_Height - 0.5f;
            int x0 = (int)Math.Floor(fx), y0 = (int)Math.Floor(fy);
            float tx = fx - x0, ty = fy - y0;
            Color a = Color.LerpUnclamped(GetPixel(x0, y0), GetPixel(x0 + 1, y0), tx);
            Color b = Color.LerpUnclamped(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), tx);
            return Color.LerpUnclamped(a, b, ty);
        }
        public Color GetPixelBilinear(float u, float v, int mipLevel) => GetPixelBilinear(u, v);
        public Color[] GetPixels() => GetPixels(0);
        public Color[] GetPixels(int miplevel) { CheckReadable(); return (Color[])m_Pixels.Clone(); }
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight) => GetPixels(x, y, blockWidth, blockHeight, 0);
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight, int miplevel)
        {
            CheckReadable();
            if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > m_Width || y + blockHeight > m_Height)
                throw new ArgumentException("Texture rectangle is out of bounds (" + x + " + " + blockWidth + " > " + m_Width + " or " + y + " + " + blockHeight + " > " + m_Height + ")");
            var r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++) Array.Copy(m_Pixels, (y + j) * m_Width + x, r, j * blockWidth, blockWidth);
            return r;
        }
        public Color32[] GetPixels32() => GetPixels32(0);
        public Color32[] GetPixels32(int miplevel)
        {
            CheckReadable();
            var r = new Color32[m_Pixels.Length];
            for (int i = 0; i < r.Length; i++) r[i] = m_Pixels[i];
            return r;
        }

        public void SetPixel(int x, int y, Color color)
        {
            CheckReadable();
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return; // Unity ignores writes outside the texture
            m_Pixels[y * m_Width + x] = Store(color);
        }
        public void SetPixel(int x, int y, Color color, int mipLevel) => SetPixel(x, y, color);
        public void SetPixels(Color[] colors) => SetPixels(colors, 0);
        public void SetPixels(Color[] colors, int miplevel) => SetPixels(0, 0, m_Width, m_Height, colors, miplevel);
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors) => SetPixels(x, y, blockWidth, blockHeight, colors, 0);
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors, int miplevel)
        {
            CheckReadable();
            if (colors == null) throw new ArgumentNullException(nameof(colors));
            if (colors.Length < blockWidth * blockHeight) throw new ArgumentException("Array size must be at least width*height");
            if (x < 0 || y < 0 || x + blockWidth > m_Width || y + blockHeight > m_Height) throw new ArgumentException("Texture rectangle is out of bounds");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    m_Pixels[(y + j) * m_Width + x + i] = Store(colors[j * blockWidth + i]);
        }
        public void SetPixels32(Color32[] colors) => SetPixels32(colors, 0);
        public void SetPixels32(Color32[] colors, int miplevel) => SetPixels32(0, 0, m_Width, m_Height, colors, miplevel);
        public void SetPixels32(int x, int y, int blockWidth, int blockHeight, Color32[] colors) => SetPixels32(x, y, blockWidth, blockHeight, colors, 0);
        public void SetPixels32(int x, int y, int blockWidth, int blockHeight, Color32[] colors, int miplevel)
        {
            if (colors == null) throw new ArgumentNullException(nameof(colors));
            var c = new Color[colors.Length];
            for (int i = 0; i < c.Length; i++) c[i] = colors[i];
            SetPixels(x, y, blockWidth, blockHeight, c, miplevel);
        }

        public void Apply() => Apply(true, false);
        public void Apply(bool updateMipmaps) => Apply(updateMipmaps, false);
        /// <summary>
        /// Only bumps updateCount and may drop readability: no mip levels are rebuilt and nothing
        /// is uploaded. Unity copies the pixels to the GPU and, when asked, regenerates the
        /// mipmaps.
        /// </summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
        {
            CheckReadable();
            IncrementUpdateCount();
            if (makeNoLongerReadable) m_Readable = false;
        }

        public bool Reinitialize(int width, int height) => Reinitialize(width, height, format, m_MipCount > 1);
        public bool Reinitialize(int width, int height, TextureFormat format, bool hasMipMap)
        {
            if (!m_Readable) throw new UnityException("Texture '" + name + "' is not readable, Reinitialize can not be called on it.");
            if (width <= 0 || height <= 0) return false;
            Init(width, height, format, hasMipMap ? -1 : 1);
            return true;
        }
        public bool Resize(int width, int height) => Reinitialize(width, height);
        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) => Reinitialize(width, height, format, hasMipMap);

        // Copies from RenderTexture.active (or the screen's buffer when none is active) into this texture.
        public void ReadPixels(Rect source, int destX, int destY) => ReadPixels(source, destX, destY, true);
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            CheckReadable();
            RenderTexture src = RenderTexture.active ?? RenderTexture.ScreenBuffer;
            Color[] sp = src.Pixels;
            int sx = (int)source.x, sy = (int)source.y, w = (int)source.width, h = (int)source.height;
            for (int j = 0; j < h; j++)
                for (int i = 0; i < w; i++)
                {
                    int rx = sx + i, ry = sy + j, dx = destX + i, dy = destY + j;
                    if (rx < 0 || ry < 0 || rx >= src.width || ry >= src.height || dx < 0 || dy < 0 || dx >= m_Width || dy >= m_Height) continue;
                    m_Pixels[dy * m_Width + dx] = Store(sp[ry * src.width + rx]);
                }
        }

        /// <summary>
        /// Writes only the one stored level. Formats without a case here, such as RGB565, the
        /// half-float formats and the compressed formats, come out as four RGBA bytes per pixel.
        /// Unity returns the bytes in the texture's own layout, with every mip level.
        /// </summary>
        public byte[] GetRawTextureData()
        {
            CheckReadable();
            int bpp = BytesPerPixel(format);
            var data = new byte[m_Pixels.Length * bpp];
            for (int i = 0; i < m_Pixels.Length; i++)
            {
                Color32 c = m_Pixels[i]; int o = i * bpp;
                switch (format)
                {
                    case TextureFormat.Alpha8: data[o] = c.a; break;
                    case TextureFormat.R8: data[o] = c.r; break;
                    case TextureFormat.RGB24: data[o] = c.r; data[o + 1] = c.g; data[o + 2] = c.b; break;
                    case TextureFormat.ARGB32: data[o] = c.a; data[o + 1] = c.r; data[o + 2] = c.g; data[o + 3] = c.b; break;
                    case TextureFormat.BGRA32: data[o] = c.b; data[o + 1] = c.g; data[o + 2] = c.r; data[o + 3] = c.a; break;
                    case TextureFormat.RGBAFloat:
                        Buffer.BlockCopy(new[] { m_Pixels[i].r, m_Pixels[i].g, m_Pixels[i].b, m_Pixels[i].a }, 0, data, o, 16); break;
                    default: data[o] = c.r; data[o + 1] = c.g; data[o + 2] = c.b; data[o + 3] = c.a; break;
                }
            }
            return data;
        }
        /// <summary>
        /// Reads the same layout that GetRawTextureData writes, and the size check follows it. A
        /// 4x4 DXT1 texture without mipmaps needs 64 bytes here, where Unity takes the 8-byte
        /// compressed block.
        /// </summary>
        public void LoadRawTextureData(byte[] data)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            int bpp = BytesPerPixel(format);
            if (data.Length < m_Pixels.Length * bpp) throw new UnityException("LoadRawTextureData: not enough data provided (will result in overread).");
            for (int i = 0; i < m_Pixels.Length; i++)
            {
                int o = i * bpp; Color c;
                switch (format)
                {
                    case TextureFormat.Alpha8: c = new Color32(255, 255, 255, data[o]); break;
                    case TextureFormat.R8: c = new Color32(data[o], 0, 0, 255); break;
                    case TextureFormat.RGB24: c = new Color32(data[o], data[o + 1], data[o + 2], 255); break;
                    case TextureFormat.ARGB32: c = new Color32(data[o + 1], data[o + 2], data[o + 3], data[o]); break;
                    case TextureFormat.BGRA32: c = new Color32(data[o + 2], data[o + 1], data[o], data[o + 3]); break;
                    case TextureFormat.RGBAFloat: c = new Color(BitConverter.ToSingle(data, o), BitConverter.ToSingle(data, o + 4), BitConverter.ToSingle(data, o + 8), BitConverter.ToSingle(data, o + 12)); break;
                    default: c = new Color32(data[o], data[o + 1], data[o + 2], data[o + 3]); break;
                }
                m_Pixels[i] = Store(c);
            }
        }
        static int BytesPerPixel(TextureFormat f)
        {
            switch (f)
            {
                case TextureFormat.Alpha8: case TextureFormat.R8: return 1;
                case TextureFormat.RGB24: return 3;
                case TextureFormat.RGBAFloat: return 16;
                default: return 4;
            }
        }

        // PNG or JPEG data into this texture (Unity reads no other format); it takes the image's size and, as in Unity 2020,
        // the format becomes RGB24 for a JPG and ARGB32 for a PNG (DXT1/DXT5 stay compressed: DXT1 for a JPG, DXT5 for a PNG).
        public bool LoadImage(byte[] data) => LoadImage(data, false);
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (data == null || data.Length < 4 || !m_Readable) return false;
            bool png = data[0] == 0x89 && data[1] == 0x50 && data[2] == 0x4E && data[3] == 0x47;
            bool jpg = data[0] == 0xFF && data[1] == 0xD8;
            if (!png && !jpg) return false;
            Color32[] px; int w, h;
            try { px = ImageCodec.Decode(data, out w, out h); }
            catch (Exception) { return false; }
            bool dxt = format == TextureFormat.DXT1 || format == TextureFormat.DXT5;
            var fmt = dxt ? (jpg ? TextureFormat.DXT1 : TextureFormat.DXT5) : (jpg ? TextureFormat.RGB24 : TextureFormat.ARGB32);
            Init(w, h, fmt, m_MipCount > 1 ? -1 : 1);
            for (int i = 0; i < px.Length; i++) m_Pixels[i] = Store(px[i]);
            IncrementUpdateCount();
            if (markNonReadable) m_Readable = false;
            return true;
        }
        public byte[] EncodeToPNG() { CheckReadable(); return ImageCodec.Encode(GetPixels32(), m_Width, m_Height, ImageFormat.Png, 100); }
        public byte[] EncodeToJPG() => EncodeToJPG(75);
        public byte[] EncodeToJPG(int quality) { CheckReadable(); return ImageCodec.Encode(GetPixels32(), m_Width, m_Height, ImageFormat.Jpeg, Mathf.Clamp(quality, 1, 100)); }
        public byte[] EncodeToTGA()
        {
            CheckReadable();
            var px = GetPixels32();
            var ms = new MemoryStream();
            var header = new byte[18]; header[2] = 2; header[12] = (byte)m_Width; header[13] = (byte)(m_Width >> 8); header[14] = (byte)m_Height; header[15] = (byte)(m_Height >> 8); header[16] = 32; header[17] = 8;
            ms.Write(header, 0, 18);
            foreach (var c in px) { ms.WriteByte(c.b); ms.WriteByte(c.g); ms.WriteByte(c.r); ms.WriteByte(c.a); }
            return ms.ToArray();
        }
        /// <summary>
        /// Empty body: the format and pixels stay as they are, whereas Unity converts the texture
        /// to a compressed format.
        /// </summary>
        public void Compress(bool highQuality) { }
    }

    // The image coding behind Texture2D: System.Drawing (libgdiplus under Mono).
    internal static class ImageCodec
    {
        internal static Color32[] Decode(byte[] data, out int w, out int h)
        {
            using (var ms = new MemoryStream(data))
            using (var img = Image.FromStream(ms))
            using (var bmp = new Bitmap(img.Width, img.Height, PixelFormat.Format32bppArgb))
            {
                using (var g = System.Drawing.Graphics.FromImage(bmp)) { g.Clear(System.Drawing.Color.Transparent); g.DrawImage(img, 0, 0, img.Width, img.Height); }
                w = bmp.Width; h = bmp.Height;
                var bd = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                var buf = new byte[bd.Stride * h];
                Marshal.Copy(bd.Scan0, buf, 0, buf.Length);
                int stride = bd.Stride;
                bmp.UnlockBits(bd);
                var px = new Color32[w * h];
                for (int y = 0; y < h; y++)
                {
                    int row = (h - 1 - y) * stride; // image rows run top-down, texture rows bottom-up
                    for (int x = 0; x < w; x++) { int o = row + x * 4; px[y * w + x] = new Color32(buf[o + 2], buf[o + 1], buf[o], buf[o + 3]); }
                }
                return px;
            }
        }
        internal static byte[] Encode(Color32[] px, int w, int h, ImageFormat fmt, int quality)
        {
            using (var bmp = new Bitmap(w, h, PixelFormat.Format32bppArgb))
            {
                var bd = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                var buf = new byte[bd.Stride * h];
                for (int y = 0; y < h; y++)
                {
                    int row = (h - 1 - y) * bd.Stride;
                    for (int x = 0; x < w; x++) { var c = px[y * w + x]; int o = row + x * 4; buf[o] = c.b; buf[o + 1] = c.g; buf[o + 2] = c.r; buf[o + 3] = c.a; }
                }
                Marshal.Copy(buf, 0, bd.Scan0, buf.Length);
                bmp.UnlockBits(bd);
                using (var ms = new MemoryStream())
                {
                    if (fmt.Guid == ImageFormat.Jpeg.Guid)
                    {
                        ImageCodecInfo codec = null;
                        foreach (var c in ImageCodecInfo.GetImageEncoders()) if (c.FormatID == ImageFormat.Jpeg.Guid) codec = c;
                        using (var rgb = new Bitmap(w, h, PixelFormat.Format24bppRgb))
                        {
                            using (var g = System.Drawing.Graphics.FromImage(rgb)) g.DrawImage(bmp, 0, 0, w, h);
                            var ep = new EncoderParameters(1);
                            ep.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)quality);
                            if (codec != null) rgb.Save(ms, codec, ep); else rgb.Save(ms, ImageFormat.Jpeg);
                        }
                    }
                    else bmp.Save(ms, fmt);
                    return ms.ToArray();
                }
            }
        }
    }

    public static class ImageConversion
    {
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable) => tex.LoadImage(data, markNonReadable);
        public static bool LoadImage(this Texture2D tex, byte[] data) => tex.LoadImage(data, false);
        public static byte[] EncodeToPNG(this Texture2D tex) => tex.EncodeToPNG();
        public static byte[] EncodeToJPG(this Texture2D tex, int quality) => tex.EncodeToJPG(quality);
        public static byte[] EncodeToJPG(this Texture2D tex) => tex.EncodeToJPG();
        public static byte[] EncodeToTGA(this Texture2D tex) => tex.EncodeToTGA();
    }

    public sealed class Sprite : Object
    {
        Sprite() { }
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        public Vector2 textureRectOffset => Vector2.zero;
        public Vector2 pivot { get; private set; } // in pixels, from the rect's bottom-left corner
        public float pixelsPerUnit { get; private set; }
        public Vector4 border { get; private set; }
        /// <summary>
        /// These three give fixed values for an unpacked sprite. In Unity they depend on whether
        /// and how the sprite was packed into an atlas.
        /// </summary>
        public bool packed => false;
        public SpritePackingMode packingMode => SpritePackingMode.Rectangle;
        public Texture2D associatedAlphaSplitTexture => null;
        public Bounds bounds
        {
            get
            {
                Vector2 size = rect.size / pixelsPerUnit;
                Vector2 c = (rect.size * 0.5f - pivot) / pixelsPerUnit;
                return new Bounds(new Vector3(c.x, c.y, 0f), new Vector3(size.x, size.y, 0f));
            }
        }
        public Vector2[] vertices
        {
            get { var b = bounds; Vector3 lo = b.min, hi = b.max; return new[] { new Vector2(lo.x, hi.y), new Vector2(hi.x, hi.y), new Vector2(lo.x, lo.y), new Vector2(hi.x, lo.y) }; }
        }
        public ushort[] triangles => new ushort[] { 0, 1, 3, 3, 2, 0 };
        public Vector2[] uv
        {
            get
            {
                float tw = texture != null ? texture.width : 1f, th = texture != null ? texture.height : 1f;
                float u0 = rect.xMin / tw, u1 = rect.xMax / tw, v0 = rect.yMin / th, v1 = rect.yMax / th;
                return new[] { new Vector2(u0, v1), new Vector2(u1, v1), new Vector2(u0, v0), new Vector2(u1, v0) };
            }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f, 0, SpriteMeshType.Tight, Vector4.zero, false);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => Create(texture, rect, pivot, pixelsPerUnit, 0, SpriteMeshType.Tight, Vector4.zero, false);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude) => Create(texture, rect, pivot, pixelsPerUnit, extrude, SpriteMeshType.Tight, Vector4.zero, false);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType) => Create(texture, rect, pivot, pixelsPerUnit, extrude, meshType, Vector4.zero, false);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border) => Create(texture, rect, pivot, pixelsPerUnit, extrude, meshType, border, false);
        /// <summary>
        /// The mesh type, extrude and fallback-physics arguments are ignored, so every sprite is
        /// the four-corner quad given by vertices and triangles. In Unity the default Tight type
        /// builds a mesh that follows the texture's alpha outline.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border, bool generateFallbackPhysicsShape)
        {
            if (texture == null) return null;
            if (rect.xMax > texture.width || rect.yMax > texture.height || rect.x < 0 || rect.y < 0)
                throw new ArgumentException("Could not create sprite (" + rect.x + ", " + rect.y + ", " + rect.width + ", " + rect.height + ") from a " + texture.width + "x" + texture.height + " texture.");
            if (pixelsPerUnit <= 0f) throw new ArgumentException("Sprite pixelsPerUnit must be greater than zero.");
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, border = border, name = "" };
        }
    }
}
