/*
 * Single static mask instance, set in Awake and cleared on destroy, that windows switch on when
 * opening. CheckSetOff keeps it active while any VisionWindow below it is active in the hierarchy
 * and hides it otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class VisionWindowMask : MonoBehaviour
{
	private static VisionWindowMask instance;

	public static void SetOn() {
		instance?.gameObject.SetActive(true);
	}

	public static void SetOff() {
		instance?.gameObject.SetActive(false);
	}

	internal static void CheckSetOff() {
		instance?.CheckWindowState();
	}

	private void Awake() {
		instance = this;
	}

	private void OnDestroy() {
		instance = null;
	}

	private void CheckWindowState() {
		VisionWindow[] arr = GetComponentsInChildren<VisionWindow>();
		foreach (var item in arr) {
			if (item.gameObject.activeInHierarchy) {
				gameObject.SetActive(true);
				return;
			}
		}
		gameObject.SetActive(false);
	}
}
