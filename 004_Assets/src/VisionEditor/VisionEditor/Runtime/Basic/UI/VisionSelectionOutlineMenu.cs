/*
 * Shows a floating menu for the selected canvas, with a lock toggle and a focus button. Each
 * frame, Update moves the menu to follow FollowPoint within screen margins, mirrors the canvas's
 * lock state into the toggle, and shows the menu only while a MonoVisionCanvas is selected. The
 * last instance to run Awake is stored in a static field that backs MouseHover.
 */
using Vision.Editor;
using UnityEngine;
using UnityEngine.UI;

public class VisionSelectionOutlineMenu : UserHoveredObject
{
    /// <summary>
    /// Set each frame in Update; true only while the current selection is a canvas.
    /// </summary>
    public static bool Shown;
    private static VisionSelectionOutlineMenu single;
    RectTransform rect;
    [SerializeField]
    RectTransform FollowPoint;

    #region Offset
        [SerializeField]
            Vector2 Offset=new Vector2(20,-20);
    #endregion

    #region Functional Components

        [SerializeField]
            CanvasGroup MenuGroup;
        [SerializeField]
            Toggle LockToggle;
        [SerializeField]
            Button FocusButton;

    #endregion

    #region MouseHover
    /// <summary>
    /// Returns false when no menu instance exists.
    /// </summary>
    public static bool MouseHover
    {
        get
        {
            if (single)
                return single.MouseOn;
            return false;
        }
    }
    #endregion

    void Awake()
    {
        single = this;
        rect = transform as RectTransform;
    }

    protected override void Start()
    {
        base.Start();
        SubscribeEvents();
    }
    void Update()
    {
        if (FollowPoint)
        {
            // The anchored position is moved to screen coordinates by adding half the screen,
            // clamped, then moved back. On a 1920x1080 screen, (-1000, 0) plus the offset gives
            // (-980, -20), then (-20, 520), then x is clamped to 250 and the result is (-710,
            // -20).
            var target = FollowPoint.anchoredPosition + Offset;
            var middle = new Vector2(Screen.width / 2, Screen.height / 2);
            target += middle;
            target.x = Mathf.Clamp(target.x, 250, Screen.width - 360);
            target.y = Mathf.Clamp(target.y, 45, Screen.height - 120);
            target -= middle;
            rect.anchoredPosition = target;
            
        }

          // The toggle is on only when the selected canvas has CanInterrupt set to false. A
          // selection that is not a canvas yields null, which also turns the toggle off.
          LockToggle.isOn = (VisionApp.Editor.Data?.CurrentSelect as MonoVisionCanvas)?.CanInterrupt == false;

        if (VisionApp.Editor.Data.CurrentSelect is MonoVisionCanvas)
        { Shown = true; }
        else
        { Shown = false; }

        this.MenuGroup.alpha = Shown ? 1:0;
        // A hidden menu is transparent and neither interactive nor a raycast blocker, so it cannot
        // take clicks.
        this.MenuGroup.interactable = this.MenuGroup.blocksRaycasts=Shown;
    }
    private void OnDestroy()
    {
        single = null;
        UnSubscribeEvents();
    }

    private void UnSubscribeEvents()
    {
        LockToggle.onValueChanged.RemoveListener(LockCanvasStateChange);
        FocusButton.onClick.RemoveListener(FocusToCurrentCanvas);
    }

    private void FocusToCurrentCanvas()
    {
        VisionApp.Selecter.UpdateSelect(null);
        VisionEditorUtility.FocusToCurrent();
    }

    private void SubscribeEvents()
    {
        FocusButton.onClick.AddListener(FocusToCurrentCanvas);
        LockToggle.onValueChanged.AddListener(LockCanvasStateChange);
    }

    private void LockCanvasStateChange(bool arg0)
    {
        VisionApp.Selecter.UpdateSelect(null);
        // A toggle that is on means locked, so the canvas's CanInterrupt gets the inverse of the
        // toggle value.
        if (VisionApp.Editor.Data.CurrentSelect is MonoVisionCanvas)
        {
            (VisionApp.Editor.Data.CurrentSelect as MonoVisionCanvas).CanInterrupt = !arg0;
        }
    }
}
