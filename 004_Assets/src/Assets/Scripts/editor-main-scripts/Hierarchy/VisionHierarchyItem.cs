/*
 * Draws one row of the hierarchy panel for a VisionHierarchy.HierarchyItem. SetObject stores the
 * item and sets a dirty flag. The next Update then places the row from the panel offset and the
 * item's PositionY, names it after the item's type and index, and sizes its bar by depth. Turning
 * the row's toggle on passes the item's Refer to the selecter and then calls
 * VisionEditorUtility.FocusToCurrent. Beginning a drag registers the row with CustomCursor as its
 * cursor driver, and Prepare and Recycle activate or deactivate the row for reuse.
 */
using System;
using SerializeField = UnityEngine.SerializeField;

using SO = System.Object;
using CalraRio.Unity;
using UnityEngine;

using UnityEngine.UI;
using Vision.Editor;
using UnityEngine.EventSystems;

public class VisionHierarchyItem : MonoBehaviour,
    IBeginDragHandler, IRecyclable, IDragHandler, ICursorDriver, IEndDragHandler, IPointerEnterHandler
{
    private Toggle toggle;
    [SerializeField] Text txtComponent;
    [SerializeField] Image graphic;

    RectTransform m_rectComponent = null;
    bool isDirty = true;

    static float panelOffset => VisionHierarchy.GetInstancePanelOffet();
    public RectTransform Rect
    {
        get
        {
            if (!m_rectComponent)
            {
                m_rectComponent = transform as RectTransform;
            }
            return m_rectComponent;
        }
    }
    public string DriverName => "VisionHierarchyItem";

    public bool InControl { get; private set; }

    public VisionHierarchy.HierarchyItem Item { get; private set; }

    public string ItemUid => Item.uid;

    void Start()
    {
        toggle = this.GetComponent<Toggle>();
        // Sharing the parent's ToggleGroup keeps only one row on at a time.
        toggle.group = VisionHelper.RawComponent<ToggleGroup>(transform.parent);
        toggle.onValueChanged.AddListener(ToggleValueChanged);
    }

    private void Update()
    {
        this.DirtyCheck();
    }

    private void DirtyCheck()
    {
        if (isDirty)
        {
            this.ClearDirty();
        }
    }

    private void ToggleValueChanged(bool v)
    {
        // Only the switch to on selects. The off event a row gets when another row takes over is
        // ignored.
        if (v)
        {
            NotifySelectThisObject();
        }
    }

    private void NotifySelectThisObject()
    {
        VisionApp.Selecter.ManaulSelect(Item.Refer);
        VisionEditorUtility.FocusToCurrent();
    }

    private void ClearDirty()
    {
        isDirty = false;
        // Rows stack downward from the panel offset: with an offset of 0 and a PositionY of 60,
        // the row sits at y = -60.
        float positionY = panelOffset - Item.PositionY;
        var anchoredPostion = Rect.anchoredPosition;
        anchoredPostion.y = positionY;
        Rect.anchoredPosition = anchoredPostion;

        this.name = txtComponent.text = string.Format("{0} - {1}", Item.Type, Item.GetItemIndex());

        UpdateGrahipcColor();
    }

    private void UpdateGrahipcColor()
    {
        graphic.color = Color.white;
        var size = graphic.rectTransform.sizeDelta;

        // Deeper rows get a narrower bar, 20 units per level: depth 0 is 240 wide and depth 3 is
        // 180.
        size.x = 240 - Item.Deepth * 20;
        graphic.rectTransform.sizeDelta = size;
    }

    public void SetObject(VisionHierarchy.HierarchyItem item)
    {
        // Layout waits for the next Update, so several changes within one frame lead to a single
        // ClearDirty.
        this.Item = item;
        MarkAsDirty();
    }

    /// <summary>
    /// 层级树子部件 物体发生变化，显示部件会重新计算大小，坐标，名字等
    /// </summary>
    internal void MarkAsDirty()
    {
        this.isDirty = true;
    }

    public CursorType GetCursor()
    {
        return CursorType.HierarchyMove;
    }

    #region EventProcess
    public void OnBeginDrag(PointerEventData eventData)
    {
        InControl = true;
        CustomCursor.RegisterController(this);
    }

    public void OnDrag(PointerEventData eventData)
    {
        // do not need to Process drag
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        InControl = false;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {

    }

    #endregion
    

    public void Prepare()
    {
        this.gameObject.SetActive(true);
    }


    public void Recycle()
    {
        this.gameObject.SetActive(false);
    }
}
