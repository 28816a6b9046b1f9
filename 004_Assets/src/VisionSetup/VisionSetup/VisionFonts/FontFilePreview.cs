/*
 * Makes and caches name previews for font files. The preview is the family name drawn with
 * System.Drawing, encoded as PNG and loaded into a Unity Texture2D. Textures are cached in memory
 * by the file's md5. Init loads the stored preview rows keyed the same way.
 */
using SQLite4Unity3d;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Drawing;
using Point = System.Drawing.Point;
using Font = System.Drawing.Font;
using Color = System.Drawing.Color;
using Graphics = System.Drawing.Graphics;
using UnityEngine;
using System.Drawing.Text;
using System.Collections.Concurrent;

public class FontFilePreview
{
    [Unique]
    [PrimaryKey]
    public string md5 { get; set; }
    public byte[] thumb { get; set; }
}

public static class FontFilePreviewCollection
{
    static Dictionary<string, Texture2D> thumbs = new Dictionary<string, Texture2D>();
    static Dictionary<string, FontFilePreview> thumbDatas = new Dictionary<string, FontFilePreview>();
    /// <summary>
    /// Keeps the first row for each md5 and skips later duplicates.
    /// </summary>
    public static void Init()
    {
        var datas = objectDao.Get<FontFilePreview>();
        for (int i = 0; i < datas.Count; i++)
        {
            if (!thumbDatas.ContainsKey(datas[i].md5))
                thumbDatas.Add(datas[i].md5, datas[i]);
        }
    }
    /// <summary>
    /// Returns null for a null record or a missing file. Otherwise it returns the texture cached
    /// under the record's md5, generating it on first use.
    /// </summary>
    internal static Texture2D GetThumbnail(FontFile ff)
    {
        if (ff == null) return null;
        if (!File.Exists(ff.FilePath)) return null;
        if (!thumbs.ContainsKey(ff.md5))
        {
            // A failed generation stores null, so later calls for the same md5 return null without
            // retrying.
            thumbs.Add(ff.md5, GenThumbFor(ff.FilePath));
        }
        return thumbs[ff.md5];
    }

    private static Texture2D GenThumbFor(string filePath)
    {
        try
        {
            PrivateFontCollection pc = new PrivateFontCollection();
            pc.AddFontFile(filePath);
            var family = pc.Families[0];
            byte[] data = null;
            data = GenThumDataFor(family);
            // The 1x1 size is only a starting point. LoadImage resizes the texture to the PNG's
            // own dimensions.
            Texture2D tex2d = new Texture2D(1, 1);
            tex2d.LoadImage(data);
            return tex2d;
        }
        catch (Exception e)
        {
            Debug.LogError("Unable gen thum for " + filePath);
            Debug.LogWarning(e.ToString());
            return null;
        }
    }



    /// <summary>
    /// Measures the family name at size 15, wrapping at 512 pixels, then adds 10 pixels to each
    /// side and draws at (5,5). The result is a 5-pixel margin all round, so text measured at 80x20
    /// gives a 90x30 bitmap.
    /// </summary>
    internal static byte[] GenThumDataFor(FontFamily fontFamily)
    {
        Font font = new Font(fontFamily, 15);
        var sizef = Graphics.FromImage(new Bitmap(1, 1)).MeasureString(fontFamily.Name, font, 512);
        sizef += new SizeF(10, 10);
        Bitmap bmp = new Bitmap((int)sizef.Width, (int)sizef.Height);
        Graphics g = Graphics.FromImage(bmp);
        g.Clear(Color.Transparent);
        g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
        g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
        g.DrawString(fontFamily.Name, font, Brushes.Black, 5, 5);
        g.Flush();
        g.Dispose();

        System.IO.MemoryStream ms = new System.IO.MemoryStream();
        bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
        var data = ms.ToArray();
        return data;
    }



}
