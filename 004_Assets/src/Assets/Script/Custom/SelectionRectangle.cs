/*
 * Screen-space selection box. Callers size and place it with SetSize and SetLocation, SetOn fades
 * it in, and SetOff fades it out and returns the MonoVisionItems inside it. Items are projected
 * through Camera.main and tested by inrect. ScreenTheSelectedItems then keeps only items under one
 * parent canvas: the editor's current canvas, or else the canvas that faces the camera view most
 * squarely and closely.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Vision.Module;

public class SelectionRectangle : MonoBehaviour
{
	internal static SelectionRectangle singleton;

	[SerializeField]
	private Image rectangle;
	[SerializeField]
	private Image background;

	private RectTransform rect;

	private bool ison;

	private float timer;

	private void Awake() {
		singleton = this;
		rect = transform as RectTransform;
		// ison is set first so the SetOff call below passes its guard and runs in full; its result
		// is discarded.
		ison = true;
		SetOff();
	}

	private void OnDestroy() {
		singleton = null;
	}

	private void Update() {

	}

	public void SetOn() {
		ison = true;
		rectangle?.CrossFadeAlpha(1, 0.125f, true);
		background?.CrossFadeAlpha(1, 0.125f, true);
	}

	/// <summary>
	/// Returns null if the box was already off, no MonoVisionItem exists, or none lies inside the
	/// box.
	/// </summary>
	public Vision.Module.MonoVisionItem[] SetOff() {
		rectangle?.CrossFadeAlpha(0, 0.125f, true);
		background?.CrossFadeAlpha(0, 0.125f, true);
		if (!ison) {
			return null;
		}
		ison = false;
		Vision.Module.MonoVisionItem[] items = FindObjectsOfType<Vision.Module.MonoVisionItem>();
		if (items != null && items.Length != 0) {
			List<Vision.Module.MonoVisionItem> lstItems = new List<Vision.Module.MonoVisionItem>();
			foreach (Vision.Module.MonoVisionItem mvi in items) {
				Vector3 screenPos = Camera.main.WorldToScreenPoint(mvi.transform.position);
				if (inrect(screenPos, rect.anchoredPosition, rect.sizeDelta)) {
					lstItems.Add(mvi);
				}
			}
			if (lstItems.Count == 0) {
				return null;
			}
			lstItems = ScreenTheSelectedItems(lstItems);
			return lstItems.ToArray();
		}
		return null;
	}

	/// <summary>
	/// Prefers children of the editor's selected canvas; only when there are none does it rank the
	/// candidates' parent canvases and keep the best one's children.
	/// </summary>
	private List<MonoVisionItem> ScreenTheSelectedItems(List<MonoVisionItem> lst) {
		lst.RemoveAll(mvi => mvi is MonoVisionCanvas);

		Transform pr = VisionApp.Editor.Data?.CurrentSelectedCanvas?.transform;
		List<MonoVisionItem> monoVisions = new List<MonoVisionItem>();
		if (pr) {
			for (int i = 0; i < lst.Count; i++) {
				var item = lst[i];
				if (item.transform.parent.Equals(pr)) {
					monoVisions.Add(item);
				}
			}
			if (monoVisions.Count > 0) {
				return monoVisions;
			}
		}

		List<MonoVisionCanvas> lst2 = new List<MonoVisionCanvas>();
		for (int i = 0; i < lst.Count; i++) {
			var item = lst[i];
			MonoVisionCanvas cav = item.transform.parent.GetComponent<MonoVisionCanvas>();
			if (!lst2.Contains(cav)) {
				lst2.Add(cav);
			}
		}
		if (lst2.Count == 0) {
			return new List<Vision.Module.MonoVisionItem>();
		}
		// Highest weight sorts first, so lst2[0] is the canvas that faces and sits nearest the
		// view.
		lst2.Sort(new SortWeightByCanvasWeight(CameraView.Singleton.transform));
		Transform trans = lst2[0].transform;
		lst.RemoveAll(i => !i.transform.parent.Equals(trans));
		return lst;
	}

	private class SortWeightByCanvasWeight : IComparer<MonoVisionCanvas>
	{
		Transform compaire;

		public SortWeightByCanvasWeight(Transform transform) {
			compaire = transform;
		}

		public int Compare(MonoVisionCanvas x, MonoVisionCanvas y) {
			float xWeight = GetWeight(x.transform, compaire);
			float yWeight = GetWeight(y.gameObject.transform, compaire);
			return -xWeight.CompareTo(yWeight);
		}

		private float GetWeight(Transform a, Transform b) {
			float weight_rotation = 0;
			float angle = Vector3.Angle(b.forward, a.forward);
			angle = Mathf.Abs(angle);
			// Folds angles back below 90, so a canvas facing away weighs the same as one facing
			// along; 150° counts as 30°.
			if (angle > 90) {
				angle = 180 - angle;
			}
			if (angle <= 30) {
				weight_rotation = 1;
			}
			else if (angle <= 60) {
				weight_rotation = .8f;
			}
			else if (angle <= 75) {
				weight_rotation = .5f;
			}
			else {
				// Tapers from 0.5 at 75° to 0 at 90°; 80° gives 10 / 15 × 0.5 ≈ 0.33.
				weight_rotation = Mathf.Clamp((90f - angle), 0, 15f) / 15f * .5f;
			}

			// Distance scales the angle weight: 45° at 2 units gives 0.8 × 0.8 = 0.64, and 10
			// units or more gives 0.
			float distance = (a.position - b.position).magnitude;
			if (distance < 0.35f) {
				weight_rotation *= .8f;//太近了，应该不好选到
			}
			else if (distance < 1.8f) {
				weight_rotation *= 1f;//最好
			}
			else if (distance < 3.6f) {
				weight_rotation *= .8f;//恒重约束区间
			}
			else if (distance < 5.6f) {
				weight_rotation *= .6f;
			}
			else if (distance < 7.6f) {
				weight_rotation *= .4f;
			}
			else if (distance > 7.6f && distance < 10f) {
				weight_rotation *= .2f;
			}
			else {
				return 0f;
			}
			return weight_rotation;
		}
	}


	public void SetSize(Vector2 size) {
		rect.sizeDelta = size;
	}

	public void SetLocation(Vector2 anchorPosition) {
		rect.anchoredPosition = anchorPosition;
	}

	/// <summary>
	/// Treats position as an offset from the screen centre. On 1920×1080, point (1060, 600) becomes
	/// (100, 60); with position (80, 50) it leaves (20, 10), inside half-size (50, 20).
	/// </summary>
	private bool inrect(Vector2 p2, Vector2 position, Vector2 size) {
		p2 -= new Vector2(Screen.width / 2f, Screen.height / 2f);
		Vector2 currentP = p2 - position;
		size = size / 2;
		if ((size.x > Mathf.Abs(currentP.x))
			 && (size.y > Mathf.Abs(currentP.y))) {
			return true;
		}
		return false;
	}
}
