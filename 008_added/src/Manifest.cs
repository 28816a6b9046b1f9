/*
 * Reads a bundle's .manifest text into two arrays: the asset paths under Assets, and the
 * dependency bundles under Dependencies reduced to file names. CreateFromFile only reads the file
 * and passes the text on.
 */
using System.Collections.Generic;
using System.IO;

/// <summary>
/// 资源包的 .manifest 文件（Unity 生成的 YAML 文本）：包含的资源与依赖的资源包
/// </summary>
public class Manifest
{
    /// <summary>
    /// 包中的资源路径
    /// </summary>
    public string[] Assets { get; private set; } = new string[0];
    /// <summary>
    /// 依赖的资源包名（文件名）
    /// </summary>
    public string[] Dependencies { get; private set; } = new string[0];

    public static Manifest CreateFromFile(string path)
    {
        return CreateFromString(File.ReadAllText(path));
    }

    public static Manifest CreateFromString(string text)
    {
        var mf = new Manifest();
        // Target list for the current section's "- " items. It is null outside both sections, so
        // items of other sections are dropped.
        List<string> list = null;
        var assets = new List<string>();
        var dependencies = new List<string>();
        foreach (var raw in text.Split('\n'))
        {
            var line = raw.TrimEnd('\r');
            // Order matters. "- " items are tested before the top-level check, because '-' is not
            // whitespace and would otherwise close the section.
            if (line.StartsWith("Assets:"))
                list = assets;
            else if (line.StartsWith("Dependencies:"))
                list = dependencies;
            else if (line.StartsWith("- ") && list != null)
                list.Add(line.Substring(2).Trim());
            else if (line.Length > 0 && !char.IsWhiteSpace(line[0]))
                list = null;
        }
        mf.Assets = assets.ToArray();
        mf.Dependencies = dependencies.ConvertAll(d => Path.GetFileName(d.Replace('\\', '/'))).ToArray();
        return mf;
    }
}
