/*
 * Pooled thumbnail that shows a texture and runs the callback given to SetData when the pointer is
 * pressed on it; with no callback set, a press does nothing.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

internal class ImageThumbnailItem : PoolObject, IPointerDownHandler {
    [SerializeField]
    RawImage thumbnail;
    public void SetData(Texture2D t, Action onclick) {
        thumbnail.texture = t;
        onClick = onclick;
    }


    Action onClick;


    public void OnPointerDown(PointerEventData eventData) {
        onClick?.Invoke();
    }
}
