/*
 * Shows the page index and enter time of the selected canvas, and writes number-box edits back to
 * it. FixedUpdate reloads the labels when the selected canvas differs from Reference. When no
 * canvas is selected, it swaps the properties for the placeholder. Reference is set only by
 * UpdatePanelInfo, so TrySetCurrentCanvasEnterTime does nothing until a canvas has been shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasSwitchAnimationSettingPanel : MonoBehaviour
{
    [SerializeField]
    private Text CurrentSelectInfo;

    [SerializeField]
    private Text CurrentAnimate;

    [SerializeField]
    private UINumberBoxF Duration;

    [SerializeField]
    private GameObject Properties;

    [SerializeField]
    private GameObject PlaceHolder;

    private void Start()
    {
        Duration.OnValueChanged.AddListener(TrySetCurrentCanvasEnterTime);
    }
    private MonoVisionCanvas Reference;
    private void FixedUpdate()
    {
        if (VisionApp.Editor.Data.CurrentSelectedCanvas)
        {
            if (!VisionApp.Editor.Data.CurrentSelectedCanvas.Equals(Reference))
            {
                UpdatePanelInfo();
            }
            // Runs every step while a canvas is selected, so the box is set back to the canvas's
            // stored enter time each time.
            Duration.SetValue(Reference.canvas.EnterTime);
        }else
        {
            if (Properties.activeInHierarchy)
            {
                HideProperties();
            }
        }
    }

    private void TrySetCurrentCanvasEnterTime(float arg0)
    {
        if (Reference)
        {
            Reference.canvas.EnterTime = arg0;
        }
    }

    public void UpdatePanelInfo()
    {
        var currentCanvas = VisionApp.Editor.Data.CurrentSelectedCanvas;
        this.Reference = currentCanvas;
        if (!currentCanvas)
        {
            HideProperties();
            return;
        }
        Properties.SetActive(true);
        PlaceHolder.SetActive(false);
        CurrentSelectInfo.text = string.Format("选中页数：{0} ", Reference.canvas.GroupIndex);
        CurrentAnimate.text = string.Format("当前动画：{0}", "镜头漫游");
        Duration.SetValue(Reference.canvas.EnterTime);
    }

    private void HideProperties()
    {
        Properties.SetActive(false);
        PlaceHolder.SetActive(true);
    }
}
