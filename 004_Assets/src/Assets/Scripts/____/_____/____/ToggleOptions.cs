/*
 * Shows one set of objects while a toggle is on and another set while it is off. Awake subscribes
 * to the toggle and applies its current value at once, so the objects match before any change
 * happens.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
/// <summary>
/// 开关选项
/// </summary>
[RequireComponent( typeof( Toggle ) )]
public class ToggleOptions : MonoBehaviour {
	[SerializeField]
	private Toggle toggle;
	[SerializeField]
	private GameObject[] On;
	[SerializeField]
	private GameObject[] Off;

	private void Reset()
	{
		toggle = GetComponentInChildren<Toggle>( );
	}
	private void Awake()
	{
		toggle.onValueChanged.AddListener( OnStateChange );
		OnStateChange( toggle.isOn );
	}

	private void OnStateChange( bool arg0 )
	{
		if ( On != null )
			for ( int i = 0; i < On.Length; i++ )
			{
				On[ i ].gameObject.SetActive( arg0 );
			}
		if ( Off != null )
			for ( int i = 0; i < Off.Length; i++ )
			{
				Off[ i ].SetActive( !arg0 );
			}
	}
}
