/*
 * Drives one model-library cell, which shows the thumbnail and name of either a local asset or a
 * network request. Clicking a local asset builds it into the scene and selects it. Reborn resets a
 * pooled cell, and the info and requestId fields let late thumbnail callbacks tell that the cell
 * has been reused.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 模型库里的一格：本地素材（SetPrefab，缩略图来自资源库）或网络素材（SetPrefabRequest，缩略图异步下载）；
/// 点击本地素材把模型放进3D场景并选中它。从对象池取出时 Reborn 清空并显示。
/// </summary>
public class VisionPrefabPreview : MonoBehaviour, IPointerClickHandler
{
    [SerializeField] RawImage preview;
    [SerializeField] Text title;

    AssetInfo info;
    string requestId;

    public void Reborn()
    {
        info = null;
        requestId = null;
        preview.texture = null;
        title.text = string.Empty;
        gameObject.SetActive(true);
    }

    public void SetPrefab(AssetInfo asset)
    {
        info = asset;
        title.text = asset.ObjectName;
        // The callback checks that the cell still shows this asset, so a thumbnail that arrives
        // after reuse is dropped.
        asset.AsyncLoadTextureData(t => { if (info == asset) preview.texture = t; });
    }

    public void SetPrefabRequest(GraphicAssetsRequest request)
    {
        title.text = request.title;
        // The last two delegates compare against and store requestId, which Reborn clears.
        request.handleThumbnail(t => preview.texture = t, id => id == requestId, id => requestId = id);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Network cells leave info null, so clicking them does nothing.
        if (info == null)
            return;
        var placed = ((PlayerBuilder)VisionApp.Builder).BuildPlayable(new VisionPlayable { ObjectInfo = info });
        if (placed)
            VisionApp.D3Selecter.Select(placed);
    }
}
