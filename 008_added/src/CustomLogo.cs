/*
 * Holds a logo image and its placement, and reads or writes them as one binary record. FromFile
 * must read the fields in the same order ToStream writes them, because BinaryReader reads exactly
 * what BinaryWriter wrote. GetAnchor maps the nine anchor positions to normalized anchor
 * coordinates.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// 用户自定义Logo（.vlf 文件）：png 图片数据 + 链接、锚点与偏移。
/// 文件格式：url、锚点、x、y、图片长度、图片数据（BinaryWriter 顺序写入）。
/// </summary>
public class CustomLogo
{
    public byte[] logoData;
    public string url = string.Empty;
    public TextAnchor Anchor = TextAnchor.UpperLeft;
    public int x;
    public int y;

    CustomLogo() { }

    /// <summary>从 png 文件新建</summary>
    public CustomLogo(string fileName)
    {
        logoData = File.ReadAllBytes(fileName);
    }

    public static CustomLogo FromFile(string path)
    {
        using (var r = new BinaryReader(File.OpenRead(path)))
        {
            var logo = new CustomLogo { url = r.ReadString(), Anchor = (TextAnchor)r.ReadInt32(), x = r.ReadInt32(), y = r.ReadInt32() };
            logo.logoData = r.ReadBytes(r.ReadInt32());
            return logo;
        }
    }

    public Stream ToStream()
    {
        var ms = new MemoryStream();
        var w = new BinaryWriter(ms);
        w.Write(url ?? string.Empty);
        w.Write((int)Anchor);
        w.Write(x);
        w.Write(y);
        w.Write(logoData.Length);
        w.Write(logoData);
        w.Flush();
        // Rewinds so the caller reads from the start. The writer is not disposed, because
        // disposing a BinaryWriter would close the returned stream.
        ms.Position = 0;
        return ms;
    }

    /// <summary>锚点（0 1 2 / 3 4 5 / 6 7 8，上到下，左到右）换成 RectTransform 的 anchor</summary>
    public Vector2 GetAnchor()
    {
        int k = (int)Anchor;
        // UpperRight (2) gives x = 2 % 3 * .5 = 1 and y = 1 - 0 = 1; LowerCenter (7) gives x = .5
        // and y = 1 - 2 * .5 = 0.
        return new Vector2((k % 3) * .5f, 1f - (k / 3) * .5f);
    }
}
