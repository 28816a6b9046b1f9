/*
 * Works out the editor's cursor style and busy state each frame, and registers itself with
 * CustomCursor as both a cursor driver and a state driver. Update first picks a base style from
 * the camera transform mode. When the camera is idle and the mouse is in the editor area, it picks
 * from the static Operate and Axis values instead. It then refines the style from the selection,
 * from a resize on a canvas and from raycast hits, and finally maps Wait to Busy.
 */
using Vision.Editor;
using Vision.Module;
/// <summary>
/// VA可视化框架的指针控制
/// </summary>
public class VisionCursor : UnityEngine.MonoBehaviour, ICursorDriver, ICursorStateDriver {
	/// <summary>
	/// This value is kept between frames. A Translate camera mode sets nothing, so the previous
	/// frame's style stays.
	/// </summary>
	CursorType current;
	CursorState currentState;
	public string DriverName => "old_cursor_methods";
	public bool InControl => true;

	public static OperateType Operate { get; set; }
	public static OperateAxis Axis { get; set; }

	public string StateDriverName => DriverName;
	public bool StateInControl => InControl;

	public CursorType GetCursor()
	{
		return current;
	}

	public CursorState GetState()
	{
		return currentState;
	}
	void Start()
	{
		CustomCursor.RegisterController( this as ICursorDriver );
		CustomCursor.RegisterController( this as ICursorStateDriver );
	}
	// Update is called once per frame
	void Update()
	{
		// Returning here leaves both the style and the state at their last values.
		if ( VisionApp.isRuntimeEditor )
			return;

		if ( CameraView.TCamType == CameraView.CameraTransformType.None )
		{
			if ( VisionApp.MouseInEditorArea == false )
				current = CursorType.Normal;
			else
				UpdateCurrentCursorTypeByOperateAxis();
		}
		else
		{
			switch ( CameraView.TCamType )
			{
				case CameraView.CameraTransformType.None:
					break;
				case CameraView.CameraTransformType.Translate:
					break;
				case CameraView.CameraTransformType.Rotate:
					current = CursorType.View_Eyes;
					break;
				case CameraView.CameraTransformType.Zoom:
					current = CursorType.Wait;
					break;
				default:
					break;
			}
		}

        // The state is reset every frame, so Busy lasts only while the style is Wait.
        currentState = CursorState.Normal;
        // A Move style over a selected text becomes TextInput while its field is being edited, and
        // Text_Select otherwise. Over a selected canvas it becomes DrawRectangle when CanInterrupt
        // is true, and Normal otherwise.
        if (current == CursorType.Move)
        {
            var cur =VisionApp.Editor.Data.CurrentSelect;
            if (cur)
            {
                if (cur is MonoVisionText)
                {
                    current = (cur as MonoVisionText).IsFieldEditing ? CursorType.TextInput : CursorType.Text_Select;
                }
                else if (cur is MonoVisionCanvas)
                {
                    current = (cur as MonoVisionCanvas).CanInterrupt ? CursorType.DrawRectangle : CursorType.Normal;
                }
            }
        }

        // A resize on a selected canvas replaces whatever style was chosen above, including the
        // camera styles.
        if (Operate == OperateType.Resize)
        {
            if (VisionApp.Editor.Data.CurrentSelect is MonoVisionCanvas)
            {
                if ((VisionApp.Editor.Data.CurrentSelect as MonoVisionCanvas).CanInterrupt)
                {
                    current = CursorType.Move;
                }
                else
                {
                    current = CursorType.MoveDeny;
                }

            }
        }
        // If the style is still None, a raycast hit that is the selected canvas gives
        // DrawRectangle. With no such hit, the style stays None.
        if (current == CursorType.None)
		{
			var items = Vision2DEditorRaycaster.CastedItems;
			if (items != null)
				for (int i = 0; i < items.Length; i++)
				{
					var v = items[ i ];
					if ( v is MonoVisionCanvas && v == VisionApp.Editor.Data.CurrentSelectedCanvas )
					{
						current = CursorType.DrawRectangle;
						break;
					}
				}
		}
        switch ( current )
		{
			case CursorType.Wait:
				currentState = CursorState.Busy;
				break;
			default:
				break;
		}
    }


	/// <summary>
	/// Opposite corners share a diagonal: downLeft uses Zoom_TopRight and downRight uses
	/// Zoom_TopLeft, while top and down share Zoom_Vertical. Values not listed leave the style
	/// unchanged.
	/// </summary>
	private void UpdateCurrentCursorTypeByOperateAxis()
	{
		switch ( Operate )
		{
			case OperateType.Null:
				current = CursorType.Normal;
				break;
			case OperateType.Translate:
				current = CursorType.Move;
				break;
			case OperateType.Ratate:
				current = CursorType.Rotate;
				break;
			case OperateType.Resize:
				switch ( Axis )
				{
					case OperateAxis.Center:
						current = CursorType.Normal;
						break;
					case OperateAxis.top:
						current = CursorType.Zoom_Vertical;
						break;
					case OperateAxis.down:
						current = CursorType.Zoom_Vertical;
						break;
					case OperateAxis.left:
						current = CursorType.Zoom_Horizontal;
						break;
					case OperateAxis.right:
						current = CursorType.Zoom_Horizontal;
						break;
					case OperateAxis.topLeft:
						current = CursorType.Zoom_TopLeft;
						break;
					case OperateAxis.topRight:
						current = CursorType.Zoom_TopRight;
						break;
					case OperateAxis.downLeft:
						current = CursorType.Zoom_TopRight;
						break;
					case OperateAxis.downRight:
						current = CursorType.Zoom_TopLeft;
						break;
					default:
						break;
				}
				break;
			default:
				break;
		}
	}
}
