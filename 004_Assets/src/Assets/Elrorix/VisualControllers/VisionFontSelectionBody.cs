/*
 * Tracks whether the pointer is over this object through the event system's enter and exit
 * callbacks. VisionFontSelection.IsHovered reads the flag.
 */
using UnityEngine;
using UnityEngine.EventSystems;
namespace UnityEngine
{
    public class VisionFontSelectionBody : MonoBehaviour , IPointerEnterHandler , IPointerExitHandler
    {
        bool m_IsHovered = false;
        public bool IsHovered => m_IsHovered;

        public void OnPointerEnter(PointerEventData eventData)
        {
            m_IsHovered = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            m_IsHovered = false;
        }
    }
}
