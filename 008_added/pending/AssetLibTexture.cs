// Held out of the build (outside 008_added/src): the other half of the partial AssetLibTexture is
// 003_Utilty/.../RemoteAssetTool.cs, which is out until action_s (declared in 004 DownloadHelper.cs) is built.
// Move back to 008_added/src/ together with RemoteAssetTool.cs.
using System.IO;
using UnityEngine;

public partial class AssetLibTexture
{
    /// <summary>
    /// Makes the texture of addr from its cached file.
    /// </summary>
    private void CreateAsset(string addr)
    {
        if (!assetLib.TryGetValue(addr, out var asset))
            assetLib[addr] = asset = RemoteAssetUtil.GetRemoteAsset(addr);
        var texture = new Texture2D(2, 2);
        if (File.Exists(asset.GetFileName()))
            texture.LoadImage(File.ReadAllBytes(asset.GetFileName()));
        m_Map[addr] = texture;
    }
}
