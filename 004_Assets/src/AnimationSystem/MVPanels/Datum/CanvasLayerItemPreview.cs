/*
 * Recyclable UI row that previews one canvas child in the layer panel. It shows a thumbnail or a
 * text label chosen by the item's concrete type, glides toward the position held by its virtual
 * item, and shares one selection and one hover state with other rows through static fields.
 * Prepare resets a row for reuse, Recycle clears and hides it, and SetReference binds it to data.
 * Hovering an image or SVG row hands it to Vision2DThumbItemPreview as the thumbnail driver.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Event = UnityEngine.Event;
using UnityEngine.UI;
using Vision.Module;

public class CanvasLayerItemPreview : MonoBehaviour, IRecyclable, IThumbDriver,
    IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    /// <summary>
    /// The scene item currently selected, shared by all rows, so the selection survives rows being
    /// recycled and rebound to other items.
    /// </summary>
    static Vision.Module.MonoVisionItem selectReference;
    /// <summary>
    /// The row under the pointer. Only this row reports OnDrive as true.
    /// </summary>
    static CanvasLayerItemPreview single;
    public static CanvasLayerItemPreview currentSelect { get; private set; }
    [SerializeField]
    RawImage thumb;
    [SerializeField]
    Text txt;
    [SerializeField]
    Text index;
    [SerializeField]
    GameObject txtThumb;
    [SerializeField]
    Graphic SelectionRactangle;
    private RectTransform rect;

    internal Vision.Module.MonoVisionItem reference { get; private set; }

    internal CanvasChildObjectPreviewVirtualItem VirtualItem { get; private set; }

    public bool isSelected { get; private set; }


    private void FixedUpdate()
    {
        if (VirtualItem != null && reference != null)
        {
            var targetRect = VirtualItem.PanelPosition;
            var currentrirect = Rect.anchoredPosition;
            // Moves a quarter of the remaining distance on each fixed update: a row 100 units from
            // its target is 75 away after one step and about 32 after four.
            Rect.anchoredPosition = Vector2.Lerp(currentrirect, targetRect, 0.25f);
            if (index)
                index.text = VirtualItem.HierarchyIndex.ToString();
        }
        if (isSelected)
        {
            // Another row has taken the selection, or the selected item was destroyed, so this row
            // drops its highlight.
            if (!selectReference || selectReference != reference)
            {
                Deselect();
            }
        }
    }

    internal void SetReference(CanvasChildObjectPreviewVirtualItem virtualItem)
    {
        // Snaps to the target first, so a freshly bound row does not slide in from its previous
        // slot.
        Rect.anchoredPosition = virtualItem.PanelPosition;
        VirtualItem = virtualItem;
        reference = virtualItem.Reference;
        if (index)
            index.text = virtualItem.HierarchyIndex.ToString();
        if (reference is MonoVisionImage img)
            InitAsImageItem(img);
        else if (reference is MonoVisionText text)
            InitAsTextItem(text);
        else if (reference is MonoVisionSVG svg)
            InitAsSvgItem(svg);
        else if (reference is MonoVisionVideo video)
            InitAsVideoItem(video);
        else
        {
            Debug.LogWarning("未知对象:" + reference);
        }

        // A row rebound to the item that is already selected takes the selection back, so the
        // highlight follows the item across recycling.
        if (selectReference && selectReference == reference)
            SelectCheck();
        else
            Deselect();

    }

    private void InitAsVideoItem(MonoVisionVideo video)
    {
        thumb.texture = video.RawImage.texture;
        txt.text = "视频:" + video.GetMediaName();
        txt.name = this.name = "video_" + video.GetUid();
        txtThumb.SetActive(false);
        thumb.gameObject.SetActive(true);
    }

    private void InitAsSvgItem(MonoVisionSVG mvs)
    {
        thumb.texture = mvs.RawImage.texture;
        // Replaces the texture with one rendered from the SVG module at the thumbnail's
        // pixel-adjusted size.
        thumb.texture = SvgUtil.DrawSVG(SvgUtil.ToSVGXML(mvs.module), thumb.GetPixelAdjustedRect().size);
        txt.text = string.Format("图形:{0}", VisionHelper.Ellipsis(mvs.module.Type, 15));
        txt.name = this.name = string.Format("图形:{0}", mvs.module.Type);
        txtThumb.SetActive(false);
        thumb.gameObject.SetActive(true);
    }

    private void InitAsTextItem(MonoVisionText mvt)
    {
        thumb.texture = null;
        thumb.gameObject.SetActive(false);
        txtThumb.SetActive(true);
        txt.text = string.Format("文本:{0}", VisionHelper.Ellipsis(mvt.Text.PlainText, 10));
        txt.name = this.name = string.Format("文本:{0}", mvt.Text.PlainText);
    }

    private void InitAsImageItem(MonoVisionImage mvi)
    {
        thumb.texture = mvi.RawImage.texture;
        txt.text = "图像";
        txt.name = this.name = mvi.Image.ImageCRC;
        txtThumb.SetActive(false);
        thumb.gameObject.SetActive(true);
    }

    internal void Reborn()
    {
        thumb.gameObject.SetActive(true);
        txtThumb.SetActive(false);
        thumb.texture = null;
        thumb.color = Color.white;
        txt.text = "未知的对象";
    }

    public void Prepare()
    {
        Reborn();
        Deselect();
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Drops the highlight only if this row owns the selection. selectReference stays set, so the
    /// item is still selected when another row binds it.
    /// </summary>
    public void Recycle()
    {
        if (currentSelect && currentSelect.Equals(this))
            Deselect();
        this.reference = null;
        this.VirtualItem = null;
        this.gameObject.SetActive(false);
    }

    public RectTransform Rect
    {
        get
        {
            if (!rect)
            {
                rect = base.transform as RectTransform;
            }
            return rect;
        }
    }

    /// <summary>
    /// Anchor for the hover thumbnail: 120 units left of and 32 units above the row's world
    /// position.
    /// </summary>
    public Vector2 position => (Vector2)base.transform.position - new Vector2(120, -32);

    public Texture getTexture() => this.thumb.texture;

    public bool dynamicTexture => false;

    /// <summary>
    /// True only while this row is hovered, is still bound to a live item, and that item is an
    /// image or an SVG.
    /// </summary>
    public bool OnDrive() => single && single == this && reference && CheckItemGenerateThumbAble();

    public void OnPointerExit(PointerEventData eventData)
    {
        if (single == this)
        {
            single = null;
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        transform.SetAsLastSibling();
        single = this;
        if (reference && CheckItemGenerateThumbAble())
            Vision2DThumbItemPreview.SetOn(this);
    }

    private bool CheckItemGenerateThumbAble() => reference is MonoVisionImage || reference is MonoVisionSVG;

    public void OnPointerClick(PointerEventData eventData)
    {
        SelectCheck();
    }

    private void SelectCheck()
    {
        // SelectCheck sets currentSelect and selectReference together, so currentSelect here is
        // the row that made the previous selection.
        if (selectReference && selectReference != reference)
        {
            currentSelect.Deselect();
        }
        currentSelect = this;
        selectReference = reference;
        Select();
    }

    private void Deselect()
    {
        isSelected = false;
        // Hides the selection rectangle through alpha alone and keeps its color for Select.
        var color = SelectionRactangle.color;
        color.a = 0;
        SelectionRactangle.color = color;
    }

    private void Select()
    {
        isSelected = true;
        var color = SelectionRactangle.color;
        color.a = 1;
        SelectionRactangle.color = color;
    }
}
