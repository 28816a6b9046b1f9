/*
 * Lets the user drag the application window by holding the primary button near the top edge. Each
 * Update calls the helper's drag routine only when the window is not full screen and every
 * condition in CanDragWindow holds. The execution order attribute runs it after scripts with a
 * lower order.
 */
using UnityEngine;
using CalraRio.Unity.Shape.Runtime;

[DefaultExecutionOrder(65535)]
public class VisionDragUnityObject : MonoBehaviour
{
	bool PointerDownInResizeArea;
	// Update is called once per frame
	void Update()
	{
		if ( !FlexibleUnityWindowHelper.FullScreen && CanDragWindow() )
		{
			FlexibleUnityWindowHelper.DragWindow();
		}
		TryResizeWindow();
	}
	void onResize()
	{
		if ( FlexibleUnityWindowHelper.FullScreen )
			return;
	}

	private bool CanDragWindow()
	{
		// The drag strip is the top 22 pixels. For example, on a screen 1080 pixels high, the
		// mouse y must exceed 1058.
		return UserInputUtility.Get( 0 ) &&
		UserInputUtility.MousePositionv2.y > Screen.height - 22
		&& GetHomePageAllow()
		&& GetEditorAllow()
		&& GetVAEditorAllow()
		&& GetOtherBlockersAllow()
		;
	}
	private bool GetHomePageAllow()
	{
		if ( VisionApp.AppState == ApplicationState.TmpManage )
		{
			var c = UserInputUtility.MousePosition.x;
			// In TmpManage the strip is also narrowed sideways. For example, on a screen 1920
			// pixels wide, x must lie between 100 and 1520.
			return ( c > 100 ) && ( c < Screen.width - 400 );
		}
		return true;
	}
	private bool GetEditorAllow()
	{
		return VisionApp.AppState switch
		{
			ApplicationState.Begin => true,
			ApplicationState.TmpManage => true,
			ApplicationState.Publish => true,
			ApplicationState.Play => true,
			_ => true,
		};
	}
	private bool GetVAEditorAllow()
	{
		return true;
	}
	private bool GetOtherBlockersAllow()
	{
		return true;
	}
	private void TryResizeWindow()
	{

	}
}
