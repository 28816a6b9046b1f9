/*
 * Scrolling list of image asset thumbnails whose items can be dragged into the editor to create
 * images. ImageCollectionList supplies the data and clones a hidden prefab for each item; each
 * preview item places itself and handles the press, the drag display and the release.
 */
using CalraRio.Unity;
using System.Collections.Generic;
using UnityEngine;
using Vision.Module;

public class ImageCollectionList : InfinityScrollDragableListBase<VisionManager.Assets.Image.ImageAsset>
{
    List<VisionManager.Assets.Image.ImageAsset> imgs = new List<VisionManager.Assets.Image.ImageAsset>();

    [SerializeField] ImageDragblaePreviewItem Prefab;
    protected override void Start()
    {
        Prefab.gameObject.SetActive(false);
    }
    public override InfinityScrollDragableItem<VisionManager.Assets.Image.ImageAsset> CreateItemPreview()
    {
        return Instantiate(Prefab, transform);
    }

    public override VisionManager.Assets.Image.ImageAsset[] GetData()
    {
        return imgs.ToArray();
    }

    public void Display(List<VisionManager.Assets.Image.ImageAsset> imgs)
    {
        // Keeps the caller's list reference rather than a copy, then redisplays.
        this.imgs = imgs;
        Redisplay();
    }
}

public class ImageDragblaePreviewItem : InfinityScrollDragableItem<VisionManager.Assets.Image.ImageAsset>
{
    [SerializeField] ImageCollectionList controller;
    public UnityEngine.UI.RawImage Image;
    bool Runup;
    protected override void Start()
    {
        OverrideTarget(transform as RectTransform);
    }

    internal override void SetData(int key, VisionManager.Assets.Image.ImageAsset value)
    {
        DataIndex = key;
        Data = value;
        Image.texture = value.Thumbnail;
    }

    protected override void Update()
    {
        // Items stop updating while the collections panel is not on.
        if (!EditorPanel<LocalImageCollectionsPanel>.instance.isOn)
            return;
        if (!DownInVisibleArea)
            rect.anchoredPosition = controller.GetIndexLocation(DataIndex);
        if (MouseOn && UserInputUtility.GetDown(0))
        {
            DragDropDisplay.SetOn(Image.texture, 1.0f);
            Runup = true;
        }
        // Every item sees the release and hides the drag display; only the item that set Runup on
        // press builds an image, and only when the mouse is over the editor area.
        if (UserInputUtility.GetUp(0))
        {
            DragDropDisplay.SetOff();
            //check runup condictions
            if (VisionApp.MouseInEditorArea && Runup)
                VisionApp.Editor.BuildNewImage(Data);
            Runup = false;
        }
    }
}
