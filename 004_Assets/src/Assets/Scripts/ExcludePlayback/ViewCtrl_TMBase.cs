/*
 * Drives the main editor camera indirectly. Input moves a hidden target transform, and each InCtrl
 * call eases the camera toward it. Handle turns a click into a selection. Otherwise it snapshots
 * the camera and picks a pivot when a press or scroll begins, then applies the active gesture: Alt
 * with a button, a button alone, or the wheel. The snapshot, pivot and press flag persist between
 * calls, so each gesture is measured from its start.
 */
using Battlehub.RTCommon;
using Battlehub.RTHandles;
using UnityEngine;
using static UnityEngine.UI.CanvasScaler;

public class ViewCtrl_TMBase : IViewContoller
{
	Transform vctmb;
	public int Weight => 0;
	float transitionSpeed = 15f;
	float rotateSpeed = 25f;
	float DragSpeed = 0.01f;
	float rotationSpeed = .15f;
	float speed = 235;
	bool lockAngleZ = true;
	KeyCode FocusKey = KeyCode.F;
	GameObject selectionFocused = null;
	bool pointerDowninArea = false;
	bool lockTarget = false;
	bool MouseHoverEditorAixs = false;
	IRTE Editor;

	public ViewCtrl_TMBase()
	{
		Editor = IOC.Resolve<IRTE>();
		this.vctmb = new GameObject("[vctmb]").transform;
		AlignPosition();
	}

	private void AlignPosition()
	{
		this.vctmb.transform.position = Camera.main.transform.position;
		this.vctmb.transform.rotation = Camera.main.transform.rotation;
	}

	Vector2 downposition = new Vector2();
	private TransformSnapshot snapshot;
	private Vector3 destinatePosition;
	private Vector3 dPosition;
	private float dMouseWheel;
	private float m_MouseWheelReleaseTiming = -100f;

