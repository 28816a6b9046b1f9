/*
 * Decodes each frame of a GIF with System.Drawing and re-encodes it as PNG bytes, returning one
 * array per frame in frame order.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace CalraRio.Drawing
{
    /// <summary>
    /// GIF 解码：用 System.Drawing 逐帧读出 GIF，每帧存成 PNG 数据（Texture2D.LoadImage 只认 PNG/JPG）
    /// </summary>
    public static class GifUtil
    {
        public static byte[][] DeCompressGifToPngDatas(this string gifPath)
        {
            using (var gif = Image.FromFile(gifPath))
            {
                var dimension = new FrameDimension(gif.FrameDimensionsList[0]);
                var datas = new byte[gif.GetFrameCount(dimension)][];
                for (int i = 0; i < datas.Length; i++)
                {
                    // SelectActiveFrame changes which frame the image shows; copying it into a new
                    // Bitmap captures that frame before the next selection.
                    gif.SelectActiveFrame(dimension, i);
                    using (var frame = new Bitmap(gif))
                    using (var ms = new MemoryStream())
                    {
                        frame.Save(ms, ImageFormat.Png);
                        datas[i] = ms.ToArray();
                    }
                }
                return datas;
            }
        }
    }
}
