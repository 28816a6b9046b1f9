using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Threading;
using System.Linq;

/// <summary>
/// Keeps an ordered list of used colors in memory, loads it from a binary file in the constructor
/// and writes the last 26 back in Dispose. The file holds an Int32 count followed by four Single
/// values (r, g, b, a) per color. A color already in the list is never added again, so the order is
/// the order in which each distinct color was first used.
/// </summary>
public class ColorCollection : IColorCollection, IDisposable
{
    private List<Color> colors;
    /// <summary>
    /// Relative path, so it resolves against the process working directory.
    /// </summary>
    private readonly string ColorFileDat= "Managed/ColorUsage.dat";
    /// <summary>
    /// Upper bound checked on load; a stored count outside 0 to 1024 is treated as a corrupt file.
    /// </summary>
    private const int MaxStoredColors = 1024;
    [System.Serializable]
    struct ColorProperties
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public ColorProperties(Color c)
        {
            r = c.r;
            g = c.g;
            b = c.b;
            a = c.a;
        }

        public Color ToColor()
        {
            return new Color(r, g, b, a);
        }
    }

    public int Count
    {
        get
        {
            return colors.Count;
        }
    }
    public ColorCollection()
    {
        colors = new List<Color>();
        // Any read error, such as a truncated file or a bad count, logs an error and deletes the
        // file, so the next run starts with an empty history.
        if (System.IO.File.Exists(ColorFileDat))
        {
            try
            {
                FileStream fs = System.IO.File.OpenRead(ColorFileDat);
                ColorProperties[] cps = ReadColorProperties(fs);
                fs.Dispose();
                foreach (var v in cps)
                    colors.Add(v.ToColor());
            }
            catch
            {
                Debug.LogError("Read color usage fail,");
                File.Delete(ColorFileDat);
            }
        }
    }

    /// <summary>
    /// Reads the count first and rejects it if out of range, then reads count groups of four
    /// floats; a short stream makes ReadSingle throw EndOfStreamException, which the constructor
    /// catches.
    /// </summary>
    private static ColorProperties[] ReadColorProperties(Stream stream)
    {
        BinaryReader reader = new BinaryReader(stream);
        int count = reader.ReadInt32();
        if (count < 0 || count > MaxStoredColors)
            throw new InvalidDataException("Invalid color count");
        var cps = new ColorProperties[count];
        for (int i = 0; i < count; i++)
        {
            cps[i].r = reader.ReadSingle();
            cps[i].g = reader.ReadSingle();
            cps[i].b = reader.ReadSingle();
            cps[i].a = reader.ReadSingle();
        }
        return cps;
    }

    /// <summary>
    /// Writes the layout that ReadColorProperties expects; the writer is flushed but not closed, so
    /// the caller keeps ownership of the stream and disposes it.
    /// </summary>
    private static void WriteColorProperties(Stream stream, ColorProperties[] cps)
    {
        BinaryWriter writer = new BinaryWriter(stream);
        writer.Write(cps.Length);
        for (int i = 0; i < cps.Length; i++)
        {
            writer.Write(cps[i].r);
            writer.Write(cps[i].g);
            writer.Write(cps[i].b);
            writer.Write(cps[i].a);
        }
        writer.Flush();
    }

    /// <summary>
    /// 添加使用过的颜色
    /// </summary>
    /// <param name="color"></param>
    /// <returns></returns>
    public bool AddColor(Color color)
    {
        // Uses Color equality, so a color already present is not moved to the end and the call
        // returns false.
        if (colors.Contains(color))
            ;
        else
        {
            colors.Add(color);
            return true;
        }
        return false;
    }

    /// <summary>
    /// 批量添加使用过的颜色
    /// </summary>
    /// <param name="colors"></param>
    /// <returns></returns>
    public bool AddColors(params Color[] colors)
    {
        // Returns true only if every color was new; the loop still tries every color after a
        // duplicate, and an empty array returns true.
        bool flag = true;
        for (int i = 0; i < colors.Length; i++)
        {
            flag &= AddColor(colors[i]);
        }
        return flag;
    }

    /// <summary>
    /// 保存最近使用过的颜色
    /// </summary>
    public void Dispose()
    {
        // Nothing is written when the list is empty, so an existing file stays as it is. With 40
        // colors, count is 26 and start is 14, so indexes 14 to 39 are saved oldest first.
        if (colors.Count > 0)
        {
            int count = 0;
            count = colors.Count > 26 ? 26 : colors.Count;
            var cps = new ColorProperties[count];
            var start = colors.Count - count;
            for (int i = 0; i < count; i++)
            {
                cps[i] = new ColorProperties(colors[i + start]);
            }
            if (File.Exists(ColorFileDat))
            {
                // Truncates the file first, because FileMode.OpenOrCreate does not truncate and a
                // shorter record would otherwise leave old bytes after it.
                File.WriteAllText(ColorFileDat, string.Empty);
                Thread.Sleep(50);
            }
            FileStream fs = new FileStream(ColorFileDat, FileMode.OpenOrCreate);
            WriteColorProperties(fs, cps);
            fs.Flush();
            fs.Dispose();
        }
    }
    /// <summary>
    /// 通过颜色容器中颜色的索引值获取color
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public Color GetColor(int index)
    {
        // An index outside the list returns default(Color), transparent black, instead of
        // throwing.
        if (index >= 0 && index < colors.Count)
        {
            return colors[index];
        }
        return default(Color);
    }

    /// <summary>
    /// 获取所有的已经使用过的颜色
    /// </summary>
    /// <returns></returns>
    public Color[] GetColors()
    {
        // ToArray returns a new array, so changing it does not change the collection.
        return this.colors.ToArray();
    }
}
