/*
 * Timeline channel for a character. It holds two clip channels, one of animation clips and one of
 * path clips, and takes the character's appearance window from the timeline's start and end times.
 * FlashMoment and SeekTime check that window, show or hide the character, and apply the motion and
 * path pose found at the given time to the character controller. Right-click menus record the
 * clicked time in pointerClickTime, then create animation or path clips or set the appearance
 * window at that time. Path creation is handed to PathEditor and finished through a callback, and
 * each created clip gets a pooled key widget for display.
 */
using CalraRio.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class TimelineGUI_Character_Chanel : TimelineHierarchy_Chanel
{
  [SerializeField]
  private RectTransform startFlag;
  [SerializeField]
  private RectTransform endFlag;
  private List<TimelineGUI_Character_ChannelKey_CharMotion> Motions;
  [SerializeField]
  private DataStruct ds;
  [SerializeField]
  private DataStruct_Path ds2;
  /// <summary>
  /// Set by GetCurrentTimeString whenever a menu is built; every creation and window action reads
  /// it.
  /// </summary>
  private float pointerClickTime;
  private float pointerClickWith;
  /// <summary>
  /// True from the start of path creation until it finishes or is cancelled; it gates both the
  /// right-click editing menu and the completion callback.
  /// </summary>
  private bool isCreatingPath;

  [Serializable]
  private class DataStruct : UIPanelDataStruct<TimelineGUI_Character_ChannelKey_CharMotion>
  {
    protected override Func<TimelineGUI_Character_ChannelKey_CharMotion, bool> checkInVisibleMethod => (obj) => { return true; }; 
  }

  [Serializable]
  private class DataStruct_Path : UIPanelDataStruct<TimelineGUI_Character_ChannelKey_CharMotivation>
  {
    protected override Func<TimelineGUI_Character_ChannelKey_CharMotivation, bool> checkInVisibleMethod => (o) => { return true; };
  }

  public class ChanelData_Motion : TimeChannel
  {
    /// <summary>
    /// Returns null for an index past the end or for a clip of another type.
    /// </summary>
    public ChanelClip_MotionClip this[int index]
    {
      get
      {
        if (index < base.m_clips.Count)
        {
          return base.m_clips[index] as ChanelClip_MotionClip;
        }

        return null;
      }
    }

    /// <summary>
    /// Linear scan that returns the first clip whose InCtrl accepts the time, or null when none
    /// does.
    /// </summary>
    public ChanelClip_MotionClip GetClip(float time)
    {
      for (int i = 0; i < Count; i++)
      {
        if (this[i].InCtrl(time))
        {
          return this[i];
        }
      }

      return null;
    }
  }

  public class ChanelClip_MotionClip : TimeChannelClip
  {
    public string MotionName;
    public string DisplayName;

    internal void UpdateRangeValue()
    {
    }
  }

  public class ChannelData_Motivation : TimeChannel
  {
    public ChannelClip_MotivationClip this[int index]
    {
      get
      {
        if (index < base.m_clips.Count)
        {
          return base.m_clips[index] as ChannelClip_MotivationClip;
        }

        return null;
      }
    }


    public ChannelClip_MotivationClip GetClip(float time)
    {
      for (int i = 0; i < Count; i++)
      {
        if (this[i].InCtrl(time))
        {
          return this[i];
        }
      }

      return null;
    }
  }

  public class ChannelClip_MotivationClip : TimeChannelClip
  {
    private RoleNaviPath path;
    private float pathLength;
    private float m_Speed;

    /// <summary>
    /// Setting Speed rescales Length to pathLength divided by speed, so a 10 m path at speed 2
    /// lasts 5 s; a zero speed is ignored and the old length is kept.
    /// </summary>
    public float Speed
    {
      get
      {
        return m_Speed;
      }
      set
      {
        if (value == 0) { return; }
        m_Speed = value;
        Length = pathLength / m_Speed;
      }
    }
    public RoleNaviPath Path => path;

    public float PathLength => pathLength;

    public ChannelClip_MotivationClip(RoleNaviPath path, float length, float speed)
    {
      this.path = path;
      pathLength = length;
      Speed = speed;
      Length = length / speed;
    }

    /// <summary>
    /// Maps the time to a fraction of the clip, clamped to 0..1, and samples the path at that
    /// fraction. With Start 4 and Length 5, a time of 6.5 gives 0.5, and any time before 4 gives 0.
    /// </summary>
    public MotivationClip GetClip(float time)
    {
      var x = (time - Start) / Length;
      x = Mathf.Clamp01(x);
      Vector3 p = path.GetTransform(x, out Quaternion q);
      var clip = new MotivationClip() { position = p, rotation = q };
      return clip;
    }
  }
  public class MotivationClip
  {
    public Vector3 position;  
    public Quaternion rotation;
  }
  /// <summary>
  /// Jumps the character to its exact state at a given time. Outside the appearance window the
  /// character is hidden; inside it, the covering motion clip is played at the offset into that
  /// clip, and a covering path clip sets position and rotation.
  /// </summary>
  internal void FlashMoment(float moment)
  {
    if (moment < startTime || moment > endTime)
    {
      TryDisappear();
      return;
    }
    TryIntoScene();
    // The motion clip and the sampled path pose are each null when no clip covers the moment.
    var motion = Channel.GetClip(moment);
    var mova = Channel2.GetClip(moment)?.GetClip(moment);
    // Without a motion clip, the base motion is used with the absolute moment as its time.
    float normalTime = moment;
    string motionName = TimelineGUI.Ctrl.CharacterData.baseMotions;
    Vector3 position = Vector3.zero;
    Quaternion rotation = Quaternion.identity;
    if (motion != null)
    {
      // Example: a clip starting at 3 with a moment of 4.5 plays the motion 1.5 s in.
      normalTime = moment - motion.Start;
      motionName = motion.MotionName;
    }
    if (mova != null)
    {
      position = mova.position;
      rotation = mova.rotation;
      // The pose is applied only when a path clip covers the moment; otherwise the character keeps
      // its current position.
      TimelineGUI.Ctrl.Flash(position, rotation);
    }
    TimelineGUI.Ctrl.Flash(normalTime, motionName);
  }

  /// <summary>
  /// Uses the same window check and clip lookup as FlashMoment, but advances the motion by this
  /// frame's delta time instead of placing it at a clip offset.
  /// </summary>
  internal void SeekTime(float time)
  {
    if (time < startTime || time > endTime)
    {
      TryDisappear();
      return;
    }
    TryIntoScene();
    var motion = Channel.GetClip(time);
    var mova = Channel2.GetClip(time)?.GetClip(time);
    string motionName = TimelineGUI.Ctrl.CharacterData.baseMotions;
    Vector3 position = Vector3.zero;
    Quaternion rotation = Quaternion.identity;
    if (motion != null)
    {
      motionName = motion.MotionName;
    }
    if (mova != null)
    {
      position = mova.position;
      rotation = mova.rotation;
      TimelineGUI.Ctrl.Flash(position, rotation);
    }
    TimelineGUI.Ctrl.UpdateMotion(Time.deltaTime,motionName);
  }

  internal void Pauselay()
  {
    TimelineGUI.Ctrl.SetAnim(false, 1);
  }
  internal void PreparePlay()
  {
    TimelineGUI.Ctrl.SetAnim(true, 1);
  }

  /// <summary>
  /// Clip data for the channel's animations and paths; both are created with the component and
  /// filled by CreateMotion and CreatePath.
  /// </summary>
  private ChanelData_Motion Channel = new ChanelData_Motion();
  private ChannelData_Motivation Channel2 = new ChannelData_Motivation();
  /// <summary>
  /// Null unless the assigned timeline is a Timeline_character; startTime and endTime are read
  /// through it.
  /// </summary>
  public Timeline_character Timeline => timeline as Timeline_character;
  private float startTime => Timeline.StartTime;
  private float endTime => Timeline.EndTime;

  public TimelineGUI_Character TimelineGUI { get; private set; }
  private TimelineGUI_Character_Chanel()
  {
  }

  /// <summary>
  /// This registration pairs with the UnRegister call in OnDisable.
  /// </summary>
  protected override void OnEnable()
  {
    SceneObject.Register<TimelineGUI_Character_Chanel>(this);
  }

  /// <summary>
  /// Hides both pool templates so that only keys taken through GetT are shown.
  /// </summary>
  private void Start()
  {
    ds.prefab.gameObject.SetActive(false);
    ds2.prefab.gameObject.SetActive(false);
  }

  protected override void OnDisable()
  {
    SceneObject.UnRegister(this);
  }

  private void TryIntoScene()
  {
    TimelineGUI.Ctrl.gameObject.SetActive(true);
  }

  private void TryDisappear()
  {
    TimelineGUI.Ctrl.gameObject.SetActive(false);
  }

  internal void SetHierarchyItem(TimelineGUI_Character timelineGUI_Character)
  {
    TimelineGUI = timelineGUI_Character;
  }

  /// <summary>
  /// Index 1 opens the path menu and index 2 the animation menu; any other index does nothing.
  /// </summary>
  public void ChanelClickIndex(int index)
  {
    switch (index)
    {
      case 1:
        DrawPathMenu();
        break;
      case 2:
        DrawAnimateMenu();
        break;
    }
  }

  private void Update()
  {
    if (isCreatingPath&&UserInputUtility.RightClick)
    {
      DrawPathEditExtraMenu();
    }
  }

  

  /// <summary>
  /// Plays the motion on the character to fetch its AnimationClip, then builds a clip of that
  /// length at pointerClickTime. A pooled key is added only if the channel accepts the insert;
  /// otherwise a message box reports the failure.
  /// </summary>
  internal void CreateMotion(string activeMotion)
  {
    var player = TimelineGUI.Ctrl;
    player.DoString(activeMotion);
    AnimationClip clip = player.GetAnimation(activeMotion);
    ChanelClip_MotionClip motion = new ChanelClip_MotionClip()
    {
      DisplayName = Global.EditorConf.GetTranslateCH(activeMotion),
      MotionName = activeMotion,
      Length = clip.length,
      Offset = 0
    };
    if(Channel.AddClip(motion, pointerClickTime, TimeChannelClipOverrideOptions.BothNextPriorKeepSafe))
    {
      var key = ds.GetT();
      key.Prepare();
      ds.alreadyDisplay.Add(key);
      key.SetMotion(motion);
    }
    else
    {
      CalraRio.Win32.MessageBox.ShowTopMost("插入失败");
    }
  }
  

  /// <summary>
  /// Repositions the start and end flags for the new timeline.
  /// </summary>
  public override void SetTimeline(ITimeline tl)
  {
    timeline = tl;
    UpdateLifeFlag();
  }

  internal void InitializeTimeline()
  {
    Timeline.SetChanel(this);
  }

  /// <summary>
  /// Turns a finished path into a clip; paths with fewer than two points are dropped.
  /// </summary>
  private void CreatePath(RoleNaviPath path)
  {
    isCreatingPath = false;
    if (path.Count < 2) { return; }
    float pathLength = 0;
    // Path length is the sum of the segment lengths: points (0,0,0), (3,4,0) and (3,4,2) give 5 +
    // 2 = 7, so at speed 2 the clip lasts 3.5 s.
    for (int i = 1; i < path.Count; i++)
    {
      pathLength += Vector3.Distance(path[i - 1].Point, path[i].Point);
    }
    float speed = 2;
    var motion = new ChannelClip_MotivationClip(path, pathLength, speed);
    // If the ForceAndKeepSize insert fails, a no-space message is shown and no key is created.
    if (Channel2.AddClip(motion, pointerClickTime, TimeChannelClipOverrideOptions.ForceAndKeepSize))
    {
      var key = ds2.GetT();
      key.Prepare();
      ds2.alreadyDisplay.Add(key);
      key.SetData(motion);
    }
    else
    {
      CalraRio.Win32.MessageBox.ShowTopMost("插入失败,没有足够的空间");
    }
  }

  private void event_fixWayPointsPosition()
  {
    EnablePathEditor();
  }

  private void event_cancelPathCreating()
  {
    // Clearing the flag first makes the completion callback from createPath skip creating a clip.
    isCreatingPath = false;
    PathEditor.Singleton.DisablePathEditor();
    EnablePathEditor();
  }

  private void event_EndPathEditing()
  {
    EnablePathEditor();
  }

  /// <summary>
  /// PathEditor is switched off while the menu is open; each menu action turns it back on after
  /// 0.125 s through EnablePathEditor.
  /// </summary>
  private void DrawPathEditExtraMenu()
  {
    DisablePathEditor();
    VisionPopupMenu.DrawMenu(GetPathEditingMenu());
  }

  private popupmenudata[] GetPathEditingMenu()
  {
    return new popupmenudata[]
    {
      new popupmenudata { sortIndex = 10, txt = "编辑路标( 路点 )" ,action= event_fixWayPointsPosition},
      new popupmenudata{ sortIndex = 11,txt ="取消路径编辑",action= event_cancelPathCreating },
      new popupmenudata{ sortIndex = 12, txt =  "结束编辑",action = event_EndPathEditing }
    };
  }

  private void DisablePathEditor()
  {
    PathEditor.Enable = false;
  }
  private void EnablePathEditor()
  {
    CoroutineHelper.DoInLater(() => { 
      PathEditor.Enable = true;
    },0.125f);
  }

  private void DrawPathMenu()
  {
    VisionPopupMenu.DrawMenu(GetPathEditorMenu());
  }

  private void DrawAnimateMenu()
  {
    VisionPopupMenu.DrawMenu(GetAnimateEditorMenu());
  }


  /// <summary>
  /// Building this menu or the path menu calls GetCurrentTimeString, which stores the clicked time
  /// that the other entries then use; the header entry only shows that time.
  /// </summary>
  private popupmenudata[] GetAnimateEditorMenu()
  {
    return new popupmenudata[]
    {
      new popupmenudata{
        sortIndex = 1,
        txt = GetCurrentTimeString(),
        action = ()=>{ } },
      new popupmenudata{txt = "插入动画", sortIndex = 10, action = TestTimeAndCreateAnimation}
    };
  }

  private popupmenudata[] GetPathEditorMenu()
  {
    return new popupmenudata[]
    {
      new popupmenudata{
        sortIndex = 1,
        txt = GetCurrentTimeString(),
        action = ()=>{ } },
      new popupmenudata{txt = "再当前时间出现", sortIndex = 10, action = SetAsEntryTime},
      new popupmenudata{txt = "当前时间退场", sortIndex = 11, action = SetAsExitTime},
      new popupmenudata{txt = "插入移动线路", sortIndex = 12, action = CreatePath},
      new popupmenudata{txt =  "插入闪现指令", sortIndex = 13 , action = CreateFlashCmd }
    };
  }

  private string GetCurrentTimeString()
  {
    return VAEditor.GetCurrentTimeTxt(ref pointerClickTime, ref pointerClickWith);
  }

  private void TestTimeAndCreateAnimation()
  {
    VAEditor.CharAnimationsWindow.SetOn(TimelineGUI);
  }

  private void CreateFlashCmd()
  {
  }
  
  /// <summary>
  /// This parameterless overload is bound to the path menu; the RoleNaviPath overload finishes the
  /// path later.
  /// </summary>
  private void CreatePath()
  {
    //因为UI菜单里有自动disable的效果,所以等0.25秒真正的禁用PathEditor
    CoroutineHelper.DoInLater(createPath, 0.250f);
  }

  /// <summary>
  /// Starts a path with one waypoint at the character's position, held by a new GameObject, and
  /// opens PathEditor in CreateNew mode. The callback builds the clip only if creation has not been
  /// cancelled.
  /// </summary>
  private void createPath()
  {
    isCreatingPath = true;
    var path = new RoleNaviPath();
    Transform trans = new GameObject().transform;
    trans.position = TimelineGUI.Ctrl.transform.position;
    path.AddPath(trans);
    PathEditor.Singleton.EnablePathEditor(path, () => { if (isCreatingPath) CreatePath(path); }, PathEditor.Mode.CreateNew);
  }

  private void SetAsExitTime()
  {
    Timeline.EndTime = pointerClickTime;
    UpdateLifeFlag();
  }

  private void SetAsEntryTime()
  {
    Timeline.StartTime = pointerClickTime;
    UpdateLifeFlag();
  }

  /// <summary>
  /// Keeps the start no later than the end by swapping them, so start 8 and end 3 become start 3
  /// and end 8. Both flags are then placed at the widths of those times.
  /// </summary>
  private void UpdateLifeFlag()
  {
    if (startTime > endTime)
    {
      var end = endTime;
      Timeline.EndTime = startTime;
      Timeline.StartTime = end;
    }
    Vector2 v2 = startFlag.anchoredPosition;
    v2.x = VAEditor.GetWidthByTimespan(startTime);
    startFlag.anchoredPosition = v2;
    v2 = endFlag.anchoredPosition;
    v2.x = VAEditor.GetWidthByTimespan(endTime);
    endFlag.anchoredPosition = v2;
  }
}
