/*
 * Window that hides or shows its GameObject and reports the new state through
 * OnWindowStateChanged. When it sits under a VisionWindowMask, it keeps the shared mask in step:
 * opening turns the mask on, and closing leaves it on only while another child window is still
 * active.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class VisionWindow : MonoBehaviour
{
	public VisionWindowEvent OnWindowStateChanged = new VisionWindowEvent();

	[SerializeField]
	private Button CloseButton;
	[SerializeField]
	private Text TitleText;

	public string Title {
		get {
			return TitleText?.text;
		}
		set {
			if (TitleText) {
				TitleText.text = value;
			}
		}
	}

	private VisionWindowMask parent;

	private void Awake() {
		CloseButton?.onClick.AddListener(closeWindow);
		parent = GetComponentInParent<VisionWindowMask>();
	}

	public void Close() {
		closeWindow();
	}

	public void Open() {
		openWindow();
	}

	protected virtual void closeWindow() {
		gameObject.SetActive(false);
		OnWindowStateChanged?.Invoke(false);
		if (parent) {
			VisionWindowMask.CheckSetOff();
		}
	}

	protected virtual void openWindow() {
		gameObject?.SetActive(true);
		OnWindowStateChanged?.Invoke(true);
		if (parent) {
			VisionWindowMask.SetOn();
		}
	}
}

public class VisionWindowEvent : UnityEvent<bool>
{

}
