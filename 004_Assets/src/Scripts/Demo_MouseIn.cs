/*
 * Highlights the Image under the pointer. Entering stores this object in the static single, and
 * leaving clears it only if single still points here. Update fades the current object's Image to a
 * red-brown tint and every other one to cyan.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Demo_MouseIn : MonoBehaviour , IPointerEnterHandler, IPointerExitHandler
{
    public static Demo_MouseIn single;
    public static Dictionary<Canvas, Demo_MouseIn> map;

    private Image img;

    public bool isOn { get { return Equals(single); } }   

    public void OnPointerEnter(PointerEventData eventData)
    {
        single = this;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (single == this)
        {
            single = null;
        }
    }

    void Start()
    {
        img = GetComponent<Image>();
    }

    void Update()
    {
        img.CrossFadeColor(isOn ? new Color(0.75f, 0.32f, 0.25f, 1) : Color.cyan, 0.25f, true, true);
    }
}
