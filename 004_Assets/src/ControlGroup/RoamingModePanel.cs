/*
 * Small status panel for roaming mode. Enable and Disable switch the state label and the control
 * tips, and two preset anchored positions place the panel for the 3D or the 2D scene. It starts in
 * the off state with its canvas group neither interactive nor blocking raycasts.
 */
using SerializeField = UnityEngine.SerializeField;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using UnityEngine.EventSystems;

public class RoamingModePanel : EditorPanel<RoamingModePanel>,
    IPointerEnterHandler, IPointerExitHandler

{
    // operation mode
    [SerializeField] Text StateText;
    [SerializeField] Text TipsText;
    [SerializeField] Button close,show;

    bool mouseOn;
    bool modeState;
    // Start is called before the first frame update
    void Start()
    {
        AlphaGroup.blocksRaycasts = AlphaGroup.interactable = false;
        Disable();
    }

    protected override void  FixedUpdate()
    {
        // The panel is fully opaque while roaming is on or the pointer is over it, and at 80%
        // opacity otherwise.
        AlphaGroup.alpha = (modeState || mouseOn) ? 1 : .8f; 
    }

    public void Set3DScenePosition()
	{
        ((transform as RectTransform)).anchoredPosition = new Vector2(100f, 50f);
    }

    public void Set2DScenePosition()
	{
        ((transform as RectTransform)).anchoredPosition = new Vector2(308f, 80f);
    }

    public void Enable()
	{
        modeState = true;
        StateText.text = $"漫游模式：{"开启"}";
        TipsText.text = $"Tips:A、S、W、D 按键控制移动，\n鼠标旋转视角，ALT+鼠标滚轮调节速度";
    }

    public void Disable()
	{
        modeState = false;
        StateText.text = $"漫游模式：{"关闭"}";

        TipsText.text = $"Tips:A、S、W、D 按键\n控制平移，鼠标左键拖动平移视角";
    }

    public void OnPointerEnter(PointerEventData eventData)
	{
        mouseOn = true;
	}

    public void OnPointerExit(PointerEventData eventData)
	{
        mouseOn = false;
    }
}
