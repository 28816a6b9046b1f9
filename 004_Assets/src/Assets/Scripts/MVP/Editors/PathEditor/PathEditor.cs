/*
 * Lets the user build a waypoint path by clicking in the scene: each click raycasts from the main
 * camera, spawns a waypoint prefab at the hit point, appends it to the active RoleNaviPath and
 * redraws the connecting line. EnablePathEditor binds a path and starts editing. Holding the right
 * button longer than pressSpacing ends editing through DisablePathEditor, which hides and detaches
 * the path, runs the finish callback and clears the cursor hint. While a path is bound, Update
 * registers this component as the cursor-hint driver each frame, and onGUI draws the instructions
 * and a countdown.
 */
using System;
using UnityEngine;

public class PathEditor : MonoBehaviour, ICursorDescriptionDriver
{
	public enum Mode
	{
		CreateNew,
		Edit
	}

	private class watPointObject: MonoBehaviour,IRecyclable
	{
		public void Prepare()
		{
			gameObject.SetActive(true);
		}

		public void Recycle()
		{
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// 长按右键的间时常
	/// </summary>
	private static readonly float pressSpacing = 1f;
	
	#region 可修改的字段
		
	[SerializeField]
	private LineRenderer wayConnects;
	[SerializeField]
	private GameObject wayPrefab;
	[SerializeField]
	private Texture2D guiBackground;

	#endregion 用于提示的字段
	
	#region 公开字段
	internal static PathEditor Singleton;
	public bool EditorEnabled
	{
		get { return isEnable; }
	}
	internal static bool Enable
	{
		get; set;
	} = true;
	#endregion 公开字段
	
	#region 隐性字段
	private RoleNaviPath ActivePath;
	private bool isEnable = false;
	private GUIStyle m_curStyle;
	private float m_right_downtime = 0; //鼠标右侧按钮按下的时间
	private action onEndEditCallback = null;
	#endregion
	
	#region GUI

	public Vector2Int Size
	{
		get { return new Vector2Int(140, 46);}
	}

	#endregion

	#region Unity Message
	void Start()
	{
		Singleton = this;
		DisablePathEditor();
	}

	private void OnDestroy()
	{
		Singleton = null;
	}

	private int upTime = 0;
	void Update ()
	{
		// The connecting line is shown only while editing a path with at least two points, since
		// fewer cannot form a segment.
		if (ActivePath == null || ActivePath.Count < 2||!isEnable)
		{
			wayConnects.enabled = false;
		}
		else
		{
			wayConnects.enabled = true;
		}

		if (ActivePath == null)
		{
			return;
		}
		// 处理快捷用语
		CursorDescription.Draw(this);

		#region Input
		// 1. 右键长按完成操作
		if (UserInputUtility.GetDown(1))
		{
			//临界计时
			m_right_downtime = Time.time;
		}

		// Once this ends editing, ActivePath is null, so on later frames Update returns before
		// reaching this check.
		if (UserInputUtility.Get(1) && Time.time - m_right_downtime > pressSpacing)
		{
			CompltePathEdit();
		}

		// 2. 判断是否添加路点
		if (CanAddWayPoints())
		{
			AddFlags();
		}
		#endregion

	}
	#endregion Unity Message

	private void CompltePathEdit()
	{
		DisablePathEditor();
	}
	
#region 提供对象操作属性

	/// <summary>
	/// 结束编辑
	/// </summary>
	public void DisablePathEditor()
	{
		isEnable = false;
		ActivePath?.Hide();
		ActivePath = null;
		// Runs after the path is hidden and detached, so the callback sees editing already ended.
		onEndEditCallback?.Invoke();
		CursorDescription.Draw(null);
		VAEditor.Editor.OnPathEditEnd();
	}

	/// <summary>
	/// 编辑目标对象
	/// </summary>
	/// <param name="path"></param>
	/// <param name="onfinish"></param>
	/// <param name="mod"></param>
	public void EnablePathEditor(RoleNaviPath path,action onfinish = null,Mode mod = Mode.CreateNew) 
	{
		// path must not be null, because Show is called on it straight away.
		ActivePath = path;
		onEndEditCallback = onfinish;
		ActivePath.Show();
		TryRedrawflags();
		isEnable = true;
		VAEditor.Editor.OnPathEditStart();
	}
	#endregion

	public void onGUI()
	{
		m_curStyle = new GUIStyle()
		{
			alignment = TextAnchor.MiddleCenter,
			clipping = TextClipping.Overflow,
			normal = { background = guiBackground, textColor = Color.white }
		};
		GUILayout.Label("鼠标左键添加节点", m_curStyle);
		string txt = "长按鼠标右键完成编辑";
		if (UserInputUtility.Get(1))
		{
			// Remaining seconds of the hold in fixed-point form; e.g. a hold of 0.4 s against the
			// 1 s threshold shows 0.60.
			txt = string.Format("编辑将在<color=orange>{0}秒</color>后结束", (pressSpacing - (Time.time - m_right_downtime)).ToString("F"));
		}
		GUILayout.Label(txt, m_curStyle);
	}
	
	#region 私有函数


	/// <summary>
	/// 输入判定和状态
	/// </summary>
	private bool CanAddWayPoints()
	{
		// Needs the global static switch, this instance's edit flag and a click, all in the same
		// frame.
		return Enable&&isEnable && UserInputUtility.Click;
	}

	 

   
	public void SetOn()
	{
		gameObject.SetActive(true);
	}

	public void SetOff()
	{
		gameObject.SetActive(false);
	}
	private void AddFlags()
   	{
		RaycastHit hit;
		// Nothing is added when the ray hits no collider.
		if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
		{
			GameObject flag = Instantiate(wayPrefab, transform);
			flag.transform.position = hit.point;
			ActivePath.AddPath(flag.transform);
			TryRedrawflags();
		}
	}

	/// <summary>
	/// 渲染路点
	/// </summary>
	private void TryRedrawflags()
	{
		// With fewer than two points the renderer keeps its old positions, and Update hides it
		// instead.
		if (ActivePath.Count < 2)
		{
			return;
		}
		Vector3[] pos = new Vector3[ActivePath.Count];
		for (int i = 0; i < pos.Length; i++)
		{
			// Uses the raised WayConnectPoint so the line sits slightly above the flags.
			pos[i] = ActivePath[i].WayConnectPoint;
		}
		wayConnects.positionCount = pos.Length;
		wayConnects.SetPositions(pos);
	}

	#endregion
	
}
