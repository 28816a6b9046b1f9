/*
 * Sets the alpha of every Graphic under this object, except those listed in Exclude, either at
 * once or through a cross-fade.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class AlphaGraphicGroup : MonoBehaviour {
	public List<Graphic> Exclude = new List<Graphic>();

	/// <summary>
	/// Stores the clamped value but applies a snapped one: values below 1/256 become 0 and values
	/// above 0.996 become 1. For example, 0.002 is stored as 0.002 but applied as 0.
	/// </summary>
	public float Alpha {
		get => m_Alpha_value;
		set {
			value = Mathf.Clamp01( value );
			m_Alpha_value = value;
			if ( value < 1 / 256f )
				value = 0;
			if ( value > 0.996 )
				value = 1;
			SetAlpha( value );
		}
	}
	public bool Fade;
	public float FadeDuration  =0.25f;
	public bool IgnoreTimeScale;
	private float m_Alpha_value;

	private void SetAlpha( float value )
	{
		Graphic[] cs = transform.GetComponentsInChildren<Graphic>( );
		for ( int i = 0; i < cs.Length; i++ )
		{
			if ( Exclude.Contains( cs[ i ] ) == false )
			{
				if ( Fade )
				{
					cs[ i ].CrossFadeAlpha( value, FadeDuration, IgnoreTimeScale );
				}
				else
				{
					Color c = cs[ i ].color;
					c.a = value;
					cs[ i ].color = c;
				}
			}
		}
	}
}
