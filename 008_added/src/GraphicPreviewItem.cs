/*
 * One cell in an image library, filled either from a local ImageAsset or from a remote request,
 * and cleared by Reborn before each refill. Update turns a press on a filled cell into a drag
 * display. On release over the editor area it builds an image, either directly from the local
 * asset or after downloading the remote original. handleThumbnail is given functions to record and
 * test requestId, and Reborn clears that id.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using VisionManager.Assets.Image;

/// <summary>
/// 图片库里的一格：显示本地图片（SetImageAssets）或网络图片（SetGAR，缩略图异步下载）的缩略图与标题；
/// 回收进对象池前 Reborn 清空。图片可拖进编辑区，建成新图片（同 ImageDragblaePreviewItem）；网络图片先下载原图（ImageAsset.CreateFromServer）。
/// </summary>
public class GraphicPreviewItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private RawImage preview;
    [SerializeField] private Text title;

    private string requestId;
    private ImageAsset asset;
    private GraphicAssetsRequest request;
    /// <summary>
    /// Follows pointer enter and exit, so a press counts only while the pointer is over this cell.
    /// </summary>
    bool MouseOn;
    /// <summary>
    /// Marks that the drag started on this cell, so a release from a drag that began elsewhere
    /// builds nothing here.
    /// </summary>
    bool Runup;

    public bool SetImageAssets(ImageAsset asset)
    {
        Reborn();
        if (asset == null) return false;
        this.asset = asset;
        if (title) title.text = System.IO.Path.GetFileNameWithoutExtension(asset.SourcePath ?? string.Empty);
        if (preview) preview.texture = asset.Thumbnail;
        return true;
    }

    public bool SetGAR(GraphicAssetsRequest gar)
    {
        Reborn();
        if (gar == null) return false;
        request = gar;
        if (title) title.text = gar.title;
        return gar.handleThumbnail(t =>
        {
            if (preview) preview.texture = t;
        }, id => id == requestId, id => requestId = id);
    }

    public void Reborn()
    {
        requestId = null;
        asset = null;
        request = null;
        if (preview) preview.texture = null;
        if (title) title.text = string.Empty;
    }

    void Update()
    {
        if (MouseOn && (asset != null || request != null) && UserInputUtility.GetDown(0))
        {
            DragDropDisplay.SetOn(preview.texture, 1.0f);
            Runup = true;
        }
        // Any left-button release hides the drag display, even if this cell did not start the
        // drag.
        if (UserInputUtility.GetUp(0))
        {
            DragDropDisplay.SetOff();
            // A local asset takes priority; otherwise the remote request is used, with the current
            // preview texture as the thumbnail.
            if (VisionApp.MouseInEditorArea && Runup && asset != null)
                VisionApp.Editor.BuildNewImage(asset);
            else if (VisionApp.MouseInEditorArea && Runup)
                DownloadAndBuild(request, preview.texture as Texture2D);
            Runup = false;
        }
    }

    /// <summary>网络图片：下载原图，加入资源并建成新图片（同本地图片，在指针处）</summary>
    static void DownloadAndBuild(GraphicAssetsRequest gar, Texture2D thumbnail)
    {
        DownloadHelper.DownloadDataAsync(gar.url, data =>
        {
            var ia = ImageAsset.CreateFromServer(thumbnail, data);
            // A null result means no asset was made, so nothing is added or built.
            if (ia == null) return;
            VisionApp.assets.AddImage(ia);
            VisionApp.Editor.BuildNewImage(ia);
        });
    }

    public void OnPointerEnter(PointerEventData eventData) => MouseOn = true;

    public void OnPointerExit(PointerEventData eventData) => MouseOn = false;
}
