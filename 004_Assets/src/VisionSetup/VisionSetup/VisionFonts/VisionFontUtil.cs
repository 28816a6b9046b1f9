/*
 * Gives MD5 hashing of byte arrays and files, formatted as grouped lowercase hex, and reads the
 * first font family from a font file. A single shared instance is exposed through Tools.
 */
using CalraRio;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using CalraRio.Win32;
using UnityEngine;
using System.Drawing.Text;
using System.Drawing;

public class VisionFontUtil
{
    static MD5 mD5;
    public static MD5 MD5_Cryptography
    {
        get
        {
            // Lazily creates one shared MD5 instance that every call below reuses.
            if (mD5 == null)
                mD5 = MD5.Create();
            return mD5;
        }
    }

    public static VisionFontUtil Tools { get; } = new VisionFontUtil();

    public string GetMD5(byte[] data)
    {
        byte[] hash = MD5_Cryptography.ComputeHash(data);
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < hash.Length; i++)
        {
            // A hyphen goes before bytes 4, 9 and 14, so a 16-byte hash reads as 8, 10, 10 and 4
            // hex digits separated by hyphens.
            if (i % 5 == 4)
                sb.Append('-');
            sb.Append(hash[i].ToString("x2"));

        }
        return sb.ToString();
    }

    public string GetMD5(string fileName)
    {
        // A missing file yields an empty string instead of a hash.
        if (!File.Exists(fileName))
            return string.Empty;
        byte[] hash;
        using (FileStream fs = File.OpenRead(fileName))
            hash = MD5_Cryptography.ComputeHash(fs);
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < hash.Length; i++)
        {
            if (i % 5 == 4)
                sb.Append('-');
            sb.Append(hash[i].ToString("x2"));

        }
        return sb.ToString();
    }

    public string GetMD5(FileInfo file)
    {
        return GetMD5(file.FullName);
    }
    /// <summary>
    /// Returns null if the file cannot be loaded or has no family, since both throw inside the try.
    /// </summary>
    public FontFamily GetFontFileFamily(string fileName)
    {
        try
        {
            //新建一个字体集合 
            PrivateFontCollection pc = new PrivateFontCollection();
            //将字体文件添加到字体集合中 
            pc.AddFontFile(fileName);
            //返回字体集合中的第一个字体 
            return pc.Families[0];
        }
        catch
        {
            return null;
        }
    }
}
