/*
 * Interface for looking up images by code and asset bundles by name, and for getting textures.
 */
using UnityEngine;

namespace Vision.Assets
{
    /// <summary>
    /// 程序运行时的资源库（VisionApp.assets）：图片资源与资源包
    /// </summary>
    public interface IAssetsUtility
    {
        bool HasImageCode(string crc);
        bool HasAssetBundle(string bundleName);
        Texture2D GetTexture(string message);
    }
}
