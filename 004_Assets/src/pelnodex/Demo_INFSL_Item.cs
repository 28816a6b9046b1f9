/*
 * Scroll list item that shows an AssetInfo's thumbnail and, every frame, moves itself to the
 * position the shared static controller gives for its data index.
 */
using UnityEngine;
using UnityEngine.UI;
public class Demo_INFSL_Item : InfinityScrollItem<AssetInfo>
{
    /// <summary>
    /// Set by Demo_INFSL_List.Awake; Update needs it to be non-null.
    /// </summary>
    public static InfinityScrollListBase<AssetInfo> controller;

    public RawImage Image;
    RectTransform rect;

    protected override void Awake()
    {
        rect = transform as RectTransform;
    }
    internal override void SetData(int key, AssetInfo json)
    {
        Image.texture = (Texture2D)json;
        DataIndex = key;
        Data = json;
    }

    void Update()
    {
        rect.anchoredPosition = controller.GetIndexLocation(DataIndex);
    }
}