	public bool Handle(Camera cam)
	{
		if (UserInputUtility.Click)
		{
			return ClickDetective();
		}
		selectionFocused = GetSelectedGameobjects();
		TestPointerOnRTAxis();
		TryFocusToCurrentSelectionObjects(cam);
		var btm = this.vctmb;
		// A button press, or the first wheel tick of a new scroll, restarts the gesture from the
		// current mouse position and camera pose.
		if (ShouldRecordHandlePoint())
		{

			downposition = UserInputUtility.MousePositionv2;
			this.snapshot = new TransformSnapshot(cam.transform);
			if (!lockTarget)
			{
				this.destinatePosition = GetHitPosition(cam);
				// If the pivot is more than 1000 units from the camera, it is replaced by the
				// centre of the scene bounds when those can be computed; otherwise the far pivot
				// is kept.
				if ((cam.transform.position - destinatePosition).magnitude > 1000f)
				{
					Debug.Log("Resum world bounce center...");
					if (VAEditor.TrySumSceneBounce(out var min, out var max))
						destinatePosition = (min + max) / 2f;
				}
			}
			// This camera-to-pivot offset is what zoom gestures scale. Realigning the target here
			// keeps an unfinished ease from carrying into the new gesture.
			dPosition = this.destinatePosition - snapshot.position;
			AlignPosition();
			dMouseWheel = 0f;
		}
		if (!UserInputUtility.Get(0) && !UserInputUtility.Get(1))
		{
			downposition = UserInputUtility.MousePositionv2;
		}
		lockTarget = false;

		if (CanDragZoomInOut())
		{
			var delta2 = (UserInputUtility.MousePositionv2 - downposition);
			// The drag length becomes a fraction of screen width, scaled by 0.8/1.35 and capped at
			// 0.8, and the dominant axis sets its sign. Example: 270 px right on a 1920 px screen
			// gives 0.083, moving the target 8.3% of the way toward the pivot.
			float f1 = delta2.magnitude / Screen.width / 1.35f * 0.8f;
			f1 = Mathf.Clamp(f1, 0, 0.8f);
			float f2 = ((Mathf.Abs(delta2.x) > Mathf.Abs(delta2.y) ? (delta2.x > 0 ? 1 : -1) :
				(delta2.y > 0 ? 1 : -1)) * f1);
			btm.position = snapshot.position + f2 * dPosition;

		}
		else if (CanDragRotateAround())
		{

			// This orbits the real camera, not the target, around the pivot. It then clears roll
			// and copies the pose to the target so the next ease does not pull the camera back.
			cam.transform.RotateAround(this.destinatePosition, cam.transform.right, -Input.GetAxis("Mouse_Y") * speed * Time.deltaTime);
			cam.transform.RotateAround(this.destinatePosition, Vector3.up, Input.GetAxis("Mouse_X") * speed * 2f * Time.deltaTime);
			var t = cam.transform.eulerAngles;
			t.z = 0;
			cam.transform.eulerAngles = t;
			btm.position = cam.transform.position;
			btm.rotation = cam.transform.rotation;
		}
		else if (CanDragTranslate())
		{
			var delta = (UserInputUtility.MousePositionv2 - downposition);
			// Panning runs against the drag and grows with the snapshot's distance from y=0. At
			// height 100, a 50 px drag moves 50 × 0.01 × 10 = 5 units.
			btm.position = (this.snapshot.position - (this.snapshot.up * delta.y + this.snapshot.right * delta.x) * this.DragSpeed
				* Mathf.Sqrt(Mathf.Abs(this.snapshot.position.y)));
		}
		else if (CanDragLookArround())
		{
			var delta = (UserInputUtility.MousePositionv2 - downposition);
			Vector3 euler = (this.snapshot.eulerAngles + (Vector3.up * delta.x - Vector3.right * delta.y)
				* rotationSpeed);
			if (lockAngleZ)
			{
				euler.z = 0;
			}
			btm.eulerAngles = euler;
		}
		else if (CanMouseScrollZoomInOut())
		{
			// Wheel input accumulates over the scroll session. The target sits at the snapshot
			// plus that total times the pivot offset, so the wheel's sign decides toward or away.
			dMouseWheel += UserInputUtility.GetMouseWheel();
			btm.position = this.snapshot.position + ((dMouseWheel) * this.dPosition);
		}
		return false;
	}
	void TryFocusToCurrentSelectionObjects(Camera cam)
	{
		if (Editor.Selection.activeGameObject && UserInputUtility.GetDown(FocusKey))
		{
			var ete = Editor.Selection.activeGameObject.GetComponent<ExposeToEditor>();
			if (ete)
			{
				var bounds = ete.CalculateBounds(0.1f);
				float size = bounds.size.magnitude;
				var viewdir = cam.transform.forward;
				// The target is placed back along the current view direction by 0.65 times the
				// bounds diagonal. Bounds of size 3×4×0 put it 3.25 units from the centre.
				this.vctmb.transform.position = bounds.center - viewdir * size * 0.65f;
				this.vctmb.transform.LookAt(bounds.center);
			}
		}
	}
	void TestPointerOnRTAxis()
	{
		BaseHandleModel[] all = Object.FindObjectsOfType<BaseHandleModel>();
		var ray = Camera.main.ScreenPointToRay(UserInputUtility.MousePosition);
		MouseHoverEditorAixs = false;
		for (int i = 0; i < all.Length; i++)
		{
			var tmh = all[i];
			if (!tmh.enabled) continue;
			if (tmh.HitTest(ray, out float time) != AxisHandleType.None)
			{
				MouseHoverEditorAixs = true;
				return;
			}
		}
	}
	/// <summary>
	/// Selects the object whose bounds the mouse ray hits nearest, ignoring
	/// SceneView.invisibleSceneObject instances and the scene root object; a miss clears the
	/// selection. With no scene objects at all, neither the selection nor the press flag changes.
	/// </summary>
	bool ClickDetective()
	{
		var objs = UnityEngine.Object.FindObjectsOfType<SceneObjectMono>();
		if (objs.Length > 0)
		{
			var ray = Camera.main.ScreenPointToRay(UserInputUtility.MousePosition);
			float minDistance = float.PositiveInfinity;
			SceneObjectMono contactComp = null;
			for (int i = 0; i < objs.Length; i++)
			{
				var tmp = objs[i];
				var bounds = tmp.CalculateBounds(0.1f);
				if (bounds.IntersectRay(ray, out float distance) && distance < minDistance)
				{
					if (tmp is SceneView.invisibleSceneObject) continue;
					minDistance = distance;
					contactComp = tmp;
				}
			}
			var result = contactComp?.gameObject;
			if (result != null)
			{
				if (result == VAEditor.Scene.Root.Root?.gameObject)
					result = null;
			}
			if (result != null)
			{
				Editor.Selection.objects = new GameObject[] { result };
			}
			else
				Editor.Selection.objects = new Object[0];

			pointerDowninArea = false;
		}
		return false;
	}
	private bool CanMouseScrollZoomInOut()
		=> !UserInputUtility.Alt
		&& m_IsMouseWheelScrolling;
	private bool CanDragLookArround() => !UserInputUtility.Alt && UserInputUtility.Get(1) && pointerDowninArea;
	private bool CanDragTranslate() => !UserInputUtility.Alt && UserInputUtility.Get(0) && pointerDowninArea;
	private bool CanDragRotateAround() => UserInputUtility.Alt && UserInputUtility.Get(1) && pointerDowninArea;
	private bool CanDragZoomInOut() => (UserInputUtility.Get(0) && pointerDowninArea && UserInputUtility.Alt);
	private bool m_IsMouseWheelScrolling => m_MouseWheelReleaseTiming + .35f > Time.time;
	/// <summary>
	/// Reports whether the gesture should restart: on the first wheel tick after 0.35 s without
	/// one, and on any button press. A press counts as a camera drag only when it starts inside the
	/// scene rect and off a transform handle.
	/// </summary>
	private bool ShouldRecordHandlePoint()
	{
		if(UserInputUtility.GetMouseWheel()!=0)
		{
			if (!m_IsMouseWheelScrolling)
			{
				this.m_MouseWheelReleaseTiming = Time.time;
				return true;
			}
			this.m_MouseWheelReleaseTiming = Time.time;
		}
		if (UserInputUtility.GetDown(0) || UserInputUtility.GetDown(1))
		{
			if (pointerInRect() && !this.MouseHoverEditorAixs)
			{
				pointerDowninArea = true;
			}
			return true;
		}
		if (UserInputUtility.GetUp(0) || UserInputUtility.GetUp(1))
		{
			pointerDowninArea = false;
		}
		return false;
	}

