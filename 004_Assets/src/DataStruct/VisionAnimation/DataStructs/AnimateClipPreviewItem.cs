/*
 * A pooled list entry that shows one AnimationClipData. Set binds the data, places the item and
 * syncs the trigger dropdown. FixedUpdate moves the item toward the data's VirtualPosition and
 * refreshes its text after SetDirty. The buttons preview the referenced animation, end it early,
 * or open its settings panel. A click selects the item in AnimationSettingPanel. Drag start and
 * end register the item as the cursor driver and tell the panel to enable or release drag
 * placement. Prepare and Recycle show and hide the item for reuse.
 */
using CalraRio.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class AnimateClipPreviewItem : MonoBehaviour, IRecyclable, IPointerClickHandler,
    ICursorDriver, IBeginDragHandler, IDragHandler,  IEndDragHandler
{
    [Header("组件")]
    [SerializeField]
    Graphic onSelect;
    [SerializeField]
    Text HierarchyIndexText;
    [SerializeField]
    Text AnimateInfoText;
    [SerializeField]
    Dropdown TriggerType;
    [SerializeField]
    Button previewAnimate;
    [SerializeField]
    Button settingButton;
    [SerializeField]
    Button pauseAnimate;
    [Header("环境参数")]
    [SerializeField]
    Vector2
        m_Size = new Vector2(232f, 80f);

    internal static Vector2
        PrefabSize = new Vector2(232, 80f);
    [SerializeField]
    Vector2
        DestinatePosition = Vector2.zero;

    Vector2 step;


    [System.Obsolete("", true)]
    internal static AnimateClipPreviewItem LastSelect {
        get; private set;
    }
    bool isDraging = false;
    bool isAnimationDataDirty = false;

    RectTransform m_rect;
    RectTransform Rect {
        // Looks up the RectTransform once and caches it. Unity's object truth test redoes the
        // lookup if the cached reference is missing.
        get => m_rect ? m_rect : m_rect = transform as RectTransform;
    }
    public Vector2 Size => m_Size;
    public AnimationClipData AnimationData { get; private set; }
    protected virtual void Start() {
        TriggerType.onValueChanged.AddListener(OnTriggerTypeChanged);
        previewAnimate.onClick.AddListener(PreviewItemClick);
        pauseAnimate.onClick.AddListener(PuaseAnimateClick);
        settingButton.onClick.AddListener(ShowAnimateSettings);
    }

    private void PuaseAnimateClick() {
        var target = AnimationData.reference;
        if (target.isAnimating) {
            target.End();
        }

    }

    private void ShowAnimateSettings() {
        AnimatePropertiesPanel.SetOn(AnimationData.AnimateInfo, transform as RectTransform);
    }
    /// <summary>
    /// Does nothing while the target is already animating. The flag is set before the coroutine
    /// starts, the play button is swapped for pause, and AnimateFinished is registered as the quit
    /// callback.
    /// </summary>
    internal void PreviewItemClick() {
        var target = AnimationData.reference;
        if (target.isAnimating) {
            return;
        }
        target.isAnimating = true;
        SetPlayState(false);
        target.OnAnimateQuit = AnimateFinished;
        target.Prepare();
        CoroutineHelper.PushCoroutine(target.WaitAnimate());
    }

    private void SetPlayState(bool state) {
        previewAnimate.gameObject.SetActive(state);
        pauseAnimate.gameObject.SetActive(!state);
    }

    /// <summary>
    /// The restore runs through CoroutineHelper.DoInLater instead of inline: it shows the play
    /// button again, clears the animating flag and resets the target.
    /// </summary>
    void AnimateFinished() {
        CoroutineHelper.DoInLater(() => {
            SetPlayState(true);
            AnimationData.reference.isAnimating = false;
            AnimationData.reference.Reset();
        }, 0f);

    }

    private void OnTriggerTypeChanged(int arg0) {
        AnimationData.reference.triggerType = GetTriggertype(arg0);
    }

    /// <summary>
    /// The dropdown index is cast straight to the enum, so the option order must match the
    /// AnimateTriggerType values.
    /// </summary>
    private AnimateTriggerType GetTriggertype(int arg0) {
        return (AnimateTriggerType)(arg0);
    }

    private void FixedUpdate() {
        if (isDraging == false) {
            if (AnimationData != null) {
                DestinatePosition = AnimationData.VirtualPosition;
                HierarchyIndexText.text = AnimationData.HierarchyIndex.ToString();
            }
            // Each fixed step closes 15% of the remaining gap, e.g. from 0 toward 100: 15, then
            // 27.75, and so on.
            Rect.anchoredPosition = Vector2.Lerp(Rect.anchoredPosition, DestinatePosition, 0.15f);
        } else {
            transform.SetAsLastSibling();
        }
        if (isAnimationDataDirty) {
            updateItemTextInfo(AnimationData);
        }
    }

    public void SetDirty() {
        isAnimationDataDirty = true;
    }

    /// <summary>
    /// Clears the selection highlight before activation so a reused item does not show an old
    /// selection.
    /// </summary>
    public void Prepare() {
        OnDeselected();
        gameObject.SetActive(true);
    }
    public void Recycle() {
        gameObject.SetActive(false);
    }

    internal void Set(AnimationClipData dat) {
        this.AnimationData = dat;
        Rect.anchoredPosition = AnimationData.VirtualPosition;
        var triggerType = ((int)dat.reference.triggerType);
        // Values outside 0..3 are reset to MouseClick before the dropdown is set, so the dropdown
        // is assumed to have four options.
        if (triggerType <= -1 || triggerType >= 4) {
            dat.reference.triggerType = AnimateTriggerType.MouseClick;
        }
        triggerType = (int)dat.reference.triggerType;
        TriggerType.value = triggerType;
        updateItemTextInfo(dat);
    }

    /// <summary>
    /// Clears the dirty flag. It builds "TargetType-DisplayName" with the group name in grey rich
    /// text, or the fallback name when there is no source, and uses the result as both the label
    /// and the GameObject name.
    /// </summary>
    private void updateItemTextInfo(AnimationClipData dat) {
        isAnimationDataDirty = false;
        HierarchyIndexText.text = dat.HierarchyIndex.ToString();

        var displayAnima = dat.AnimateSource;
        var str = string.Empty;
        if (displayAnima != null) {
            str = $"{dat.reference.TargetType}-{displayAnima.DisplayName}<color=grey>({displayAnima.GroupName})</color>";
        } else {
            str = GetFallBackDisplayName(dat);
        }
        this.name = AnimateInfoText.text = str;
    }

    /// <summary>
    /// Prefers a provider's DisplayName; otherwise it builds "TargetType-ItemUid".
    /// </summary>
    private string GetFallBackDisplayName(AnimationClipData dat) {
        if (dat.AnimateInfo.animate is IAnimateDisplayNameProvider provider) {
            return provider.DisplayName;
        } else {
            return dat.reference.TargetType + "-" + dat.AnimateInfo.animate.ItemUid;
        }
    }

    /// <summary>
    /// Selection shows only through the alpha of the onSelect graphic: 1 when selected, 0 when
    /// deselected.
    /// </summary>
    public void OnSelected() {
        var c = onSelect.color;
        c.a = 1;
        onSelect.color = c;
    }
    public void OnDeselected() {
        var c = onSelect.color;
        c.a = 0;
        onSelect.color = c;
    }








    void Select() {
        AnimationSettingPanel.Selection.activeObject = this;
    }
    public void OnPointerClick(PointerEventData eventData) {
        Select();
    }
    /// <summary>
    /// Gives up cursor control and hands the item to the panel to place it.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData) {

        InControl = false;
        AnimationSettingPanel.DragObjectRelease(this);
    }
    /// <summary>
    /// InControl is set before registering, so CustomCursor sees this driver as active and can use
    /// GetCursor's HierarchyMove.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData) {
        InControl = true;
        CustomCursor.RegisterController(this);
        AnimationSettingPanel.EnableDragPlace();
    }

    public string DriverName => "AnimateClipPreviewItem_drag_hierarchy";
    public bool InControl { get; private set; } = false;
    public CursorType GetCursor() {
        return CursorType.HierarchyMove;
    }

    /// <summary>
    /// Left empty, but implementing IDragHandler is what makes Unity deliver the begin and end drag
    /// events.
    /// </summary>
    public void OnDrag(PointerEventData eventData) {

    }

}
