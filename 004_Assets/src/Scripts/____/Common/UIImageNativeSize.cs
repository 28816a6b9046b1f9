/*
 * Resizes the Graphic on this object to its native size every LateUpdate, fetching the component
 * again whenever the cached reference is empty.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Graphic))]
public class UIImageNativeSize : MonoBehaviour
{
    Graphic graphic;
    void LateUpdate()
    {

        if (!graphic)
        {
            graphic = GetComponent<Graphic>();
        }

        if (graphic)
        {
            graphic.SetNativeSize();
        }
    }
}
