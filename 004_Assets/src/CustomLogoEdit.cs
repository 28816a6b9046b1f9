/*
 * Puts one draggable, selectable logo image on the editing canvas and keeps it in step with a
 * CustomLogo reached through its bound CustomLogoHierarchy row. A static field holds the single
 * selected instance. Selecting an edit pushes its logo into UserCustomLogoPanel.Logo so the panel
 * fields show it, and deselecting first flushes the panel fields back into that logo. Each frame
 * the edit reports its position to the panel while it is dragged, or else pulls itself back down
 * if it sits too high on screen. Flush writes the on-screen anchored position into the logo, and
 * SetDirty places the image from the logo.
 */
using CalraRio.Unity;


using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
[RequireComponent(typeof(MaskableGraphic))]
public class CustomLogoEdit : DragMoveGraphic, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler ,IRecyclable
{
    /// <summary>
    /// Shared by every instance, so at most one edit is selected; it is tested with Unity's object
    /// equality, so a destroyed edit counts as none.
    /// </summary>
    internal static CustomLogoEdit selected { get; private set; }
    
    public bool isSelected
    {
        get
        {
            return selected && selected == this;
        }
    }   

    /// <summary>
    /// Last edit the pointer entered; on exit it is cleared only by that same edit, so leaving an
    /// older edit does not wipe a newer hover.
    /// </summary>
    private static CustomLogoEdit hover;

    public bool isHoverd
    {
        get
        {
            return hover && hover == this;
        }
    }



    [SerializeField]
    private RawImage image;


    private CustomLogoHierarchy reference;

    [SerializeField]
    private RectTransform selectionRect;

    private RectTransform m_Rect;

    public RectTransform Rect
    {
        get
        {
            if (!m_Rect)
                m_Rect = transform as RectTransform;

            return m_Rect;
        }
    }
    protected override void Start()
    {
        // Falls back to the first child as the selection frame when none is assigned in the
        // inspector.
        if (!selectionRect)
            selectionRect = transform.GetChild(0) as RectTransform;
        deselect();
    }

    internal void SetBind(CustomLogoHierarchy item)
    {
        this.reference = item;
        Set();
    }

    private void Update()
    {
        FixPosition();
    }

    /// <summary>
    /// Dragging moves only the selected edit, so the first click selects and a later drag moves.
    /// </summary>
    public override void OnDrag(PointerEventData eventData)
    {
        if (isSelected)
            base.OnDrag(eventData);
    }

    private void FixPosition()
    {
        if (isDraging)
        {
            // While dragging, the offset fields follow the position and the anchor is chosen again
            // from where the logo now sits over the canvas.
            EditorPanel<UserCustomLogoPanel>.instance.UpdatePanel(Rect, true);
            return;
        }
        // Example: with Screen.height at 1080 the limit is 1054, so a logo at y 1060 is moved to y
        // 540; integer division drops the half on odd heights.
        if (OutOfDisplayRange())
            ResetDisplayPosition();
    }
    

    

    internal void Flush()
    {
        CustomLogo logo = reference.reference;
        Vector2 anchoredPosition = Rect.anchoredPosition;
        // The casts truncate toward zero, so 12.7 becomes 12 and -3.6 becomes -3.
        logo.x = (int)(anchoredPosition.x);
        logo.y = (int)(anchoredPosition.y);
    }

    private void ResetDisplayPosition()
    {
        Vector3 pos = Rect.position;
        pos.y = Screen.height/2;
        Rect.position = pos;
    }

    private bool OutOfDisplayRange()
    {
        return Rect.position.y > Screen.height - 26;
    }

    

    /// <summary>
    /// Anchor first, then position, so the final anchoredPosition equals the logo's x and y
    /// measured from its new anchor.
    /// </summary>
    public void SetDirty()
    {
        SetAnchorDirty();
        SetAnchorPositionDirty();
    }


    public void SetAnchorPositionDirty()
    {
        UpdateAnchorPosition(reference.reference);
    }

    public void SetAnchorDirty()
    {
        // The world position is saved and restored around the anchor change, so the logo stays put
        // on screen and only its anchoredPosition is recomputed against the new anchor.
        Vector3 position = transform.position;
        Vector2 anchor = reference.reference.GetAnchor();
        Rect.anchorMax = Rect.anchorMin = anchor ;
        transform.position = position;
    }

    private void UpdateAnchorPosition(CustomLogo logo)
    {
        Rect.anchoredPosition = new Vector2(logo.x, logo.y);
    }

    /// <summary>
    /// Goes through OnPointerClick so any other selected edit is deselected first and select takes
    /// the same delayed path as a click.
    /// </summary>
    internal void Select()
    {
        if (!isSelected)
            OnPointerClick(null);
    }

    internal void Deselect()
    {
        if (isSelected)
            deselect();
    }

    private void Set()
    {
        SetDirty();
        select();
        RedisplayThumbnail();
    }

    private void RedisplayThumbnail()
    {
        CustomLogoSystemEditor.Current.GetTextureAsync(reference.reference.logoData, t =>
        {
            image.texture = t;
            image.color = Color.white;
            image.SetNativeSize();
        });
    }

    /// <summary>
    /// A click on the edit that is already selected does nothing; otherwise the previous edit is
    /// deselected at once and select is handed to CoroutineHelper.DoInLater with 0.05 rather than
    /// called directly.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (selected)
            if (selected == this)
                return;
            else selected.deselect();

        CoroutineHelper.DoInLater(select, 0.05f);
    }

    private void select()
    {
        selectionRect.gameObject.SetActive(true);
        selected = this;
        // Setting the panel's static Logo also makes the panel refill its fields from this logo.
        UserCustomLogoPanel.Logo = reference?.reference;
    }
    
    private void deselect()
    {
        // The panel's field values are flushed back only when the panel is showing this logo,
        // before the panel is cleared.
        if (UserCustomLogoPanel.Logo == reference?.reference)
        {
            UserCustomLogoPanel.Flush();

            UserCustomLogoPanel.Logo = null;
        }

        selectionRect.gameObject.SetActive(false);

        selected = null;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (hover == this)
            hover = null;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        hover = this;
    }

    public void Prepare()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Drops the texture and the selection so a reused instance starts blank.
    /// </summary>
    public void Recycle()
    {
        gameObject.SetActive(false);
        image.texture = null;
        Deselect();
    }
}
