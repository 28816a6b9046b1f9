/*
 * Stretches its RectTransform to fill the parent every frame, with full anchors and zero size
 * offset and position. OnEnable also fetches the transform, because OnEnable runs before Start and
 * Update needs it set.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
/// <summary>
/// 全屏画布模式
/// </summary>
[RequireComponent( typeof( RectTransform ) )]
public class FullSizeCanvas : UIBehaviour {
	private RectTransform rect;

	protected override void Start()
	{
		rect = GetComponent<RectTransform>( );
	}

	protected override void OnEnable()
	{
		if ( !rect )
		{
			rect = GetComponent<RectTransform>( );
		}
	}

	protected virtual void Update()
	{
		rect.anchorMin = Vector2.zero;
		rect.anchorMax = Vector2.one;
		rect.sizeDelta = Vector2.zero;
		rect.anchoredPosition = Vector3.zero;
	}
}
