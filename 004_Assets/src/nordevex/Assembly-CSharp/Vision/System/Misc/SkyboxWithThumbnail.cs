/*
 * Plain record that describes a skybox by file name, display name, thumbnail data and asset bundle
 * data, with two copy methods.
 */
using UnityEngine;

public class SkyboxInfo
{
    public string fileName { get; set; }
    public string Name { get; set; }
    public string ThumbnailData { get; set; }
    public string AssetsBundleData { get; set; }

    public SkyboxInfo Clone()
    {
        return new SkyboxInfo()
        {
            fileName = this.fileName,
            Name = this.Name,
            ThumbnailData = this.ThumbnailData,
            AssetsBundleData = this.AssetsBundleData,
        };
    }

    /// <summary>
    /// Copies every field except the bundle data, which becomes empty, giving a lighter copy.
    /// </summary>
    public SkyboxInfo CloneWake()
    {
        return new SkyboxInfo()
        {
            fileName = this.fileName,
            Name = this.Name,
            ThumbnailData = this.ThumbnailData,
            AssetsBundleData = string.Empty,
        };
    }
}
