/*
 * Implements the timeline editor's uGUI widgets: a popup menu placed near the mouse, per-timeline
 * hierarchy and channel rows, a resize overlay for channel keys, a draggable frame marker, and the
 * horizontal and vertical scroll offsets. TimelineHeadContainer turns scene objects into
 * timelines, instantiates a hierarchy prefab for each, asks TimelineChanelContainer for the
 * matching channel row, and publishes the rows to VAEditor.ActiveTimelines. Pixels and seconds are
 * converted through VAEditor, and several widgets clamp against Screen.width minus 252. In the
 * resize overlay, dragging a handle marks it dirty, FixedUpdate recomputes width and times, and
 * releasing the left button snaps the handles back.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static UserInputUtility;

/// <summary>
/// Base for a channel row: it registers with SceneObject while enabled, holds the timeline it
/// draws, and shifts its key container horizontally.
/// </summary>
public abstract class TimelineHierarchy_Chanel : MonoBehaviour
{
    [SerializeField]
    protected RectTransform keyRoot;
    public Image FielBackgroundImage;
    protected ITimeline timeline;


    protected virtual void OnEnable()
    {
        SceneObject.Register(this);
    }

    protected virtual void OnDisable()
    {
        SceneObject.UnRegister(this);
    }

    /// <summary>
    /// Only the x of keyRoot changes, so scrolling a channel keeps its vertical placement.
    /// </summary>
    public void SetPositionOffset(float x)
    {
        var pos = keyRoot.anchoredPosition;
        pos.x = x;

        keyRoot.anchoredPosition = pos;

    }

    /// <summary>
    /// Returns the first field, in Fields order, whose RoleIn accepts t. Returns null when no field
    /// covers that time.
    /// </summary>
    protected ITimelineField GetFieldAt(float t)
    {
        foreach (var item in timeline.Fields)
        {
            if (item.RoleIn(t))
            {
                return item;
            }
        }
        return null;
    }
    public virtual void SetTimeline(ITimeline tl)
    {
        timeline = tl;
    }


    public System.Collections.Generic.List<TimelineChannelKeyBase> Keys = new System.Collections.Generic.List<TimelineChannelKeyBase>();
}
/// <summary>
/// Single popup menu reached through static DrawMenu and Close. The instance is set in Awake, and
/// the menu hides itself in Start.
/// </summary>
public class VisionPopupMenu : MonoBehaviour
{
    static VisionPopupMenu instance;
    [SerializeField]
    DataStruct ds = new DataStruct();

    [Serializable]
    class DataStruct : UIPanelDataStruct<VisionPopupMenuItem>
    {
        /// <summary>
        /// Every item counts as visible, because the predicate returns true for all of them.
        /// </summary>
        protected override Func<VisionPopupMenuItem, bool> checkInVisibleMethod
        {
            get
            {
                return (item) => { return true; };
            }
        }
    }

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        Close();
    }

    /// <summary>
    /// Any click closes the menu. Item buttons also close it after running their action.
    /// </summary>
    private void Update()
    {
        if(UserInputUtility.Click)
        {
            Close();
        }
    }

    private void close()
    {
        Clear();
        gameObject.SetActive(false);
    }

    private void Clear()
    {
        ds.ClearAlreadyDisplay();
    }

    public void drawMenu(IMenuDataProvider provider)
    {
        drawMenu(provider.GetMenu());
    }
    /// <summary>
    /// Items are recycled through ds and then refilled in sortIndex order. An empty sequence clears
    /// the old items and returns before resizing or activating the menu.
    /// </summary>
    public void drawMenu(System.Collections.Generic.IEnumerable<popupmenudata> menus)
    {
        ds.ClearAlreadyDisplay();

        System.Collections.Generic.List<popupmenudata> sortedMenus = new System.Collections.Generic.List<popupmenudata>(menus);
        if(sortedMenus.Count == 0)
        {
            return;
        }
        sortedMenus.Sort((a, b) => { return a.sortIndex.CompareTo(b.sortIndex); });
        for (int i = 0; i < sortedMenus.Count; i++)
        {
            var menu = sortedMenus[i];
            var  item= ds.GetT();
            item.Prepare();
            ds.alreadyDisplay.Add(item);
            item.SetItem(menu);
            item.transform.SetAsLastSibling();
        }

        transform.SetAsLastSibling();
        //resize
        int preferH = 24 * sortedMenus.Count + 10;
        var rect = transform as RectTransform;
        Vector2 sizeBack =rect.sizeDelta;
        sizeBack.y = preferH;
        rect.sizeDelta = sizeBack;

        Vector2 mousePos = UserInputUtility.MousePositionv2;
        Vector2 extendOffset = rect.sizeDelta/2;
        // The menu flips to the left of the cursor when it would pass Screen.width - 50, and below
        // the cursor when it would pass the top. For example, with a 1920x1080 screen, the mouse
        // at (1800, 500) and a width of 200, 2000 > 1870, so the x offset becomes -100.
        if(mousePos.x + sizeBack.x > Screen.width - 50)
        {
            extendOffset.x *= -1;
        }
        if(mousePos.y + sizeBack.y  > Screen.height)
        {
            extendOffset.y *= -1;
        }

        // Converts to coordinates centred on the screen. Continuing the example, x = 1800 - 100 -
        // 960 = 740 and y = 500 + 41 - 540 = 1.
        Vector2 pos = mousePos + extendOffset - new Vector2(Screen.width/2,Screen.height/2);
        // These two checks pull the menu back when its top or bottom edge would pass the screen's
        // vertical bounds.
        if(pos.y + rect.sizeDelta.y/2 > Screen.height/2)
        {
            pos.y = Screen.height - 10 - rect.sizeDelta.y / 2;
        }

        if (pos.y - rect.sizeDelta.y / 2 < -Screen.height / 2)
        {
            pos.y = rect.sizeDelta.y / 2 + 10;
        }

        rect.anchoredPosition = pos;

        gameObject.SetActive(true);


    }

    public static void DrawMenu(IMenuDataProvider provider)
    {
        instance.drawMenu(provider);
    }
    public static void DrawMenu(System.Collections.Generic.IEnumerable<popupmenudata> menus)
    {
        instance.drawMenu(menus);
    }
    public static void DrawMenu(params popupmenudata[] menus)
    {
        instance.drawMenu(menus);
    }
    /// <summary>
    /// The null-conditional makes Close do nothing when no menu has awoken yet.
    /// </summary>
    internal static void Close()
    {
        instance?.close();
    }
}
/// <summary>
/// One pooled menu row. Prepare and Recycle only toggle its GameObject, and SetItem binds the text,
/// icon and action.
/// </summary>
public class VisionPopupMenuItem : MonoBehaviour, IRecyclable
{

    [SerializeField]
    Image logoImg;
    [SerializeField]
    Text txtField;

    Action onclick;
    private void Start()
    {
        var btn = GetComponent<Button>();
        // The lambda reads onclick when the click happens, so a later SetItem on a recycled row
        // takes effect without adding listeners again.
        btn.onClick.AddListener(() => { onclick?.Invoke(); });
        btn.onClick.AddListener(NotifyPopupClose);
    }

    private void NotifyPopupClose()
    {
        VisionPopupMenu.Close();
    }

    public void SetItem(popupmenudata data)
    {
        onclick = data.action;
        // Uses Unity's implicit Object-to-bool conversion, so the logo hides when the entry has no
        // sprite.
        logoImg.gameObject.SetActive(data.sprite);
        logoImg.sprite =data.sprite;
        txtField.text = data.txt;   
    }

    public void Prepare()
    {
        gameObject.SetActive(true);
    }

    public void Recycle()
    {
        gameObject.SetActive(false);
    }
}

/// <summary>
/// The Obsolete attribute has its error flag set, so any reference to this type from other code
/// fails to compile.
/// </summary>
[Obsolete("another resolve instead", true)]
public abstract class TimelineGUI : TimelineChannelSample
{
    private void Awake()
    {
        rect = transform as RectTransform;
    }

    void UpdateGUIInfo()
    {
        Logo.sprite = timeline.GetLogoSprite();
        NameField.text = timeline.Name;
    }

    public void SetTimelineDetail(ITimeline timeline)
    {
        var rectSize = rect.sizeDelta;
        // Row height is clamped to 26..200, so a GUIHeight of 300 gives 200.
        rectSize.y = Mathf.Clamp(timeline.GUIHeight, 26, 200);
        rect.sizeDelta = rectSize;
        OnSetTimeline();
    }
    protected abstract void OnSetTimeline();

    public void FlashAt(float time)
    {
        var data = GetFrameData(time);
        FlashAt(data);

    }
    public abstract void FlashAt(IFrameData data);
    /// <summary>
    /// Finds the field active at time and asks it for its frame data. Returns null when no field
    /// covers that time.
    /// </summary>
    public virtual IFrameData GetFrameData(float time)
    {
        var timeField = GetFieldAt(time);
        if (timeField != null)
        {

            return timeField.seek(time);
        }
        return null;
    }
}

[Obsolete("another resolve instead", true)]
public class TimelineGUI_Light : TimelineGUI
{
    Light m_light;
    public Light Light { get => m_light;  }
    void SetLightData(FrameData_Light lightData)
    {
        var ls = lightData.light;
        Light.color = ls.color;
        Light.type = ls.type;
        Light.intensity = ls.intensity;
        Light.colorTemperature = ls.colorTemperature;
        Light.spotAngle = ls.spotAngle;

        var trans = lightData.transform;
        var monoTrans = Light.transform;
        monoTrans.position = trans.position;
        monoTrans.rotation = monoTrans.rotation;
    }
    /// <summary>
    /// Frame data of any other type is ignored.
    /// </summary>
    public override void FlashAt(IFrameData data)
    {
        if(data is FrameData_Light lightData)
        {
            SetLightData(lightData);
        }
    }

    protected override void OnSetTimeline()
    {
        var light = timeline as Timeline_Light;
        m_light = light.light;
    }
}

/// <summary>
/// Creates channel rows under its own transform and keeps them so ClearAlreadyDisplayed can destroy
/// them together.
/// </summary>
public class TimelineChanelContainer : MonoBehaviour
{
    System.Collections.Generic.List<GameObject> alreadyDisplayed = new System.Collections.Generic.List<GameObject>();

    internal void ClearAlreadyDisplayed()
    {
        foreach (var item in alreadyDisplayed)
        {
            Destroy(item);
        }
        alreadyDisplayed.Clear();
    }

    internal TimelineHierarchy_Chanel DrawTimelineChanel(ITimeline tl, TimelineHierarchy_Chanel prefab)
    {
        var item = Instantiate(prefab, transform);
        item.gameObject.SetActive(true);
        alreadyDisplayed.Add(item.gameObject);
        item.SetTimeline(tl);
        return item;
    }
}
/// <summary>
/// Overlay laid over one channel key that lets the key's span be resized with two handles (left and
/// right). leftc and rightc are the resting anchors the handles return to.
/// </summary>
public class TimelineChannelKeySizeFilter : MonoBehaviour, ICursorDescriptionDriver
    , IPointerEnterHandler
    , IPointerExitHandler
{
    [SerializeField]
    RectTransform Rect;
    [SerializeField]
    RectTransform left, right;
    [SerializeField]
    RectTransform leftc, rightc;
    [SerializeField]
    Text txt;
    [SerializeField]
    CanvasGroup group;
    [SerializeField]
    RectTransform txtRoot;

    bool isDirty, isUpdate;
    int dragButton;
    RectTransform m_Rect;

    public Vector2Int Size { get; private set; } = new Vector2Int(320, 45);

    TimelineChannelKeyBase key;

    private void Start()
    {
        m_Rect = this.transform as RectTransform;
        // Records the world x of the resting anchors. Allow measures how far a handle has moved
        // from these values.
        leftOri = leftc.position.x;
        rightOri = rightc.position.x;
        OnPointerRelease();
    }

    /// <summary>
    /// While a key is held, further calls are ignored until SetOff clears it. The overlay first
    /// copies the key's rect.
    /// </summary>
    internal void SetObject(TimelineChannelKeyBase key)
    {
        if (this.key)
        {
            return;
        }
        this.key = key;
        ResetGraphicLocation();
        gameObject.SetActive(true);

        isUpdate = true;

        OnPointerRelease();
    }

    private void Update()
    {
        // The left-button press snapshots the rect, so Clear can grow the rect from that size and
        // position during a drag.
        if (UserInputUtility.GetDown(MouseButton.Left))
        {
            Rec();
        }

        if (UserInputUtility.GetUp(MouseButton.Left))
        {
            OnPointerRelease();
        }
    }

    /// <summary>
    /// Recalculation happens here rather than in the drag callback, so several drags within one
    /// step cost a single Clear.
    /// </summary>
    private void FixedUpdate()
    {
        if (isDirty)
        {
            Clear();
        }

        CheckKeyState();
    }

    /// <summary>
    /// id 1 selects the left handle's limits, and any other id selects the right handle's limits.
    /// </summary>
    internal RangeProvider GetRange(int id)
    {
        if (id == 1)
        {
            return getLeftRange();
        }
        else
        {
            return getRightRange();
        }
    }

    void CheckKeyState()
    {
        // The key is dropped only when the pointer is over neither the overlay nor the key.
        if (!stay && key && !key.isHover)
        {
            SetOff();
        }
    }
    public enum TimelineCtrlState
    {
        None = -1,
        Hover = 0,
        Selected = 1,
        Resizing = 2
    }
    TimelineCtrlState m_State;

    public void SetState(TimelineCtrlState state)
    {
        setState(state);
    }

    private void setState(TimelineCtrlState state)
    {
        m_State = state;
        OnStateChange();
    }

    private void OnStateChange()
    {
        switch (m_State)
        {
            case TimelineCtrlState.None:
                break;
            case TimelineCtrlState.Hover:
                break;
            case TimelineCtrlState.Selected:
                break;
            case TimelineCtrlState.Resizing:
                break;
            default:
                break;
        }
    }

    bool stay;

    /// <summary>
    /// A negative res hides the group entirely. Zero shows it but blocks input and hides the text.
    /// A positive res makes it fully interactive.
    /// </summary>
    void SetVisible(int res)
    {
        group.alpha = res < 0 ? 0 : 1;
        group.interactable = group.blocksRaycasts = res > 0;
        txtRoot.gameObject.SetActive(res>0);
    }

    internal void SetOn(TimelineChannelKeyBase key)
    {
        if (this.key)
        {
            return;
        }
        this.key = key;
        ResetGraphicLocation();
        gameObject.SetActive(true);

        isUpdate = true;

        OnPointerRelease();
    }

    private void ResetGraphicLocation()
    {
        var keySize = key.Rect.sizeDelta;
        Rect.position = key.Rect.position;
        Rect.sizeDelta = keySize;
    }

    internal void TrySetOff()
    {
        if (!stay)
        {
            SetOff();
        }
    }

    internal void SetOff()
    {
        key?.UnLockLocation();
        key = null;
    }

    
    /// <summary>
    /// Keeps the right handle at least 20 units right of the left handle and no further than the
    /// key's maximum time, converted to width relative to this rect.
    /// </summary>
    private RangeProvider getRightRange()
    {
        return new RangeProvider() { min = (left.anchoredPosition.x + GetItemMiniwith()), max = getEndlocation() - m_Rect.anchoredPosition.x };
    }

    /// <summary>
    /// Mirror of getRightRange: the left handle stays between the key's minimum time and 20 units
    /// left of the right handle.
    /// </summary>
    private RangeProvider getLeftRange()
    {
        return new RangeProvider() { min = getbegainlocation() - m_Rect.anchoredPosition.x ,max = (right.anchoredPosition.x - GetItemMiniwith()) };
    }

    private float getEndlocation()
    {
        return VAEditor.GetWidthByTimespan(key.Range.max);
    }

    private float getbegainlocation()
    {
        return VAEditor.GetWidthByTimespan(key.Range.min);
    }

    float prefferWidth;

    Vector2 REC_anchorPosition;
    Vector2 REC_anchorSize;
    private float GetItemMiniwith()
    {
        return 20;
    }

    void Rec()
    {
        REC_anchorPosition = (Rect.anchoredPosition);
        REC_anchorSize = (Rect.sizeDelta);

    }

    /// <summary>
    /// Runs only after a drag or SetOn set isUpdate. It snaps the handles to their resting anchors,
    /// clears the cursor text and unlocks the key's location.
    /// </summary>
    void OnPointerRelease()
    {
        if (isUpdate)
        {

            isUpdate = false;
            left.position =(leftc.position);
            right.position = (rightc.position);
            CursorDescription.Draw(null);
            key?.UnLockLocation();
        }
    }

    public void onGUI()
    {
        var style = new GUIStyle();
        style.alignment = TextAnchor.MiddleCenter;

        style.normal.textColor = new Color(0, 0, 0, 0.8f);

        // Labels the computed start and end times and the duration text in a centred,
        // semi-transparent black style.
        GUILayout.Label($"开始:{startTime.ToString("F")}s, 结束{endTime.ToString("F")}s", style);
        GUILayout.Label("时长:" + txt.text, style);
    }
    float leftOri;
    float rightOri;
    float startTime, endTime;
    /// <summary>
    /// Handle x plus this rect's x gives the position in the timeline's width space, which VAEditor
    /// turns into seconds.
    /// </summary>
    private float GetStartTime()
    {
        return VAEditor.GetTimespanByWidth(left.anchoredPosition.x + m_Rect.anchoredPosition.x);
    }

    private float GetEndTime()
    {
        return VAEditor.GetTimespanByWidth(right.anchoredPosition.x + m_Rect.anchoredPosition.x);
    }

    /// <summary>
    /// A handle counts as resting when it lies within 10 units of its recorded anchor x. Ids other
    /// than 0 and 1 are refused.
    /// </summary>
    internal bool Allow(int id)
    {
        switch (id)
        {
            case 0:
                return Mathf.Abs(right.position.x - rightOri) < 10;
            case 1:
                return Mathf.Abs(left.position.x - leftOri) < 10;
        }
        return false;
    }

    /// <summary>
    /// Rebuilds the overlay from the handles. With left at 10 and right at 110, the width is (110 +
    /// 1) - (10 - 2) = 103.
    /// </summary>
    private void Clear()
    {
        isDirty = false;

        var size = Rect.sizeDelta;
        var span = left.anchoredPosition.x - 2;
        var span2 = right.anchoredPosition.x + 1;
        prefferWidth = Mathf.Abs(span2 - span);
        TrimWidth();
        size.x = prefferWidth;
        Rect.sizeDelta = size;


        startTime = GetStartTime();
        endTime = GetEndTime();
        txt.text = $"{(endTime - startTime).ToString("F") }s";

        CursorDescription.Draw(this);
        // The handles' world positions are saved before the rect moves and restored afterwards, so
        // moving the rect does not drag them along.
        var l = left.position;
        var r = right.position;
        // Half the growth relative to the mouse-down size is added. When dragButton is 1 (the left
        // handle) the sign flips, so the rect extends leftward.
        var extend = (size - REC_anchorSize )/2;
        switch (dragButton)
        {
            case 0:
                break;
            case 1:
                extend.x *= -1;
                break;
        }
        Rect.anchoredPosition = REC_anchorPosition + extend;
        left.position = l;
        right.position = r;
    }


    private void TrimWidth()
    {
    }

    /// <summary>
    /// Called by a handle after each drag step. The key's location is locked until OnPointerRelease
    /// unlocks it.
    /// </summary>
    internal void SetDirty(int number)
    {
        isDirty = true;
        isUpdate = true;
        dragButton = number;
        key?.LockLocation();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        stay = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        stay = false;
    }
}
/// <summary>
/// Handle drag: the position set by the base drag is clamped to the parent's range for this id
/// before the parent is marked dirty.
/// </summary>
public class TimelineChannelKeySizeFilterHandle : DragMoveGraphicAnchorPosition
{
    [SerializeField]
    TimelineChannelKeySizeFilter parent;
    [SerializeField]
    int id;

    protected override void OnMouseDrag(PointerEventData eventData)
    {
        var range = parent.GetRange(id);

        var pos = Rect.anchoredPosition;
        pos.x = Mathf.Clamp(pos.x, range.min, range.max);

        Rect.anchoredPosition = pos;
        parent.SetDirty(id);
    }
}
/// <summary>
/// Draggable frame marker that reports its clamped x through SeekPosition and reports overshoot
/// past either end through RichX and RichXMax.
/// </summary>
public class TimelineFrameGUI : DragMoveGraphicAnchorPosition
{
    public UnityFloatEvent SeekPosition = new UnityFloatEvent();

    public Action<float> RichX, RichXMax;
    /// <summary>
    /// True while dragging with the left button held and the mouse x below 250.
    /// </summary>
    public bool richX
    {
        get => isDraging && UserInputUtility.Get(MouseButton.Left) && UserInputUtility.MousePosition.x < 250;
    }
    public bool richXMax
    {
        get => isDraging && UserInputUtility.Get(MouseButton.Left) && UserInputUtility.MousePosition.x > Screen.width;
    }

    protected override void Start()
    {
        lockOption.LookY = true;
    }

    public float GetPosition()
    {
        return Rect.anchoredPosition.x;
    }
    public void SetPosition(float x)
    {
        SetPositionX(x);
    }

    public override void OnDrag(PointerEventData eventData)
    {
        base.OnDrag(eventData);
        var pos = Rect.anchoredPosition;

        SetPositionX(pos.x);

        SeekPosition?.Invoke(GetPosition());
    }

    /// <summary>
    /// Clamps x to 0..Screen.width-252 and reports the overshoot. On a 1920-wide screen the limit
    /// is 1668, so x = 1700 sends 32 to RichXMax and x = -15 sends 15 to RichX. y is forced to 0.
    /// </summary>
    void SetPositionX(float x)
    {
        if (x < 0)
        {
            RichX?.Invoke(Mathf.Abs(x));
            x = 0;
        }
        else if (x > Screen.width - 252)
        {
            RichXMax?.Invoke(Mathf.Abs(x - Screen.width + 252));
            x = Screen.width - 252;
        }
        Rect.anchoredPosition = new Vector2(x, 0);
    }

}

/// <summary>
/// Horizontal scroll offset, kept between 0 and minus the timeline width that does not fit on
/// screen.
/// </summary>
public class TimelineGUIOffset : MonoBehaviour
{
    float m_Offset;
    public UnityFloatEvent OffsetChanged = new UnityFloatEvent();

    public float Offset
    {
        set
        {
            setoffset(value);
        }
        get { return m_Offset; }
    }

    private void setoffset(float value)
    {
        // The comparison uses the unclamped value, so a repeated out-of-range value still runs the
        // clamping.
        if (m_Offset != value)
        {

           
            if (value > 0)
            {
                value = 0;
            }


            // Timeline width is Length * 100 / TimeScale. With Length 20 and TimeScale 1 that is
            // 2000, and on a 1920 screen 2000 - 1668 = 332, so the offset is clamped to -332..0.
            float t = VAEditor.Time.Length * 100 / VAEditor.Time.TimeScale;

            var screenWidth = Screen.width - 252;
            float space = Mathf.Clamp(t - screenWidth, 0, Mathf.Infinity);

            if (value < -space)
            {
                value = -space;
            }
            m_Offset = value;
       
            OffsetChanged?.Invoke(value);
        }
    }
}


/// <summary>
/// Builds the hierarchy rows and scrolls them vertically by changing the top padding of two layout
/// groups, driven by a Scrollbar or the mouse wheel.
/// </summary>
public class TimelineHeadContainer : MonoBehaviour
{
    public float ScrollSpeed = 35;

    /// <summary>
    /// True only when the mouse x is in (0, 252] and the mouse y is in (0, 260].
    /// </summary>
    private bool MouseOnArea
    {
        get
        {
            var pos = UserInputUtility.MousePosition;

            if (pos.x > 252)
            {
                return false;
            }
            if (pos.y > 260)
            {
                return false;
            }
            return pos.x > 0 && pos.y > 0;
        }
    }

   
    [SerializeField]
    private UnityEngine.UI.Scrollbar Scroll;
    [SerializeField]
    TimelinePrefabs prefabProvider;
    [SerializeField]
    TimelineChanelContainer ChanelContainer;
    [SerializeField]
    UnityEngine.UI.VerticalLayoutGroup layout1;
    [SerializeField]
    UnityEngine.UI.VerticalLayoutGroup layout2;
    float scrollable;

    private void Start()
    {
        Scroll.onValueChanged.AddListener(OnScrollChanged);
        DrawTimeline(new ITimeline[0]);
    }

    private void Update()
    {
        if (MouseOnArea)
        {
            if (scrollable == 0)
            {
                return;
            }

            float value = UserInputUtility.GetMouseWheel() * ScrollSpeed;
            if (value == 0)
            {
                return;
            }
            // Turns the scrollbar value into a padding offset in 2..-scrollable, adds the wheel
            // delta, clamps, and converts back. With scrollable 300 and value 0.5: -148 + 35 =
            // -113, so the new value is about 0.377.
            float localscrollable = -Scroll.value * scrollable + 2;
            localscrollable += value;

            if (localscrollable > 2)
            {
                localscrollable = 2;
            }
            if (localscrollable < -scrollable)
            {
                localscrollable = -scrollable;
            }

            Scroll.value = localscrollable / -scrollable;
        }
    }

    /// <summary>
    /// The scrollbar value maps to a top padding of -arg0 * scrollable + 2.
    /// </summary>
    private void OnScrollChanged(float arg0)
    {
        float pos = -arg0 * scrollable + 2;
        UpdateOffset(pos);
    }

    void UpdateOffset(float p)
    {
        if (layout1)
        {
            var padding = layout1.padding;
            // Padding is integral, so the offset is truncated toward zero before both layouts are
            // marked for rebuild.
            padding.top = (int)p;
            layout1.padding = padding;
            UnityEngine.UI.LayoutRebuilder.MarkLayoutForRebuild(layout1.transform as RectTransform);
        }
        if (layout2)
        {

            var padding = layout2.padding;
            padding.top = (int)p;
            layout2.padding = padding;
            UnityEngine.UI.LayoutRebuilder.MarkLayoutForRebuild(layout2.transform as RectTransform);
        }
    }

    System.Collections.Generic.List<GameObject> alreadyDisplayed = new System.Collections.Generic.List<GameObject>();

    System.Collections.Generic.List<ISceneObject> alreadyInstiate = new System.Collections.Generic.List<ISceneObject>();
    System.Collections.Generic.List<TimelineHierarchy> tls = new System.Collections.Generic.List<TimelineHierarchy>();

    /// <summary>
    /// ActiveTimelines is null while rows are built. Each scene object is handled once, and objects
    /// without a prefab are still recorded, so they are not retried. tls keeps rows from earlier
    /// calls.
    /// </summary>
    internal void DrawTimeline(ISceneObject[] timelineobjs)
    {
        VAEditor.ActiveTimelines = null;
        for (int i = 0; i < timelineobjs.Length; i++)
        {
            var item = timelineobjs[i];
            if (!alreadyInstiate.Contains(item))
            {
                alreadyInstiate.Add(item);
                var tl = item.GetTimelineObject();
                var tlh = DrawTimeline(tl);
                if (tlh == null)
                {
                    continue;
                }
                tlh.SetReference(item);
                tls.Add(tlh);
            }
        }
        VAEditor.ActiveTimelines = tls.ToArray();

        // The scroll metrics are measured after a 0.05 s delay instead of in the same frame.
        CalraRio.Unity.CoroutineHelper.DoInLater(UpdateScrollDetail, 0.05f);
    }
    /// <summary>
    /// Unlike the scene-object overload, this replaces ActiveTimelines with only the rows created
    /// by this call.
    /// </summary>
    void DrawTimeline(ITimeline[] timelines)
    {
        VAEditor.ActiveTimelines = null;
        var list = new System.Collections.Generic.List<TimelineHierarchy>();
        for (int i = 0; i < timelines.Length; i++)
        {
            var item = timelines[i];
            list.Add(DrawTimeline(item));
        }

        VAEditor.ActiveTimelines = list.ToArray();
        CalraRio.Unity.CoroutineHelper.DoInLater(UpdateScrollDetail, 0.05f);
    }

    /// <summary>
    /// Content depth is taken from the last child's bottom plus 15. With a height of 400 and the
    /// last child at y -600 and 40 high, last is -635, the bar size is 400/635 ≈ 0.63 and
    /// scrollable is 235.
    /// </summary>
    private void UpdateScrollDetail()
    {
        var backRect = (transform as RectTransform).rect.size.y;
        var rect = transform.GetChild(0);

        var lastChild = (transform.GetChild(transform.childCount - 1) as RectTransform);
        if (lastChild)
        {
            var last = lastChild.anchoredPosition.y;
            last -= lastChild.sizeDelta.y / 2;
            last -= 15;
            Scroll.size = Mathf.Clamp01(backRect / -last);
            scrollable = Mathf.Clamp(-last - backRect, 0, Mathf.Infinity);
        }
        else
        {
            Scroll.size = 1;
            scrollable = 0;
        }
    }

    /// <summary>
    /// Returns null when the provider has no prefab for the timeline's type. Only the hierarchy
    /// object goes into alreadyDisplayed, while the channel row is tracked by the container.
    /// </summary>
    private TimelineHierarchy DrawTimeline(ITimeline tl)
    {
        var prefab = prefabProvider.GetPrefab(tl.Type);
        if (prefab != null)
        {

            var item = Instantiate(prefab.Prefab, transform);
            item.gameObject.SetActive(true);
            item.SetTimeline(tl);
            item.Chanel = ChanelContainer.DrawTimelineChanel(tl, prefab.PrefabChanel);
            alreadyDisplayed.Add(item.gameObject);
            return item;

        }
        return null;
    }

    private void ClearAlreadyDisplayed()
    {
        foreach (var item in alreadyDisplayed)
        {
            Destroy(item);
        }
        alreadyDisplayed.Clear();
    }
}
