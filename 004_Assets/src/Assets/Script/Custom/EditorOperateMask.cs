/*
 * A CanvasGroup mask toggled through a static singleton. Awake publishes the instance, and Start
 * hides it and registers its active-in-hierarchy state with VisionApp's 2D lockers, which
 * OnDestroy removes. SetOn and SetOff change alpha, raycast blocking, interactivity and the
 * GameObject's active state together, so the static SetON and SetOFF do nothing until an instance
 * has woken.
 */
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class EditorOperateMask : MonoBehaviour
{
	public static EditorOperateMask singleton;

	[SerializeField]
	private CanvasGroup CanvasGroup;

	public static void SetON() {
		singleton?.SetOn();
	}

	public static void SetOFF() {
		singleton?.SetOff();
	}

	private bool Interactive() {
		return gameObject.activeInHierarchy;
	}

	/// <summary>
	/// Unity calls Reset in the editor when the component is added or reset, pre-filling the
	/// CanvasGroup reference.
	/// </summary>
	private void Reset() {
		CanvasGroup = GetComponent<CanvasGroup>();
	}

	private void Awake() {
		singleton = this;
	}

	private void Start() {
		if (!CanvasGroup) {
			CanvasGroup = GetComponent<CanvasGroup>();
		}
		SetOff();
		VisionApp.Register2DLockers(Interactive);
	}

	private void OnDestroy() {
		VisionApp.UnRegister2DLockers(Interactive);
	}

	public void SetOn() {
		CanvasGroup.alpha = 1;
		CanvasGroup.blocksRaycasts = CanvasGroup.interactable = true;
		gameObject.SetActive(true);
	}

	public void SetOff() {
		CanvasGroup.alpha = 0;
		CanvasGroup.blocksRaycasts = CanvasGroup.interactable = false;
		gameObject.SetActive(false);
	}
}
