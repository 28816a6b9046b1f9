/*
 * Shrinks encoded image bytes so the longer side is at most maxSize, keeping the aspect ratio, and
 * returns them re-encoded as PNG or JPEG. Images that are already small enough are redrawn at
 * their own size and are never enlarged.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Vision.Tools
{
    /// <summary>
    /// 生成图片的缩略图
    /// </summary>
    public static class ThumbnailTools
    {
        public enum Format { JPG, PNG }

        /// <summary>
        /// 把图片数据等比缩小到长边不超过 maxSize，按 format 编码返回
        /// </summary>
        public static byte[] GetByteArrayThumbnailData(byte[] data, int maxSize, Format format)
        {
            using (var src = Image.FromStream(new MemoryStream(data)))
            {
                // Example: a 1600x900 image with maxSize 400 gives scale 0.25 and a 400x225
                // thumbnail.
                float scale = System.Math.Min(1f, (float)maxSize / System.Math.Max(src.Width, src.Height));
                int w = System.Math.Max(1, (int)(src.Width * scale)), h = System.Math.Max(1, (int)(src.Height * scale));
                using (var thumb = new Bitmap(w, h))
                using (var ms = new MemoryStream())
                {
                    using (var g = Graphics.FromImage(thumb))
                        g.DrawImage(src, 0, 0, w, h);
                    thumb.Save(ms, format == Format.PNG ? ImageFormat.Png : ImageFormat.Jpeg);
                    return ms.ToArray();
                }
            }
        }
    }
}
