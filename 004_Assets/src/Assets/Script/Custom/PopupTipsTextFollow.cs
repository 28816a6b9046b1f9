/*
 * Same hover-delay tooltip as PopupTipsText, but hover comes from the inherited MouseOn, and the
 * tip is placed at this object's position plus offset with a bottom-left pointer. QuitDisplay runs
 * each frame while not hovered or on GetDown(0), resetting the timer and fading any shown tip.
 */
using UnityEngine;

public class PopupTipsTextFollow : UserRect
{
	[SerializeField]
	private float HoverTime = 1f;
	[SerializeField, TextArea(4, 10)]
	private string Text = string.Empty;
	[SerializeField]
	private Vector2 offset = Vector2.zero;
	private float FadeOutTime = 0.25f;

	private float StayTime;
	private float ExistTime;
	private bool m_AlreadyDisplay;

	private System.Action<float> OnExitHover;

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
			OnExitHover = VisionTipsText.ShowTipDirect(Text, (Vector2)transform.position + offset, VisionTipsText.Pointer.bottomleft);
		}
	}

	private void QuitDisplay() {
		ExistTime = 0f;
		OnExitHover?.Invoke(FadeOutTime);
		OnExitHover = null;
		m_AlreadyDisplay = false;
	}
}
