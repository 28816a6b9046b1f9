/*
 * Drags a target RectTransform with the mouse like UserDragMoveObjectGraphic, but reads the
 * buttons through UserInputUtility and raises serialized events. A press over the object raises
 * OnBegainDrag. Each held frame raises OnDraging before the move. Release raises OnDragFinished
 * once, for the instance held in the static current. Subclasses can replace the target through
 * OverrideTarget.
 */
using UnityEngine;
using UnityEngine.Events;
using CalraRio.Unity.Common;
[System.Serializable]
public class UserDragMoveEvent : UnityEvent<UserDragMoveObject>
{

}
/// <summary>
/// UI拖动对象
/// </summary>
public class UserDragMoveObject : UserRect
{
    [Header("注:仅在画布渲染情况使用")]
    [SerializeField]
    private RectTransform target;
    //一帧之前的位者
    private Vector3 oldp;
    protected bool downinarea;
	//当前对象是否是正在拖放的对象

	public static bool IsDraging => current && current.IsActive() && current.isDraging;
	/// <summary>
	/// 是否正被拖放中
	/// </summary>
	public bool isDraging { get; protected set; }
    internal static UserDragMoveObject current { get; set; }
    public UserDragMoveEvent OnBegainDrag = new UserDragMoveEvent();
    public UserDragMoveEvent OnDraging = new UserDragMoveEvent();
    public UserDragMoveEvent OnDragFinished = new UserDragMoveEvent();
    protected override void Start()
    {
        if (target == null)
        {
            target = target= MonoHelper.GetRect(transform.parent);
        }
    }
    protected virtual void OverrideTarget(RectTransform re)
    {
        target = re;
    }
    protected virtual void Update()
    {
        if (UserInputUtility.GetDown(0))
        {
            if (MouseOn)
            {
                oldp = Input.mousePosition;
                downinarea = true;
				OnBegainDrag.Invoke(this);
            }
            else
            {
                downinarea = false;
            }
        }
        if (UserInputUtility.Get(0) && downinarea)
        {
            current = this;
            OnDraging.Invoke(current);
            // Each frame adds the mouse travel since the last frame. For example, a move from
            // (300,40) to (290,60) shifts the target by (-10,20).
            target.transform.position += -oldp + Input.mousePosition;
            oldp = Input.mousePosition;
            isDraging = true;
        }
        else
        {
            // OnDragFinished fires only on the first frame after release, because current is
            // cleared straight afterwards.
            if (this == current)
            {
				OnDragFinished.Invoke(current);
				current = null;
            }
            isDraging = false;
        }
    }
}
