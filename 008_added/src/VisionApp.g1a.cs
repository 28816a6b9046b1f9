/*
 * Looks up prefabs and the opened project's extracted entries for callers that only know a bundle
 * name. Bundle names are passed through stringParse.Encode to form the Items keys. ClearTmpFolder
 * empties the work folder and drops ProjectTemp, after which ContainsBundleTemp reports false.
 */
using System.IO;
using UnityEngine;
using Vision.Manager;

public static partial class VisionApp
{
    /// <summary>
    /// 从资源包中取得预制体
    /// </summary>
    public static GameObject LoadPrefab(string bundleFileName, string objectName)
    {
        return assets.LoadPrefab(bundleFileName, objectName);
    }

    /// <summary>
    /// 当前打开的项目文件解压出的条目
    /// </summary>
    public static VisionProjectTemp ProjectTemp { get; set; }

    /// <summary>
    /// 清空项目的工作目录 .fsv~（新建项目前，免得上一个项目的地面、背景音乐、动画等留在新项目里）
    /// </summary>
    public static void ClearTmpFolder()
    {
        var folder = new DirectoryInfo(ProjectManagerUtility.WorkFolder);
        if (folder.Exists)
            folder.Delete(true);
        folder.Create();
        ProjectTemp = null;
    }

    /// <summary>
    /// 打开的项目文件中带有这个资源包
    /// </summary>
    public static bool ContainsBundleTemp(string bundleName)
    {
        return ProjectTemp != null && ProjectTemp.Items.ContainsKey(ProjectManagerUtility.stringParse.Encode(bundleName));
    }

    public static VisionProjectTemp.TempFile RequestBundleTmps(string bundleName)
    {
        // Unlike ContainsBundleTemp, this throws when ProjectTemp is null or the key is missing,
        // so callers must check first.
        return ProjectTemp.Items[ProjectManagerUtility.stringParse.Encode(bundleName)];
    }
}
