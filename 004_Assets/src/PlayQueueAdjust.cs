/*
 * Drives a Unity panel for adjusting the play queue by wiring its buttons to three actions:
 * applying one stage time to every stage, closing the panel, and flushing the preview list. Start
 * finds the list if it is unassigned, loads it and reloads it each time the panel is shown.
 * OnDestroy undoes the listeners and the 2D-locker registration added in Awake and Start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Vision.Manager;

public class PlayQueueAdjust : EditorPanel<PlayQueueAdjust>
{
    public InputField TimeInput;
    public Button ApplyTimeConfig;
    public Button Cancel, ApplySetting, Close;

    public MonoCanvasPreviewList ItemList;

    protected override void Awake()
    {
        base.Awake();
        VisionApp.Register2DLockers(GetPanelState);
    }

    void Start()
    {
        if (!ItemList)
        {
            // The list must be resolved before SubscribeEvents, which binds ApplySetting to this
            // instance's Flush.
            ItemList = FindObjectOfType<MonoCanvasPreviewList>();
        }
        SubscribeEvents();
        ItemList.LoadData();
        this.OnVisibleChanged.AddListener(PlayQueueAdjustPanelVisibleChange);
    }

    private void SubscribeEvents()
    {
        //设置时间
        ApplyTimeConfig.onClick.AddListener(_applyStageTimeSetting);
        //关闭窗口
        Close.onClick.AddListener(_setoff);
        Cancel.onClick.AddListener(_setoff);
        ApplySetting.onClick.AddListener(ItemList.Flush);
    }

    private void UnSubscribeEvents()
    {
        //设置时间
        ApplyTimeConfig.onClick.RemoveListener(_applyStageTimeSetting);
        //关闭窗口
        Close.onClick.RemoveListener(_setoff);
        Cancel.onClick.RemoveListener(_setoff);
        // Removal matches the delegate bound in SubscribeEvents only while ItemList still refers
        // to the same list.
        ApplySetting.onClick.RemoveListener(ItemList.Flush);
    }

    private void _applyStageTimeSetting()
    {
        if (float.TryParse(TimeInput.text, out float f))
        {
            // Reading, changing and assigning back the setting makes the change reach Current even
            // if the property returns a copy.
            var re = ProjectManagerUtility.Current.DisplaySetting;
            re.StageTime = f;
            ProjectManagerUtility.Current.DisplaySetting = re;

            CanvasSettingPanel.SetAllStageTime(f);
        }
        else
        {
            // Unparsable text, such as "abc", leaves every stage time unchanged.
            Debug.LogError($"Unable to set stage time , cause the string '{this.TimeInput?.text}' can not convert to single");
        }
    }

    private void _setoff()
    {
        this.SetOff(true);
    }

    void OnDestroy()
    {
        UnSubscribeEvents();
        VisionApp.UnRegister2DLockers(GetPanelState);
    }

    private void PlayQueueAdjustPanelVisibleChange(bool arg0)
    {
        if (arg0)
        {
            //initialize data;
            this.ItemList.LoadData();
        }
        // Data is reloaded only on show, while Display tracks both show and hide.
        this.ItemList.Display = arg0;
    }

    private float GetInputTime()
    {
        if (!float.TryParse(TimeInput.text, out float result))
        {
            // Unparsable input yields 0 rather than an error.
            return 0;
        }
        return result;
    }
}
