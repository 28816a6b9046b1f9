/*
 * Shows one saved logo at runtime: Set decodes the logo's image bytes into a new texture, places
 * the image from the logo's anchor, x and y, and keeps its url, and a click opens that url in the
 * browser.
 */
using CalraRio.Security;

using CalraRio.Unity;

using System;


using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(RawImage))]
public class CustomLogoGui : MonoBehaviour, IPointerClickHandler
{
    private RawImage img;
    private string url;
     public void OnPointerClick(PointerEventData eventData)
    {
        if (!string.IsNullOrEmpty(url))
        {
            // A url without an http prefix gets one, and the field keeps the prefixed form for
            // later clicks.
            if (!url.StartsWith("http"))
                url = "http://" + url;
            CalraRio.Windows.OpenInBrowser(url);
        }
    }


    public void Set(CustomLogo logo)
    {
        img = GetComponent<RawImage>();
        Texture2D t = new Texture2D(1,1);
        t.filterMode = FilterMode.Point;
        t.wrapMode = TextureWrapMode.Clamp;
        t.LoadImage(logo.logoData);
        img.texture = t;
        img.SetNativeSize();
        var anchor = logo.GetAnchor();
        RectTransform rect = img.rectTransform;
        rect.anchorMax = rect.anchorMin = anchor;
        rect.anchoredPosition = new Vector2(logo.x, logo.y);
        url = logo.url;
    }
}
