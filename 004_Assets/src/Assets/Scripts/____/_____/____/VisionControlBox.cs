/*
 * Connects the minimise, maximise and close buttons to the matching static application calls in
 * Start. OnDestroy removes those same listeners.
 */
using UnityEngine;
using UnityEngine.UI;

public class VisionControlBox : MonoBehaviour
{
	public Button minix;
	public Button maxx;
	public Button Cloex;

	// Use this for initialization
	void Start()
	{
		minix.onClick.AddListener( VisionApp.MiniSize );
		maxx.onClick.AddListener( VisionApp.MaxSize );
		Cloex.onClick.AddListener( VisionApp.Close );
	}
	private void OnDestroy()
	{
		minix.onClick.RemoveListener( VisionApp.MiniSize );
		maxx.onClick.RemoveListener( VisionApp.MaxSize );
		Cloex.onClick.RemoveListener( VisionApp.Close );
	}
}
