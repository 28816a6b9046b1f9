/*
 * Makes the parent RectTransform track this object's fitted size. Start forces the
 * ContentSizeFitter to preferred size on both axes and caches both rects. Each FixedUpdate then
 * copies this object's sizeDelta plus sizeOffset onto the parent.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ContentSizeFitter))]
public class ContentSizeFilterParent : MonoBehaviour
{
	[SerializeField]
	private Vector2 sizeOffset = Vector2.zero;

	private ContentSizeFitter filter;
	private RectTransform rect;
	private RectTransform irect;

	protected void Start() {
		filter = GetComponent<ContentSizeFitter>();
		if (filter) {
			filter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
			filter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
		}
		rect = transform.parent as RectTransform;
		irect = transform as RectTransform;
	}

	private void FixedUpdate() {
		if (rect && irect) {
			// Example: a fitted size of 200×50 with sizeOffset (20, 10) gives the parent 220×60.
			rect.sizeDelta = irect.sizeDelta + sizeOffset;
		}
	}

}
