/*
 * Records in a static flag whether the pointer is over an object carrying this component, logging
 * each enter and exit. All instances share the flag, so the latest enter or exit event sets its
 * value.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class Vision2DMoveableReporter : MonoBehaviour,IPointerEnterHandler,IPointerExitHandler
{
    internal static bool MouseStay;
    public void OnPointerEnter(PointerEventData eventData)
    {
        Debug.Log(this.name +" on");
        MouseStay = true;
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        Debug.Log(this.name+" off");
        MouseStay = false;
    }
}
