/*
 * Keeps a local cache of media files under a Media folder. Each copy is named by the uppercase hex
 * MD5 of its contents plus ".mp4" and is listed in Media/medias.detail as a md5|flag|fileName
 * line. The static constructor rebuilds the dictionary from that list. GetMediaInfo hashes a
 * source file, copies it in if absent and rewrites the list. GetMediaURL resolves a name to the
 * cached copy's full path.
 */
using LitJson;

using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

using UnityEngine;

public class MultiMedia
{
    public string fileName { get; set; }
    public string flag { get; set; }
    public string md5 { get; set; }
    /// <summary>
    /// Produces md5|flag|fileName, the same line format the static constructor parses back.
    /// </summary>
    public override string ToString()
    {
        return string.Format("{0}|{1}|{2}", this.md5, this.flag, this.fileName);
    }
}

public class MediaManager
{

    static Dictionary<string, MultiMedia> medias = new Dictionary<string, MultiMedia>();

    static string configName = "Media/medias.detail";

    static MediaManager()
    {
        DirectoryInfo mediaDir = new DirectoryInfo("Media");
        if (!mediaDir.Exists)
        {
            mediaDir.Create();
        }
        if (File.Exists(configName))
        {
            using (StreamReader sr = new StreamReader(configName))
            {
                string line = string.Empty;
                // Reading stops at the first empty line or at end of file, so entries after a
                // blank line are ignored.
                while (!string.IsNullOrEmpty(line = sr.ReadLine()))
                {
                    var med = line.Split('|');
                    // Lines without exactly three fields, or whose Media copy no longer exists,
                    // are skipped.
                    if (med.Length == 3)
                    {
                        if (File.Exists("Media/" + med[0]))
                        {
                            var sk = new MultiMedia
                            {
                                fileName = med[2],
                                flag = med[1],
                                md5 = med[0]
                            };

                            // If the same md5 appears on several lines, the last line's entry
                            // wins.
                            if (!medias.ContainsKey(med[0]))
                                medias.Add(med[0], null);

                            medias[med[0]] = sk;
                        }
                    }
                }
            }
        }
    }

    ~MediaManager()
    {
        SaveMedias();
    }

    private static void SaveMedias()
    {
        // An empty dictionary leaves the existing list file as it is rather than overwriting it
        // with nothing.
        if (medias == null || medias.Count == 0)
            return;
        StringBuilder content = new StringBuilder();
        foreach (var item in medias)
        {
            content.AppendLine(item.Value.ToString());
        }
        FileInfo configInfo = new FileInfo(configName);
        if (!configInfo.Directory.Exists)
        {
            configInfo.Directory.Create();
        }
        File.WriteAllText(configName, content.ToString());
    }

    public static string GetMediaURL(string puremediaName)
    {
        var msk = GetMedia(puremediaName);
        
        var fn =new FileInfo("Media/" + msk.md5);
        return fn.FullName;
    }

    public static string GetMediaURL(VisionVideo info)
    {
        string key = info.mediaName;
        var msk = GetMedia(key);
        
        var fn = new FileInfo("Media/" + msk.md5);

        return fn.FullName;
    }

    private static MultiMedia GetMedia(string key)
    {
        // Keys are names like "<hash>.mp4", so such a name hits the dictionary directly. Any other
        // key falls back to the first file in Media whose name starts with it, and that file is
        // then hashed and registered.
        if (medias.ContainsKey(key))
        {
            return medias[key];
        }
        var path = "Media";
        if (!Directory.Exists(path))
            Directory.CreateDirectory(path);
        var info = new DirectoryInfo(path);
        foreach (var file in info.GetFiles())
        {
            if (file.Name.StartsWith(key))
            {
                return GetMediaInfo(file.FullName);
            }
        }
        // When nothing matches, this throws, so GetMediaURL never returns a path for an unknown
        // name.
        throw new Exception("File NOT Found " + key);
    }


    public static void UpdateMediaDetails(string file)
    {
        GetMediaInfo(file);
    }

    public static MultiMedia GetMediaInfo(string filename)
    {
        // The key is a content hash, so two files with identical bytes share one entry and one
        // copy. That entry keeps the first file's name and extension.
        string md5 = ComputeMd5(filename) + ".mp4";
        if (medias.ContainsKey(md5))
        {
            return medias[md5];
        }
        var sk = CreateMedianInfo(filename, md5);
        string mediaLocalLocation = new FileInfo("Media/" + md5).FullName;
        if (!File.Exists(mediaLocalLocation))
        {
            FileInfo local = new FileInfo(mediaLocalLocation);
            if (!local.Directory.Exists)
            {
                local.Directory.Create();
            }
            using (FileStream fsi=File.OpenRead(filename))
            using (FileStream fso= File.Create(local.FullName))
            {
                fso.Position=0;
                fsi.CopyTo(fso);
                fso.Flush();
            }

        }
        // Every new entry rewrites the whole list file immediately.
        medias.Add(md5, sk);
        SaveMedias();
        return sk;
    }


    private static MultiMedia CreateMedianInfo(string filename, string md5value)
    {

        var sk = new MultiMedia
        {
            fileName = Path.GetFileName(filename),
            flag = Path.GetExtension(filename),
            md5 = md5value
        };
        return sk;
    }


    private static string ComputeMd5(string filename)
    {
        byte[] hashValue;
        using (var fs = File.OpenRead(filename))
            hashValue = MD5.Create().ComputeHash(fs);
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < hashValue.Length; i++)
        {
            byte b = hashValue[i];
            // "X2" gives two uppercase hex digits per byte, so the 16-byte MD5 becomes 32
            // characters.
            sb.Append(b.ToString("X2"));
        }
        return sb.ToString();

    }
}
