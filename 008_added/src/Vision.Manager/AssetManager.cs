/*
 * Finds bundle manifests and adds bundles to a project zip. SaveSingleBundleZip asks each handler
 * in turn and lets the first one that accepts the name do the work. If that handler fails, or no
 * handler accepts the name, the name is added to missingbundles.
 */
using System.Collections.Generic;
using Ionic.Zip;

namespace Vision.Manager
{
    /// <summary>
    /// 保存项目时的模型资源包：依赖清单与资源包数据（从打开的项目、资源包缓存或本地资源中取得）
    /// </summary>
    public static class AssetManager
    {
        /// <summary>
        /// Array order sets priority, because only the first handler that accepts a name is used.
        /// </summary>
        static readonly IFsvBundleHandler[] bundleHandlers = new IFsvBundleHandler[]
        {
            new ifbh_VisionAppBundleTmpHandler(),
            new ifbh_VisionAppBundleCacheHandler(),
            new ifbh_LocalResourceFileHandler(),
        };

        /// <summary>
        /// 资源包的依赖清单，没有时为 null
        /// </summary>
        public static Manifest GetManifest(string bundleName)
        {
            return VisionApp.BundlesManifest[bundleName];
        }

        /// <summary>
        /// 把一个资源包加入项目文件；找不到或加入失败的记入 missingbundles
        /// </summary>
        public static void SaveSingleBundleZip(ZipFile zip, string bundleName, List<string> missingbundles)
        {
            foreach (var handler in bundleHandlers)
            {
                if (handler.CouldHandle(bundleName))
                {
                    if (!handler.Handle(zip, bundleName))
                        missingbundles.Add(bundleName);
                    return;
                }
            }
            missingbundles.Add(bundleName);
        }
    }
}
