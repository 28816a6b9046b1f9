/*
 * Drives the timeline panel. Each Update calls manager.Elapse, lays out the ruler and body rects
 * from Scale and the horizontal offset, refreshes the time label and moves the playhead.
 * Pixel-time conversions use ProviderRoot's width, so pixel x maps to Length * (x - Offset) /
 * width. Start wires the scrollbar, the playhead's seek events and the play buttons, and the track
 * list is rebuilt only after SetDirty.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TimelineManagerGUI : MonoBehaviour
{
	#region Single

	private static TimelineManagerGUI single;

	[SerializeField]
	private TimelineHeadContainer TimelineDrawer;
	[SerializeField]
	private TimelineRulerProvider ProviderRoot;
	[SerializeField]
	private TimelineRulerProvider ProviderBody;
	[SerializeField]
	private Text timeDetailText;
	[SerializeField]
	private Scrollbar  TimePosition;
	[SerializeField]
	private TimelineFrameGUI FrameGUI;
	[SerializeField]
	private Button Play;
	[SerializeField]
	private Button Pause;
	[SerializeField]
	private Button Stop;
	[SerializeField]
	private TimelineTextDrawer timeTxt;
	public float Scale = 1f;
	[SerializeField]
	private bool IsDirty;
	[SerializeField]
	private TimelineGUIOffset GUIOffset;
	private float ScrollAble;

	public bool AutoScrollWhileScroll;

	private const int framePerSecond = 60;
	private RectTransform Rect;
	public static TimelineManager Manager { get { return single?.manager; } }
	private TimelineManager manager
	{
		get { return VAEditor.Time; }
	}

	private void Awake()
	{
		
		// Registered in Awake, before any Start runs, so the static Manager accessor resolves
		// during other components' Start.
		Rect = transform as RectTransform;
		single = this;
	}

	void Start()
	{
		RegisterEvents();
		InitProperties();
	}

	private void OnDestroy()
	{
		single = null;
	}

	void Update()
	{
		manager.Elapse();
		ClearDirty();
		UpdateTimeText();
		UpdateFrameGUIPositions();
		timeTxt.SetOffset(GUIOffset.Offset);
		// RedrawTimelines clears the flag after rebuilding.
		if (IsDirty)
		{
			RedrawTimelines();
		}
	}

	internal void SetDirty()
	{
		IsDirty = true;
	}

	private void RedrawTimelines()
	{
		var scene = VAEditor.Editor.GetTimelineObjects();
		TimelineDrawer.DrawTimeline(scene);
		IsDirty = false;
	}

	private void UpdateFrameGUIPositions()
	{
		// Moves the offset one pixel per frame up while FrameGUI.richX is set, or down while
		// richXMax is set.
		if (FrameGUI.richX)
		{
			GUIOffset.Offset ++;
		}
		else if(FrameGUI.richXMax)
		{
			GUIOffset.Offset--;
		}
	}

	private void InitProperties()
	{
		TimePosition.value = 0;
	}

	void RegisterEvents()
	{
		TimePosition.onValueChanged.AddListener(TimeLineScroolValueChanged);
		FrameGUI.SeekPosition.AddListener(FrameItemSeekPosition);
		FrameGUI.RichX = RichFrameGUIX;
		FrameGUI.RichXMax = RichFrameGUIXMax;
		Play.onClick.AddListener(manager.Play);
		Pause.onClick.AddListener(manager.Pause);
		Stop.onClick.AddListener(manager.Resume);
		manager.FrameChanged.AddListener(FrameChanged);
		manager.TimeChanged.AddListener(TimeChanged);
	}

	private void RichFrameGUIXMax(float obj)
	{
	}

	private void RichFrameGUIX(float obj)
	{
	}

	private void TimeChanged(float arg0)
	{
		UpdateFrameGUIPosition(true);
		if (AutoScrollWhileScroll && manager.IsPlaying)
		{
			// 252 pixels are taken off the screen width. When the playhead passes half the
			// remaining width during playback, the view scrolls to bring it back to the middle.
			// With a width of 1000, the playhead at 600, an offset of -100 and a ScrollAble of
			// 800, _offset is -200 and the bar moves to 0.25.
			int width = Screen.width-252;
			float frameX = FrameGUI.GetPosition();
			if (2*frameX >= width)
			{
				
				float _offset = GUIOffset.Offset + (int) (width / 2f - frameX);
				if (Mathf.Abs(_offset) < ScrollAble)
				{
					TimePosition.value = -_offset / ScrollAble;
				}
				else
				{
					// Past the scrollable range, the bar is pinned to its end.
					TimePosition.value = 1;
				}
			}
		}
		
	}

	/// <summary>
	/// 参数为单位时间
	/// 改变帧序号的响应
	/// </summary>
	private void FrameChanged(float arg0)
	{

	}

	/// <summary>
	/// 参数为像素坐标
	/// </summary>
	private void FrameItemSeekPosition(float arg0)
	{
		// Example: Length 10, ruler width 1000, Offset -200, a click at pixel 300 gives time
		// 10*500/1000 = 5.
		float time = (manager.Length * (arg0 - GUIOffset.Offset)) / ProviderRoot.Rect.rect.size.x;
		manager.SeekTime(time);
		UpdateFrameGUIPosition(true);
	}
	
	private void UpdateFrameGUIPosition(bool state)
	{
		// Inverse of the seek mapping: CurrentTime 5 gives 5*1000/10 - 200 = 300 pixels.
		float pos = (manager.CurrentTime * ProviderRoot.Rect.rect.size.x) / manager.Length + GUIOffset.Offset;
		FrameGUI.SetPosition(pos);
		FrameGUI.gameObject.SetActive(state);
	}
	

	private void TimeLineScroolValueChanged(float arg0)
	{
		// Scrollbar values 0..1 map to offsets 0..-ScrollAble, and the playhead is shown only
		// while its pixel position is positive.
		GUIOffset.Offset = (int) (-ScrollAble * TimePosition.value);
		float pos = (manager.CurrentTime * ProviderRoot.Rect.rect.size.x) / manager.Length + GUIOffset.Offset;
		UpdateFrameGUIPosition(pos > 0);
	}


	void UpdateTimeText()
	{
		timeDetailText.text = string.Format("时间 {0} / {1}", GetCurrentTimeString(), GetAllTimeString());
	}

	/// <summary>
	/// 获取总时长
	/// </summary>
	private string GetAllTimeString()
	{
		return GetTimeString(manager.Length);
	}

	/// <summary>
	/// 获取当前时间的字符串
	/// </summary>
	private string GetCurrentTimeString()
	{
		return GetTimeString(manager.CurrentTime);
	}

	private string GetTimeString(float length)
	{
		// Counts whole frames at 60 per second, then splits them into hours, minutes, seconds and
		// frames; e.g. 75.5 s is 4530 frames, which gives 00:01:15:30.
		int count = (int) (length*framePerSecond);
		int frame = count%framePerSecond;
		int second = count/framePerSecond%60;
		int minites = count/(framePerSecond*60)%60;
		int hours = count/(framePerSecond*60*60);

		return string.Format("{0}:{1}:{2}:{3}", get2Digits(hours), get2Digits(minites), get2Digits(second),get2Digits(frame));
	}

	/// <summary>
	/// Adds a leading zero to values up to 9; 10 and above are returned unchanged.
	/// </summary>
	object get2Digits(int h)
	{
		if (h > 9)
		{
			return h;
		}
		return "0" + h;
	}
	private void ClearDirty()
	{
		if (ProviderBody && ProviderRoot)
		{
			// Scale is kept in 0.01..100, and each second takes 100/Scale pixels; e.g. Scale 2 on
			// a 30 s timeline gives a 1500-pixel ruler.
			Scale = Mathf.Clamp(Scale, 0.01f, 100);
			ProviderRoot.Rect.anchoredPosition = new Vector2(GUIOffset.Offset,0);
			ProviderBody.Rect.anchoredPosition = new Vector2(GUIOffset.Offset,0);
			ProviderRoot.SetUnit(100 / Scale);
			ProviderBody.SetUnit(100 / Scale);
			if (manager != null)
			{
				float width = manager.Length * 100 / Scale;
				Vector2 size = ProviderBody.Rect.sizeDelta;
				size.x = width;
				ProviderBody.Rect.sizeDelta = size;
				size = ProviderRoot.Rect.sizeDelta;
				size.x = width;
				ProviderRoot.Rect.sizeDelta = size;
				UpdateScroll();
			}
		}

	}

	void UpdateScroll()
	{
		float width = manager.Length*100/Scale;
		float _width = Screen.width - 252;
		float rate = _width / width;
		// When everything fits, the bar is hidden and nothing can scroll. Otherwise the handle
		// size is the visible fraction, at least 0.2, and ScrollAble is the overflow in pixels;
		// e.g. a 1500-pixel ruler on a 1252-wide screen gives 0.667 and 500.
		if (rate > 1)
		{
			TimePosition.size = 1;
			TimePosition.gameObject.SetActive(false);
			ScrollAble = 0;
		}
		else
		{
			TimePosition.size = Mathf.Clamp(rate, 0.2f, 1f);
			TimePosition.gameObject.SetActive(true);
			ScrollAble = Mathf.Clamp(width - _width, 0, float.PositiveInfinity);
		}
		
	}

	public void Renavigate(int button)
	{
		if (button != 0)
		{
			return;
		}
		// Left button only. The playhead follows the mouse minus a 250-pixel margin and stays put
		// when the mouse is left of that margin; the seek then uses wherever the playhead is.
		float x = Input.mousePosition.x - 250;
		if (x > 0)
		{
			FrameGUI.Rect.anchoredPosition = new Vector2(x, 0);
		}
		FrameItemSeekPosition(FrameGUI.GetPosition());
	}

	#endregion
}
