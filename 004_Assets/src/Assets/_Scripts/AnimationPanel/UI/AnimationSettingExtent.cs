/*
 * Drives the preview, move-up and move-down buttons for the clip selected in
 * AnimationSettingPanel. FixedUpdate enables all three while a selection exists and disables them
 * when there is none. A move that VisionAnimationSystem reports as successful triggers a reload of
 * the panel's clip list.
 */
using UnityEngine;
using Vision.Animation.Vision;

public class AnimationSettingExtent : MonoBehaviour
{
    public UIButton Preview;
    public UIButton MoveUp;
    public UIButton MoveDown;

    // Start is called before the first frame update
    void Start()
    {
        AllDisable();
        RegisterEvent();
    }

    private void RegisterEvent()
    {
        Preview.OnClick.AddListener(OnPreviewClick);
        MoveUp.OnClick.AddListener(OnMoveUpClick);
        MoveDown.OnClick.AddListener(OnMoveDownClick);
    }

    private void OnMoveDownClick()
    {
        if(VisionAnimationSystem.MoveDown(GetTarget()))
        {
            EditorPanel<AnimationSettingPanel>.instance.RefreshVirtualData();
        }
    }

    private void OnMoveUpClick()
    {
        if(VisionAnimationSystem.MoveUp(GetTarget()))
        {
            EditorPanel<AnimationSettingPanel>.instance.RefreshVirtualData();
        }
    }

    private void OnPreviewClick()
    {
       GetTarget().PreviewItemClick();
    }

    private AnimateClipPreviewItem GetTarget()
    {
       // Reads AnimationSettingPanel.Selection, which exists only from that panel's Awake until
       // its OnDestroy.
       return AnimationSettingPanel.Selection.activeObject;
    }

    private void AllDisable()
    {
        LastState = false;
        Preview.DisalbeEnable();
        MoveUp.DisalbeEnable();
        MoveDown.DisalbeEnable();
    }
    private void AllEnable()
    {
        LastState = true;
        Preview.Enable();
        MoveUp.Enable();
        MoveDown.Enable();
    }
    /// <summary>
    /// Records whether the buttons were last enabled, so FixedUpdate calls AllEnable or AllDisable
    /// only when the state changes, not on every step.
    /// </summary>
    private bool LastState;
    // Update is called once per frame
    void FixedUpdate()
    {
       if(GetTarget() != null)
        {
            if(!LastState)
                AllEnable();
        }else
        {
            if (LastState)
                AllDisable();
        }
    }
}
