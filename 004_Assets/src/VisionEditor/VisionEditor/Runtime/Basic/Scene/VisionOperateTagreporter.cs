/*
 * Reports which operate handle the pointer is over, through the static operateType and
 * operateAxis. The hovered instance becomes single and is highlighted yellow. When nothing is
 * hovered, the properties fall back to OperateType.Null and OperateAxis.Center.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Vision.Editor;
public class VisionOperateTagreporter : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    private static VisionOperateTagreporter single;

    private Color def;
    private Color on;
    private Image image;

    public static OperateType operateType
    {
        get
        {
            if (!single) return OperateType.Null;
            return single.@return;
        }
    }//阻断之前进行公开的操作

    public static OperateAxis operateAxis
    {
        get
        {
            if (!single) return OperateAxis.Center;
            return single.returnAxis;

        }
    }//阻断之前进行的公开选轴

    public OperateType @return;
    public OperateAxis returnAxis;

    void Start()
    {
        image = GetComponent<Image>();
        // The starting color is captured so that exit can fade back to it.
        def = image.color;
        on = Color.yellow;
    }
    public void OnPointerEnter(PointerEventData eventData)
    {
        image.CrossFadeColor(on, 0.25f, true, false);
        single = this;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        image.CrossFadeColor(def, 0.25f, true, false);
        // Clears single only if this instance still holds it, so a late exit from one handle does
        // not erase a newer enter on another.
        if (single && single.Equals(this))
        {
            single = null;
        }
    }
}
