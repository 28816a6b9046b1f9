using UnityEngine;
using UnityEngine.UI;
using VisionManager.Assets.Image;

/// <summary>
/// 图片库里的一格：显示本地图片（SetImageAssets）或网络图片（SetGAR，缩略图异步下载）的缩略图与标题；
/// 回收进对象池前 Reborn 清空。
/// </summary>
public class GraphicPreviewItem : MonoBehaviour
{
    [SerializeField] private RawImage preview;
    [SerializeField] private Text title;

    private string requestId;

    public bool SetImageAssets(ImageAsset asset)
    {
        Reborn();
        if (asset == null) return false;
        if (title) title.text = System.IO.Path.GetFileNameWithoutExtension(asset.SourcePath ?? string.Empty);
        if (preview) preview.texture = asset.Thumbnail;
        return true;
    }

    public bool SetGAR(GraphicAssetsRequest gar)
    {
        Reborn();
        if (gar == null) return false;
        if (title) title.text = gar.title;
        return gar.handleThumbnail(t =>
        {
            if (preview) preview.texture = t;
        }, id => id == requestId, id => requestId = id);
    }

    public void Reborn()
    {
        requestId = null;
        if (preview) preview.texture = null;
        if (title) title.text = string.Empty;
    }
}
