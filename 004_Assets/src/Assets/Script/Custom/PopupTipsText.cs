/*
 * Shows a tooltip once the pointer has rested on this element. Enter and exit events keep one
 * static currentHover, so only the last-entered instance counts as hovered through the MouseOn
 * check set in Start. Update adds up hover time, shows the tip once it passes HoverTime and keeps
 * the returned callback. Leaving, or a GetDown(0) press, runs QuitDisplay, which fades the tip
 * over FadeOutTime and resets the timer.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Graphics))]
public class PopupTipsText : UserRect, IPointerEnterHandler, IPointerExitHandler
{
	[SerializeField]
	private float HoverTime = 1f;
	[SerializeField, TextArea(4, 10)]
	private string Text = string.Empty;
	[SerializeField]
	private float FadeOutTime = 0.25f;
	[SerializeField]
	private Vector2 offset = Vector2.zero;
	[Header("屏幕空间默认起始位置")]
	[SerializeField]
	private VisionTipsText.Pointer Pointer = VisionTipsText.Pointer.topleft;
	private static PopupTipsText currentHover;

	private float StayTime;
	private float ExistTime;
	private bool m_AlreadyDisplay;

	private System.Action<float> OnExitHover;

	protected override void Start() {
		_mouseOn = () =>
		{
			return currentHover && currentHover == this;
		};
	}

	private void Update() {
		if (MouseOn) {
			ExistTime += Time.deltaTime;
		}
		else {
			QuitDisplay();
		}
		if (UserInputUtility.GetDown(0)) {
			QuitDisplay();
		}
		if (ExistTime > HoverTime && !m_AlreadyDisplay) {
			m_AlreadyDisplay = true;
			OnExitHover = VisionTipsText.ShowTipDirect(Text, offset, Pointer);
		}
	}

	private void QuitDisplay() {
		ExistTime = 0f;
		OnExitHover?.Invoke(FadeOutTime);
		OnExitHover = null;
		m_AlreadyDisplay = false;
	}

	public void OnPointerExit(PointerEventData eventData) {
		// Clears the static only while it still points here, so leaving after another element was
		// entered keeps the newer hover.
		if (currentHover && currentHover == this) {
			currentHover = null;
		}
	}

	public void OnPointerEnter(PointerEventData eventData) {
		currentHover = this;
	}
}
