/*
 * Keeps the local font library and turns stored font records into TextMeshPro font assets. Files
 * are added through TryAddFontFile, which checks the file's md5 and its family, settles name
 * clashes through callbacks, can copy the file under Managed/Fonts, and returns a record that
 * AddtoDB stores. The update methods drop records whose files are gone, then add every file in
 * Managed/Fonts and every OS font. The build methods check the stored md5 before creating an
 * asset. fontsMap, shared by all methods, maps a font name to its file path.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CalraRio.Win32;
using System.IO;
using TMPro;
using System.Drawing.Text;
using System.Threading.Tasks;
using UnityEngine.TextCore.LowLevel;

public class VisionFontCollection
{
    IDictionary<string, string> fontsMap = new Dictionary<string, string>();
    /// <summary>
    /// Returns an empty string for a name that was never registered.
    /// </summary>
    public string GetFilePathByFontName(string fontname)
    {
        if (fontsMap.ContainsKey(fontname)) return fontsMap[fontname];
        return string.Empty;
    }
    /// <summary>
    /// Unlike the build methods, this replaces an existing path, logging a warning, so the last
    /// call wins.
    /// </summary>
    internal void AddCustomToFontsMap(string fontName, string fontFilePath)
    {
        if (!fontsMap.ContainsKey(fontName))
        {
            fontsMap.Add(fontName, string.Empty);
        }
        else
        {
            Debug.LogWarning("Override file path for font:" + fontName);
        }
        fontsMap[fontName] = fontFilePath;
    }

    /// <summary>
    /// Returns null if the file is missing, its current md5 differs from the stored one, the asset
    /// cannot be created, or no thumbnail can be made. Otherwise it returns creation info and
    /// registers the file path.
    /// </summary>
    internal VisionFontCreateInfo BuildVisionFontCreateFrom(FontFile fontFile)
    {
        if (File.Exists(fontFile.FilePath))
        {
            var md5 = VisionFontUtil.Tools.GetMD5(fontFile.FilePath);

            if (md5 == fontFile.md5)
            {
                // The arguments are sampling point size 64, padding 5, a 128x128 dynamic atlas,
                // and multi-atlas support enabled.
                TMP_FontAsset asset = TMP_FontAsset.CreateFontAsset(
                  new Font(fontFile.FilePath), 64, 5, GlyphRenderMode.SDFAA_HINTED, 128, 128, AtlasPopulationMode.Dynamic, true);
                if (!asset)
                {
                    Global.Log.Warning(string.Format("无法创建tmp font {0}", fontFile.TrueTypeName));
                    return null;
                }
                var supportCN = false;
                try
                {
                    asset.ReadFontAssetDefinition();
                    string unusedCharacters;

                    // The probe is true only if adding the one CJK character succeeded and nothing
                    // came back unadded. Any exception counts as no support.
                    supportCN |= asset.TryAddCharacters("中", out unusedCharacters);
                    supportCN &= string.IsNullOrEmpty(unusedCharacters);
                }
                catch
                {
                    Global.Log.Warning("未知：" + fontFile.TrueTypeName);
                    supportCN = false;
                }

                var info = new VisionFontCreateInfoBase
                {
                    fontFileReference = fontFile,
                    thunbnail = this.GetThumbFor(fontFile),
                    CNSupport = supportCN,
                    FontName = Path.GetFileNameWithoutExtension(fontFile.FilePath)
                };

                if (info.thunbnail == null)
                {
                    Debug.LogWarning("错误的字体文件");
                    return null;
                }
                // The key is the file name without extension. For a name already present, the
                // first path is kept and only a warning is logged.
                if (!fontsMap.ContainsKey(info.FontName))
                {
                    fontsMap.Add(info.FontName, fontFile.FilePath);
                }
                else
                {
                    Debug.LogWarning("Unable reg vision font file to reflection cause sys already add font " + info.FontName);
                }
                return info;
            }
            else
            {
                // A hash mismatch is reported to the user in a top-most message box as well as to
                // the log.
                MessageBox.ShowTopMost("字体文件可能被感染,无法加载. 文件:" + fontFile.FilePath);
                Debug.LogWarningFormat("MD5 not equals {0} $$ {1} &file={2}", md5, fontFile.md5, fontFile.FilePath);
                return null;
            }
        }
        Debug.LogWarningFormat("Font file missing {0}", fontFile.FilePath);
        return null;
    }

    /// <summary>
    /// Turns any thumbnail exception into a logged error and a null result, which the caller then
    /// rejects.
    /// </summary>
    private Texture2D GetThumbFor(FontFile fontFile)
    {
        try
        {
            return FontFilePreviewCollection.GetThumbnail(fontFile);
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error gen thumb for font " + fontFile.FontName);
            Debug.LogError(e);
            return null;
        }

    }

    /// <summary>
    /// Works like BuildVisionFontCreateFrom, with a 256x256 atlas and no thumbnail. ignoremd5 skips
    /// the hash check, and a mismatch is only logged.
    /// </summary>
    public VisionFont BuildVisionFontFrom(FontFile fontFile, bool ignoremd5 = false)
    {
        if (File.Exists(fontFile.FilePath))
        {
            var md5 = VisionFontUtil.Tools.GetMD5(fontFile.FilePath);

            if (ignoremd5 || md5 == fontFile.md5)
            {
                var font = new Font(fontFile.FilePath);
                TMP_FontAsset asset = TMP_FontAsset.CreateFontAsset(
                   font, 64, 5, GlyphRenderMode.SDFAA_HINTED, 256, 256, AtlasPopulationMode.Dynamic, true);
                if (!asset)
                {
                    Global.Log.Warning(string.Format("无法创建tmp font {0}", fontFile.TrueTypeName));
                    return null;
                }

                var supportCN = false;
                try
                {
                    asset.ReadFontAssetDefinition();
                    string unusedCharacters;

                    supportCN |= asset.TryAddCharacters("中", out unusedCharacters);
                    supportCN &= string.IsNullOrEmpty(unusedCharacters);
                }
                catch
                {
                    Global.Log.Warning("未知：" + fontFile.TrueTypeName);
                    supportCN = false;
                }

                var fontInfo = new VisionFont(Path.GetFileNameWithoutExtension(fontFile.FilePath), supportCN, font, asset);
                if (!fontsMap.ContainsKey(fontInfo.FontName))
                {
                    fontsMap.Add(fontInfo.FontName, fontFile.FilePath);
                }
                else
                {
                    Debug.LogWarning("Unable reg vision font file to reflection cause sys already add font " + fontInfo.FontName);
                }
                return fontInfo;
            }
            else
            {
                Debug.LogWarningFormat("MD5 not equals {0} $$ {1}", md5, fontFile.md5);
                return null;
            }
        }
        Debug.LogWarningFormat("Font file missing {0}", fontFile.FilePath);
        return null;
    }

    /// <summary>
    /// Runs synchronously on the calling thread. Progress restarts at 0 for the system font loop,
    /// so the 3rd of 4 files reports 0.75.
    /// </summary>
    public void UpdateLocalFontFiles(System.Action<string, float> log = null, action onfinish = null)
    {
        var fonts = objectDao.Get<FontFile>();
        // After RemoveAll, only records whose files are missing remain, and each of these is
        // removed by name.
        fonts.RemoveAll(font => File.Exists(font.FilePath));

        Debug.LogFormat("To Remove {0} font items cause file missing.", fonts.Count);

        for (int i = 0; i < fonts.Count; i++)
        {
            objectDao.TryRemoveFontByFontName(fonts[i].FontName);
        }

        var sysfontFiles = Font.GetPathsToOSFonts();


        var dt = System.DateTime.Now;

        DirectoryInfo di = new DirectoryInfo(@"Managed/Fonts/");
        if (!di.Exists)
        {
            di.Create();
            // Gives the newly created directory a short pause before it is listed.
            System.Threading.Thread.Sleep(50);
        }
        var fontFiles = di.GetFiles("*.*");
        Debug.LogFormat("Has Found {0} font files", fontFiles.Length + sysfontFiles.Length);

        action_s adds = (file) =>
        {
            // The files are not copied, and no callbacks prompt the user. A duplicate md5 or an
            // invalid file returns null silently, and a library name clash is skipped because
            // in_lib_continue returns false.
            var fontFile = TryAddFontFile(file, false, null, null, () => { return false; }, null);
            if (fontFile != null)
            {
                AddtoDB(fontFile);
            }
        };

        for (int i = 0; i < fontFiles.Length; i++)
        {
            adds(fontFiles[i].FullName);
            if (log != null)
                log("Add " + fontFiles[i].Name, (i + 1f) / fontFiles.Length);
        }

        for (int i = 0; i < sysfontFiles.Length; i++)
        {
            adds(sysfontFiles[i]);

            if (log != null)
                log("Add " + sysfontFiles[i], (i + 1f) / sysfontFiles.Length);
        }
        var diff = System.DateTime.Now - dt;

        Debug.Log("Fresh font list finished. cost " + diff.TotalMilliseconds.ToString("F"));
        if (onfinish != null) onfinish();
    }

    /// <summary>
    /// Does the same work as UpdateLocalFontFiles, but the adding runs on a worker task. The
    /// coroutine reports msg and proc once per frame until the task ends, then logs either the
    /// task's exception or the elapsed time before calling onfinish.
    /// </summary>
    public IEnumerator UpdateLocalFontFilesAsync(System.Action<string, float> log = null, action onfinish = null)
    {
        var fonts = objectDao.Get<FontFile>();
        fonts.RemoveAll(r => File.Exists(r.FilePath));

        Debug.LogFormat("To Remove {0} font items cause file missing.", fonts.Count);

        for (int i = 0; i < fonts.Count; i++)
        {
            objectDao.TryRemoveFontByFontName(fonts[i].FontName);
        }

        var sysfontFiles = Font.GetPathsToOSFonts();

        var dt = System.DateTime.Now;

        DirectoryInfo di = new DirectoryInfo(@"Managed/Fonts/");
        if (!di.Exists)
        {
            di.Create();
            System.Threading.Thread.Sleep(50);
        }

        var fontFiles = di.GetFiles("*.*");
        Debug.LogFormat("Has Found {0} font files", fontFiles.Length + sysfontFiles.Length);

        action_s adds = (file) =>
        {
            var fontFile = TryAddFontFile(file, false, null, null, () => { return false; }, null);
            if (fontFile != null)
            {
                AddtoDB(fontFile);
            }
        };

        string msg = string.Empty;
        float proc = 0;
        // msg and proc are written by the task and read by the loop below. The log callback sees
        // whichever values were last stored.
        var job = Task.Run(() =>
        {
            string s;
            for (int i = 0; i < fontFiles.Length; i++)
            {
                adds(fontFiles[i].FullName);

                msg = "导入字体 " + fontFiles[i].Name;
                proc = (i + 1f) / fontFiles.Length;
            }

            s = string.Empty;
            for (int i = 0; i < sysfontFiles.Length; i++)
            {
                adds(sysfontFiles[i]);
                s = new FileInfo(sysfontFiles[i]).Name;

                msg = "导入字体 " + s;
                proc = (i + 1f) / sysfontFiles.Length;
            }
            return true;
        });

        while(!job.IsCompleted)
        {
            log?.Invoke(msg, proc);
            yield return new WaitForEndOfFrame();
        }


        var diff = System.DateTime.Now - dt;

        if (job.IsFaulted)
            Debug.LogError(job.Exception);
        else
            Debug.Log("Fresh font list finished. cost " + diff.TotalMilliseconds.ToString("F"));
        if (onfinish != null) onfinish();
    }

    /// <summary>
    /// The interactive path copies the file into the library and asks the user, through message
    /// boxes, how to handle a duplicate hash, an unreadable family or a name clash.
    /// </summary>
    public void AddFontFile(string fileName)
    {
        FontFile fontFile = TryAddFontFile(
            fileName,
            copy:true,

            on_md5: () =>
            {
                MessageBox.ShowTopMost("已经添加过该字体了，无需重复添加");
            },
            on_NO_FAMILY: (fname) =>
            {
                MessageBox.ShowTopMost("这可能不是个正常的字体文件。\n" + fname);
            },
            in_lib_continue: () =>
            {
                return MessageBox.ShowTopMost("库里已经有同名的字体了，是否继续?", "提示", DefaultButtons.YesNo) == DialogResult.Yes;
            },
            in_lib_override: () =>
            {
                return MessageBox.ShowTopMost("是否重命名字体名称?否则会覆盖之前的字体", "提示", DefaultButtons.YesNo) == DialogResult.Yes;
            }
        );

        if (fontFile != null)
        {
            AddtoDB(fontFile);
        }
    }

    public FontFile CreateFontFile(string fileName, bool copy = true, action on_md5 = null, action_s on_NO_FAMILY = null, System.Func<bool> in_lib_continue = null, System.Func<bool> in_lib_override = null)
    {
        return TryAddFontFile(fileName, copy, on_md5, on_NO_FAMILY, in_lib_continue, in_lib_override);
    }

    /// <summary>
    /// Returns null for a missing file, a hash already in the library (on_md5), or a file with no
    /// readable family (on_NO_FAMILY). On a name clash, in_lib_continue returning false stops the
    /// add, and in_lib_override returning true picks a free numbered name.
    /// </summary>
    private FontFile TryAddFontFile(string fileName, bool copy = true, action on_md5 = null, action_s on_NO_FAMILY = null, System.Func<bool> in_lib_continue = null, System.Func<bool> in_lib_override = null)
    {
        if (!File.Exists(fileName))
            return null;
        string md5 = VisionFontUtil.Tools.GetMD5(fileName);

        if (objectDao.HasFontFile_MD5(md5))
        {
            on_md5?.Invoke();
            return null;
        }

        FileInfo fi = new FileInfo(fileName);
        var f = VisionFontUtil.Tools.GetFontFileFamily(fi.FullName);
        if (f == null)
        {
            on_NO_FAMILY?.Invoke(fileName);
            return null;
        }

        var name = VisionHelper.RemoveExtension(fi.Name);
        if (objectDao.HasFontFile_FontName(name))
        {
            if (in_lib_continue != null && !in_lib_continue())
            {
                return null;
            }
            if (in_lib_override != null && in_lib_override())
            {
                name = GetAvailablefontName(name);
            }

        }

        // Any stored record with the final name is removed, so a clash that is not renamed
        // replaces the earlier font.
        objectDao.TryRemoveFontByFontName(name);


        if (copy)
        {
            // The file is copied under Managed/Fonts using the library name plus the original
            // extension, overwriting any file already there. The record keeps the copy's full
            // path.
            string destFileName = string.Format("{0}/{1}{2}", "Managed/Fonts/", name, fi.Extension);
            FileInfo fileN = new FileInfo(destFileName);
            if (!fileN.Directory.Exists)
                fileN.Directory.Create();
            File.Copy(fi.FullName, destFileName, true);
            return new FontFile(fileN.FullName, f.Name, md5, name);
        }
        else
        {
            return new FontFile(fileName, f.Name, md5, name);
        }
    }

    /// <summary>
    /// Reports a storage failure, such as a unique-constraint clash on name or md5, as false
    /// instead of throwing.
    /// </summary>
    public bool Add(FontFile info)
    {
        try
        {
            AddtoDB(info);
            return true;
        }
        catch
        {
            return false;
        }
    }

    private void AddtoDB(FontFile info)
    {
        objectDao.Add(info);
    }

    /// <summary>
    /// Tries Name_(0) through Name_(998) and returns the first that is not taken, so "Arial"
    /// becomes "Arial_(0)" when that is free. If all are taken it returns Name_(x1000) without
    /// checking.
    /// </summary>
    private string GetAvailablefontName(string fontName)
    {
        for (int i = 0; i < 999; i++)
        {
            var fName = string.Format("{0}_({1})", fontName, i);
            if (!objectDao.HasFontFile_FontName(fName))
            {
                return fName;
            }
        }
        return string.Format("{0}_({1})", fontName, "x1000");
    }

}
