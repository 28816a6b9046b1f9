/*
 * Converts a DotNetZip archive into Vision's in-memory entry types, one per entry in archive
 * order. ToZipContents also reports extraction progress through a callback.
 */
using Ionic.Zip;
using LitJson;
using System;
using System.IO;
using Vision.RRRP;

public static partial class VisionHelper
{
    [Obsolete]
    internal static ZipStream[] ToZipStream(this ZipFile zip)
    {
        var fs = new ZipStream[zip.Count];
        for (int i = 0; i < fs.Length; i++)
        {
            fs[i] = new ZipStream(zip[i].FileName, GetStreamFromZipEntry(zip[i]));
        }
        return fs;
    }

    private static Stream GetStreamFromZipEntry(ZipEntry zipEntry)
    {
        // The entry is fully extracted into memory, then rewound so readers start at its first
        // byte.
        MemoryStream buffer = new MemoryStream();
        zipEntry.Extract(buffer);
        buffer.Position = 0;
        return buffer;
    }

    /// <summary>
    /// 将压缩包的内容转化为Vision的压缩流
    /// </summary>
    /// <returns>经过采集的VisionZip流</returns>
    [Obsolete("using to contents instead.")]
    internal static ZipContent[] ToZips(this ZipFile zip)
    {
        var zips = new ZipContent[zip.Count];
        for (int i = 0; i < zips.Length; i++)
        {
            zips[i] = new ZipContent(zip[i]);
        }
        return zips;
    }

    /// <summary>
    /// 将压缩包的内容转化为Vision的压缩流
    /// </summary>
    /// <param name="zip">zip资源</param>
    /// <param name="loghandle">记录进度的方法</param>
    /// <returns>经过采集的VisionZip流数组</returns>
    internal static ZipContent[] ToZipContents(this ZipFile zip, Action<string, float> loghandle)
    {
        var zips = new ZipContent[zip.Count];
        for (int i = 0; i < zips.Length; i++)
        {
            // Progress is reported before entry i is extracted, so four entries give 0, 25, 50 and
            // 75 percent and never 100. An empty archive triggers no callback.
            float per = i * 100f / zips.Length;
            loghandle.Invoke(string.Format("资源提取中：{0}%", per.ToPercentString()), per / 100);
            zips[i] = new ZipContent(zip[i]);
        }
        return zips;
    }
}
