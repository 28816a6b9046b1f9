// AssetLibTexture 的另一半在 003_Utilty/src/remote_asset_import/Utilty/RemoteAssetTool.cs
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
