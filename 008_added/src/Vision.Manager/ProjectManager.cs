/*
 * Registers one entry of an opened project according to its extension. Images are decoded and
 * added to the asset store, fonts join the font map, videos update media details, and manifests
 * are skipped. Any other name is decoded as a bundle name. Register is a coroutine that does all
 * its work in the first step and then yields once.
 */
using System.Collections;
using System.IO;
using VisionManager.Assets.Image;

namespace Vision.Manager
{
    /// <summary>
    /// 打开项目时登记项目文件中的资源（保存时 ISaveProjectHandler 写入的条目）：
    /// 图片（&lt;CRC&gt;.img）、字体（&lt;字体名&gt;.vtf）、视频（&lt;md5&gt;.mp4）、模型资源包（编码后的包名，带 .mf 清单或被 3D 物件使用）。
    /// ____config、____ground、____skybox、____bgm、animate.ainf 等留在工作目录 .fsv~ 中直接读取。
    /// </summary>
    public static class ProjectManager
    {
        public static IEnumerator Register(string name, VisionProjectTemp.TempFile item, VisionAsyncLogHandler log)
        {
            switch (Path.GetExtension(name))
            {
                case ".img":
                    if (ImageAsset.TryFromData(item.GetBytes(), out ImageAsset image))
                        VisionApp.assets.AddImage(image);
                    else
                        log.Warning?.Invoke("无法读取图片：" + name);
                    break;
                case ".vtf":
                    string fontName = Path.GetFileNameWithoutExtension(name);
                    // A font already known by that name keeps its existing path; only unknown
                    // names are mapped to this entry's file.
                    if (string.IsNullOrEmpty(VisionApp.FontCollection.GetFilePathByFontName(fontName)))
                        VisionApp.FontCollection.AddCustomToFontsMap(fontName, item.ReferenceFileName);
                    break;
                case ".mp4":
                    MediaManager.UpdateMediaDetails(item.ReferenceFileName);
                    break;
                case ".mf":
                    break;
                default:
                    string bundleName = ProjectManagerUtility.stringParse.Decode(name);
                    // A bundle is loaded only if a matching .mf entry exists or a playable in the
                    // current project uses it. Other bundles are left unloaded.
                    if (VisionApp.ProjectTemp.Items.ContainsKey(name + ".mf") ||
                        ProjectManagerUtility.Current.Playbles.Exists(p => p.ObjectInfo?.BundleFileName == bundleName))
                        VisionApp.assets.HandleABFile(item.GetBytes(), bundleName);
                    break;
            }
            yield return null;
        }
    }
}
