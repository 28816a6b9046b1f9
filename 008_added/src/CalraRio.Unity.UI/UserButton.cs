/*
 * Turns pointer events into a button state for styling and raises onClick on a click while
 * interactable. hovered records whether the pointer is still over the button, so a release shows
 * HightLighted rather than Normal.
 */
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace CalraRio.Unity.UI
{
    /// <summary>
    /// CalraRio 的按钮：按鼠标进出、按下、抬起记录状态（UserButtonStyle 按状态换色），可用时点击触发 onClick
    /// </summary>
    public class UserButton : UIComponent, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        public bool interactable = true;
        public UnityEvent onClick = new UnityEvent();
        bool hovered;

        public ButtonStates buttonState { get; private set; }

        public void OnPointerEnter(PointerEventData eventData)
        {
            hovered = true;
            SetState(ButtonStates.HightLighted);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            hovered = false;
            SetState(ButtonStates.Normal);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            SetState(ButtonStates.Pressed);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            SetState(hovered ? ButtonStates.HightLighted : ButtonStates.Normal);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Checks interactable at click time, without looking at buttonState.
            if (interactable)
                onClick.Invoke();
        }

        void SetState(ButtonStates state)
        {
            // While not interactable, every event sets Disabled; after interactable turns true,
            // the state changes back only at the next pointer event.
            buttonState = interactable ? state : ButtonStates.Disabled;
        }
    }
}
