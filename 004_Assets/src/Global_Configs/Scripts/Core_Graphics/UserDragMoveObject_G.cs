/*
 * Drags a target RectTransform, by default the parent's, by following the mouse while the left
 * button stays held after a press over this graphic. The static current names the instance that is
 * dragging, and IsDraging reports true only while that instance is active and enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using CalraRio.Unity.Common;
/// <summary>
/// UI图形拖动
/// </summary>
public class UserDragMoveObjectGraphic : UserDetectable
{
	[Header( "注:仅在画布渲染情况使用" )]
	[SerializeField]
	private RectTransform target;
	//一帧之前的位者
	private Vector3 oldp;
	//点击时候是否在区域内
	private bool downinarea;
	//当前对象是否是正在拖放的对象

	public static bool IsDraging => current && current.isActiveAndEnabled && current.isDraging;
	internal static UserDragMoveObjectGraphic current { get; set; }
	/// <summary>
	/// 是否正被拖放中
	/// </summary>
	public bool isDraging { get; protected set; }
	private void Start()
	{
		if ( target == null )
		{
			target = target = MonoHelper.GetRect( transform.parent );
		}
	}
	protected virtual void Update()
	{
		if ( Input.GetMouseButtonDown( 0 ) )
		{
			if ( MouseOn )
			{
				oldp = Input.mousePosition;
				downinarea = true;
			}
			else
			{
				downinarea = false;
			}
		}
		// The target moves by the mouse travel since the last frame. For example, a move from
		// (100,200) to (110,195) shifts the target by (10,-5).
		if ( Input.GetMouseButton( 0 ) && downinarea )
		{
            current = this;
            target.transform.position += -oldp + Input.mousePosition;
			oldp = Input.mousePosition;
            isDraging = true;
        }
        else
        {
            // On release, current is cleared only if this instance holds it.
            if (this == current)
            {
                current = null;
            }
            isDraging = false;
        }
    }
}
