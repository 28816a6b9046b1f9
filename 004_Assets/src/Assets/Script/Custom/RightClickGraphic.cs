/*
 * Raises the parameterless OnClicked only for right-button pointer clicks; left and middle clicks
 * are ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class RightClickGraphic : MonoBehaviour, IPointerClickHandler
{
	public UnityEvent OnClicked = new UnityEvent();

	public void OnPointerClick(PointerEventData eventData) {
		if (eventData.button == PointerEventData.InputButton.Right) {
			OnClicked?.Invoke();
		}
	}
}
