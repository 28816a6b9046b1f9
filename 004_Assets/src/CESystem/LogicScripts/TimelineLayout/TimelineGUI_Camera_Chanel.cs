/*
 * Drives the main camera from a timeline channel of keys. Start creates Entry and Exit keys and
 * locks them at the timeline's start and end; the right-click menu adds further keys at the
 * clicked position and keeps them in the pool's displayed list. SeekTime merges Entry, the
 * displayed keys and Exit, sorts them by time, and picks the keys just before and just after the
 * seek time. Animate then moves Camera.main by snapping to, or interpolating between, their
 * transform snapshots. Building the menu records the clicked position, so the menu actions depend
 * on GetMenu having run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class TimelineGUI_Camera_Chanel : TimelineHierarchy_Chanel,
  IMenuDataProvider
{
  [SerializeField]
  private DataStruct ds = new DataStruct();
  [SerializeField]
  private TimelineGUIOffset offsetProvider;
  /// <summary>
  /// Fixed menu entries built once in Start; GetMenu copies the list each time, so the time header
  /// it inserts never accumulates here.
  /// </summary>
  private List<popupmenudata> menu;
  private float managerTime;
  /// <summary>
  /// Filled by reference from VAEditor.GetCurrentTimeTxt when the menu is built; the key creation
  /// actions place new keys at this position.
  /// </summary>
  private float clickPosition;
  /// <summary>
  /// Entry and Exit live outside the pool's displayed list, so Delete never removes them and
  /// SeekTime has to add them explicitly.
  /// </summary>
  private TimelineGUI_Camera_ChanelKey_Flag Entry;
  private TimelineGUI_Camera_ChanelKey_Flag Exit;
  /// <summary>
  /// The keys bracketing the last seek time, chosen by SeekTime and read by Animate.
  /// </summary>
  private TimelineGUI_Camera_ChanelKey_Flag Current;
  private TimelineGUI_Camera_ChanelKey_Flag Next;

  private void Start()
  {
    menu = new List<popupmenudata>();
    menu.Add(new popupmenudata
    {
      sortIndex = 0,
      txt = "设置当前位置为初始位置",
      action = SetCurrentCameraPositionAsDefault
    });
    menu.Add(new popupmenudata
    {
      sortIndex = 1,
      txt = "从上一节点运镜到此处",
      action = CreateMoveCameraAction
    });
    menu.Add(new popupmenudata
    {
      sortIndex = 2,
      txt = "镜头闪现到此处",
      action = CreateNewFlash
    });
    // The pool template stays hidden; visible keys come from ds.GetT.
    ds.prefab.gameObject.SetActive(false);
    Entry = ds.GetT();
    Entry.Prepare();
    Entry.SetData(this,false, 0);
    Entry.lockKey();
    Exit = ds.GetT();
    Exit.Prepare();
    // Exit sits at the width of the full timeline length, converted from seconds by VAEditor.
    Exit.SetData(this,false,VAEditor.GetWidthByTimespan(VAEditor.Time.Length));
    Exit.lockKey();
  }

  internal void SeekTime(float time)
  {
    // Exit is repositioned on every seek so that it follows the current timeline length.
    Exit.SetData(this, false, VAEditor.GetWidthByTimespan(VAEditor.Time.Length));
    List<TimelineGUI_Camera_ChanelKey_Flag> list = new List<TimelineGUI_Camera_ChanelKey_Flag>();
    list.Add(Entry);
    list.AddRange(ds.alreadyDisplay);
    list.Add(Exit);
    // Sorting by time lets the loop below take the last earlier key as Current and the first later
    // key as Next.
    list.Sort((TimelineGUI_Camera_ChanelKey_Flag a, TimelineGUI_Camera_ChanelKey_Flag b) =>
    {
      return ((float)a.RepresentTime).CompareTo((float)b.RepresentTime);
    });
    // Current defaults to Entry and Next to null, so a seek with no bracketing keys still has a
    // start point.
    Current = Entry;
    Next = null;
    // Example with keys at 0, 2, 5 and 10 and a time of 3: Current ends as the key at 2, and Next
    // is found at index 1 because the key at index 2 (time 5) is later than 3.
    for (int i = 0; i < list.Count; i++)
    {
      var current = list[i];
      if (current.RepresentTime < time)
      {
        Current = current;
      }
      // Next is fixed at the first index whose following key is later than the seek time, so the
      // first key in the list is never taken as Next.
      if (Next == null)
      {
        int nextIndex = i + 1;
        if (nextIndex < list.Count)
        {
          var next = list[nextIndex];
          if (next.RepresentTime > time)
          {
            Next = next;
          }
        }
      }
    }
    Animate(time);
  }

  /// <summary>
  /// Picks one of three cases: it snaps to Current when Next is a flash key, interpolates when both
  /// keys exist, and otherwise jumps to Current. The Unity object checks also treat destroyed keys
  /// as missing.
  /// </summary>
  private void Animate(float time)
  {
    Transform trans = Camera.main.transform;
    if (Next&& Next.Flag.isFlash)
    {
      trans.position = Current.Flag.TransformSnapshot.position;
      trans.rotation = Current.Flag.TransformSnapshot.rotation;
      return;
    }
    if(Current&& Next)
    {
      float elapsed = time - Current.RepresentTime;
      float totalDistance = Next.RepresentTime - Current.RepresentTime;
      // Both comparisons in SeekTime are strict, so the span is positive and the factor falls
      // between 0 and 1; with Current at 2, Next at 5 and a time of 3 it is 1/3.
      float lerpFactor = elapsed / totalDistance;
      trans.position = Vector3.Lerp(Current.Flag.TransformSnapshot.position, Next.Flag.TransformSnapshot.position, lerpFactor);
      trans.rotation = Quaternion.Lerp(Current.Flag.TransformSnapshot.rotation, Next.Flag.TransformSnapshot.rotation, lerpFactor);
      return;
    }
    if(Current)
    {
      EnterFlag(Current);
    }
    Debug.Log("不动不就好咯");
  }

  private void EnterFlag(TimelineGUI_Camera_ChanelKey_Flag flag)
  {
    Camera.main.transform.position = flag.Flag.TransformSnapshot.position;
    Camera.main.transform.rotation = flag.Flag.TransformSnapshot.rotation;
  }

  /// <summary>
  /// Only keys in the displayed list are recycled and pushed back onto the free stack; unknown
  /// keys, Entry and Exit are ignored.
  /// </summary>
  internal void Delete(TimelineGUI_Camera_ChanelKey_Flag flag)
  {
    if(ds.alreadyDisplay.Contains(flag))
    {
      ds.alreadyDisplay.Remove(flag);
      flag.Recycle();
      ds.freeToUse.Push(flag);
    }
  }

  /// <summary>
  /// Differs from CreateMoveCameraAction only in the flag passed to SetData; both place the key at
  /// the last clicked position.
  /// </summary>
  private void CreateNewFlash()
  {
    var keyFlag = ds.GetT();
    keyFlag.Prepare();
    ds.alreadyDisplay.Add(keyFlag);
    keyFlag.SetData(this,false, clickPosition);
  }

  private void CreateMoveCameraAction()
  {
    var keyFlag = ds.GetT();
    keyFlag.Prepare();
    ds.alreadyDisplay.Add(keyFlag);
    keyFlag.SetData(this,true, clickPosition);
  }

  /// <summary>
  /// Stores the main camera's current transform in Entry as a flash flag.
  /// </summary>
  private void SetCurrentCameraPositionAsDefault()
  {
    Entry.SetData(new CameraLocationFlag
    {
      isFlash = true,
      MoveType = 0,
      TransformSnapshot = GetFromMainCamera()
    });
    Entry.SetData(GetFromMainCamera());
  }

  private TransformSnapshot GetFromMainCamera()
  {
    return new TransformSnapshot(Camera.main.transform);
  }

  /// <summary>
  /// Prepends a header entry with sort index -1 and no action that shows the current time;
  /// computing that text also updates clickPosition for the other entries.
  /// </summary>
  public IEnumerable<popupmenudata> GetMenu()
  {
    var data = new List<popupmenudata>(menu);
    data.Insert(0, new popupmenudata
    {
      sortIndex = -1,
      txt = GetCurrentTimeTxt()
    });
    return data;
  }

  private string GetCurrentTimeTxt()
  {
    return VAEditor.GetCurrentTimeTxt(ref managerTime, ref clickPosition);
  }

  public void Ev__ShowMenu()
  {
    VisionPopupMenu.DrawMenu(this);
  }

  /// <summary>
  /// Camera state stored per key: a transform snapshot, whether moving to it snaps instead of
  /// interpolating, and a move type.
  /// </summary>
  public class CameraLocationFlag
  {
    public bool isFlash;
    public TransformSnapshot TransformSnapshot;
    public int MoveType;
  }

  [Serializable]
  private class DataStruct : UIPanelDataStruct<TimelineGUI_Camera_ChanelKey_Flag>
  {
    /// <summary>
    /// Every key counts as visible to the pool.
    /// </summary>
    protected override Func<TimelineGUI_Camera_ChanelKey_Flag, bool> checkInVisibleMethod => (obj) => 
    {
      return true;
    };
  }
}