	private Vector3 GetHitPosition(Camera cam)
	{

		// A selected object strictly inside the screen and in front of the camera becomes the
		// pivot. Otherwise the ray through the centre of the padded scene rect is cast onto the
		// y=0 plane, falling back to the origin on a miss.
		if (selectionFocused)
		{
			var postion = cam.WorldToScreenPoint(selectionFocused.transform.position);
			if(postion.z > 0 && (postion.x>0&&postion.y>0) && (postion.x < Screen.width && postion.y < Screen.height ))
			{
				return selectionFocused.transform.position;
			}
		}
		var plane = new Plane(Vector3.up, Vector3.zero);
		var point = new Vector2(Screen.width / 2, Screen.height / 2);
		var sceneMainRectToCamera = GameObject.FindObjectOfType<SceneMainRectToCamera>();
		if (sceneMainRectToCamera)
		{
			var size = new Vector2(Screen.width - sceneMainRectToCamera.Padding.left - sceneMainRectToCamera.Padding.right,
			Screen.height - sceneMainRectToCamera.Padding.top - sceneMainRectToCamera.Padding.bottom);
			size /= 2;
			point = new Vector2(sceneMainRectToCamera.Padding.left + size.x, sceneMainRectToCamera.Padding.bottom + size.y);
		}
		var ray = Camera.main.ScreenPointToRay(point);
		if (plane.Raycast(ray, out var result))
		{
			return ray.GetPoint(result);
		}
		return Vector3.zero;
	}

	private GameObject GetSelectedGameobjects()
	{
		if (VAEditor.Editor?.Selection?.objects?.Length > 0)
		{
			return VAEditor.Editor.Selection.activeGameObject;
		}
		if (Editor?.Selection?.activeGameObject)
		{
			return Editor.Selection.activeGameObject;
		}
		return null;
	}

	void RunCameraLerp(Camera cam)
	{
		// Lerp factors are clamped to 1. At 15 per second the camera closes a quarter of the gap
		// per frame at 60 fps, and snaps when a frame lasts 1/15 s or longer.
		cam.transform.position = Vector3.Lerp(cam.transform.position, this.vctmb.position, transitionSpeed * Time.deltaTime);
		cam.transform.rotation = Quaternion.Lerp(cam.transform.rotation, this.vctmb.rotation, rotateSpeed * Time.deltaTime);
	}
	public bool InCtrl()
	{
		if (VAEditor.Time.IsPlaying) return false;
		this.RunCameraLerp(Camera.main);
		// The camera eases on every call, even when input goes elsewhere. Control is claimed only
		// while the pointer is in the scene rect or a drag is under way, and no popup is in front.
		return (pointerInRect() || pointerDowninArea) && topMostPopupAllow();
	}

	private bool topMostPopupAllow()
	{
		var popup = VAEditor.Editor.GetFrontPopups();
		return popup == null;
	}

	private bool pointerInRect()
	{
		return SceneMainRectToCamera.PointerInScreenRect;
	}
}
