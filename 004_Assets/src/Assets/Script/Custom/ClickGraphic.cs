/*
 * Forwards every pointer click on this object to OnClicked, passing the button as an int (left 0,
 * right 1, middle 2).
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ClickGraphic : MonoBehaviour, IPointerClickHandler
{
	public void OnPointerClick(PointerEventData eventData) {
		OnClicked?.Invoke((int)eventData.button);
	}

	public UnityIntEvent OnClicked = new UnityIntEvent();
}
